/*
 * Moves a character using the Rhino trigger presentation. The trigger blink and the Rhino effect
 * start together. The actual move is queued after the trigger's AttackStartTime, and the shot then
 * waits a character swap duration before the optional battle log.
 */
using UnityEngine;

using DG.Tweening;

using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

using IxmeZa;

namespace ZenviRen.DuelScene
{
	public class RhinoMoveCharacterShot : MoveCharacterShotBase
	{
		public RhinoMoveCharacterShot(MoveCharacter exec, Duel duel, Slot from, Slot target)
		{
			var trigger = CardDataRepository.GetTriggerPresentationData("RhinoAlekseiMikhailovichSytsevich_Remake");
			messages.Add(duration, new TriggerStartEffect() 
				{ 
					From = from, 
					Trigger = trigger,
				});

			messages.Add(duration, new RhinoTriggerMessage_Remake()
				{
					From = from,
					Timing = trigger.TriggerTiming,
					Prefab = trigger.TriggerPrefab,
					MoveTargetPosition = target.transform.position
				});

			// This indexer reads the AttackStartTime key, which the trigger data needs to contain.
			duration += trigger.TriggerTiming["AttackStartTime"];

			// Unlike the immediate and trigger shots, no MoveAction is given here.
			messages.Add(duration, new MoveCharacterMessage()
				{
					CardID = exec.CardID,
					StartSlotEnum = exec.StartSlotEnum,
					TargetSlotEnum = exec.TargetSlotEnum,
				});

			duration += PresentationDataRepository.Data.Character.CharacterSwapDuration;

			if (exec.IsMessaging)
				CreateBattleLogMessage(duel, exec.CardID, exec.GetResourceCount);
		}
	} // ZenviRen.DuelScene
}
