/*
 * Presentation message with a player number and a card name.
 */
using EvtaRel;

namespace ZenviRen.Presentation {
    public class RemoveCharacterFromCardWheelMessage : PresentationMessageBase {
        public PlayerNo Player;
        public string CardName;
    }
}
