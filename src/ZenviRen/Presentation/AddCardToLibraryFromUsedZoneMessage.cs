/*
 * Presentation message whose only payload is one CardDesc, the card to show.
 */
using EvtaRel;

namespace ZenviRen.Presentation
{
    public class AddCardToLibraryFromUsedZoneMessage : PresentationMessageBase
    {
        public CardDesc CardToShow;
    }
}
