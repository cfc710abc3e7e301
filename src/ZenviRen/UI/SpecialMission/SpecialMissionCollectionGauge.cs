/*
 * Shows progress toward one collection reward as a gauge, the reward's icon and amount, and a
 * claim button. SetData stores the key and chapter used by the request and picks display states
 * from the gauge value. Tapping the reward dispatches a RequestReward with those values. A loading
 * flag ignores further taps until the next SetData clears it.
 */
using System;
using ZenviRen.Data;
using ZenviRen.Protocol;
using RewardData = ZenviRen.Data.RewardData;
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.SpecialMission
{
	public class SpecialMissionCollectionGauge : MVUIPartBehaviour
	{
		[SerializeField] private CollectionType collectionType;

		[SceneObject("./Gauge")] private StatusSelector gaugeSelector = null;
		[SceneObject("./Gauge")] private MVProgressBar progressBar = null;

		[SceneObject("./RewardItem")] private StatusSelector rewardSelector = null;
		[SceneObject("./RewardItem/Background")] private Button rewardButton = null;

		[SceneObject("./RewardIcon")] private RewardIcon rewardIcon = null;
		[SceneObject("./Text_Amount")] private Text amountText = null;

		/// <summary>
		/// The enum names double as reward selector state strings through ToString.
		/// </summary>
		public enum RewardState
		{
			Received,
			Current,
			Locked,
		}

		private string key;
		private int chapterIndex;

		/// <summary>
		/// Set on the first tap and cleared only by SetData, so at most one request is sent per
		/// data refresh.
		/// </summary>
		private bool isLoading = false;

		protected override void Awake()
		{
			base.Awake();

			rewardButton.onClick.AddListener(() =>
			{
				if (isLoading)
				{
					return;
				}
				isLoading = true;

				new RequestReward
				{
					CollectionType = collectionType,
					Key = key,
					ChapterIndex = chapterIndex,
				}.Dispatch();
				SoundModule.PlayUISound(UISound.Confirm, rewardButton);
			});
		}

		public void SetData(
			string key_,
			int chapterIndex_,
			float gaugeValue,
			RewardData rewardData,
			RewardState rewardState,
			string rewardImage)
		{
			key = key_;
			chapterIndex = chapterIndex_;
			isLoading = false;

			string gaugeState = string.Empty;
			string rewardItemState = string.Empty;

			// An exact comparison with zero picks the blank state. For example, 0.5 shows
			// progress, and the reward stays Locked even when rewardState is Received.
			if (gaugeValue == 0f)
			{
				gaugeState = "Blank";
				rewardItemState = RewardState.Locked.ToString();
			}
			else if (gaugeValue < 1f)
			{
				gaugeState = "Progress";
				rewardItemState = RewardState.Locked.ToString();
			}
			else if (gaugeValue >= 1f)
			{
				gaugeState = "Complete";
				rewardItemState = rewardState.ToString();
			}

			gaugeSelector.Set(gaugeState);
			progressBar.Value = gaugeValue;

			rewardSelector.Set(rewardItemState);
			// Only the first basic reward's type, name and count are shown.
			rewardIcon.SetData(rewardData.BasicRewardType1, rewardData.BasicRewardName1);

			amountText.CheckDefaultFont().text = rewardData.BasicRewardCount1.ToString();
		}

		public class RequestReward : MessageBase
		{
			public CollectionType CollectionType;
			public string Key;
			public int ChapterIndex;
		}
	}
}
