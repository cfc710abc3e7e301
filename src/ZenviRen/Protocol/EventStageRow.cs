namespace ZenviRen.Protocol
{
	/// <summary>
	/// An event stage's plays: how many times it was cleared, the entrance tickets used included.
	/// </summary>
	public class EventStageRow
	{
		public int clearCount;
	}
}
