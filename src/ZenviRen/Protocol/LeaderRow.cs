using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// A leader the user owns.
	/// </summary>
	public class LeaderRow
	{
		public LeaderName leaderName;
	}
}
