/*
 * Moves a character with the SpeedMoveCharacter trigger presentation. The origin slot blinks, a
 * start prefab and a speedline prefab play at their configured times, the move is queued at
 * MoveStartTime, and a character swap duration is added before the optional battle log.
 */
using UnityEngine;

using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class SpeedMoveCharacterShot : MoveCharacterShotBase
	{
		public SpeedMoveCharacterShot(MoveCharacter exec, Duel duel, Slot from, Slot target)
		{
			var trigger = CardDataRepository.GetTriggerPresentationData("SpeedMoveCharacter");
			var timing = trigger.TriggerTiming;
			var prefab = trigger.TriggerPrefab;

			TriggerMessage.PlayBlink(messages, duration, trigger, from, null, TargetBlinkType.Hit);

			// The timing value is passed as given, not added to duration, unlike the blink and the
			// move.
			TriggerMessage.PlayPrefab(
					messages, 
					timing["EffectStartTime"], 
					from, 
					prefab["Start"],
					
					(obj) => 
					{
						// The spawned start effect takes its main texture from the moving
						// character, using the billboard target.
						MainTextureTargetContainer.Apply(obj, from.Character, "billboard");
					});

			TriggerMessage.PlayPrefab(
					messages, 
					timing["SpeedlineStartTime"], 
					from, 
					prefab["Speedline"],
					
					(obj) => 
					{
						// Positions are read when the prefab spawns, and the speedline is rotated
						// to point from the origin slot toward the target slot.
						Vector3 fromPos = from.transform.position;
						Vector3 targetPos = target.transform.position;

						var rotator = obj.GetComponent<EffectRotationHelper>();
						rotator.Process(fromPos, targetPos);
					});

			// The move starts MoveStartTime after the current duration, and CharacterSwapDuration
			// is added after it so that later shots wait for the swap.
			duration += timing["MoveStartTime"];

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
