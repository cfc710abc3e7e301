using EvtaRel;

namespace SELRINOR.UI
{
    partial class HandCardElement
    {
        /// <summary>
        /// The hand card this element shows, and whose hand it is in.
        /// </summary>
        public EvtaRel.CardDesc CardDesc { get; private set; }
        public PlayerNo PlayerNo { get; private set; }

        /// <summary>
        /// Whether the card can be played now; the hand module sets it as the turn goes on.
        /// </summary>
        public bool IsAvailable { get; set; }
    }
}
