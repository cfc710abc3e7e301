/*
 * A scroll-list row for one event stage. SetData takes an EventStageScrollData and stores its
 * stage and clear count. It then fills the card, texts, playable counter, the selector state and
 * the start-button mark, and finally calls SetRewardList. Awake wires the start button to one of
 * two actions: if the stage is still available for the stored clear count, it dispatches
 * SelectEventStage; otherwise, if the stage is purchasable, it opens a gold ticket-purchase popup.
 * Awake also caches the reward slots once, so SetData relies on Awake having run.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.ReddotIndicator;
using ZenviRen.Sound;
using static ZenviRen.UI.Modal.ModalModule;
using ZenviRen.UI.StateSelector;
using EvtaRel;
using Melvezo;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
	public class EventStageScrollItem : ScrollItem
	{
		/// <summary>
		/// Sent when a stage is started; this class sets only StageDataID, so UseEntranceTicket
		/// keeps its default false.
		/// </summary>
		public class SelectEventStage : MessageBase
		{
			public int StageDataID;
			public bool UseEntranceTicket;
		}

		/// <summary>
		/// "./" binds the selector to this row's own object; the states used here are "Locked",
		/// "ToClear" and "Cleared".
		/// </summary>
		[SceneObject("./")]
		StateSelector_V3 selector;
		[SceneObject("./CARD_Leader")]
		CardView cardView;
		[SceneObject("./Text_Title")]
		Text titleText;
		[SceneObject("./Text_Comment")]
		Text commentText;
		[SceneObject("./StageNumberText")]
		Text stageNumberText;
		[SceneObject("./RewardsItemGroup")]
		Transform rewardGroup;
		[SceneObject("./Text_PlayableCount")]
		Text playableCountText;
		[SceneObject("./StartButton")]
		Button startButton;
		/// <summary>
		/// Bound to the same object as startButton; it drives the start button's new-mark state
		/// rather than the click.
		/// </summary>
		[SceneObject("./StartButton")]
		StatusSelector startButtonSelector;

		EventModeStageData stageData;
		/// <summary>
		/// Clear count copied from the scroll data; it is compared against the stage limits in
		/// IsAvailable and in the playable-count text.
		/// </summary>
		int cleaerCount;

		public class RewardItem
		{
			public GameObject Root;
			public RewardIcon RewardIcon;
			public Text CountText;
		}

		List<RewardItem> rewardItemList;

		protected override void Awake()
		{
			base.Awake();

			startButton.onClick.AddListener(() =>
			{
				SoundModule.PlayUISound(UISound.Click, startButton.gameObject);
				// Reads stageData and cleaerCount from the last SetData call, so a click shows the
				// state of the row as last bound.
				if (stageData.IsAvailable(cleaerCount))
				{ 
					// Kept as a delegate so the same dispatch runs now and can be replayed from
					// the history entry named "Popup2".
					Action action = delegate
					{ 
						var selectStageMessage = new SelectEventStage
						{
							StageDataID = stageData.ID,
						};
						selectStageMessage.Dispatch();
					};

					action();
					new MVStateModule.AddHistory { Name = "Popup2", Action = action}.Dispatch();
				} else if (stageData.IsPurchasable())
				{
					// The key is the entrance ticket's text plus "Price"; for example, a ticket
					// value Foo reads "FooPrice". If the key is absent, nothing is dispatched.
					var enoughStamina = DB.CommonConstants.TryGetValue($"{stageData.EntranceTicket}Price", out int cost);

					if (enoughStamina)
					{
						SoundModule.PlayUISound(UISound.Click, startButton.gameObject);
						new OpenStageTicketPurchasePopup()
						{
							StageID = stageData.ID,
							MoneyType = MoneyType.Gold,
							Price = cost,
						}.Dispatch();
					}
				}
			});

			rewardItemList = new List<RewardItem>();
			// Each slot child is expected to hold a RewardIcon and a child named "Text" with a
			// Text component.
			for (int i = 0; i < rewardGroup.childCount; ++i)
			{
				rewardItemList.Add(new RewardItem
				{
					Root = rewardGroup.GetChild(i).gameObject,
					RewardIcon = rewardGroup.GetChild(i).GetComponentInChildren<RewardIcon>(),
					CountText = rewardGroup.GetChild(i).FindChildByName("Text").GetComponent<Text>(),
				});
			}
		}

		public override void SetData(IScrollItemData scrollData)
		{
			// The data must be an EventStageScrollData; any other type yields null here.
			var scrollItemData = (scrollData as EventStageScrollData);
			stageData = scrollItemData.StageData;
			cleaerCount = scrollItemData.ClearCount;

			var card = CardDataRepository.GetCardData(scrollItemData.CardName);
			cardView.Set(card);

			TextTranslatorEx.SetTextTranslator(titleText, stageData.TitleKey);
			TextTranslatorEx.SetTextTranslator(commentText, stageData.CommentKey);

			FontManager.CheckDefaultFont(stageNumberText).text = $"{stageData.Number}";

			// Remaining plays are clamped at zero. Example: MaxClearCount 3 with 1 clear shows
			// "2/3", and with 5 clears shows "0/3".
			FontManager.CheckDefaultFont(playableCountText).text = $"{Mathf.Max(0, stageData.MaxClearCount - cleaerCount)}/{stageData.MaxClearCount}";

			// A stage that is not yet cleared shows as locked with no mark, and its interactable
			// flag is left as it was.
			if (stageData.ClearData.State == StageState.NotCleared)
			{
				selector.Set("Locked");
				startButtonSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);
			}
			else
			{
				var remainCount = stageData.IsAvailable(cleaerCount);
				if (remainCount)
				{
					selector.Set("ToClear");
					this.startButton.interactable = true;
				}
				else
				{
					selector.Set("Cleared");
					// With no plays left, the button stays clickable only when a ticket can be
					// bought.
					this.startButton.interactable = stageData.IsPurchasable();
				}

				// Non-daily stages show the mark whenever plays remain; daily stages take the mark
				// from the red-dot module's DailyStage status instead.
				if (scrollItemData.IsDailyStage == false)
				{
					startButtonSelector.Set(remainCount ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
				}
				else
				{
					var module = GameSystem.FindModule<ReddotIndicatorModule>();
					var remain = module.GetContentStatus(IndicatorData.DailyStage);
					startButtonSelector.Set(!remain ? ReddotIndicatorModule.NEW_MARK_OFF : ReddotIndicatorModule.NEW_MARK_ON);
				}
			}

			SetRewardList();
		}

		private void SetRewardList()
		{
			// A missing reward, or one that is not a RewardData, falls back to an empty
			// RewardData, so every slot is hidden.
			var rewardData = RewardDataRepository.GetRewardData(stageData.RepeatWinReward) as RewardData ?? new RewardData();
			var productList = rewardData.ToAvailableList();
			// Slots past the product count are hidden, and products past the slot count are not
			// shown. Example: 4 slots with 2 products show slots 0 and 1 and hide slots 2 and 3.
			for (var i = 0; i < rewardItemList.Count; ++i)
			{
				var rewardItem = rewardItemList[i];

				//보상 제시
				//반복 보상
				if (i < productList.Count)
				{
					var data = productList[i];

					rewardItem.Root.SetActive(true);
					rewardItem.RewardIcon.SetData(data);
					FontManager.CheckDefaultFont(rewardItem.CountText).text = data.Count.ToString();
				}
				else
				{
					rewardItem.Root.SetActive(false);
				}
			}
		}
	}
}
