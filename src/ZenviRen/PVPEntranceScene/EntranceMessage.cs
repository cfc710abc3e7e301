using Melvezo;

namespace ZenviRen.PVPEntranceScene
{
    /// <summary>
    /// What the duel's entrance tells: the PVP duel is ready to be shown, the slots' entrance
    /// effect has ended.
    /// </summary>
    public static class EntranceMessage
    {
        public class PVPEntranceReady : MessageBase
        {
            public bool DuelStarted;
        }

        public class SlotEffectEnd : MessageBase
        {
        }
    }
}
