/*
 * Holds one reward group for the result list: its zero-based position and its rewards.
 */
using System.Collections.Generic;

namespace ZenviRen.UI.SpecialMission
{
	public class InstantCompleteScrollData : IScrollItemData
	{
		public List<MailRewardData> RewardDataList { get; set; }

		public int Index;
	}
}
