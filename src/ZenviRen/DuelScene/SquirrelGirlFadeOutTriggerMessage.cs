/*
 * Trigger message that adds a card's integer ID and its name string.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class SquirrelGirlFadeOutTriggerMessage : TriggerPresentationMessageBase
    {
        public int CardID;
        public string CardName;
    }
}
