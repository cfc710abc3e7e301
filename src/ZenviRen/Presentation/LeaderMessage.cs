using System;
using EvtaRel;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// 리더의 HP를 변경.
    /// </summary>
    public class SetLeaderHpMessage : PlayerMessageBase
    {
        /// <summary>
        /// 체력 절대값.
        /// </summary>
        public int Hp;
        /// <summary>
        /// Hp is the absolute value, so Damage is carried on its own and is not the source of the
        /// new Hp.
        /// </summary>
        public int Damage;
    }
    
    /// <summary>
    /// 리더의 회복 연출.
    /// </summary>
    public class SetLeaderHpRecoveryMessage : PlayerMessageBase
    {
        /// <summary>
        /// 체력 절대값.
        /// </summary>
        public int Hp;
        public int Damage;
    }

    /// <summary>
    /// 리더의 SP 변경. UI에서만 사용하는 자원일 경우에만 사용.
    /// </summary>
    public class SetLeaderResourceMessage : PlayerMessageBase
    {
        /// <summary>
        /// Unlike SetResourceMessage, this carries a change amount, a source slot as an int and a
        /// battle-line flag next to the resulting count.
        /// </summary>
        public int ResultResourceCount;
        public int ChangeResourceCount;
        public int FromSlotEnum;
        public bool IsBattleLineAttack;
    }

    /// <summary>
    /// 리더의 현재 보유한 SP의 최댓값 업데이트.
    /// </summary>
    public class SetLeaderMaxResourceMessage : PlayerMessageBase
    {
        public int MaxResourceCount;
    }

    /// <summary>
    /// 리더의 HP의 최댓값 변경. 
    /// </summary>
    public class SetLeaderMaxHpMessage : PlayerMessageBase
    {
        /// <summary>
        /// 변경할 최대값.
        /// </summary>
        public int MaxHp;
        /// <summary>
        /// PlayPresentation lets the sender update MaxHp without asking for the animated effect.
        /// </summary>
        public int AdditionalHp;
        public bool PlayPresentation;
    }

    /// <summary>
    /// 리더의 HP 숨기기/반투명하게 하기
    /// </summary>
    public class SetLeaderHideHpMessage : PlayerMessageBase
    {
        public bool Active;
    }

	/// <summary>
	/// 마지막 SP BoardUI의 개수 변경   
	/// </summary>
	public class LastResourceChangedBoardMessage : PresentationMessageBase
	{
		public int  Changed;
		/// <summary>
		/// OnArrive is a callback handed to the receiver. Callers must allow for it being left
		/// null.
		/// </summary>
		public Action OnArrive;
	}
}
