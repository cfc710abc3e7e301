/*
 * Plays a cutscene the moment the shot is constructed, not when it is scheduled. The scheduler is
 * interrupted until the cutscene's OnComplete ends the interrupt, and Build only reports duration
 * without queuing anything.
 */
using System;
using EvtaRel;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class PlayCutsceneNowShot : PresentationShotBase
	{
		Func<float> buildFunc;
		
		public PlayCutsceneNowShot(CutsceneType type, string jsonString, params string[] parameters)
		{
			// BeginInterrupt must be paired with EndInterrupt. Here the cutscene's completion
			// callback supplies that pairing.
			Scheduler.BeginInterrupt();
			new PlayCutsceneMessage()
				{
					Type = type,
					JsonString = jsonString,
					Parameters = parameters,
					OnComplete = Scheduler.EndInterrupt,
				}
				.Dispatch(null);

			buildFunc = () =>
			{ 
				return duration; 
			};
		}

		public override float Build()
		{
			return buildFunc();
		}
	}
}
