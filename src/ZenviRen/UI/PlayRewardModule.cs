/*
 * Builds and plays the reward screen from lists of mail rewards. Initialize clears earlier state
 * and tallies the rewards into money totals, card counts and leader names. It then creates hidden
 * slots under the product container: money first, an optional plus separator, then leaders, then
 * cards. PlayPresentation slides the user profile in and reveals the money slots one at a time on
 * a DOTween sequence, updating the profile's gold, exp and gem as each appears. When that sequence
 * completes, a coroutine reveals cards and leaders, and each new one waits for a tap and its get
 * scene before ExitPlayReward is dispatched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Data;
using ZenviRen.UI.Modal;
using static ZenviRen.Data.DB;
using Melvezo;
using IxmeZa;
using DG.Tweening;
using UnityEngine;
using ZenviRen.Data;
using UnityEngine.UI;
using ZenviRen.Presentation;
using ZenviRen.CommonTools;

namespace ZenviRen.UI
{
	public partial class PlayRewardModule : Module
	{
		[SceneObject("MainUILayoutCanvas/UserProfile")]
		private UserProfile userProfile;

		[SceneObject("OverlayCanvas/Transition")]
		private Image overlayImage;
		/// <summary>
		/// Card name to total count across all reward lists; after SetRewardCardList runs it holds
		/// only the cards that are not new.
		/// </summary>
		private Dictionary<string, int> rewardCards = new Dictionary<string, int>();
		/// <summary>
		/// Subset of card rewards that CardModule reports as new, with their own summed counts;
		/// these get clickable slots.
		/// </summary>
		private Dictionary<string, int> newRewardCards = new Dictionary<string, int>();
		/// <summary>
		/// One entry per leader reward item, so a duplicated leader yields two slots.
		/// </summary>
		private List<string> leaderList = new List<string>();

		private int rewardGold;
		private int rewardExp;
		private int rewardGem;
		private int rewardTicket;
		private int rewardPoint;
		private string rewardPointName;

		/// <summary>
		/// Seconds between successive slot reveals, used by both the DOTween sequence and the
		/// coroutine.
		/// </summary>
		public float TweenInterval = 0.3f;
		/// <summary>
		/// Wait after a money slot appears before the matching profile figure is updated;
		/// ProfileAfterDelay is the wait after it.
		/// </summary>
		public float ProfilebeforeDelay = 0.2f;
		public float ProfileAfterDelay = 0.2f;

		/// <summary>
		/// Slot lists are filled at creation time and later walked in order to reveal each slot.
		/// </summary>
		private List<RewardSlotButton> goldSlots = new List<RewardSlotButton>();
		private List<RewardSlotButton> expSlots = new List<RewardSlotButton>();
		private List<RewardSlotButton> gemSlots = new List<RewardSlotButton>();
		private List<RewardSlotButton> pointSlots = new List<RewardSlotButton>();
		private List<RewardSlotButton> ticketSlots = new List<RewardSlotButton>();

		private List<RewardSlotButton> cardSlots = new List<RewardSlotButton>();
		private List<RewardSlotButton> newCardSlots = new List<RewardSlotButton>();
		private List<RewardSlotButton> leaderSlots = new List<RewardSlotButton>();

		public class ExitPlayReward : MessageBase { }

		/// <summary>
		/// Counts each money kind with a positive total as one slot, plus every card name and every
		/// leader entry. For example, gold, exp and two distinct cards give 4.
		/// </summary>
		public void Initialize(List<IEnumerable<MailRewardData>> rewards)
		{
			// Clears the previous run's totals and destroys old slots first, because ParseRewards
			// adds onto the existing totals.
			CleanUpReward();
			ParseRewards(rewards);
			int totalRewardCount = 0;
			if (rewardGold > 0)
				totalRewardCount++;
			if (rewardExp > 0)
				totalRewardCount++;
			if (rewardGem > 0)
				totalRewardCount++;
			if (rewardPoint > 0)
				totalRewardCount++;
			if (rewardTicket > 0)
				totalRewardCount++;
			totalRewardCount += rewardCards.Count;
			totalRewardCount += leaderList.Count;

			// With 4 or fewer slots, the shared plus prefab is resized to a width of 100 before
			// any copy of it is instantiated.
			if (totalRewardCount <= 4)
			{
				RectTransform rt = plusSlotPrefab.transform as RectTransform;
				rt.sizeDelta = rt.sizeDelta.OverrideX (100);
			}

			if (totalRewardCount > 0)
			{
				SetGoldText(rewardGold);
				SetExpText(rewardExp);
				SetGemText(rewardGem);
				SetPointText(rewardPoint, rewardPointName);
				SetTicketText(rewardTicket);
			}
				
			// The left side counts only money slots. The plus separator is placed only when both
			// money and card or leader slots exist, so it sits between the two groups in sibling
			// order.
			if (totalRewardCount - leaderList.Count - rewardCards.Count > 0)
			{
				
				if (leaderList.Count > 0 || rewardCards.Count > 0)
                {
                    GameObject go = GameObject.Instantiate(plusSlotPrefab, product.transform);
                    go.transform.SetAsLastSibling();
				}
					
			}
			// Leaders are created before cards, so leader slots come first in layout order even
			// though they are revealed last.
			SetLeaderRewardList(leaderList);
			SetRewardCardList(rewardCards);
		}

		private void ParseRewards(List<IEnumerable<MailRewardData>> rewards)
        {
			foreach (var reward in rewards)
            {
				foreach (var item in reward)
                {
					// A money reward is told by its name (Gold, Gem, ...), as the mail's readers tell it.
					switch (EnumImpl<MoneyType>.HasValue(item.ProductName) ? item.ProductName : item.ProductType)
					{
						case "Gold":
							rewardGold += item.Count;
							break;
						case "Exp":
							rewardExp += item.Count;
							break;
						case "Gem":
							rewardGem += item.Count;
							break;
						case "Leader":
							// Leaders carry no count; each item adds one entry whatever its Count.
							leaderList.Add(item.ProductName);
							break;
						case "Card":
							if(rewardCards.ContainsKey(item.ProductName))
								rewardCards[item.ProductName] += item.Count;
							else
								rewardCards.Add(item.ProductName, item.Count);

							var CardModule = GameSystem.FindModule<CardModule>();
							// A card can land in both dictionaries; SetRewardCardList later
							// removes the new ones from rewardCards.
							var isNewCard = CardModule.IsNewCard(item.ProductName);
							if(isNewCard)
							{
								if (newRewardCards.ContainsKey(item.ProductName))
									newRewardCards[item.ProductName] += item.Count;
								else
									newRewardCards.Add(item.ProductName, item.Count);
							}
							break;
						case "InstantCompleteTicket":
							rewardTicket += item.Count;
							break;
						default:
							// Every point-type item overwrites the name, so the last one seen
							// labels the single combined point slot.
							rewardPointName = item.ProductName;
							rewardPoint += item.Count;
							break;
					}
				}
            }
		}

		public void PlayPresentation()
		{
                 // Only exp, gold and gem are passed on for the profile's animated update; points
                 // and tickets only get their slots shown.
                 PlayRewardProduction(rewardExp, rewardGold, rewardGem);
		}

		public void SetRewardCardList(Dictionary<string, int> rewardCards)
		{
			// Initialize passes the rewardCards field itself, so the removals below change module
			// state.
			if (rewardCards.Count == 0)
				return;
			// New cards leave the plain list so that each card gets a single slot, either plain or
			// clickable.
			foreach (var item in newRewardCards)
				rewardCards.Remove(item.Key);

			foreach (var item in rewardCards)
				cardSlots.Add(SetRewardCard(item.Key, item.Value, false));

			foreach (var item in newRewardCards)
			{
				var slot = SetRewardCard(item.Key, item.Value, true);
				newCardSlots.Add(slot);
			}
		}

		public void CleanUpReward()
		{
			product.transform.ClearChildren();
			rewardCards.Clear ();
			newRewardCards.Clear();
			leaderList.Clear ();

			goldSlots.Clear ();
			expSlots.Clear ();
			gemSlots.Clear ();
			pointSlots.Clear();
			ticketSlots.Clear ();

			cardSlots.Clear ();
			newCardSlots.Clear();
			leaderSlots.Clear ();

			rewardGold = 0;
			rewardExp = 0;
			rewardGem = 0;
			rewardPoint = 0;
			rewardTicket = 0;
		}

		public void SetGoldText(int gold)
		{
			// A zero or negative total creates no slot, matching the count check in Initialize.
			if(gold < 1)
				return;
			var slot = CreateCommonRewardCard(gold, "Gold");
			goldSlots.Add (slot);
		}

		public void SetExpText(int exp)
		{
			if(exp < 1)
				return;
			var slot = CreateCommonRewardCard(exp, "Exp");
			expSlots.Add (slot);
		}

		public void SetGemText(int gem)
		{
			if(gem < 1)
				return;
			var slot = CreateCommonRewardCard(gem, "Gem");
			gemSlots.Add (slot);
        }

		public void SetPointText(int point, string moneyType)
		{
			if(point < 1)
				return;
			var slot = CreateCommonRewardCard(point, moneyType);
			pointSlots.Add (slot);
		}

		public void SetTicketText(int ticket)
		{
			if(ticket < 1)
				return;
			var slot = CreateCommonRewardCard(ticket, "InstantCompleteTicket");
			ticketSlots.Add (slot);
		}

		/// <summary>
		/// The clickable flag makes the slot a new card: its open callback plays a lens flare,
		/// dispatches CardClicked to release PlayNewReward, and stops the idle tween. It also
		/// attaches a looping effect named LoopEffect.
		/// </summary>
		public RewardSlotButton SetRewardCard (string cardName, int count, bool clickable)
		{
			var cardData = CardDataRepository.GetCardData (cardName);
			bool isClickable = clickable;
			RewardSlotButton slot = CreateRewardCard(cardData, count, clickable, (GameObject obj) =>
			{
				if (isClickable)
				{
					GameObject flare = EffectTool.PlayOnce("Prefabs/FX/Fx_UIRewards_Open_Lensflare", obj.transform,
					   true,
					   null,
					   null,
					   false);
					flare.transform.localScale = Vector3.one;
					// After scaling, the flare is unparented so it no longer follows the slot's
					// transform.
					flare.transform.SetParent(null);

                    new CardClicked().Dispatch();
					obj.GetComponent<RewardSlotButton>().DestroyIdleTween();
				}
			});
			if (isClickable)
            {
				var effect = EffectPrefabPool.Spawn("Prefabs/FX/Fx_UIRewards_Open_Loop", slot.transform, null);
				effect.transform.localScale = Vector3.one;
				effect.transform.SetParent(slot.transform);
				// This name is what PlayCardGetScene and PlayLeaderGetScene search for to despawn
				// the loop.
				effect.name = "LoopEffect";
			}
			
			return slot;
		}

		/// <summary>
		/// Private message used only to resume PlayNewReward when a new card or leader slot is
		/// opened.
		/// </summary>
		private class CardClicked : MessageBase { }

		public RewardSlotButton CreateRewardCard(CardData cardData, int count, bool isNewCard, Action<GameObject> onOpenCard = null)
		{
			var slot = GameObject.Instantiate(BundleResources.Load<RewardSlotButton>(UIPrefabPath.RewardSlotButton), product.transform);
			slot.transform.SetAsLastSibling();

			// Tapping the compact card view opens the detail popup for that card at its current
			// level, with upgrade setup enabled.
			var ShowDetailCardHandler = slot.transform.FindChildByName<ShowDetailCardPointerHandler> ("CARD_Compact_RT");
			ShowDetailCardHandler.OnClick = (CardView cardView) => {
				var Card_Info = cardView.GetCardInfo();
				new ZenviRen.UI.Modal.ModalModule.OpenDetailCardPopup () {
					CardData = ZenviRen.Data.DB.CardDataRepository.GetCardData(Card_Info.CardName),
					Level = Card_Info.Level,
					SetupUpgrade = true,
				}.Dispatch ();
			};
			slot.SetData("Card",cardData.name, count, null);
			if(isNewCard)
				slot.SetNewCard(onOpenCard);

			// Every slot starts hidden, and the presentation reveals it later.
			slot.Hide ();
			return slot;
		}

		public RewardSlotButton CreateRewardLeader(CardData cardData, int count, bool isNewCard, Action<GameObject> onOpenCard = null)
		{
			var slot = GameObject.Instantiate(BundleResources.Load<RewardSlotButton>(UIPrefabPath.RewardSlotButton), product.transform);
			slot.transform.SetAsLastSibling();
			slot.SetData("Leader", cardData.name, count, null);
			if (isNewCard)
				slot.SetNewCard(onOpenCard);

			slot.Hide ();
			return slot;
		}

		public RewardSlotButton CreateCommonRewardCard(int count, string moneyType)
		{
			var slot = GameObject.Instantiate(BundleResources.Load<RewardSlotButton>(UIPrefabPath.RewardSlotButton), product.transform);
			slot.transform.SetAsLastSibling();
			slot.SetData("Money", moneyType, count, null);
			slot.Hide ();
			return slot;
		}

		public void SetLeaderRewardList(List<string> leaderList)
		{
			if (leaderList.Count == 0)
				return;
			foreach (var item in leaderList)
			{
				// Every leader is treated as new, so each gets a clickable slot and a get scene,
				// with count 1.
				var slot = SetLeaderReward(item, 1, true);
				leaderSlots.Add(slot);
			}
		}

		public RewardSlotButton SetLeaderReward (string cardName, int count, bool isNewCard)
		{
			var cardData = CardDataRepository.GetCardData (cardName);
			RewardSlotButton slot = CreateRewardLeader(cardData, count, isNewCard, (GameObject obj)=>
			{
				GameObject flare = EffectTool.PlayOnce("Prefabs/FX/Fx_UIRewards_Open_Lensflare", obj.transform,
				   true,
				   null,
				   null,
				   false);
				flare.transform.localScale = Vector3.one;
				flare.transform.SetParent(null);
                new CardClicked().Dispatch();
				obj.GetComponent<RewardSlotButton>().DestroyIdleTween();
			});
			if (isNewCard)
            {
				var effect = EffectPrefabPool.Spawn("Prefabs/FX/Fx_UIRewards_Open_Loop", slot.transform, null);
				effect.transform.localScale = Vector3.one;
				effect.transform.SetParent(slot.transform);
				effect.name = "LoopEffect";
			}
			return slot;
		}

		/// <summary>
		/// When a card's level changes, matching slots are refreshed with their stored count. Plain
		/// slots read rewardCards and new slots read newRewardCards, which holds because the two
		/// dictionaries were split apart.
		/// </summary>
		[Handler]
		private void Handler(CardLevelUpModule.UpdateCardLevel msg)
		{
			foreach(var item in cardSlots)
			{
				if(item.CardName == msg.CardName)
					item.SetData("Card", msg.CardName, rewardCards[msg.CardName]);
			}
			foreach (var item in newCardSlots)
			{
				if (item.CardName == msg.CardName)
					item.SetData("Card", msg.CardName, newRewardCards[msg.CardName]);
			}
		}

		private void PlayRewardProduction(int addedExp, int addedGold, int addedGem)
		{
			userProfile.InitProductReward(addedExp, addedGold, addedGem);

			RectTransform rectTf = userProfile.transform as RectTransform;
			var origin = rectTf.localPosition;
			// Subtracting up times -80 raises the profile by 80 units; the tween below brings it
			// back to its original position over 0.3 s.
			rectTf.localPosition -= Vector3.up * -80.0f;

			userProfile.SkipProduct();

			var seq_slide = DOTween.Sequence();
			seq_slide.Append(DOTween.To(() => rectTf.localPosition, v => rectTf.localPosition = v, origin, 0.3f)
				.SetEase(Ease.Linear));
			seq_slide.Play();

			new UserProfile.Show() { IsShow = true }.Dispatch();

			var seq = DOTween.Sequence();
			// Each money slot adds its reveal, ProfilebeforeDelay, the profile update,
			// ProfileAfterDelay and then TweenInterval. With the defaults, that is 0.7 s per slot.
			foreach (var item in goldSlots)
			{
				var slot = item;
				seq.AppendCallbackFix(() => slot.Show());
				seq.AppendIntervalFix(ProfilebeforeDelay);
				seq.AppendCallbackFix(() => userProfile.UpdateGold());
				seq.AppendIntervalFix(ProfileAfterDelay);
				seq.AppendIntervalFix(TweenInterval);
			}
			foreach (var item in expSlots)
			{
				var slot = item;
				seq.AppendCallbackFix(() => slot.Show());
				seq.AppendIntervalFix(ProfilebeforeDelay);
				seq.AppendCallbackFix(() => userProfile.UpdateExp());
				seq.AppendIntervalFix(ProfileAfterDelay);
				seq.AppendIntervalFix(TweenInterval);
			}
			foreach (var item in gemSlots)
			{
				var slot = item;
				seq.AppendCallbackFix(() => slot.Show());
				seq.AppendIntervalFix(ProfilebeforeDelay);
				seq.AppendCallbackFix(() => userProfile.UpdateGem());
				seq.AppendIntervalFix(ProfileAfterDelay);
				seq.AppendIntervalFix(TweenInterval);
			}
			// Points and tickets have no profile figure, so they only wait TweenInterval.
			foreach (var item in pointSlots)
			{
				var slot = item;
				seq.AppendCallbackFix(() => slot.Show());
				seq.AppendIntervalFix(TweenInterval);
			}
			foreach (var item in ticketSlots)
			{
				var slot = item;
				seq.AppendCallbackFix(() => slot.Show());
				seq.AppendIntervalFix(TweenInterval);
			}
			// Card and leader reveals run as a coroutine only after every money step has finished.
			seq.OnComplete(() =>
			{
				Chore.Execute(PlayNewReward);
			});
		}

		IEnumerator PlayNewReward()
		{
			var cardGetPres = PresentationDataRepository.Data.CardGetData;

			foreach (var item in cardSlots)
			{
				item.Show();
				yield return WaitFor.Seconds(TweenInterval);
			}
			foreach (var item in newCardSlots)
			{
				item.Show();
				yield return WaitFor.Seconds(TweenInterval);
				// Blocks until the player opens this slot, which dispatches CardClicked from the
				// callback set in SetRewardCard.
				yield return WaitFor.Message<CardClicked>();

				var currentSlot = item;
				var seq = DOTween.Sequence();
				// The get scene starts PlayCardGetStartTime after the tap. Three seconds later the
				// slot data is reset, and the loop does not continue until PresentationEnd
				// arrives.
				seq.AppendIntervalFix(cardGetPres.PlayCardGetStartTime);
				seq.AppendCallbackFix(() => PlayCardGetScene(currentSlot));
				seq.AppendIntervalFix(3.0f);
				seq.AppendCallbackFix(() => currentSlot.SetData("Card"));

				yield return WaitFor.Message<PresentationEnd>();
			}
			// Leaders follow the same tap, scene and wait steps as new cards, using the leader get
			// scene.
			foreach (var item in leaderSlots)
			{
				item.Show();
				yield return WaitFor.Seconds(TweenInterval);
				yield return WaitFor.Message<CardClicked>();
				var currentSlot = item;
				var seq = DOTween.Sequence();
				seq.AppendIntervalFix(cardGetPres.PlayCardGetStartTime);
				seq.AppendCallbackFix(() => PlayLeaderGetScene(currentSlot));
				seq.AppendIntervalFix(3.0f);
				seq.AppendCallbackFix(() => currentSlot.SetData("Leader"));
				yield return WaitFor.Message<PresentationEnd>();
			}
			yield return WaitFor.Seconds(TweenInterval);
			// Sent after one last interval, once every slot has been shown.
			new ExitPlayReward().Dispatch();
		}

		private void PlayCardGetScene(RewardSlotButton currentSlot)
		{
			var cardGetPres = PresentationDataRepository.Data.CardGetData;

			// A full white overlay fades out over StartWhiteFadeInDuration and hides itself when
			// done.
			overlayImage.SetActive(true);
			overlayImage.color = new Color(1, 1, 1, 1.0f);
			overlayImage
				.DOFade(0, cardGetPres.StartWhiteFadeInDuration)
				.OnComplete(() => overlayImage.SetActive(false));

			// Runs when the card get presentation reports completion: a black overlay fades out
			// over 0.5 s.
			Action onComplete = () =>
			{
				overlayImage.SetActive(true);
				overlayImage.color = new Color(0, 0, 0, 1.0f);
				overlayImage
				.DOFade(0, 0.5f)
				.OnComplete(() => overlayImage.SetActive(false));
			};

			new ShowCardGet() { CardName = currentSlot.CardName, OnComplete = onComplete }.Dispatch();
			// Removes the looping highlight that was attached when the slot was made clickable.
			Transform effect = currentSlot.transform.FindChildByName("LoopEffect");
			if (effect != null)
				EffectPrefabPool.Despawn(effect, true);
		}

		private void PlayLeaderGetScene(RewardSlotButton currentSlot)
		{
			var cardGetPres = PresentationDataRepository.Data.CardGetData;

			overlayImage.SetActive(true);
			overlayImage.color = new Color(1, 1, 1, 1.0f);
			overlayImage
				.DOFade(0, cardGetPres.StartWhiteFadeInDuration)
				.OnComplete(() => overlayImage.SetActive(false));

			// Same overlay handling as PlayCardGetScene, but it dispatches the leader presentation
			// with the slot's name.
			new ShowLeaderGet
			{
			    LeaderName = currentSlot.CardName,
				OnComplete = () =>
				{
					overlayImage.SetActive(true);
					overlayImage.color = new Color(0, 0, 0, 1.0f);
					overlayImage
					.DOFade(0, 0.5f)
					.OnComplete(() => overlayImage.SetActive(false));
				},
			}.Dispatch();
			Transform effect = currentSlot.transform.FindChildByName("LoopEffect");
			if (effect != null)
				EffectPrefabPool.Despawn(effect, true);
		}
	}
}
