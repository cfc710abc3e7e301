using ZenviRen.Protocol;
using ZenviRen.UI;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;

namespace ZenviRen.Presentation
{
	/// <summary>
	/// 양쪽 플레이어의 좌상단 SP/Deck 숨기기
	/// </summary>
	public class HideHUDMessage : PlayerMessageBase
    {
	    /// <summary>
	    /// IsOpponent picks the side. IsEffect is carried by both hide and show, so keep the pair
	    /// in step.
	    /// </summary>
	    public bool IsOpponent;
	    public bool IsEffect;
    }

	/// <summary>
	/// 양쪽 플레이어의 좌상단 SP/Deck 보여주기
	/// </summary>
	public class ShowHUDMessage : PlayerMessageBase
	{
		public bool IsOpponent;
		public bool IsEffect;
    }
    
    public class FinalBlowQuery : PlayerQueryBase
    {
        /// <summary>
        /// QueryReply marks Duration as the value the receiver fills in for the sender to read.
        /// </summary>
        [QueryReply]
        public float Duration;
    }
    
    public class ShowFinalBlowMessage : PlayerMessageBase
    {
        /// <summary>
        /// IsSpeech decides whether the final blow is shown with speech.
        /// </summary>
        public bool IsSpeech;
    }
    
    public class ShowCoinTossMessage : PresentationMessageBase
    {
        public PlayerNo FirstPlayerNo;
    }
    
    /// <summary>
	/// 턴 수 지정
	/// </summary>
	public class SetTurnMessage : PresentationMessageBase
    {
        public int Turn;
    }

	public class SweepBattlefieldMessage : PlayerMessageBase
	{
		public bool IsMyTurn;
		/// <summary>
		/// SlotEnumResourcePair defaults to null, so receivers must handle a sweep sent without the
		/// per-slot resource map.
		/// </summary>
		public Melvezo.EnumDictionary<SlotEnum, int> SlotEnumResourcePair = null;
	}

	/// <summary>
	/// 누구의 턴인가
	/// </summary>
	public class SetTurnSideMessage : PlayerMessageBase
    {
        public bool IsMyTurn;
    }

	/// <summary>
	/// 현재 Phase가 뭔지 표시하기
	/// </summary>
	public class SetPhaseMessage : PlayerMessageBase
    {
        public Phase PhaseToSet;
    }

    /// <summary>
    /// 미션 로고 UI를 띄움
    /// </summary>
    public class ShowMissionMessage : PresentationMessageBase
    {
	    public string StageNumberText;
        public string MissionText;
    }

	/// <summary>
	/// 전투로그를 띄운다(서버의 결과 적용, 클라의 연출이 끝나고)
	/// </summary>

	public class ShowBattleLog : PresentationMessageBase
    {
        /// <summary>
        /// The text can only be set through the constructor, so a battle log message always carries
        /// its text from creation.
        /// </summary>
        public ShowBattleLog(string text)
        {
	        BattleLogText = text;
        }

        public string BattleLogText { get; private set; }
    }
    
    /// <summary>
    /// 메시지를 띄움 (미션: 부활, 죽은 캐릭터 수 등)
    /// </summary>
    public class ShowRibbonMessage : PresentationMessageBase
    {
        /// <summary>
        /// Message is readonly and is set once in the constructor together with the ribbon type.
        /// </summary>
        public readonly string Message;
        public readonly RibbonMessage.Type Type;

        public ShowRibbonMessage(string msg, RibbonMessage.Type type)
        {
            Message = msg;
            Type = type;
        }
    }
    
    /// <summary>
	/// Wave 진행 UI 갱신
	/// </summary>
	public class SetWaveProgressMessage : PresentationMessageBase
    {
        /// <summary>
        /// Turn, clear and failed values are passed as ready-made strings, not numbers.
        /// </summary>
        public string Turn;
        public string Clear;
        public string Failed;
    }
    

	/// <summary>
	/// 현재 진행중인 전투 미션의 상세 정보를 확인할 수 있도록 보여준다.    
	/// </summary>
	public class BriefingMissionInfoMessage : PresentationMessageBase
	{
		public bool IsStart;
		/// <summary>
		/// Briefing and BriefingKey are both carried, one as ready-made text and one as a key.
		/// </summary>
		public string Briefing;
        public string BriefingKey;
    }
    
    /// <summary>
    /// 전투미션별 오브젝티브 확인 UI에 정보 출력
    /// </summary>
    public class SetObjectiveControllerMessage : PresentationMessageBase
    {
        public ObjectiveControllerType Type;
        /// <summary>
        /// TextKey and Text are both carried. IsShow decides whether the objective UI is shown.
        /// </summary>
        public string TextKey;
        public string Text;
        public bool IsShow;
    }
    
    /// <summary>
    /// 듀얼 플래그 값 변경
    /// </summary>
    public class SetDuelFlagMessage : SlotMessageBase
    {
	    /// <summary>
	    /// The flag and its value are set only through the constructor and are read-only
	    /// afterwards.
	    /// </summary>
	    public DuelFlag DuelFlag { get; private set; }
		public bool Value        { get; private set; }

		public SetDuelFlagMessage(DuelFlag duelFlag, bool value)
		{
			this.DuelFlag = duelFlag;
			this.Value    = value;
		}
	}

    /// <summary>
	/// 듀얼 결과창 보일 때
	/// </summary>
	public class ShowDuelResultMessage : PresentationMessageBase
    {
        /// <summary>
        /// The result screen is driven entirely by the PVPResult value.
        /// </summary>
        public PVPResult Result;
    }

    /// <summary>
    /// 타임 아웃시 승리,패배 결과씬 출력 메시지
    /// </summary>
    public class ShowDuelResultSceneWhenTimeOutLose : PresentationMessageBase
    {
        /// <summary>
        /// IsWin picks the win or the loss scene when the duel times out.
        /// </summary>
        public bool IsWin;
    }
}
