/*
 * Player message with a card name and an IsCenter flag.
 */
namespace ZenviRen.Presentation {
    public class SelectCharacterFromCardWheelMessage : PlayerMessageBase {
        public string CardName;
        public bool IsCenter;
    }
}
