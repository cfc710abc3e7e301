/*
 * Presentation message pairing a player number with a list of card info.
 */
using System.Collections.Generic;
using EvtaRel;

namespace ZenviRen.Presentation {
    public class SetCardWheelMessage : PresentationMessageBase {
        public PlayerNo Player;
        public List<CardInfo> Deck;
    }
}
