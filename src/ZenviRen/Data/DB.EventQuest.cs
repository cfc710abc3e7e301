using ZenviRen.Repositories;

namespace ZenviRen.Data
{
    public static partial class DB
    {
        /// <summary>
        /// Exposes the event quest repository; only DB itself can assign it.
        /// </summary>
        public static EventQuestDataRepository EventQuestDataRepository { get; private set; }
    }
}
