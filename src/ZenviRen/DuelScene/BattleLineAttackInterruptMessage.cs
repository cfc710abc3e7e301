using Melvezo;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Asks whether a character's attack in the all-out attack (its AttackCount-th of
    /// TotalAttckCount) is interrupted by a presentation of its own; the handler that holds the
    /// interrupt answers true and fills InterruptDuration.
    /// </summary>
    public class BattleLineAttackInterruptQuery : PresentationQueryBase
    {
        public int CardID;
        public int AttackCount;
        public int TotalAttckCount;

        [QueryReply]
        public float InterruptDuration;
    }

    /// <summary>
    /// The interrupt of the character's attack plays now.
    /// </summary>
    public class BattleLineAttackInterruptMessage : PresentationMessageBase
    {
        public int CardID;
    }
}
