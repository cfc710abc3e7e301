using ZenviRen.UI.MainMenu;
using ZenviRen.Data;
using Melvezo;

namespace ZenviRen
{
	/// <summary>
	/// Each nested class is a message; the empty ones signal by their type alone.
	/// </summary>
	internal class ReddotMessage
	{
		/// <summary>
		/// Handled by ReddotLoader, which dispatches the goal-alert init and then rebuilds every
		/// indicator.
		/// </summary>
		public class InitIndicatorMessage : MessageBase
		{
		}

		/// <summary>
		/// Handled by ReddotLoader, which only calls the indicator module's Reset.
		/// </summary>
		public class ResetIndicatorMessage : MessageBase
		{
		}

		public class UpdateIndicatorMessage : MessageBase
		{
			public IndicatorData Type { get; set; }
			public bool IsIndicate { get; set; }
		}

		/// <summary>
		/// 카드함 인디케이터 지우기
		/// </summary>
		public class RemoveCardIndicatorMessage : MessageBase
		{
		}

		/// <summary>
		/// 리더 인디케이터 지우기
		/// </summary>
		public class RemoveLeaderIndicatorMessage : MessageBase
		{
		}

		/// <summary>
		/// 하단 메뉴 인디케이터 설정
		/// </summary>
		public class SetBottomMenuIndictorCall : MessageBase
		{
			/// <summary>
			/// Carries both the indicator type and the button type, since the two enums are
			/// separate.
			/// </summary>
			public IndicatorData IndicatorType { get; set; }
			public ButtonType Type { get; set; }
			public bool Value { get; set; }
			
		}

		/// <summary>
		/// 임무 메뉴 인디케이터 설정
		/// - 일일임무, 주간임무, 출석, 업적
		/// </summary>
		public class UpdateMissionMenuIndicatorMessage : MessageBase
		{
			public IndicatorData Type { get; set; }
		}

		/// <summary>
		/// 하단 메뉴 바 인디케이터 측정
		/// </summary>
		public class CheckBottomMenuIndicatorMessage : MessageBase
		{
			public IndicatorData Type { get; set; }
		}

		/// <summary>
		/// 길드 인디케이터 초기화
		/// </summary>
		public class RemoveAllGuildIndicatorStatus : MessageBase
		{
		}

		/// <summary>
		/// 공지사한 인디케이터 검사
		/// </summary>
		public class UpdateNoticeIndicatrStatus : MessageBase
		{
		}

		public class UpdateShopCall : MessageBase
        {
        }

		public class CleanGuildRequestsCall : MessageBase
        {
        }

		public class UpdateGuildReddotCall : MessageBase
		{
		}

		public class UpdateGuildCardRequestReddotCall : MessageBase
		{
		}

		public class UpdateGuildJoinRequestReddotCall : MessageBase
		{
		}

		public class MailBoxReddotCall : MessageBase
		{
		}

		public class UpdateEventModeCall : MessageBase
		{
		}

		public class SetEventQuestReddotCall : MessageBase
		{
		}

		public class UpdateSpecialOpsReddotCall : MessageBase
		{
		}
	}
}
