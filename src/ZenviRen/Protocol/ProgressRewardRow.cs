namespace ZenviRen.Protocol
{
	/// <summary>
	/// Progress towards a reward ladder and the last step rewarded.
	/// </summary>
	public class ProgressRewardRow
	{
		public int progress;
		public int lastReward;
	}
}
