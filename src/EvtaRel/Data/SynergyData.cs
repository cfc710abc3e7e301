using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvtaRel.Data
{
	public class SynergyData
	{
		/// <summary>
		/// Character is not a constructor parameter, so Newtonsoft sets it through its private
		/// setter after construction, and it stays null when absent. CardNameList is not read from
		/// this data; SynergyTable.InitializeSynergyTable builds it.
		/// </summary>
		[JsonConstructor]
		public SynergyData(string name, string displayNameKey, string emblem, int statBonus, string collectionTeam, string collectionMinion)
		{
			this.Name = name;
			this.DisplayNameKey = displayNameKey;
			this.Emblem = emblem;
			this.StatBonus = statBonus;
			this.CollectionTeam = collectionTeam;
			this.CollectionMinion = collectionMinion;
		}

		/// <summary>
		/// 고유 식별자
		/// </summary>
		[JsonProperty]
		public string Name { get; private set; }

		/// <summary>
		/// 시너지 이름 키
		/// </summary>
		[JsonProperty]
		public string DisplayNameKey { get; private set; }

		/// <summary>
		/// 시너지 이미지 파일명
		/// </summary>
		[JsonProperty]
		public string Emblem { get; private set; }

		/// <summary>
		/// 시너지 스탯 보너스
		/// </summary>
		[JsonProperty]
		public int StatBonus { get; private set; }

		/// <summary>
		/// CollectionTeam 컬렉션 명
		/// </summary>
		[JsonProperty]
		public string CollectionTeam { get; private set; }

		/// <summary>
		/// CollectionMinion 컬렉션 명
		/// </summary>
		[JsonProperty]
		public string CollectionMinion { get; private set; }

		/// <summary>
		/// 스토리모드에서만 사용. 캐릭터 지정.
		/// </summary>
		[JsonProperty]
		public string Character { get; private set; }

		/// <summary>
		/// 시너지 대상 카드 이름 목록
		/// </summary>
		public List<string> CardNameList;
	}
}
