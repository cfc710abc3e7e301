/*
 * Plays a generic hit effect on the target slots. The targets blink at the start, a
 * SimpleMagicMessage follows 0.6 seconds later, and the hit delay of 1.0 brings the total to 1.6
 * seconds.
 */
using System.Collections.Generic;

using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class PlayCharacterHitEffectShot : PresentationShotBase
	{
		public PlayCharacterHitEffectShot(List<Slot> targets)
		{
			var trigger = new TriggerPresentationData(string.Empty);

			messages.Add(duration, new TriggerStartEffect()
				{
					Trigger = trigger,
					HitBlinkList = targets,
				});

			duration += 0.6f;

			float hitDelay = 1.0f;
			var magicMessage = new TriggerShotModule.SimpleMagicMessage()
				{
					Targets = targets,
					Trigger = trigger,
					HitDelay = hitDelay,
				};
			messages.Add(duration, magicMessage);

			// The shot's length includes the hit delay, so later shots wait until the hit has
			// landed.
			duration += hitDelay;
		}
	}
}
