/*
 * Models a bomb trap on a battlefield slot. Each hook returns a list of IExecution objects for the
 * duel to run and does not change the state directly. Placing a bomb on a slot that already yields
 * one removes both bombs. A character in the slot when it is entered takes the stored damage, and
 * the trap is removed. Slot damage removes the trap without harming anyone, while the add, remove
 * and recover hooks each send a trigger execution with the matching status.
 */
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvtaRel.Duel
{
	public class BombTrapCondition : SlotCondition 
	{
		[JsonProperty]
		private readonly int damage;
		
		/// <summary>
		/// The damage value is the fixed amount dealt to a character entering the slot; the base
		/// receives null as its third argument and the Trap condition type.
		/// </summary>
		public BombTrapCondition(int sourceId, int conditionId, int damage) : base(sourceId, conditionId, null, ConditionType.Trap)
		{
			this.damage = damage;			
		}
		
		public override List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
		{
			List<IExecution> executions = new List<IExecution>();
			
			// rpcする
			executions.Add(ConditionFactory.CreateConditionTriggerExecution(
				duel, SourceId, ConditionId, slotEnum, ConditionStatus.Add
			));
			
			// すでに罠がセットされていたら発動
			Slot slot = duel.Battlefield.GetSlot(slotEnum);
			// When the slot yields a bomb, the two traps cancel out: after the Add trigger above
			// come a Remove trigger for this condition, then a direct RemoveSlotCondition for this
			// id, then factory removal of the found trap by its own id.
			BombTrapCondition  trap = slot.GetSlotCondition<BombTrapCondition >();
			if (trap != null) {
				executions.AddRange(ProcessRemoveCondition(duel, slotEnum));
				executions.Add(new RemoveSlotCondition(slotEnum, ConditionId));
				executions.AddRange(SlotConditionFactory.CreateRemoveSlotConditionExecutions(duel, slotEnum, trap.ConditionId));
			}
			
			return executions;
		}

		/// <summary>
		/// 自分が踏んだ時に効果発動
		/// </summary>
		public override List<IExecution> ProcessCharacterEnterSlot(Duel duel, SlotEnum slotEnum)
		{
			List<IExecution> executions = new List<IExecution>();
			Slot slot = duel.Battlefield.GetSlot(slotEnum);
			Character character = slot.GetCharacter();
			
			// With no character in the slot nothing is returned; otherwise the removal executions
			// are listed before the damage executions.
			if (character != null) {
				// スーロットの状態を削除
				executions.AddRange(SlotConditionFactory.CreateRemoveSlotConditionExecutions(duel, slotEnum, ConditionId));
				// ダメージを与える
				executions.AddRange(DuelCalculator.CreateDamageExecutions(
                    duel, SourceId, character.CardId, damage,
                    true, AttackedType.SlotDamage, true)
				);
			}
			return executions;
		}
		
		/// <summary>
		/// tile specificダメージを与えたら効果発動
		/// </summary>
		public override List<IExecution> ProcessSlotDamage(Duel duel, SlotEnum slotEnum)
		{
			// Slot damage only removes the trap; no character is damaged on this path.
			List<IExecution> executions = new List<IExecution>();
			
			// スーロットの状態を削除
			executions.AddRange(SlotConditionFactory.CreateRemoveSlotConditionExecutions(duel, slotEnum, ConditionId));
			return executions;
		}
		
		public override List<IExecution> ProcessRemoveCondition(Duel duel, SlotEnum slotEnum)
		{
			List<IExecution> executions = new List<IExecution>();
			
			// rpcする
			executions.Add(ConditionFactory.CreateConditionTriggerExecution(
				duel, SourceId, ConditionId, slotEnum, ConditionStatus.Remove
			));
			return executions;
		}
		
		public override List<IExecution> ProcessRecoverCondition(Duel duel, SlotEnum slotEnum)
		{
			// This is the same Add trigger as ProcessAddCondition, but it does not check for
			// another bomb in the slot.
			List<IExecution> executions = new List<IExecution>();
			
			// 罠の場合はrpcする
			executions.Add(ConditionFactory.CreateConditionTriggerExecution(
				duel, SourceId, ConditionId, slotEnum, ConditionStatus.Add
			));
			return executions;
		}
		
		public override System.Object Clone()
		{
			// The clone is built from the three constructor values only.
			BombTrapCondition clone = new BombTrapCondition(SourceId, ConditionId, damage);
			return clone;
		}
	}
}
