using Melvezo;
using ZenviRen.DuelScene;

namespace ZenviRen
{
    public partial class FriendUIModule
    {
        /// <summary>
        /// The friend list's AI row (and the test row): an offline duel on the row's stage.
        /// </summary>
        [Handler]
        private void OnHandle(AiDuelRequest msg)
        {
            DuelFactory.CreateDuel(msg.stageId);
        }
    }
}
