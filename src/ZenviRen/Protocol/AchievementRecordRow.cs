using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// One achievement counter.
	/// </summary>
	public class AchievementRecordRow
	{
		public AchievementRecordType name;
		public long value;
	}
}
