/*
 * Message for a battleline attack hit, whose one flag marks the final attack.
 */
namespace ZenviRen.Presentation
{
    public class BattlelineAttackHitMessage : PresentationMessageBase
    {
	    public bool IsFinalAttack;
    }

}
