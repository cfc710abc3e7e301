/*
 * Drives one laboratory mode entry in the menu. SetData stores the entry, writes the start and end
 * dates and switches the selector to Preparing, Completed or Progress by comparing the UTC window
 * with the current time. Entries with an end time also start a countdown coroutine that refreshes
 * the remaining-time label. The two buttons forward their clicks to the callbacks held in the
 * stored data. The countdown is cancelled whenever the object is disabled or destroyed.
 */
using EvtaRel.Duel;
using Melvezo;
using DG.Tweening;
using static ZenviRen.Data.DB;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SilvervineServerEngine;
using ZenviRen.Localization;
using ZenviRen.Sound;

namespace ZenviRen
{
	public partial class LaboratoryContentsButton : MVUIPartBehaviour
	{
		[SceneObject("./")]
		UI.StateSelector.StateSelector_V3 selector;

		[SceneObject("./RemainTimeGroup")]
		UI.StateSelector.StateSelector_V3 remainTimeSelector;

		[SceneObject("./Text_RemainTime")]
		Text remainTimeText;

		[SceneObject("./ProgressState")]
		UI.StateSelector.StateSelector_V3 pregressSelector;

		[SceneObject("./StartButton")]
		Button startButton;

		[SceneObject("./RewardButton")]
		Button rewardButton;

		[SerializeField]
		DuelType duelType;
		public DuelType DuelType => duelType;

		/// <summary>
		/// Set by SetData; both click handlers read it, so a click that comes before the first
		/// SetData call has no data to forward to.
		/// </summary>
		LaboratoryContentsData data;

		Chore remainTimeChore;

		/// <summary>
		/// The label's initial text is kept as a format template with one placeholder, so Awake
		/// must run before the countdown rewrites that label.
		/// </summary>
		string remainTimeFormat;

		protected override void Awake()
		{
			base.Awake();

			remainTimeFormat = remainTimeText.text;

			startButton.onClick.AddListener(() =>
			{
				SoundModule.PlayUISound(UISound.Click, startButton.gameObject);
				data.OnClickStart?.Invoke();
			});

			rewardButton.onClick.AddListener(() =>
			{
				SoundModule.PlayUISound(UISound.Click, startButton.gameObject);
				data.OnClickReceiveReward?.Invoke();
			});
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			remainTimeChore?.Cancel();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			remainTimeChore?.Cancel();
		}

		public void SetData(LaboratoryContentsData data)
		{
			this.data = data;

			var startTime = data.StartTime.ToDateTime(Timezone.UTC);
			// A missing end time is treated as DateTime.MaxValue, so an open-ended entry can never
			// reach the Completed branch.
			var endTime = (data.EndTime == null) ? DateTime.MaxValue : data.EndTime.Value.ToDateTime(Timezone.UTC);

			SetDateText(startDateText, startTime);
			SetDateText(endDateText, endTime);

			if (startTime > DateTime.UtcNow)
			{
				selector.Set("Preparing");
				startButton.interactable = false;
			}
			else if (endTime < DateTime.UtcNow)
			{
				selector.Set("Completed");
				// A finished season with a reward leaves the reward button visible and enables it
				// only while the reward can still be claimed. Without a reward, the start button
				// is shown greyed out instead.
				if (data.IsReward)
				{
					rewardButton.interactable = data.IsReceiveReward;
				}
				else
				{
					rewardButton.SetActive(false);
					startButton.SetActive(true);
					startButton.interactable = false;
				}
			}
			else
			{
				selector.Set("Progress");
				startButton.interactable = true;
			}

			// Open-ended entries get no countdown; the progress selector is set to Empty instead.
			if (data.EndTime != null)
			{
				remainTimeSelector.SetActive(true);
				remainTimeChore = Chore.Execute(RemainTimeChore(endTime));
			}
			else
			{
				remainTimeSelector.SetActive(false);
				pregressSelector.Set("Empty");
			}
		}

		void SetDateText(TextTranslator text, DateTime? dateTime)
		{
			if (dateTime != null)
			{
				DateTime time = dateTime.Value;
				DateTime localTime = time.ToLocalTime();
				// The local offset from UTC in whole hours. For example, UTC+9 gives "+9" and
				// UTC-5 gives "-5", while zero prints as "+0" because only negative values skip
				// the plus sign.
				var hour = (localTime - time).Hours;
				var hourStr = hour < 0 ? hour.ToString() : "+" + hour;

				var localTimeHour = localTime.ToString("hh");
				var amOrPm = localTime.ToString("tt");

				// The translated text is built from month, day, 12-hour clock hour and the AM/PM
				// designator. The UTC offset suffix is appended after translation, so it is not
				// part of the localised string.
				text.SetStringFormatArgs(localTime.Month, localTime.Day, localTimeHour, amOrPm);
				text.ApplyTranslate();
				text.text += string.Format(" (UTC {0})", hourStr);
			}
		}

		IEnumerator RemainTimeChore(DateTime endTime)
		{
			var remainTime = endTime - DateTime.UtcNow;

			// Shows the largest non-zero unit and then waits one whole unit before measuring
			// again. For example, 2 days 3 hours left shows 2 under Days, and after 24 hours the
			// loop shows 1.
			while (remainTime.Ticks > 0)
			{
				if (remainTime.Days > 0)
				{
					remainTimeSelector.Set("Days");
					remainTimeText.CheckDefaultFont().text = string.Format(remainTimeFormat, remainTime.Days);

					yield return WaitFor.Seconds(1 * 24 * 60 * 60);
				}
				else if (remainTime.Hours > 0)
				{
					remainTimeSelector.Set("Hours");
					remainTimeText.CheckDefaultFont().text = string.Format(remainTimeFormat, remainTime.Hours);

					yield return WaitFor.Seconds(60 * 60);
				}
				else if (remainTime.Minutes > 0)
				{
					remainTimeSelector.Set("Mins");
					remainTimeText.CheckDefaultFont().text = string.Format(remainTimeFormat, remainTime.Minutes);

					yield return WaitFor.Seconds(60);
				}
				else
				{
					remainTimeSelector.Set("Mins");
					remainTimeText.CheckDefaultFont().text = string.Format(remainTimeFormat, 1);

					yield return null;
				}

				remainTime = endTime - DateTime.UtcNow;
			}

			// Once the end time has passed, the entry can no longer be started and the countdown
			// label is hidden.
			startButton.interactable = false;
			remainTimeText.SetActive(false);

			yield return null;
		}
	}
}
