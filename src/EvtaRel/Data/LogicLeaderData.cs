using Newtonsoft.Json;

namespace EvtaRel.Data
{
	public class LogicLeaderData
	{
		/// <summary>
		/// With no parameterless constructor here, Newtonsoft uses this single constructor and
		/// matches JSON keys to parameter names. The values are stored unchanged, and
		/// leaderSkillUsable defaults to false when its key is missing.
		/// </summary>
		public LogicLeaderData(string name, string leaderValue1, string leaderValue2, string leaderValue3, bool leaderSkillUsable)
		{
			this.Name = name;
			this.LeaderValue1 = leaderValue1;
			this.LeaderValue2 = leaderValue2;
			this.LeaderValue3 = leaderValue3;
			this.LeaderSkillUsable = leaderSkillUsable;
		}

		/// <summary>
		/// 카드 이름. EnumImpl<CardName>과 값이 일치해야 한다.
		/// </summary>
		[JsonProperty]
		public string Name { get; private set; }

		/// <summary>
		/// 리더카드 능력치1 (코드)
		/// </summary>
		[JsonProperty]
		public string LeaderValue1 { get; private set; }

		/// <summary>
		/// 리더카드 능력치2 (코드)
		/// </summary>
		[JsonProperty]
		public string LeaderValue2 { get; private set; }

		/// <summary>
		/// 리더카드 능력치3 (코드)
		/// </summary>
		[JsonProperty]
		public string LeaderValue3 { get; private set; }

		/// <summary>
		/// 사용 여부
		/// </summary>
		[JsonProperty]
		public bool LeaderSkillUsable { get; private set; }
	}
}
