/*
 * Holds a PVP season's key and phase with optional start and end times; the constructor copies all
 * four arguments as given.
 */
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// シーズン情報
	/// </summary>
	public class PVPSeason
	{
		public string seasonKey;
		public SeasonPhase phase;
		public Timestamp? startTime;
		public Timestamp? endTime;
		public PVPSeason(string seasonKey, SeasonPhase phase, Timestamp? startTime, Timestamp? endTime)
		{
			this.seasonKey = seasonKey;
			this.phase = phase;
			this.startTime = startTime;
			this.endTime = endTime;
		}
	}
}
