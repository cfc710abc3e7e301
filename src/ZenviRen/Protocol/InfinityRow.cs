using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// The user's infinity run: the day of the run, whether it is going on or over, and which
	/// chapters the user has ever played.
	/// </summary>
	public class InfinityRow
	{
		public EpochDate<EpochDateBorder.BorderInfinity> date;
		public bool isPlaying;
		public bool isFinished;
		public bool chapter0Played;
		public bool chapter1Played;
	}
}
