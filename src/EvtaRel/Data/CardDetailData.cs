using Newtonsoft.Json;

namespace EvtaRel.Data
{
	/// <summary>
	/// Detail columns kept apart from CardData. CardData.SetCardDetailData copies each property
	/// here into the CardData property of the same name, so a new field must be added in both
	/// classes and in that method.
	/// </summary>
	public class CardDetailData
	{

		public CardDetailData()
		{

		}

		/// <summary>
		/// 코드
		/// </summary>
		[JsonProperty]
		public string finishWordKey { get; private set; }
		
		/// <summary>
		/// 카드 요약 내용
		/// </summary>
		[JsonProperty]
		public string summaryKey { get; private set; }

		/// <summary>
		/// 자료 조사 섹션 내용
		/// </summary>
		[JsonProperty]
		public string siteKey { get; private set; }

		/// <summary>
		/// 파워 텍스트
		/// </summary>
		[JsonProperty]
		public string powersKey { get; private set; }

		/// <summary>
		/// 실사 카드의 동맹캐릭터 배열
		/// </summary>
		[JsonProperty]
		public string RelationAllies { get; private set; }

		/// <summary>
		/// 실사 카드의 적대캐릭터 배열
		/// </summary>
		[JsonProperty]
		public string RelationFoes { get; private set; }

		/// <summary>
		/// 실사 카드의 참여작전 배열
		/// </summary>
		[JsonProperty]
		public string RelationActions { get; private set; }

		/// <summary>
		/// 실사 카드의 캐릭터 팀 배열
		/// </summary>
		[JsonProperty]
		public string RelationCharacters { get; private set; }
	}
}
