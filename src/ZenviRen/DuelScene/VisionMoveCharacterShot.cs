/*
 * Moves a character with the VisionMove trigger: it bounces up, slides across in XZ, then drops
 * back down. The trigger's timing and easing tables are kept in fields because VisionMoveAction
 * reads them later when the move plays. The constructor's added duration must match the tween's
 * length so that following shots start after the landing.
 */
using UnityEngine;
using System.Collections.Generic;

using DG.Tweening;

using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using IxmeZa;

using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class VisionMoveCharacterShot : MoveCharacterShotBase
	{
		Dictionary<string, float>	timing;
		Dictionary<string, Ease>	easing;

		public VisionMoveCharacterShot(MoveCharacter exec, Duel duel, Slot from, Slot targetSlot, Slot interSlot)
		{
			var trigger = CardDataRepository.GetTriggerPresentationData("VisionMove");
			timing = trigger.TriggerTiming;
			easing = trigger.TriggerEasing;

			//----------------------------------
			// Blink 효과발동 카드
			messages.Add(duration, new TriggerStartEffect()
				{
					From = from,
					Trigger = trigger,
				});

			//------------------------
			// 트리거 이펙트 재생
			//
			messages.Add(duration, new VisionMoveTriggerMessage()
				{
					From = from,
					Trigger = trigger,
					InterSlot = interSlot,
					TargetSlot = targetSlot,
				});

			// The move message is queued MoveStartTime after the blink and trigger effect begin.
			duration += timing["MoveStartTime"];
			messages.Add(duration, new MoveCharacterMessage()
				{
					CardID = exec.CardID,
					StartSlotEnum = exec.StartSlotEnum,
					TargetSlotEnum = exec.TargetSlotEnum,
					MoveAction = VisionMoveAction,
				});

			// 튀어 오르는 시간포함
			duration += timing["FloatingDuration"] + timing["FloatingHoldDelay"];

			// 이동 시간.
			duration += timing["MoveDuration"] + timing["ReturnDuration"];

			if (exec.IsMessaging)
				CreateBattleLogMessage(duel, exec.CardID, exec.GetResourceCount);
		}

		//--------------------------------------------------------------
		// 이동 연출
		//
		public Tween VisionMoveAction(Character character, Vector3 position)
		{
			// 먼저 튀어 오르자.
			Sequence seq = DOTween.Sequence();
			// Only X and Z are tweened, so the bounce callbacks can control height independently.
			Vector2 targetXZ = new Vector2(position.x, position.z);

			seq.AppendCallbackFix(() => 
				{
					// The bounce runs from a callback, so the sequence does not wait for it; the
					// interval that follows provides the float and hold time.
					character.BounceUp(timing["FloatingDuration"], timing["FloatingDistance"], easing["FloatingEase"]);
				});

			seq.AppendIntervalFix(timing["FloatingDuration"] + timing["FloatingHoldDelay"]);

			seq.Append(character.transform.DOMoveXZ(targetXZ, timing["MoveDuration"]).SetEase(easing["MoveEasing"]));
			
			seq.AppendCallbackFix(() =>
				{
					// Negating FloatingDistance brings the character back down by the amount it
					// rose.
					character.BounceUp(timing["ReturnDuration"], -timing["FloatingDistance"], easing["ReturnEase"]);
				});
				
			seq.AppendIntervalFix(timing["ReturnDuration"]);

			return seq;
		}
	}
} // ZenviRen.DuelScene
