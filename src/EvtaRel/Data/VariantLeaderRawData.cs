using Newtonsoft.Json;

namespace EvtaRel.Data
{
	/// <summary>
	/// Forge 건설물 카드, Collaboration 지원 카드를 리더로 사용하는 덱으로 게임을 시작하기 위한 기획된 데이터.
	/// PersonalInformationData.deckInfoList를 대신해서 사용된다.
	/// 
	/// 일반적인 PersonalInformationData.deckInfoList에서는 덱 이름(EnumImpl<PersonalInformationData.DeckInfoName>)을 사용해서 서버에 타입 검증을 하기 위하여
	/// deckInfoList.LeaderCard(CardInfo)에 카드 이름을 CardName에 미리 정의된 문자열(순서 포함)을 기반으로 직렬화한다.
	/// 그리고 서버에서 치트를 방지하기 위하여 Date(ticks).Now + Guid를 이용한 cardServerCode를 생성해서 카드 데이터에 포함시킨다.
	/// 
	/// 이 Class는 이런 규칙을 벗어난 데이터를 사용하기 위해 만들어졌다.
	/// - 존재하지 않는 이름을 사용한다. 단 존재하지 않는 카드 이름은 originalLeader가 있어야한다.
	/// - cardServerCode 제작을 건너뛴다. 검증을 건너뛰기 때문에 위조 여부를 체크하지 않는다.
	/// </summary>
	public class VariantLeaderRawData
	{
		/// <summary>
		/// Both properties are filled through their private setters because they carry
		/// [JsonProperty]. OriginalLeader stays null when the data leaves it out.
		/// </summary>
		public VariantLeaderRawData()
		{
		}

		/// <summary>
		/// 데이터 안에 기획된 이름. 변경된 될 수 있는 이름.
		/// </summary>
		[JsonProperty]
		public string Name { get; private set; }

		/// <summary>
		/// 변경되기 전 원본 카드 이름. 존재하지 않는 값을 쓸 때만 넣자.
		/// </summary>
		[JsonProperty]
		public string OriginalLeader { get; private set; }
	}
}
