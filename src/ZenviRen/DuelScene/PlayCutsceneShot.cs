/*
 * Plays a cutscene within the normal shot timeline. Nothing happens at construction; Build
 * interrupts the scheduler and queues the cutscene message at the current duration, and the
 * cutscene's completion ends the interrupt.
 */
using System;
using EvtaRel;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class PlayCutsceneShot : PresentationShotBase
	{
		Func<float> buildFunc;
		
		public PlayCutsceneShot(CutsceneType type, string dialogueKey, string jsonString, params string[] parameters)
		{
			// Every call to the lambda begins another interrupt and queues another message, so
			// Build is expected to run once per shot.
			buildFunc = () =>
			{ 
				Scheduler.BeginInterrupt();
				messages.Add(duration, new PlayCutsceneMessage()
					{
						Type = type,
						DialogueKey = dialogueKey,
						JsonString = jsonString,
						Parameters = parameters,
						OnComplete = Scheduler.EndInterrupt,
					});
                return duration;
			};
		}

		public override float Build()
		{
			return buildFunc();
		}
	}
}
