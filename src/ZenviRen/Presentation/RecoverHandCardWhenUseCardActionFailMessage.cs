/*
 * Player-scoped message carrying the card to recover into the hand.
 */
using EvtaRel;

namespace ZenviRen.Presentation
{
   public class RecoverHandCardWhenUseCardActionFailMessage : PlayerMessageBase
    {
       public CardDesc Card;
    }
}
