/*
 * Shows one collection as an expandable entry in a scroll list, with a name, a found-card count
 * and percent, a reward gauge, an emblem and a grid of card slots. SetData fills the labels and
 * reward gauge and builds one empty placeholder per card. It then applies the stored open or
 * closed state. While the entry is open, UpdateItem works out which rows lie in the viewport and
 * moves pooled card views in and out of those placeholders. The toggle drives a tween that resizes
 * both this item and its parent, and each open or close choice is written back into the data so a
 * rebound item restores it. UpdateScrollItem messages refresh the gauge only for the matching
 * collection.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI.StateSelector;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
	public class CollectionsScrollItem : ScrollItem
	{
		public class ToggleCollectionsPopupItem : Melvezo.MessageBase
		{
		}
		
		/// <summary>
		/// Sent to ask the entry whose data Name equals Name to rebuild its reward gauge.
		/// </summary>
		public class UpdateScrollItem : Melvezo.MessageBase
		{
			public string Name;
		}
		
		[SerializeField]
		private float minHeight = 80f;
		[SerializeField]
		private int slotColumn = 5;
		[SerializeField]
		private float slotHeight = 170f;
		[SerializeField]
		private float openDuration = 0.2f;
		[SerializeField]
		private float closeDuration = 0.2f;
		[SerializeField]
		private Ease openEase = Ease.OutCubic;
		[SerializeField]
		private Ease closeEase = Ease.InCubic;
		[Melvezo.Injection]
		private SELRINOR.Network.ServerDataModule serverData;

		[Melvezo.SceneObject("./CardAlbumListItem")]
		private Toggle toggle;
		[Melvezo.SceneObject("./TeamText")]
		private Text bookName;
		[Melvezo.SceneObject("./CardNumberText")]
		private Text cardCountText;
		[Melvezo.SceneObject("./PercentText")]
		private Text findPercentText;
		[Melvezo.SceneObject("./CardAlbumGaugeBar")]
		private MVProgressBar progressBar;
		[Melvezo.SceneObject("./CardAlbumGaugeBar")]
		private StatusSelector progressSelector;
		[Melvezo.SceneObject("./TeamInfoGroup")]
		private LayoutGroup teamInfoGroup;
		[Melvezo.SceneObject("./TeamIntroductionText")]
		private RectTransform descriptionRectTF;
		[Melvezo.SceneObject("./TeamIntroductionText")]
		private Text descriptionText;
		[Melvezo.SceneObject("./CardAlbumListItem")]
		private StatusSelector albumLiStatusSelector;
		[Melvezo.SceneObject("./CollectionGaugeGroup")]
		private LayoutGroup gaugeGroup;
		[Melvezo.SceneObject("./Content")]
		private Transform content;
		[Melvezo.SceneObject("./TeamGroup")]
		private MVLayoutGroup.MVHorizontalLayoutGroup teamGroupLayoutGroup;
		[Melvezo.SceneObject("./Emblem")]
		private StateSelector_V3 emblemSelector;

		/// <summary>
		/// slotRectTF is the parent RectTransform; it is resized together with rectTF so the scroll
		/// slot holding this item stays the same height as the item.
		/// </summary>
		private RectTransform rectTF;
		private RectTransform slotRectTF;

		private CollectionsScrollData data;
		private List<CollectionRewardItem> rewardList;
		/// <summary>
		/// Every pooled slot currently spawned into content, so that OnDisable and an instant
		/// collapse can return them all to the pool at once.
		/// </summary>
		private List<Transform> slotList;

		private bool muteSound;
		
		/// <summary>
		/// When false, the next UpdateItem does a full InitializeSlot pass instead of an
		/// incremental UpdateSlot; SetData and OnDisable both reset it.
		/// </summary>
		private bool initialize = true;

		/// <summary>
		/// Pixel width shared by all reward gauge segments; UpdateReward divides it by the number
		/// of visible reward items.
		/// </summary>
		private readonly int TOTAL_GAUGE_WIDTH = 600;
		
		/// <summary>
		/// Extra height added to the open size on top of the header, description and card rows.
		/// </summary>
		private readonly int MARGIN = 200;

		protected override void Awake()
		{
			base.Awake();

			rectTF = transform as RectTransform;

			// Collected once, in hierarchy order: indexes 0..count-1 become repeat steps and the
			// next index becomes the completion item, so the child order under gaugeGroup matters.
			rewardList = new List<CollectionRewardItem>(gaugeGroup.GetComponentsInChildren<CollectionRewardItem>());

			slotList = new List<Transform>();

			toggle.onValueChanged.AddListener(OnChangeToggle);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			// Pooled slots are handed back and every placeholder under content is destroyed, so a
			// later SetData starts from an empty grid.
			if (slotList != null)
			{
				DeckEditor.CollectionsCardSlotPool.Instance.Despawn(slotList);
				slotList.Clear();
			}

			content.ClearChildren();

			initialize = false;
			data = null;
		}

		[Melvezo.Handler]
		private void OnHandler(UpdateScrollItem msg)
		{
			// Messages for other collections, or arriving after OnDisable has cleared data, are
			// ignored.
			if (data != null && data.Name == msg.Name)
			{
				UpdateReward();
			}
		}
		
		public override void SetData(IScrollItemData scrollData)
		{
			data = scrollData as CollectionsScrollData;
			slotRectTF = transform.parent as RectTransform;

			rectTF.anchoredPosition = Vector2.zero;

			TextTranslatorEx.SetTextTranslator(bookName, data.DisplayNameKey);

			// Falls back to the raw collection Name when the translation key yields no text.
			if (bookName.text.IsNullOrEmpty())
			{
				bookName.CheckDefaultFont().text = data.Name;
			}

			cardCountText.CheckDefaultFont().text = $"{data.HaveCardNameList.Count}/{data.CardDataList.Count}";

			TextTranslatorEx.SetTextTranslator(descriptionText, data.TeamDescriptionKey);

			// Guards against a collection with no cards; for example 7 of 20 cards gives 0.35,
			// shown as "35%", and only exactly 1 selects the full style.
			var percent = (data.CardDataList.Count <= 0 ? 0 : (float)data.HaveCardNameList.Count / data.CardDataList.Count);
			findPercentText.CheckDefaultFont().text = $"{(int)(percent * 100)}%";

			progressBar.Value = percent;
			progressSelector.Set(progressBar.Value == 1 ? "IsFull" : "IsNotFull");

			UpdateReward();

			// One empty RectTransform placeholder per card, named by its index; AddSlot and
			// RemoveSlot rely on child i of content matching CardDataList[i].
			for (var i = 0; i < data.CardDataList.Count; ++i)
			{

				var slot = new GameObject(i.ToString(), typeof(RectTransform));
				slot.transform.SetParent(content);
				slot.transform.localPosition = Vector3.zero;
				slot.transform.localScale = Vector3.one;
			}

			// Forces the first UpdateItem after binding to run a full InitializeSlot.
			initialize = false;

			// Setting isOn can fire OnChangeToggle, which would start an animated resize; the
			// sound is muted, and the ChangeToggle call that follows kills that tween by this
			// transform's hash and snaps straight to the final size.
			muteSound = true;
			toggle.isOn = data.Toggle;
			ChangeToggle(data.Toggle);
			muteSound = false;

			SetEmblem(data);
		}

		public override void UpdateItem(MVScrollRect.ScrollUpdateData updateData)
		{
			if (data == null)
			{
				return;
			}

			// Card views are only laid out while the entry is open.
			if (toggle.isOn == false)
			{
				return;
			}

			// Builds a rect for content in scroll coordinates: its own offset, shifted down by
			// half the viewport height, plus the local offsets of the four ancestors above it, so
			// the result depends on exactly that hierarchy depth.
			var contentRect = content as RectTransform;
			float h = (updateData.ScrollRect.viewport.rect.height * 0.5f);
			var rect = new Rect(contentRect.rect);
			rect.x = content.localPosition.x;
			rect.y = content.localPosition.y - h;

			var trans = content;
			for (var i = 0; i < 4; i++)
			{
				trans = trans.parent;
				rect.x += trans.localPosition.x;
				rect.y += trans.localPosition.y;
			}

			// Rows are taken as 160 units high and 5 cards wide here. For example, with rect.y
			// 500, an 800-high viewport and 50 cards, startRow is (int)(3.125 - 1) = 2 and endRow
			// is min(8.125, 10) = 8.
			int startRow = (int)Mathf.Max(0, rect.y / 160f - 1);
			int endRow = (int)Mathf.Min((rect.y + updateData.ScrollRect.viewport.rect.height) / 160f, content.childCount / 5);
			// After the first pass, incremental updates are used only when there are more than 5
			// full rows; smaller grids are fully rechecked each time.
			if (initialize)
			{
				if (content.childCount / 5 > 5)
					UpdateSlot(startRow, endRow, updateData.ScrollRect.velocity.y > 0);
				else
					InitializeSlot(startRow, endRow);
			}
			else
			{
				initialize = true;

				InitializeSlot(startRow, endRow);
			}
		}

		/// <summary>
		/// Releases slots in rows before startRow, fills empty placeholders in rows
		/// startRow..endRow, and releases everything after endRow. With rows 2..8 and 50 cards,
		/// indexes 0–9 and 45–49 are released and 10–44 are filled.
		/// </summary>
		private void InitializeSlot(int startRow, int endRow)
		{
			for (int i = 0; i < startRow * 5; ++i)
			{
				if (i >= content.childCount)
					break;
				RemoveSlot(i);
			}
			for (int i = startRow * 5; i < (endRow + 1) * 5; ++i)
			{
				if (i < 0 || i >= content.childCount)
					break;
				if (content.GetChild(i).childCount <= 0)
					AddSlot(i);
			}
			for (int i = (endRow + 1) * 5; i < content.childCount; ++i)
			{
				if (i < 0)
					break;
				RemoveSlot(i);
			}
		}

		/// <summary>
		/// up is true when velocity.y &gt; 0. Up releases row startRow-2 and fills rows
		/// endRow-1..endRow+2. Down releases rows endRow+1..endRow+2 and fills rows
		/// startRow-3..startRow. The down fill starts no lower than index 0. Any other range that
		/// starts below index 0 is skipped whole, because the loop breaks on the first index.
		/// </summary>
		private void UpdateSlot(int startRow, int endRow, bool up)
		{
			if (up)
			{
				for (int i = (startRow - 2) * 5; i < (startRow - 1) * 5; ++i)
				{
					if (i < 0 || i >= content.childCount)
						break;
					RemoveSlot(i);
				}
				for (int i = (endRow - 1) * 5; i < (endRow + 3) * 5; ++i)
				{
					if (i < 0 || i >= content.childCount)
						break;
					if (content.GetChild(i).childCount <= 0)
						AddSlot(i);
				}
			}
			else
			{
				for (int i = (endRow + 1) * 5; i < (endRow + 3) * 5; ++i)
				{
					if (i < 0 || i >= content.childCount)
						break;
					RemoveSlot(i);
				}
				for (int i = Mathf.Max(0, (startRow - 3) * 5); i < (startRow + 1) * 5; ++i)
				{
					if (i < 0 || i >= content.childCount)
						break;
					if (content.GetChild(i).childCount <= 0)
						AddSlot(i);
				}
			}
		}

		/// <summary>
		/// The card is shown when its name is in FindCardNameList or HaveCardNameList, greyed out
		/// unless it is in HaveCardNameList; any other card gets the kind of slot that Spawn(false)
		/// returns.
		/// </summary>
		private void AddSlot(int index)
		{
			var name = data.CardDataList[index].name;
			var locked = data.FindCardNameList.Contains(name);
			var acquired = data.HaveCardNameList.Contains(name);
			if (locked || acquired)
			{
				var slot = DeckEditor.CollectionsCardSlotPool.Instance.Spawn(true);
				slot.SetParent(content.GetChild(index));
				slot.localPosition = Vector3.zero;
				var card = slot.GetComponent<CardView>();
				card.Set(data.CardDataList[index], 1, 0);
				card.IsGrayscale = !acquired;
				slotList.Add(slot);
			}
			else
			{
				var slot = DeckEditor.CollectionsCardSlotPool.Instance.Spawn(false);
				slot.transform.SetParent(content.GetChild(index));
				slot.transform.localPosition = Vector3.zero;
				slotList.Add(slot);
			}
		}

		/// <summary>
		/// Recomputes the same found-or-owned test as AddSlot so the flag passed to Despawn matches
		/// the one given to Spawn, as long as the name lists have not changed in between.
		/// </summary>
		private void RemoveSlot(int index)
		{
			if (content.GetChild(index).childCount > 0)
			{
				var slot = content.GetChild(index).GetChild(0);
				var name = data.CardDataList[index].name;
				var locked = data.FindCardNameList.Contains(name);
				var acquired = data.HaveCardNameList.Contains(name);
				DeckEditor.CollectionsCardSlotPool.Instance.Despawn(slot, (locked || acquired) ? true : false);
				slotList.Remove(slot);
			}
		}

		private void UpdateReward()
		{
			if (data.Rewards == null)
			{
				albumLiStatusSelector.Set(ReddotIndicator.ReddotIndicatorModule.NEW_MARK_OFF);
				gaugeGroup.SetActive(false);
				return;
			}

			gaugeGroup.SetActive(true);

			// A missing period means a single step equal to max. Example: max 30 and period 10
			// give count 3, reduced to 2 because 30 divides evenly, so steps 10 and 20 are repeat
			// rewards and rewardList[2] is the completion at 30. With max 25, count stays 2 and
			// the completion range is 5.
			var max = data.Rewards.max;
			var period = data.Rewards.period ?? data.Rewards.max;
			var count = max / period;
			var gaugeValue = data.HaveCardNameList.Count;

			// Caps the step count to the available reward items, leaving one item for the
			// completion reward.
			if (count > rewardList.Count || (count == rewardList.Count && max % period != 0))
			{
				count = rewardList.Count - 1;
			}

			if (max % period == 0)
			{
				count--;
			}

			foreach (var r in rewardList)
				r.SetActive(false);

			var reward = serverData.User.ProgressRewardRow.ReadByKey(data.Name);

			// 게이지 만들기
			var finish = false;

			// step is the card threshold for gauge i, and rate is how far the owned count has
			// filled that segment, which can exceed 1. With period 10, lastReward 10 and 25 cards,
			// receivedMax is 20, step 10 is Received, and step 20 has rate 1.5 and becomes
			// Current.
			for (var i = 0; i < count; ++i)
			{
				var step = ((i + 1) * period);
				var force = Mathf.Max(gaugeValue - (i * period), 0);
				var rate = (float)force / period;

				CollectionRewardItem.RewardState state = CollectionRewardItem.RewardState.Locked;
				// finish ensures that at most one item, counting the completion item, is marked
				// Current. Without a server record, only the first step can become Current.
				if (reward != null)
				{
					var receivedMax = reward.lastReward + period;
					if (step < receivedMax)
					{
						state = CollectionRewardItem.RewardState.Received;
					}
					else if (step >= receivedMax && rate >= 1f && finish == false)
					{
						state = CollectionRewardItem.RewardState.Current;
						finish = true;
					}
				}
				else if (i == 0 && rate >= 1f && finish == false)
				{
					state = CollectionRewardItem.RewardState.Current;
					finish = true;
				}
				
				rewardList[i].SetActive(true);
				var rewardData = DB.RewardDataRepository.GetRewardData(data.Name + "_Repeat");
				rewardList[i].SetData(data.Name, rewardData, step, rate, state, data.RewardImage);
			}

			// 획득 버튼 만들기
			var completeStep = data.Rewards.max;
			var completeForce = Mathf.Max(gaugeValue - (count * period), 0);
			var completeRange = (data.Rewards.max - (count * period));
			var completeRate = (float)completeForce / completeRange;
			var completeState = CollectionRewardItem.RewardState.Locked;
			// Without a server reward record, the completion item stays Locked.
			if (reward != null)
			{
				var collectionModule = Melvezo.GameSystem.FindModule<CollectionModule>();
				
				var completed = reward.lastReward >= data.Rewards.max;
				if (completed && collectionModule.IsAcquirable(reward, data.Rewards, gaugeValue) == false)
				{
					completeState = CollectionRewardItem.RewardState.Received;
				}
				else if (completeStep >= data.Rewards.max && completeRate >= 1f && finish == false)
				{
					completeState = CollectionRewardItem.RewardState.Current;
					finish = true;
				}
			}

			rewardList[count].SetActive(true);
			var completeRewardData = DB.RewardDataRepository.GetRewardData(data.Name + "_Complete");
			rewardList[count].SetData(data.Name, completeRewardData, completeStep, completeRate, completeState, data.RewardImage);

			// Each segment gets an equal share plus 5 units; for example, count 2 gives 600 / 3 +
			// 5 = 205. The width is applied to hidden items too.
			var width = (float)TOTAL_GAUGE_WIDTH / (count + 1) + 5f;
			for (int i = 0; i < rewardList.Count; ++i)
			{
				rewardList[i].SetGaugeMaxWidth(width);
			}

			// The red-dot mark is shown when some item ended up in the Current state.
			var newReward = finish;
			var bg = newReward ? ReddotIndicator.ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicator.ReddotIndicatorModule.NEW_MARK_OFF;
			albumLiStatusSelector.Set(bg);
		}

		/// <summary>
		/// The toggle change can still trigger OnChangeToggle and its animated resize; only the
		/// click sound is suppressed.
		/// </summary>
		public void UpdateToggle()
		{
			muteSound = true;
			toggle.isOn = data.Toggle;
			muteSound = false;
		}

		/// <summary>
		/// With a null duration the size is applied at once, as SetData does; otherwise a tween is
		/// used. teamInfoGroup stays disabled until the final size is set.
		/// </summary>
		private void ChangeToggle(bool isOn, float? duration = null)
		{
			// Stops a running open or close tween for this item so two tweens never drive the same
			// sizes.
			ActiveTweenPool.Instance.Kill(transform.GetHashCode(), false);

			teamInfoGroup.enabled = false;
			data.Toggle = isOn;
			if (isOn)
			{
				var height = 0f;

				{
					var rect = descriptionRectTF.rect;
					height = rect.height;
				}
				
				// Example: 12 cards in 5 columns need ceil(2.4) = 3 rows × 170 = 510; with
				// minHeight 80, a description 100 high and MARGIN 200, the open height is 890. The
				// gauge height is subtracted when the gauge is hidden.
				var slotHeight = Mathf.CeilToInt((float)data.CardDataList.Count / slotColumn) * this.slotHeight;
				height = minHeight + height + slotHeight + MARGIN;
				if (gaugeGroup.IsActive() == false)
				{
					height -= gaugeGroup.GetComponent<RectTransform>().rect.height;
				}

				if (duration != null)
				{
					var sequence = DOTween.Sequence();
					sequence.Join(DOTween.To(() => rectTF.sizeDelta, (v2) => { rectTF.sizeDelta = v2; }, rectTF.sizeDelta.OverrideY(height), duration.Value).SetEase(openEase));
					sequence.Join(DOTween.To(() => slotRectTF.sizeDelta, (v2) => { slotRectTF.sizeDelta = v2; }, slotRectTF.sizeDelta.OverrideY(height), duration.Value).SetEase(openEase));
					sequence.OnComplete(() =>
					{
						rectTF.sizeDelta = rectTF.sizeDelta.OverrideY(height);
						slotRectTF.sizeDelta = slotRectTF.sizeDelta.OverrideY(height);
						teamInfoGroup.enabled = true;
					});
					// The tween is registered under this transform's hash, which the Kill call at
					// the start of the method uses to stop it.
					ActiveTweenPool.Instance.Add(transform.GetHashCode(), sequence);
				}
				else
				{
					rectTF.sizeDelta = rectTF.sizeDelta.OverrideY(height);
					slotRectTF.sizeDelta = slotRectTF.sizeDelta.OverrideY(height);
					teamInfoGroup.enabled = true;
				}
			}
			else
			{
				if (duration != null)
				{
					var sequence = DOTween.Sequence();
					sequence.Join(DOTween.To(() => rectTF.sizeDelta, (v2) => { rectTF.sizeDelta = v2; }, rectTF.sizeDelta.OverrideY(minHeight), duration.Value).SetEase(closeEase));
					sequence.Join(DOTween.To(() => slotRectTF.sizeDelta, (v2) => { slotRectTF.sizeDelta = v2; }, slotRectTF.sizeDelta.OverrideY(minHeight), duration.Value).SetEase(closeEase));
					sequence.OnComplete(() =>
					{
						rectTF.sizeDelta = rectTF.sizeDelta.OverrideY(minHeight);
						slotRectTF.sizeDelta = slotRectTF.sizeDelta.OverrideY(minHeight);
						teamInfoGroup.enabled = true;
					});
					ActiveTweenPool.Instance.Add(transform.GetHashCode(), sequence);
				}
				else
				{
					rectTF.sizeDelta = rectTF.sizeDelta.OverrideY(minHeight);
					slotRectTF.sizeDelta = slotRectTF.sizeDelta.OverrideY(minHeight);
					teamInfoGroup.enabled = true;
					// Only the instant collapse returns slots to the pool here; the animated
					// collapse leaves them in place.
					if (slotList != null)
					{
						DeckEditor.CollectionsCardSlotPool.Instance.Despawn(slotList);
						slotList.Clear();
					}
				}
			}
		}

		private void OnChangeToggle(bool isOn)
		{
			ChangeToggle(isOn, isOn ? openDuration : closeDuration);
			// Also dispatches ToggleCollectionsPopupItem on every change, including changes made
			// through code while the sound is muted.
			if (muteSound == false) SoundModule.PlayUISound(UISound.Click, toggle.gameObject);

			new ToggleCollectionsPopupItem().Dispatch();
		}

		private void SetEmblem(CollectionsScrollData data)
		{
			emblemSelector.SetActive(true);
			
			var name = data.Name;
			// A synergy team linked to this collection takes precedence over the collection's own
			// Name when choosing the emblem.
			var synergy = DB.SynergyDataRepository.GetSynergyTeamByCollectionMinion(data.Name);
			if (synergy != null)
				name = synergy.Name;

			// Known team names map to selector states, and whether the emblem shows follows the
			// value that Set returns. Any other name hides the emblem.
			switch (name)
			{
				case "Avengers":
					emblemSelector.SetActive(emblemSelector.Set("Avengers"));
					break;
				case "GuardiansOfGalaxy":
					emblemSelector.SetActive(emblemSelector.Set("GuardiansOfTheGalaxy"));
					break;
				case "Defenders":
					emblemSelector.SetActive(emblemSelector.Set("Defenders"));
					break;
				case "SHIELD":
					emblemSelector.SetActive(emblemSelector.Set("Shield"));
					break;
				case "WAKANDA":
					emblemSelector.SetActive(emblemSelector.Set("Wakanda"));
					break;
				case "Asgardians":
					emblemSelector.SetActive(emblemSelector.Set("Asgardians"));
					break;
				case "MASTERS OF THE MYSTIC ARTS":
					emblemSelector.SetActive(emblemSelector.Set("MasterOfTheMysticArts"));
					break;
				case "HYDRA":
					emblemSelector.SetActive(emblemSelector.Set("Hydra"));
					break;
				case "SPIDER-VERSE":
					emblemSelector.SetActive(emblemSelector.Set("SpiderVerse"));
					break;
				case "SPIDER-VERSE VILLAINS":
					emblemSelector.SetActive(emblemSelector.Set("SpiderUniversVillains"));
					break;
				case "MovieCaptainMarvel":
					emblemSelector.SetActive(emblemSelector.Set("MovieCaptainMarvel"));
					break;
				default:
					emblemSelector.SetActive(false);
					break;
			}
		}
	}
}
