/*
 * Shows the infinity reward popup for a stage, holds it for two seconds, then closes it. For
 * example, starting at 0 it opens at 0 and closes at 2.
 */
using UnityEngine;

namespace ZenviRen.DuelScene
{
	internal class OpenInfinityRewardPopupShot : Presentation.PresentationShotBase
	{
		public OpenInfinityRewardPopupShot(int stageId)
		{
			messages.Add(duration, new Presentation.OpenInfinityRewardPopupMessage() { StageId = stageId });

			duration += 2.0f;

			messages.Add(duration, new Presentation.CloseInfinityRewardPopupMessage());
		}
	}
}
