/*
 * Turns the string Do into spotlight shots on a battlefield dialogue: Show, Hide, or Hold, which
 * shows, adds a hold, then hides.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Cutscene.Take
{
	public class DoSpotlight : TakeBase
	{
		[JsonProperty]
		public string Do;

		[JsonProperty]
		public string Target;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			// Any other dialogue type silently gets no shots at all.
			if (!(dialogue is BattlefieldDialogue))
			{
				return;
			}
			BattlefieldDialogue battlefieldDialogue = (BattlefieldDialogue)dialogue;
			if (Do == "Show")
			{
				controller.AddShot(delegate
				{
					battlefieldDialogue.ShowSpotlight(Target);
				});
			}
			else if (Do == "Hide")
			{
				controller.AddShot(battlefieldDialogue.HideSpotlight);
			}
			else if (Do == "Hold")
			{
				controller.AddShot(delegate
				{
					battlefieldDialogue.ShowSpotlight(Target);
				});
				controller.AddHold();
				controller.AddShot(battlefieldDialogue.HideSpotlight);
			}
			else
			{
				// Matching is case-sensitive, so "show" lands here and only logs a warning without
				// adding a shot.
				Debug.LogWarning(string.Format("{0}는 잘못된 DoSpotlight 동작입니다.", Do));
			}
		}
	}
}
