/*
 * Shows the result of instant completion for one special mission stage and lets the player spend
 * more tickets from the same popup. Initialize sets the stage title and sizes the two ticket
 * buttons from the current ticket balance. It then locks input and fills the scroll list with one
 * entry per reward group. On the first call the popup opens, and the reveal coroutine starts when
 * the open tween finishes; on later calls the popup is already open, so the reveal starts at once.
 * The reveal plays each entry in order and only then unlocks the buttons, the background and the
 * back button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using static ZenviRen.MoneyModule;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using ZenviRen.UI.StateSelector;
using static ZenviRen.UI.UserProfile;
using EvtaRel;
using DG.Tweening;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.SpecialMission
{
	public partial class InstantCompleteResultPopup_new : BasePopup
	{
		/// <summary>
		/// Pause after scrolling to an entry and before it plays; playDelay is the pause after it
		/// plays.
		/// </summary>
		[SerializeField] private float moveDelay = 0.3f;
		[SerializeField] private float playDelay = 0.3f;

		[SceneObject("./Background")] private BackgroundTrigger bgTrigger = null;
		[SceneObject("./StageTitleGroup")] private StateSelector_V3 selector = null;
		[SceneObject("./ScrollRect")] private MVScrollRect scrollRect = null;

		[SceneObject("./InstantCompleteButton")] private Button button1 = null;
		[SceneObject("./InstantCompleteButton/Text")] private Text button1Text = null;
		[SceneObject("./InstantCompleteButton/TextDisable")] private Text button1DisableText = null;
		[SceneObject("./InstantCompleteButton/CostText")] private Text button1CostText = null;
		
		[SceneObject("./InstantCompleteButton (1)")] private Button button2 = null;
		[SceneObject("./InstantCompleteButton (1)/TextDisable")] private Text button2DisableText = null;
		[SceneObject("./InstantCompleteButton (1)/CostText")] private Text button2CostText = null;
		
		[SceneObject("./ConfirmButton")] private Button confirmButton = null;

		/// <summary>
		/// Ticket balance read in SetButtonText; PlayChore compares it with the two button counts
		/// to decide which buttons stay usable.
		/// </summary>
		private int money = 0;
		private int button1Count = 0;
		private int button2Count = 0;
		private int stageID = 0;

		/// <summary>
		/// Set after the first Initialize, so later results reuse the open popup instead of opening
		/// it again.
		/// </summary>
		private bool initialzie = false;

		protected override void Awake()
		{
			base.Awake();

			// Tapping the background dispatches the Sub info state and then closes the popup.
			bgTrigger.AddListener(() =>
			{
				new ChangeInfoState
				{
					State = InfoState.Sub
				}.Dispatch();
				Close();
			});
			// Both ticket buttons lock all input before dispatching, so a second tap cannot send
			// another request before the new result arrives; the counts are the ones chosen in
			// SetButtonText.
			button1.onClick.AddListener(() =>
			{
				DisableButton();
				new InstantCompleteModule.UseInstantTicket
				{
					StageID = stageID,
					Count = button1Count,
				}.Dispatch();
				SoundModule.PlayUISound(UISound.Click, button1.gameObject);
			});
			button2.onClick.AddListener(() =>
			{
				DisableButton();
				new InstantCompleteModule.UseInstantTicket
				{
					StageID = stageID,
					Count = button2Count,
				}.Dispatch();
				SoundModule.PlayUISound(UISound.Click, button2.gameObject);
			});
			confirmButton.onClick.AddListener(() =>
			{
				SoundModule.PlayUISound(UISound.Click, confirmButton.gameObject);
				Close();
			});
			scrollRect.Init();
		}

		public void Initialize(int stageID, List<IEnumerable<MailRewardData>> rewardList)
		{
			this.stageID = stageID;

			// The difficulty's enum name selects the title state, and the chapter number and stage
			// order fill the formatted stage label.
			StageDifficulty difficulty = SpecialMissionDataManager.GetStageDifficultyByID(stageID);
			int chapterIndex = SpecialMissionDataManager.GetChapterNumberByID(stageID);
			int phaseIndex = SpecialMissionDataManager.GetStageOrderByID(stageID);
			selector.Set(difficulty.ToString());
			this.stageText.SetStringFormatArgs(chapterIndex, phaseIndex);
			this.stageText.ApplyTranslate();

			SetButtonText();

			// Input stays locked until PlayChore has finished revealing the rewards.
			DisableButton();
			
			// Each reward group becomes one entry tagged with its zero-based position, and the
			// item shows that position plus one.
			List<IScrollItemData> dataList = new List<IScrollItemData>();
			for (int i = 0; i < rewardList.Count; i++)
			{
				dataList.Add(new InstantCompleteScrollData()
				{
					Index = i,
					RewardDataList = rewardList[i].ToList(),
				});
			}
			scrollRect.SetData(dataList);
			
			// On the first call the popup opens, and GetOpenSequence starts PlayChore when the
			// open tween completes. Later calls refresh a popup that is already open, so the
			// reveal is started directly.
			if (initialzie == false)
			{
				Open();

				new ChangeInfoState
				{
					State = InfoState.Sub_TitleOnly,
				}.Dispatch();

				initialzie = true;
			}
			else
			{
				Chore.Execute(PlayChore());
			}
		}

		private void SetButtonText()
		{
			// If the balance query fails, the balance is treated as zero, which hides both ticket
			// buttons and shows only the confirm button.
			GetMoneyQuery query = new GetMoneyQuery(MoneyType.InstantCompleteTicket.RawValue);
			money = query.Query() ? query.Money : 0;

			// 버튼 구성
			if (money >= 10)
			{
				// Worked tiers: 12 tickets gives counts 5 and 10, 7 gives 1 and 5, 3 gives 1 and
				// 3, and 1 or 0 gives 1 with no second button.
				button1Count = 5;
				button2Count = 10;
			}
			else if (money >= 5)
			{
				button1Count = 1;
				button2Count = 5;
			}
			else if (money >= 2)
			{
				button1Count = 1;
				button2Count = money;
			}
			else
			{
				button1Count = 1;
				button2Count = 0;
			}

			button1CostText.CheckDefaultFont().text = $"{button1Count}/{money}";
			// With no second button, the first button uses the label without a count; otherwise
			// its label shows its ticket count.
			if (button2Count == 0)
			{
				button1Text.SetTextTranslator("Text/_workbench_dev00001_3/Canvas/Text/9F40707D");
				button1DisableText.SetTextTranslator("Text/_workbench_dev00001_3/Canvas/Text/9F40707D");
			}
			else
			{
				button1Text.SetTextTranslator("Text/_workbench_dev00001_3/Canvas/InstantCompleteResultPopup/Frame/ButtonGroup/InstantCompleteButton/Button/Text/DA1664D1", button1Count);
				button1DisableText.SetTextTranslator("Text/_workbench_dev00001_3/Canvas/InstantCompleteResultPopup/Frame/ButtonGroup/InstantCompleteButton/Button/Text/DA1664D1", button1Count);
			}
			
			// Confirm appears only when no tickets remain. The first button appears with at least
			// one ticket, and the second only when it was given a count.
			confirmButton.SetActive(money == 0);
			button1.SetActive(money > 0);
			button2.SetActive(button2Count > 0);

			button2CostText.CheckDefaultFont().text = $"{button2Count}/{money}";

			button2Text.SetStringFormatArgs(button2Count);
			button2Text.ApplyTranslate();
			// The disabled label copies the translated enabled label so that both read the same.
			button2DisableText.CheckDefaultFont().text = button2Text.text;
		}

		/// <summary>
		/// Locks the background, all three buttons and back navigation; PlayChore undoes each of
		/// these.
		/// </summary>
		private void DisableButton()
		{
			bgTrigger.SetTriggerActive(false);
			confirmButton.interactable = false;
			button1.interactable = false;
			button2.interactable = false;

			new UIHistoryModule.SetBackButton()
			{
				LockSceneTranslate = true,
				LockPopupClose = true,
			}.Dispatch();
		}

		private IEnumerator PlayChore()
		{
			// Waits until the popup is displayed, plus one more frame, before reading the item
			// list.
			yield return WaitFor.OnDisplaying();
			yield return null;

			List<ScrollItem> itemList = scrollRect.GetItemList();
			// Items are ordered by the integer in their parent object's name, so play order
			// follows that numbering rather than list order; a non-numeric name makes int.Parse
			// throw.
			itemList.Sort((a, b) => int.Parse(a.transform.parent.name).CompareTo(int.Parse(b.transform.parent.name)));
			for (int i = 0; i < itemList.Count; i++)
			{
				// From the third entry on, the list scrolls so the entry sits at the back edge
				// over 0.3 seconds; the first two play without scrolling.
				if (i >= 2)
				{
					scrollRect.MoveToItem(i, MVScrollRect.SnapPosition.Back, 0.3f);
				}
				yield return WaitFor.Seconds(moveDelay);

				InstantCompleteScrollItem item = itemList[i] as InstantCompleteScrollItem;
				// A lone entry swaps its numbered title for the single-result title.
				if (itemList.Count == 1)
				{
					item.SetSingle();
				}
				item.Play();

				// The level-up query is checked after each entry, so a level-up popup can be
				// dispatched on any iteration where it reports true.
				if (new IsLevelUp().Query())
				{
					new LevelUpPopupMessage().Dispatch();
				}

				yield return WaitFor.Seconds(playDelay);
			}

			bgTrigger.SetTriggerActive(true);
			confirmButton.interactable = true;
			// A button stays usable only if the balance covers its count. For example, 3 tickets
			// with counts 1 and 3 enables both, while a zero balance disables the first button and
			// turns its cost text red.
			button1.interactable = money >= button1Count;
			button2.interactable = money >= button2Count;
			button1CostText.color = button1.interactable ? Color.white : Color.red;
			button2CostText.color = button2.interactable ? Color.white : Color.red;

			new UIHistoryModule.SetBackButton()
			{
				LockSceneTranslate = false,
				LockPopupClose = false,
			}.Dispatch();
		}

		public override Tween GetOpenSequence()
		{
			Sequence sequence = DOTween.Sequence();
			sequence.Append(base.GetOpenSequence());
			// The reveal starts only after the base open animation finishes, which covers the
			// first-open path of Initialize.
			sequence.OnComplete(() => { Chore.Execute(PlayChore()); });

			return sequence;
		}
	}
}
