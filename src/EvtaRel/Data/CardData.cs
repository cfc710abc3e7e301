using Newtonsoft.Json;

namespace EvtaRel.Data
{
	/// <summary>
	/// One card row. cardType, progress and AbilityTag are stored by enum name, so renaming those
	/// enum members breaks existing data. rarity has no converter, so Newtonsoft writes it as its
	/// number and reordering CardRarity changes its meaning. Fields marked JsonIgnore are never
	/// loaded from this row.
	/// </summary>
	public class CardData
	{
		/// <summary>
		/// Newtonsoft sets the [JsonProperty] members through their private setters after this
		/// empty constructor runs; keys absent from the JSON leave null, 0 or false.
		/// </summary>
		public CardData()
		{
			
		}

		/// <summary>
		/// 카드 고유 번호
		/// </summary>
		[JsonProperty]
		public int uniqueId { get; private set; }

		/// <summary>
		/// 카드 이름. EnumImpl<CardName>과 값이 일치해야 한다.
		/// </summary>
		[JsonProperty]
		public string name { get; private set; }

		/// <summary>
		/// ## 원본 코드네임
		/// </summary>
		[JsonProperty]
		public string originalAlias { get; private set; }

		/// <summary>
		/// 현재 코드네임 키. originalAlias를 키로 사용할 수 없으니 따로 만들어서 쓴다.
		/// </summary>
		[JsonProperty]
		public string currentAliasKey { get; private set; }

		/// <summary>
		/// 현재 코드네임. 기본적으로 Translate를 사용한 값이 들어가지만 레거시 카드는 Translate를 사용하지 않은 값이 들어간다.
		/// </summary>
		[JsonProperty]
		public string currentAlias { get; private set; }

		/// <summary>
		/// 카드 실명 키. 
		/// </summary>
		[JsonProperty]
		public string realNameKey { get; private set; }

		/// <summary>
		/// 카드 실명. Translate를 사용하지 않고 예전부터 원본 하드코딩 된 값이 들어간다.
		/// </summary>
		[JsonProperty]
		public string realName { get; private set; }

		/// <summary>
		/// 카드 요약 내용
		/// </summary>
		[JsonIgnore]
		public string summaryKey { get; private set; }

		/// <summary>
		/// 카드 자료조사 내용
		/// </summary>
		[JsonIgnore]
		public string siteKey { get; private set; }

		/// <summary>
		/// 파워 텍스트
		/// </summary>
		[JsonIgnore]
		public string powersKey { get; private set; }

		/// <summary>
		/// ## 시즌 ex) Alpha Season 2, Alpha Season 3
		/// </summary>
		[JsonProperty]
		public string season { get; private set; }

		/// <summary>
		/// 등급
		/// </summary>
		[JsonProperty]
		public CardRarity rarity { get; private set; }

		/// <summary>
		/// 카드종류
		/// </summary>
		[JsonProperty]
		[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		public CardType cardType { get; private set; }

		/// <summary>
		/// 테스트아레나 존재 여부
		/// </summary>
		[JsonProperty]
		public bool cardTestArena { get; private set; }

		/// <summary>
		/// 스토리 카드 (스토리미셕 보상으로만 얻을 수 있음)
		/// </summary>
		[JsonProperty]
		public bool storyOnly { get; private set; }

		/// <summary>
		/// 용병 카드
		/// </summary>
		[JsonProperty]
		public bool minion { get; private set; }

		/// <summary>
		/// 트리거 발동 조건 값1 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue1 { get; private set; }

		/// <summary>
		/// 트리거 수치2 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue2 { get; private set; }

		/// <summary>
		/// 트리거 수치3 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue3 { get; private set; }

		/// <summary>
		/// 트리거1 1렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue1Level1 { get; private set; }

		/// <summary>
		/// 트리거1 2렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue1Level2 { get; private set; }

		/// <summary>
		/// 트리거1 3렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue1Level3 { get; private set; }

		/// <summary>
		/// 트리거1 4렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue1Level4 { get; private set; }

		/// <summary>
		/// 트리거1 5렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue1Level5 { get; private set; }

		/// <summary>
		/// 트리거1 6렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue1Level6 { get; private set; }

		/// <summary>
		/// 트리거1 7렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue1Level7 { get; private set; }

		/// <summary>
		/// 트리거1 8렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue1Level8 { get; private set; }

		/// <summary>
		/// 트리거1 9렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue1Level9 { get; private set; }

		/// <summary>
		/// 트리거2 1렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue2Level1 { get; private set; }

		/// <summary>
		/// 트리거2 2렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue2Level2 { get; private set; }

		/// <summary>
		/// 트리거2 3렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue2Level3 { get; private set; }

		/// <summary>
		/// 트리거2 4렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue2Level4 { get; private set; }

		/// <summary>
		/// 트리거2 5렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue2Level5 { get; private set; }

		/// <summary>
		/// 트리거2 6렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue2Level6 { get; private set; }

		/// <summary>
		/// 트리거2 7렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue2Level7 { get; private set; }

		/// <summary>
		/// 트리거2 8렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue2Level8 { get; private set; }

		/// <summary>
		/// 트리거2 9렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue2Level9 { get; private set; }

		/// <summary>
		/// 트리거3 1렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue3Level1 { get; private set; }

		/// <summary>
		/// 트리거3 2렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue3Level2 { get; private set; }

		/// <summary>
		/// 트리거3 3렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue3Level3 { get; private set; }

		/// <summary>
		/// 트리거3 4렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue3Level4 { get; private set; }

		/// <summary>
		/// 트리거3 5렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue3Level5 { get; private set; }

		/// <summary>
		/// 트리거3 6렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue3Level6 { get; private set; }

		/// <summary>
		/// 트리거3 7렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue3Level7 { get; private set; }

		/// <summary>
		/// 트리거3 8렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue3Level8 { get; private set; }

		/// <summary>
		/// 트리거3 9렙 수치 (코드)
		/// </summary>
		[JsonProperty]
		public string triggerValue3Level9 { get; private set; }

		[JsonProperty]
		public string text { get; private set; }

		/// <summary>
		/// 카드 설명
		/// </summary>
		[JsonProperty]
		public string textKey { get; private set; }

		/// <summary>
		/// 소모비용 ( Resource Cost ) ex) 4 5 3
		/// </summary>
		[JsonProperty]
		public int cost { get; private set; }

		/// <summary>
		/// 최대 레벨
		/// </summary>
		[JsonProperty]
		public int maxCardLevel { get; private set; }

		/// <summary>
		/// 체력 ex) 3 4 5
		/// </summary>
		[JsonProperty]
		public int hp { get; private set; }

		/// <summary>
		/// 공격력 ex) 2 4 6
		/// </summary>
		[JsonProperty]
		public int atk { get; private set; }

		/// <summary>
		/// 소모 체력
		/// </summary>
		[JsonProperty]
		public int slotHp { get; private set; }

		/// <summary>
		/// 소모 공격력
		/// </summary>
		[JsonProperty]
		public int slotAtk { get; private set; }

		/// <summary>
		/// 부스터 밴 ex) FALSE
		/// </summary>
		[JsonProperty]
		public bool boosterBan { get; private set; }

		/// <summary>
		/// 무속성으로 땜빵하여 사용하는 경우 
		/// </summary>
		[JsonProperty]
		public bool usePlaceholder { get; private set; }

		/// <summary>
		/// 코드
		/// </summary>
		[JsonIgnore]
		public string finishWordKey { get; private set; }

		/// <summary>
		/// 제작 상태 ex) 정의
		/// </summary>
		[JsonProperty]
		[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		public Progress progress { get; private set; }

		/// <summary>
		/// Volume의 이미지
		/// </summary>
		[JsonProperty]
		public string tempImage { get; private set; }

		/// <summary>
		/// 캐릭터만이 사망시 발언
		/// </summary>
		[JsonProperty]
		public string msgKey { get; private set; }

		/// <summary>
		/// 테마 카드만이 사용하는 아이콘 속성
		/// </summary>
		[JsonProperty]
		public string msg { get; private set; }

		/// <summary>
		/// 카드 속성
		/// 트리거 카드에서 발동을 위해 사용
		/// </summary>
		[JsonProperty]
		[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		public AbilityTag? AbilityTag { get; private set; }

		/// <summary>
		/// 아티스트 (카드)
		/// </summary>
		[JsonProperty]
		public string artist { get; private set; }

		/// <summary>
		/// 저장되는 값이 아닌, 사전로딩시 tempImage 리소스 Hash값 계산 후 할당해주는 값임
		/// </summary>
		[JsonIgnore]
		public int Hash { get; set; }

		/// <summary>
		/// 저장되는 값이 아닌, 사전로딩시 translateImage 리소스 Hash값 계산 후 할당해주는 값임
		/// </summary>
		[JsonIgnore]
		public int TranslateHash { get; set; }

		/// <summary>
		/// 실사 카드의 동맹캐릭터 배열
		/// </summary>
		[JsonIgnore]
		public string RelationAllies { get; private set; }

		/// <summary>
		/// 실사 카드의 적대캐릭터 배열
		/// </summary>
		[JsonIgnore]
		public string RelationFoes { get; private set; }

		/// <summary>
		/// 실사 카드의 참여작전 배열
		/// </summary>
		[JsonIgnore]
		public string RelationActions { get; private set; }

		/// <summary>
		/// 실사 카드의 캐릭터 팀 배열
		/// </summary>
		[JsonIgnore]
		public string RelationCharacters { get; private set; }

		/// <summary>
		/// 논픽션 카드의 로고 파일명
		/// </summary>
		[JsonProperty]
		public string MovieLogo { get; private set; }

		/// <summary>
		/// 현재 테스트아레나 구축 미완료 여부
		/// </summary>
		[JsonProperty]
		public bool CardTestArenaUnderConstruction { get; private set; }
		/// <summary>
		/// Only Common and Uncommon return true; every other rarity returns false.
		/// </summary>
		public bool IsPurchasableByGold()
		{
			if (rarity == CardRarity.Common || rarity == CardRarity.Uncommon)
				return true;

			return false;
		}

		/// <summary>
		/// Fills the JsonIgnore detail fields, which stay null until this runs. detailData must not
		/// be null. Every field is overwritten even with null, so a second call fully replaces the
		/// first.
		/// </summary>
		public void SetCardDetailData(CardDetailData detailData)
		{
			this.finishWordKey = detailData.finishWordKey;
			this.summaryKey = detailData.summaryKey;
			this.siteKey = detailData.siteKey;
			this.powersKey = detailData.powersKey;
			this.RelationAllies = detailData.RelationAllies;
			this.RelationFoes = detailData.RelationFoes;
			this.RelationActions = detailData.RelationActions;
			this.RelationCharacters = detailData.RelationCharacters;
		}
	}
}
