/*
 * Queues a character move that teleports the character instead of animating it. A single
 * MoveCharacterMessage at the current time carries MoveImmediatelyAction as its movement, and a
 * battle log entry is added only when the execution asks for messaging.
 */
using UnityEngine;

using DG.Tweening;
using IxmeZa;

using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class MoveCharacterImmediatelyShot : MoveCharacterShotBase
	{
		public MoveCharacterImmediatelyShot(MoveCharacter exec, Duel duel)
		{
			messages.Add(duration, new MoveCharacterMessage()
				{
					CardID = exec.CardID,
					StartSlotEnum = exec.StartSlotEnum,
					TargetSlotEnum = exec.TargetSlotEnum,
					MoveAction = MoveImmediatelyAction,
				});

			if (exec.IsMessaging)
				CreateBattleLogMessage(duel, exec.CardID, exec.GetResourceCount);
		}

		/// <summary>
		/// The sequence holds nothing but one callback, so it has no length and the position jumps
		/// when it plays. Because the constructor adds no time to duration, whatever follows this
		/// shot starts at the same moment.
		/// </summary>
		Tween MoveImmediatelyAction(Character character, Vector3 position)
		{
			Sequence seq = DOTween.Sequence();

			seq.AppendCallbackFix(() =>
				{
					character.transform.position = position;
				});

			return seq;
		}
	} // ZenviRen.DuelScene
}
