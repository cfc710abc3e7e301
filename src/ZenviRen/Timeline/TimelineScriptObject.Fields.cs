using ZenviRen.Presentation;

namespace ZenviRen.Timeline
{
	public partial class TimelineScriptObject
	{
		/// <summary>
		/// The owner's helper, set by Initialize.
		/// </summary>
		public PlayableDirectorHelper Helper { get; set; }
	}
}
