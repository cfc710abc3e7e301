using Melvezo;

namespace ZenviRen.PVPEntranceScene
{
    /// <summary>
    /// What the duel's entrance tells: the PVP duel is ready to be shown, the slots' entrance
    /// effect has ended; and what starts it.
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

        /// <summary>
        /// The entrance starts for the duel; DelayedStartDebug holds it for the developer.
        /// </summary>
        public class PVPEntranceStart : MessageBase
        {
            public ZenviRen.DuelScene.DuelSceneParameter DuelSceneParameter;
            public EvtaRel.Duel.DuelParameter DuelParameter;
            public bool DelayedStartDebug;
        }
    }
}
