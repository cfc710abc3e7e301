/*
 * Turns Do into a shot that shows an arrow from From to To, or hides it, on a battlefield
 * dialogue, and marks the take as not skippable.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Cutscene.Take
{
	public class DoTargetingArrow : TakeBase
	{
		[JsonProperty]
		public string Do;

		[JsonProperty]
		public string From;

		[JsonProperty]
		public string To;

		/// <summary>
		/// Passed to ShowTargetingArrow, and true when the JSON omits it.
		/// </summary>
		[JsonProperty]
		public bool overrideSorting = true;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			if (!(dialogue is BattlefieldDialogue))
			{
				return;
			}
			BattlefieldDialogue battlefieldDialogue = (BattlefieldDialogue)dialogue;
			if (Do == "Show")
			{
				controller.AddShot(delegate
				{
					battlefieldDialogue.ShowTargetingArrow(From, To, overrideSorting);
				});
			}
			else if (Do == "Hide")
			{
				controller.AddShot(battlefieldDialogue.HideTargetingArrow);
			}
			else
			{
				// Unrecognized or differently cased values only log a warning and add no shot.
				Debug.LogWarning(string.Format("{0}는 잘못된 DoTargetingArrow 동작입니다.", Do));
			}
		}

		public override bool IsSkippable()
		{
			return false;
		}
	}
}
