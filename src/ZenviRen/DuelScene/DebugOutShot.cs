/*
 * Posts one debug-output message carrying the given string at the shot's current time, without
 * adding duration.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Presentation;

	internal class DebugOutShot : PresentationShotBase
	{
		public DebugOutShot(string debugString)
		{
			DebugOutMessage debugOutMessage = 
				new DebugOutMessage
				{
					DebugString = debugString,
				};
			this.messages.Add(duration, debugOutMessage);
		}
	}
}
