/*
 * Declares the simple magic trigger message, adding one float, HitDelay.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	internal partial class TriggerShotModule
	{
		#region DuelTriggerMessages

		public class SimpleMagicMessage : TriggerPresentationMessageBase
		{
			public float HitDelay;
		}

		#endregion
	}
}
