/*
 * Maps an effect name to its hide message and posts it, adding no duration.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Presentation;
	using UnityEngine;

	internal class HideEffectShot : PresentationShotBase
	{
		public HideEffectShot(string effectName)
		{
			PresentationMessageBase message = null;
			
			switch (effectName)
			{
				case "SpikeBreakdown":
					message = new HideSpikeBreakdownMessage();
					break;
				case "FlameBattlefield":
					message = new HideFlameBattlefieldMessage();
					break;
				case "FrozenBattlefield":
					message = new HideFrozenBattlefieldMesage();
					break;
				case "ShowLokiNoiseToCenter":
					message = new HideLokiNoiseToCenterMesage();
					break;

				// An unknown name only logs an error; names must match exactly, including case.
				default:
					Debug.LogError("HideEffectShot - 존재하지 않는 이펙트 이름입니다.");
					break;
			}
			
			this.messages.Add(this.duration, message);
		}
	}
}
