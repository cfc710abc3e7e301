namespace EvtaRel
{
	/// <summary>
	/// Fixed set of achievement counter kinds: the constructor is private, so the only values are
	/// the static fields below. Each field passes a string to EnumImpl equal to its own field name.
	/// A new kind should follow the same pattern, because renaming a string changes the name the
	/// base type holds while the field name stays the same.
	/// </summary>
	public class AchievementRecordType : EnumImpl<AchievementRecordType>
	{
		/// <summary>
		/// 카드기부 횟수
		/// </summary>
		public static readonly AchievementRecordType CardDonationCount = new AchievementRecordType("CardDonationCount");

		/// <summary>
		/// 부스터 오픈 횟수
		/// </summary>
		public static readonly AchievementRecordType BoosterOpenCount = new AchievementRecordType("BoosterOpenCount");

		/// <summary>
		/// 프리 골드 획득 횟수
		/// </summary>
		public static readonly AchievementRecordType FreeGoldCount = new AchievementRecordType("FreeGoldCount");

		/// <summary>
		/// 젬 사용 횟수
		/// </summary>
		public static readonly AchievementRecordType GemUseCount = new AchievementRecordType("GemUseCount");

		/// <summary>
		/// 골드 사용 횟수
		/// </summary>
		public static readonly AchievementRecordType GoldUseCount = new AchievementRecordType("GoldUseCount");

		/// <summary>
		/// 스페셜미션 포인트 사용 횟수
		/// </summary>
		public static readonly AchievementRecordType SpecialMissionPointUseCount = new AchievementRecordType("SpecialMissionPointUseCount");

		/// <summary>
		/// 필드미션(오퍼레이션) 포인트 사용 횟수
		/// </summary>
		public static readonly AchievementRecordType OperationPointUseCount = new AchievementRecordType("OperationPointUseCount");

		/// <summary>
		/// RankingPVP 승리 횟수
		/// </summary>
		public static readonly AchievementRecordType RankingPVPWinCount = new AchievementRecordType("RankingPVPWinCount");

		/// <summary>
		/// 데일리미션 보상 받기 횟수
		/// </summary>
		public static readonly AchievementRecordType DailyMissionReceiveCount = new AchievementRecordType("DailyMissionReceiveCount");

		/// <summary>
		/// 아레나(테스트배틀) 승리 횟수
		/// </summary>
		public static readonly AchievementRecordType ArenaWinCount = new AchievementRecordType("ArenaWinCount");

		/// <summary>
		/// 필드미션(오퍼레이션) 승리 횟수
		/// </summary>
		public static readonly AchievementRecordType OperationWinCount = new AchievementRecordType("OperationWinCount");

		/// <summary>
		/// 카드레벨업 횟수
		/// </summary>
		public static readonly AchievementRecordType CardLevelUpCount = new AchievementRecordType("CardLevelUpCount");

		/// <summary>
		/// 즉시완료티켓 사용 횟수
		/// </summary>
		public static readonly AchievementRecordType InstantCompleteTicketUseCount = new AchievementRecordType("InstantCompleteTicketUseCount");

		/// <summary>
		/// 듀얼에서 커먼카드 사용 횟수
		/// </summary>
		public static readonly AchievementRecordType InDuelCommonCardUseCount = new AchievementRecordType("InDuelCommonCardUseCount");

		/// <summary>
		/// 듀얼에서 언커먼카드 사용 횟수
		/// </summary>
		public static readonly AchievementRecordType InDuelUncommonCardUseCount = new AchievementRecordType("InDuelUncommonCardUseCount");

		/// <summary>
		/// 듀얼에서 레어카드 사용 횟수
		/// </summary>
		public static readonly AchievementRecordType InDuelRareCardUseCount = new AchievementRecordType("InDuelRareCardUseCount");

		/// <summary>
		/// 듀얼에서 에픽카드 사용 횟수
		/// </summary>
		public static readonly AchievementRecordType InDuelEpicCardUseCount = new AchievementRecordType("InDuelEpicCardUseCount");

		/// <summary>
		/// 듀얼에서 트리거로 상대캐릭터 처치 횟수
		/// </summary>
		public static readonly AchievementRecordType InDuelTriggerKillCount = new AchievementRecordType("InDuelTriggerKillCount");

		/// <summary>
		/// 듀얼에서 가로라인공격실드부수기 횟수 (가로라인에 공격해서 실드에 데미지주는것)
		/// </summary>
		public static readonly AchievementRecordType InDuelHorizontalLineAttackCount = new AchievementRecordType("InDuelHorizontalLineAttackCount");

		/// <summary>
		/// 듀얼에서 대각선라인공격실드부수기 횟수 (대각선라인에 공격해서 실드에 데미지주는것)
		/// </summary>
		public static readonly AchievementRecordType InDuelDiagonalLineAttackCount = new AchievementRecordType("InDuelDiagonalLineAttackCount");

		/// <summary>
		/// 듀얼에서 세로라인공격실드부수기 횟수 (세로라인에 공격해서 실드에 데미지주는것)
		/// </summary>
		public static readonly AchievementRecordType InDuelVerticalLineAttackCount = new AchievementRecordType("InDuelVerticalLineAttackCount");

		/// <summary>
		/// 듀얼에서 행동카드 사용 횟수
		/// </summary>
		public static readonly AchievementRecordType InDuelActionCardUseCount = new AchievementRecordType("InDuelActionCardUseCount");

		/// <summary>
		/// 듀얼에서 캐릭터 공격 횟수 (캐릭터로 캐릭터 공격하는 것 횟수 및 스텟)
		/// </summary>
		public static readonly AchievementRecordType InDuelAttackCharacterCount = new AchievementRecordType("InDuelAttackCharacterCount");

		/// <summary>
		/// 리소스를 듀얼에서 획득한 수 (적 캐릭터 공격으로 획득은 제외)
		/// </summary>
		public static readonly AchievementRecordType InDuelResourceAcquireCount = new AchievementRecordType("InDuelResourceAcquireCount");

		/// <summary>
		/// 듀얼에서 덱 공개 없이 턴 진행 횟수
		/// </summary>
		public static readonly AchievementRecordType InDuelNoDiscardCount = new AchievementRecordType("InDuelNoDiscardCount");

		/// <summary>
		/// 듀얼에서 실드 유지하게 게임 종료 횟수
		/// </summary>
		public static readonly AchievementRecordType InDuelNoLeaderAttackedCount = new AchievementRecordType("InDuelNoLeaderAttackedCount");
	

		/// <summary>
		/// Private, so no code outside this class can create further kinds.
		/// </summary>
		private AchievementRecordType(string name)
			: base(name)
		{
		}
	}
}
