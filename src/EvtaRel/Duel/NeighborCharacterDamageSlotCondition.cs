/*
 * A slot condition that waits for one specific character, matched by card id and recruit count, to
 * enter its slot. When that character enters, the condition removes itself and deals fixed damage
 * to every stored target.
 */
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvtaRel.Duel
{
	public class NeighborCharacterDamageSlotCondition : SlotCondition 
	{
		[JsonProperty]
		private readonly int mainTargetId;
		[JsonProperty]
		private readonly int mainTargetRecruitCount;
		[JsonProperty]
		private readonly int damage;
		[JsonProperty]
		private readonly List<TargetInfo> targets;
		
		[JsonConstructor]
		public NeighborCharacterDamageSlotCondition(int sourceId, int conditionId, int mainTargetId, int mainTargetRecruitCount, int damage,
			List<TargetInfo> targets) : base(sourceId, conditionId, 1, ConditionType.Normal)
		{
			this.mainTargetId = mainTargetId;
			this.mainTargetRecruitCount = mainTargetRecruitCount;
			this.damage = damage;
			this.targets = targets;
		}
		
		/// <summary>
		/// モンスターが踏んだ場合、自分の周囲にダメージを発生させる
		/// </summary>
		public override List<IExecution> ProcessCharacterEnterSlot(Duel duel, SlotEnum slotEnum)
		{
			List<IExecution> executions = new List<IExecution>();
			
			Slot slot = duel.Battlefield.GetSlot(slotEnum);
			Character character = slot.GetCharacter();

			if (character != null) {
				// 踏んだ場合に発動
				if (character.CardId == mainTargetId) {
					executions.AddRange(SlotConditionFactory.CreateRemoveSlotConditionExecutions(duel, slotEnum, ConditionId));
					
					//　生き残っていて、デッキ内での数が一致するなら攻撃発生
					if (character.GetHp() > 0 && character.RecruitCount == mainTargetRecruitCount) {
						foreach(TargetInfo target in targets) {
							// Each TargetInfo needs a CharacterId, because Value on an empty
							// nullable throws InvalidOperationException.
							executions.AddRange(DuelCalculator.CreateDamageExecutions(
								duel, SourceId, target.CharacterId.Value, damage,
								true, AttackedType.SlotDamage, true));
						}
					}
				}				
			}
			return executions;
		}
		
		public override System.Object Clone()
		{
			// The clone also carries ElapsedTurn, and the targets list is shared with the
			// original, not copied.
			NeighborCharacterDamageSlotCondition clone = new NeighborCharacterDamageSlotCondition(SourceId, ConditionId, mainTargetId, mainTargetRecruitCount, damage, targets);
			clone.ElapsedTurn = ElapsedTurn;
			return clone;
		}
	}
}
