using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// An event as the event list shows it: its texts, the event it leads to (LinkTarget: an event
	/// stage group or an event quest group) and its time window; no EndTime leaves it open.
	/// </summary>
	public class EventNewsItem
	{
		public string Title;
		public string Content;
		public string LinkTarget;
		public Timestamp StartTime;
		public Timestamp? EndTime;
	}
}
