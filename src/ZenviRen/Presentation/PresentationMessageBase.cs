using EvtaRel;
using Melvezo;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// A message of the duel's presentation: shots place it on their timeline and the scheduler
    /// dispatches it when its time comes.
    /// </summary>
    public class PresentationMessageBase : MessageBase
    {
    }

    /// <summary>
    /// A presentation message about one player's side.
    /// </summary>
    public class PlayerMessageBase : PresentationMessageBase
    {
        public PlayerNo Player;
    }

    /// <summary>
    /// A presentation message about one slot of the board.
    /// </summary>
    public class SlotMessageBase : PresentationMessageBase
    {
        public SlotEnum SlotEnum;
    }

    /// <summary>
    /// A presentation message about one card (a character on the board, by its card id).
    /// </summary>
    public class CardIdMessageBase : PresentationMessageBase
    {
        public int CardID;
    }
}
