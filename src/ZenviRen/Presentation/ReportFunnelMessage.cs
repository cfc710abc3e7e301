/*
 * Message whose only payload is one funnel info string.
 */
namespace ZenviRen.Presentation
{
	public class ReportFunnelMessage : PresentationMessageBase
	{
		public string FunnelInfo;
	}
}
