using EvtaRel;
using EvtaRel.Duel;

namespace ZenviRen.Presentation
{
	#region 상대방이 카드 사용 (중앙 영역에서 표시)
	// 상대방이 중앙 영역에 카드를 보여주기 위해 사용
	public class ShowCenterCardMessage : PresentationMessageBase
	{
		public CardDesc CardToShow;
		public RecruitOption Option;
		public bool ShowCardText;
	}
	#endregion

	#region 내가 카드 사용 (중앙 영역에서 표시)
	// 내가 중앙 영역에 카드를 보여주기 위해 사용
	public class ShowCenterCardFromHandMessage : PlayerMessageBase
	{
		public CardDesc CardToShow;
		public bool IsReUsable;
		/// <summary>
		/// This is an AI penalty stat ratio sent with the card shown from hand.
		/// </summary>
		public int AIPenaltyAddStatRatioAIPenalty;
		public RecruitOption Option;
	}
	#endregion

	#region 내가 보관소에서 카드를 뽑아 사용 (중앙 영역에서 표시)
	public class ShowCenterCardFromLibraryMessage : PlayerMessageBase
	{
		public CardDesc CardToShow;
		public bool IsRemove;
		/// <summary>
		/// A null RemoveDelay is different from zero, so the receiver can tell "no delay given"
		/// apart from an explicit zero delay.
		/// </summary>
		public float? RemoveDelay;
		/// <summary>
		/// OnComplete is a callback for when the library card presentation finishes.
		/// </summary>
		public System.Action OnComplete;
		/// <summary>
		/// Gets the shown card's object once it is made.
		/// </summary>
		public System.Action<UnityEngine.GameObject> OnInitialize;
	}
	#endregion
}
