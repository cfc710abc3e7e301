using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// When the user last played each ranked mode.
	/// </summary>
	public class LastPlayTimeRow
	{
		public Timestamp? arena;
		public Timestamp? labArena;
	}
}
