using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// The user's trial ladder: its opponents (a JSON array of TrialOpponent) and the day the
	/// ladder was last reset.
	/// </summary>
	public class TrialRow
	{
		public string opponentDecks;
		public EpochDate<EpochDateBorder.BorderTrial> resetDate;
	}
}
