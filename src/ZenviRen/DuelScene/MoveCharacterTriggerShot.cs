/*
 * Queues a character move that tweens the character to its target over a duration and ease set by
 * the caller. MoveAction is handed to the MoveCharacterMessage as its movement, and a battle log
 * entry is added when the execution asks for messaging.
 */
using UnityEngine;

using DG.Tweening;
using IxmeZa;

using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class MoveCharacterTriggerShot : MoveCharacterShotBase
	{
		float	moveDuration;
		Ease	moveEase;

		public MoveCharacterTriggerShot(MoveCharacter exec, Duel duel, float moveDuration, Ease moveEase)
		{
			this.moveDuration = moveDuration;
			this.moveEase = moveEase;

			messages.Add(duration, new MoveCharacterMessage()
				{
					CardID = exec.CardID,
					StartSlotEnum = exec.StartSlotEnum,
					TargetSlotEnum = exec.TargetSlotEnum,
					MoveAction = MoveAction,
				});

			if (exec.IsMessaging)
				CreateBattleLogMessage(duel, exec.CardID, exec.GetResourceCount);
		}

		/// <summary>
		/// The constructor never adds moveDuration to duration, so the next scheduled message can
		/// start while this tween is still running.
		/// </summary>
		Tween MoveAction(Character character, Vector3 position)
		{
			var tweener = character.transform.DOMove(position, moveDuration);
			tweener.SetEase(moveEase);
			return tweener;
		}
	} // ZenviRen.DuelScene
}
