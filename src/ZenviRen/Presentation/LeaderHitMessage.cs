/*
 * Leader messages for a hit, a projectile hit with no fields, a leader swap, a leader spawn, and
 * the opponent leader showing. HitLeaderMessage uses the player base class. The others derive from
 * PresentationMessageBase and carry PlayerNo themselves where they need it, as settable properties
 * that can be filled through object initializers.
 */
using EvtaRel;

namespace ZenviRen.Presentation
{
    public class HitLeaderMessage : PlayerMessageBase
    {
        public string HitEffect;
        public bool FinalAttack;
        public bool MuteSound;
    }
    
	public class ProjectileHit : PresentationMessageBase { }
	
	/// <summary>
	/// 리더를 교체한다.
	/// </summary>
	public class ChangeLeaderMessage : PresentationMessageBase 
	{
		public ChangeLeaderMessage() { }
        
		public PlayerNo PlayerNo { get; set; }
		public bool IsOpponent { get; set; }
		public string LeaderName { get; set; }
		public string LeaderDescKey { get; set; }
	}

	/// <summary>
	/// 리더를 스폰
	/// </summary>
	public class SpawnLeaderMessage : PresentationMessageBase
	{
		public SpawnLeaderMessage() { }
        
		public PlayerNo PlayerNo { get; set; }
	}
	
	/// <summary>
	/// 상대 리더의 내 쪽 등장 연출
	/// </summary>
	public class ShowOpponentLeaderMessage : PresentationMessageBase
	{
	}
}
