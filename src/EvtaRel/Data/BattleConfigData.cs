using Newtonsoft.Json;
using EvtaRel.Duel;

namespace EvtaRel.Data
{
	/// <summary>
	/// Battle rule switches. Built in code, only EnableTrigger starts true and every other flag
	/// starts false.
	/// </summary>
	public class BattleConfigData
	{
		public BattleConfigData()
		{
			EnableTrigger = true;
		}

		/// <summary>
		/// Newtonsoft builds loaded data through this constructor, so any key absent from the JSON
		/// arrives as false or as the enum's default value. A config missing "enableTrigger"
		/// therefore has triggers off, unlike the parameterless constructor.
		/// </summary>
		[JsonConstructor]
		public BattleConfigData(bool enableUseFragmentTable, bool enableTrigger, bool disableCosmicCenterLock
							  , bool enableCosmicVertices, bool advantagePostPlayer, bool exhaustNotReduceStat
							  , bool exhaustCanCounterAttack, bool synergyNotApplyOnAI, SlotMachineDuel.RuleType slotMachineRuleType)
		{
			EnableUseFragmentTable = enableUseFragmentTable;
			EnableTrigger = enableTrigger;
			AdvantagePostPlayer = advantagePostPlayer;
			ExhaustNotReduceStat = exhaustNotReduceStat;
			ExhaustCanCounterAttack = exhaustCanCounterAttack;
			SynergyNotApplyOnAI = synergyNotApplyOnAI;
			// SlotMachineRuleType is read and written as the enum member name, so renaming a
			// member breaks existing data.
			SlotMachineRuleType = slotMachineRuleType;
		}

		/// <summary>
		/// Deck에 Fragment 포함여부 결정
		/// </summary>
		[JsonProperty]
		public bool EnableUseFragmentTable { get; set; }

		/// <summary>
		/// 트리거 사용패 사용 여부
		/// </summary>
		[JsonProperty]
		public bool EnableTrigger { get; set; }

		/// <summary>
		/// 선 공격권 플레이어에게 할당여부
		/// </summary>
		[JsonProperty]
		public bool AdvantagePostPlayer { get; set; }

		/// <summary>
		/// 소모 공격 공격력 감소 제거
		/// </summary>
		[JsonProperty]
		public bool ExhaustNotReduceStat { get; set; }

		/// <summary>
		/// 소모 상태에서도 반격 가능 여부
		/// </summary>
		[JsonProperty]
		public bool ExhaustCanCounterAttack { get; set; }

		/// <summary>
		/// AI가 용병 직접사용시 시너지 적용 금지하는 여부
		/// </summary>
		[JsonProperty]
		public bool SynergyNotApplyOnAI { get; set; }

		/// <summary>
		/// 인과율 머신 룰 타입.
		/// </summary>
		[JsonProperty]
		[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		public SlotMachineDuel.RuleType SlotMachineRuleType { get; set; }
	}
}
