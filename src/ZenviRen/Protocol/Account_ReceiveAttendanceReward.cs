/*
 * Request and reply for taking one attendance reward: the request names the reward kind, the
 * reward group and the day's index, and the reply returns the patch of the user's data with the
 * parcel handed out.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Account_ReceiveAttendanceReward
	{
		/// <summary>
		/// 報酬の種類、報酬グループ名、日の番号
		/// </summary>
		public class Arg : IJsonMessage
		{
			public AttendanceRewardType type;
			public string rewardNameKey;
			public int index;
			public Arg(AttendanceRewardType type, string rewardNameKey, int index)
			{
				this.type = type;
				this.rewardNameKey = rewardNameKey;
				this.index = index;
				// Only the group name is asserted; type and index are not checked here.
				Assert.IsNotNull(rewardNameKey, "must not be null: rewardNameKey string");
			}
		}

		/// <summary>
		/// 出席報酬を受け取る: ユーザのリソースの更新データ、配布した物
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentPatch userPatch;
			public ParcelOutput parcel;
			public Ret(DocumentPatch userPatch, ParcelOutput parcel)
			{
				this.userPatch = userPatch;
				this.parcel = parcel;
				// Both reply fields are required here, unlike the extra-exp reply, whose parcel
				// may be null.
				Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
				Assert.IsNotNull(parcel, "must not be null: parcel ParcelOutput");
			}
		}
	}
}
