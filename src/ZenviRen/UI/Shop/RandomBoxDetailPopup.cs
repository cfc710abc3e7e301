/*
 * Shows a shop detail popup for one random-box item and runs the box-opening animation when the
 * player buys it. A ShowShopRandomBoxDetailPopup message opens the popup and loads its item data,
 * and an optional ten-pack item is looked up from the first item's name. UpdateMoney, UpdatePrice
 * and UpdateFree then set the wallet display, the prices and button states, and the free-claim
 * counter. A buy click sends BuyShopItem. When the purchase succeeds, a timed chain of effects
 * ends in ShowRandomBox and a reset that hides the popup. Update drives the countdown to the next
 * free claim from the freeTimeNext field.
 */
using ZenviRen;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.Shop.ShopMessage;
using ZenviRen.UI.StateSelector;
using DG.Tweening;
using IxmeZa;
using MoreMountains.NiceVibrations;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SilvervineServerEngine;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using static Melvezo.ToyModule;
using UnityEngine.EventSystems;

namespace ZenviRen.UI.Shop
{
	public partial class RandomBoxDetailPopup : BasePopup
	{
		[SceneObject("./")]
		private StatusSelector selector;

		[SceneObject("./Background")]
		private BackgroundTrigger bgTrigger;

		[SceneObject("./CloseButton")]
		private Button closeButton;

		[SceneObject("./MoneyGroup/CostBG/MoneyIcon")]
		private StateSelector_V3 moneyIconSelector;

		[SceneObject("./MoneyGroup/Value")]
		private Text moneyValueText;

		[SceneObject("./BoxGroup")]
		private RectTransform boxGroup;

		[SceneObject("./BoxNameText")]
		private Text randomBoxNameText;

		[SceneObject("./BoxImage")]
		private Image randomBoxIcon;

		[SceneObject("./CommentText")]
		private Text commentText;

		[SceneObject("./CardLayout/Text_FreePurchaseCount")]
		private Text freePurchaseText;

		[SceneObject("./Buy1Button")]
		private Button buyButton;

		[SceneObject("./Buy1PriceText")]
		private Text priceText;

		[SceneObject("./Buy1PriceText/MoneyIcon")]
		private StateSelector_V3 priceIconSelector;

		[SceneObject("./Buy10Button")]
		private Button buy10Button;

		[SceneObject("./Buy10PriceText")]
		private Text price10Text;

		[SceneObject("./Buy10PriceText/MoneyIcon")]
		private StateSelector_V3 priceIcon10Selector;

		[SceneObject("./InfoButton")]
		private Button infoButton;

		[SceneObject("./CardList")]
		private Transform cardList;

		[SceneObject("./ProbabilityUpText")]
		private Text probabilityText;

		[SceneObject("./Text_EndTime")]
		private Text endTimeText;

		private readonly string FreePurchaseTime = "Text/ShopScene/Root/ShopCanvas/ShopItem_CardPack/FreePurchaseTime/FDA1962C";

		private readonly string FreePurchaseCount = "Text/ShopScene/Root/ShopCanvas/ShopItem_CardPack/FreePurchaseCount/869D9480";

		private int money;

		private ShopItemUIData shopItemUIData;

		private ShopItemData shopItemData;

		private ShopItemUIData shopItemUIData2;

		private ShopItemData shopItemData2;

		private RandomBoxData randomBoxData;

		private Timestamp? freeTimeNext;

		private List<CardView> cardViewList;

		/// <summary>
		/// Wires the close, buy and info buttons, collects the card slots under cardList once, and
		/// leaves the popup inactive until a show message arrives.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			bgTrigger.AddListener(() =>
			{
				Close();
				SoundModule.PlayUISound(UISound.Cancel);
			});
			closeButton.onClick.AddListener(delegate
			{
				Close();
				SoundModule.PlayUISound(UISound.Cancel);
			});
			buyButton.onClick.AddListener(delegate
			{
				// The close button is locked while a purchase is in progress, so the popup cannot
				// be closed in the middle of the presentation. Handler turns it back on the next
				// time the popup is shown.
				closeButton.interactable = false;

				OnClickRandomBoxPopup(shopItemUIData);
				SoundModule.PlayUISound(UISound.Click, buyButton);
			});
			buy10Button.onClick.AddListener(delegate
			{
				closeButton.interactable = false;

				OnClickRandomBoxPopup(shopItemUIData2);
				SoundModule.PlayUISound(UISound.Click, buyButton);
			});
			infoButton.onClick.AddListener(delegate
			{
				// In the Japan region, the probability table opens as a web page, using the item's
				// own address when it has one. Other regions dispatch the in-game probability
				// popup with the current item and box data.
				if (ShopHelper.IsJapan())
				{
					ShowWebPage showWebPage = new ShowWebPage
					{
						pageTitle = "MARVEL BattleLines",
						pageUrl = (!shopItemData.JapanProbability.IsNullOrEmpty()) ? shopItemData.JapanProbability : "https://terms.example/terms/405"
					};
					showWebPage.Dispatch();
					Debug.LogWarning("Probability Table Clicked " + showWebPage.pageUrl);
				}
				else
				{
					ShowShopRandomBoxProbability showShopRandomBoxProbability = new ShowShopRandomBoxProbability();
					showShopRandomBoxProbability.Data = shopItemData;
					showShopRandomBoxProbability.RandomBoxData = randomBoxData;
					showShopRandomBoxProbability.Dispatch();
				}
			});
			OnClose = (Action)Delegate.Combine(OnClose, (Action)delegate
			{
				SoundModule.ReturnToMenuPlaylist(true);
			});
			// The slots are collected only here, so the number of pickup cards shown is capped by
			// how many CardView children exist in the prefab.
			cardViewList = new List<CardView>(cardList.GetComponentsInChildren<CardView>());
			base.gameObject.SetActive(value: false);
		}

		/// <summary>
		/// Redraws the free-claim countdown every frame once UpdateFree has set freeTimeNext. After
		/// the time has passed, the text is left as it last was.
		/// </summary>
		private void Update()
		{
			if (!freeTimeNext.HasValue)
			{
				return;
			}
			Timestamp t = freeTimeNext.Value;
			Timestamp t2 = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
			if (!(t < t2))
			{
				TimeSpan timeSpan = t - t2;
				// The hours field is shown only when the Hours component is non-zero. For example,
				// 1h 5m 3s left gives "01:05:03", and 4m 9s gives "04:09".
				string arg = (timeSpan.Hours > 0) ? $"{timeSpan.Hours:d2}:{timeSpan.Minutes:d2}:{timeSpan.Seconds:d2}" : $"{timeSpan.Minutes:d2}:{timeSpan.Seconds:d2}";
				string message = LocalizationDataRepository.TranslateText(FreePurchaseTime);
				freePurchaseText.CheckDefaultFont().text = string.Format(message, arg);
			}
		}

		[Handler]
		private void Handler(ShowShopRandomBoxDetailPopup msg)
		{
			selector.Set("Show");
			Open();

			infoButton.SetActive(value: true);


			closeButton.interactable = true;

			shopItemUIData = msg.Data;
			shopItemData = msg.Data.ShopItemData;
			randomBoxData = RandomBoxDataRepository.GetRandomBoxData(shopItemData.GetFirst().Name);
			// The flag is true when a time-bonus free claim is ready right now. In that case the
			// ten-pack row is hidden, so only the free claim is offered.
			bool flag = shopItemUIData.TimeBonus && shopItemUIData.ShopItem.availableCount > 0 && shopItemData.Count > 0;
			ShopSceneModule.Gacha10ShopItemQuery gacha10Query = new ShopSceneModule.Gacha10ShopItemQuery(shopItemUIData.ShopItemData.Name);
			if (gacha10Query.Query() && !flag)
			{
				shopItemUIData2 = gacha10Query.ShopItemUIData;
				shopItemData2 = shopItemUIData2.ShopItemData;
				// The parent of the button is toggled so that the whole ten-pack row, including
				// its price, appears or disappears together.
				buy10Button.transform.parent.SetActive(value: true);
			}
			else
			{
				shopItemUIData2 = null;
				shopItemData2 = null;
				buy10Button.transform.parent.SetActive(value: false);
			}

			randomBoxNameText.SetTextTranslator(shopItemData.DisplayNameKey);

			randomBoxIcon.sprite = BundleResources.Load<Sprite>(shopItemData.GetFirst().Image);

			probabilityText.SetTextTranslator(randomBoxData.PrCopyKey);
			if (shopItemData.DescriptionKey.IsNullOrEmpty())
			{
				commentText.SetActive(false);
			}
			else
			{
				commentText.SetActive(true);
				commentText.CheckDefaultFont().text = LocalizationDataRepository.TranslateText(shopItemData.DescriptionKey);
			}
			List<string> pickupCardNameList = randomBoxData.GetPickupCardNameList();
			// Boxes with pickup cards shrink the box art from 400 to 340 so the card row fits, and
			// switch from the green frame to the purple one.
			if (pickupCardNameList.Count > 0)
			{
				boxGroup.sizeDelta = new Vector2(340f, 340f);
				randomBoxIcon.rectTransform.sizeDelta = new Vector2(340f, 340f);
				probabilityCardList.SetActive(true);
				frameGreen.SetActive(false);
				framePurple.SetActive(true);
			}
			else
			{
				boxGroup.sizeDelta = new Vector2(400f, 400f);
				randomBoxIcon.rectTransform.sizeDelta = new Vector2(400f, 400f);
				probabilityCardList.SetActive(false);
				frameGreen.SetActive(true);
				framePurple.SetActive(false);
			}
			for (int i = 0; i < cardViewList.Count; i++)
			{
				CardView cardView = cardViewList[i];
				// Slot i gets the i-th pickup card, and any spare slots are hidden. With 2 pickups
				// and 3 slots, for example, the third slot is turned off.
				if (pickupCardNameList.Count > i)
				{
					cardView.SetActive(value: true);
					cardView.Set(CardDataRepository.GetCardData(pickupCardNameList[i]), 1, 0);
				}
				else
				{
					cardView.SetActive(value: false);
				}
			}
			// DateTime.MaxValue means the item has no end date, so the end-time text is hidden.
			if (shopItemData.EndDate != DateTime.MaxValue)
			{
				DateTime t = shopItemData.EndDate.ToLocalTime();
				endTimeText.SetActive(value: true);
				// Converts to a 12-hour clock. Hour 0 gives 12 AM, hour 12 gives 12 PM, and hour
				// 15 gives 3 PM.
				int hour12 = (t.Hour % 12 == 0) ? 12 : (t.Hour % 12);
				endTimeText.SetTextTranslator("Text/Shop/CardsPackEndTime", t.Year, t.Month, t.Day, hour12, (t.Hour < 12) ? "AM" : "PM");
			}
			else
			{
				endTimeText.SetActive(value: false);
			}
			// UpdateMoney sets the button states and UpdatePrice sets their labels. Both depend on
			// shopItemData2, which was decided above.
			UpdateMoney();
			UpdatePrice();
			UpdateFree();
			SoundModule.PlayPlaylistSimple(Playlist.RandomBoxWaitingLoop);
		}

		/// <summary>
		/// Hides the wallet display for store-product or unpriced items. Otherwise it shows the
		/// player's balance in the item's currency and enables each buy button only if it can be
		/// afforded.
		/// </summary>
		private void UpdateMoney()
		{
			if (!shopItemData.ToyProductId.IsNullOrEmpty() || shopItemData.ShopPriceType == "None")
			{
				moneyIcon.SetActive(value: false);
				moneyIconBG.SetActive(value: false);
				return;
			}
			moneyIcon.SetActive(value: true);
			moneyIconBG.SetActive(value: true);
			string shopPriceType = shopItemData.ShopPriceType;
			MoneyModule.GetMoneyQuery getMoneyQuery = new MoneyModule.GetMoneyQuery(shopPriceType);
			if (getMoneyQuery.Query())
			{
				money = getMoneyQuery.Money;
				moneyValueText.CheckDefaultFont().text = ValueTextUpdater.GetLocaleValue(money);
				// USD and KRW are paid through the store rather than from the wallet, so both
				// buttons stay enabled whatever the balance.
				if (shopPriceType == "USD" || shopPriceType == "KRW")
				{
					UpdateButton(buyButton, priceText, purchasable: true);
					UpdateButton(buy10Button, price10Text, purchasable: true);
				}
				else
				{
					if (shopItemData != null && shopItemData.ShopPrice.HasValue)
					{
						// A ready time-bonus claim is always enabled. Otherwise the balance must
						// reach the price; with a balance of 90 and a price of 100, for example,
						// the button is disabled and its price turns red.
						UpdateButton(buyButton, priceText, (shopItemUIData.TimeBonus || (shopItemData.ShopPrice.HasValue && money >= shopItemData.ShopPrice)) ? true : false);
					}
					if (shopItemData2 != null && shopItemData2.ShopPrice.HasValue)
					{
						UpdateButton(buy10Button, price10Text, (shopItemData2.ShopPrice.HasValue && money >= shopItemData2.ShopPrice) ? true : false);
					}
				}
				
				// The wallet icon is updated only when the money query succeeds. If it fails, the
				// icon and balance keep their previous values.
				UpdateMoneyTypeSelector(moneyIconSelector, shopPriceType);
			}
		}

		private void UpdatePrice()
		{
			UpdateMoneyTypeSelector(priceIconSelector, shopItemData.ShopPriceType);
			// A localized store price string takes priority over the numeric in-game price.
			priceText.CheckDefaultFont().text = (!shopItemData.ToyLocalPrice.IsNullOrEmpty()) ? shopItemData.ToyLocalPrice : shopItemData.ShopPrice.ToString();
			if (shopItemData2 != null)
			{
				UpdateMoneyTypeSelector(priceIcon10Selector, (shopItemData2 == null) ? shopItemData.ShopPriceType : shopItemData2.ShopPriceType);
				TextTranslator value = buy10Button.gameObject.FindChildByName<TextTranslator>("Text");
				// The ten-pack label shows its first entry's count as a bonus. A count of 11, for
				// example, reads "10+1".
				string a = $"{shopItemData2.GetFirst().Count - 1}+1";
				value.SetStringFormatArgs(a);
				value.ApplyTranslate();
				price10Text.SetActive(true);
				price10Text.CheckDefaultFont().text = (!shopItemData2.ToyLocalPrice.IsNullOrEmpty()) ? shopItemData2.ToyLocalPrice : shopItemData2.ShopPrice.ToString();
			}
			else
			{
				price10Text.SetActive(false);
			}
			// Free items use the receive label with no price text. An item counts as free when a
			// time-bonus claim is ready, or when it has a price of zero and no store price.
			if (shopItemUIData.TimeBonus || (shopItemData.ShopPrice.HasValue && shopItemData.ShopPrice == 0 && shopItemData.ToyLocalPrice.IsNullOrEmpty()))
			{
				buyButton.gameObject.FindChildByName<Text>("Text").SetTextTranslator("Text/Tutorial/Popup/RECEIVE");
				priceText.SetActive(false);
			}
			else
			{
				// The label text depends on whether a ten-pack is offered alongside the single
				// purchase.
				string message = (shopItemData2 != null) ? "Text/Shop/Purchase01" : "Text/ShopScene/Root/PopupCanvas/ShopDetailCardPopup/Root/BuyButton/Button/Text/00010666";
				buyButton.gameObject.FindChildByName<Text>("Text").SetTextTranslator(message);
				priceText.SetActive(true);
			}
			// On a Korean-language device with a non-Korean UI language, the won sign in store
			// prices is spelled out as KRW.
			if ((!shopItemData.ToyProductId.IsNullOrEmpty() || shopItemData.ShopPriceType == "None") && Application.systemLanguage == SystemLanguage.Korean && LocalizationDataRepository.TargetLanguage != Language.Korean)
			{
				priceText.CheckDefaultFont().text = priceText.text.Replace("₩", "KRW");
				price10Text.CheckDefaultFont().text = price10Text.text.Replace("₩", "KRW");
			}
		}

		/// <summary>
		/// Free-claim display for time-bonus items that have a non-zero claim limit. Any other item
		/// hides the counter text.
		/// </summary>
		private void UpdateFree()
		{
			if (shopItemData.SellingType == SellingType.TimeBonus && shopItemData.Count > 0)
			{
				freePurchaseText.gameObject.SetActive(true);
				int count = shopItemData.Count;
				int availableCount = shopItemUIData.ShopItem.availableCount;
				// The three cases work as follows. A ready claim shows the remaining count out of
				// the limit. Claims that are available but not yet ready leave the text to the
				// Update countdown. When no claims are left, the count is shown and the countdown
				// is armed as well, so from the next frame the countdown text replaces the count.
				if (availableCount > 0)
				{
					if (shopItemUIData.TimeBonus)
					{
						freePurchaseText.SetTextTranslator(FreePurchaseCount, availableCount, count);
					}
					else
					{
						freeTimeNext = shopItemUIData.ShopItem.nextAvailableTime;
					}
				}
				else
				{
					freePurchaseText.SetTextTranslator(FreePurchaseCount, availableCount, count);
					freeTimeNext = shopItemUIData.ShopItem.nextAvailableTime;
				}
			}
			else
			{
				freePurchaseText.SetActive(value: false);
			}
		}

		/// <summary>
		/// Enabled buttons get white price text and disabled ones get red, so the price colour
		/// signals whether the player can afford the item.
		/// </summary>
		private void UpdateButton(Button targetButton, Text targetText, bool purchasable)
		{
			if (purchasable)
			{
				targetButton.interactable = true;
				targetText.color = Color.white;
			}
			else
			{
				targetButton.interactable = false;
				targetText.color = Color.red;
			}
		}

		/// <summary>
		/// The listed currencies map to selector states of the same name. Null or any other value,
		/// including store currencies, shows the cash icon.
		/// </summary>
		private void UpdateMoneyTypeSelector(StateSelector_V3 targetSelector, string moneyType)
		{
			if (moneyType == null)
			{
				targetSelector.Set("Cash");
				return;
			}
			switch (moneyType)
			{
			case "Gold":
			case "Gem":
			case "SpecialMission":
			case "Operation":
			case "InstantCompleteTicket":
			case "CommonParticle":
			case "UncommonParticle":
			case "RareParticle":
			case "EpicParticle":
			case "Arena":
			case "RChallenge":
				targetSelector.Set(moneyType);
				break;
			default:
				targetSelector.Set("Cash");
				break;
			}
		}

		/// <summary>
		/// Starts the purchase and the box-opening animation at the same time. despawnList collects
		/// every effect spawned by the timers and tweens so that resetPresentation can clear them
		/// all, whether the purchase succeeds or fails.
		/// </summary>
		private void OnClickRandomBoxPopup(ShopItemUIData shopItemUIData)
		{
			SoundModule.PlayPlaylistSimple(Playlist.RandomBoxIntro);
			List<GameObject> despawnList = new List<GameObject>();
			// Undoes the presentation: the icon returns to its position, the looping shake tween
			// is killed, the effects are despawned, and the popup is deactivated. It runs after
			// ShowRandomBox on success, or directly on failure.
			Action resetPresentation = delegate
			{
				randomBoxIcon.SetActive(value: true);
				SetActiveForRandomBoxPresentation(true);
				randomBoxIcon.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				ActiveTweenPool.Instance.Kill(randomBoxIcon.GetHashCode());
				foreach (GameObject item in despawnList)
				{
					EffectPrefabPool.Despawn(item);
				}
				base.gameObject.SetActive(value: false);
			};
			// Vertical offset, in anchored units, that the icon drops by and that every opening
			// effect is placed at, so the effects stay lined up with the moved icon.
			float boxImageHeight = -100f;
			new BuyShopItem(shopItemUIData, delegate
			{
				UpdateMoney();
				MailModule mailModule = GameSystem.FindModule<MailModule>();
				// The purchased cards arrive as mail rewards. They are taken out for this item
				// name here and shown in the reward modal once the box presentation finishes.
				List<MailRewardData> rewards = mailModule.PopItemPurchased(shopItemUIData.ShopItem.itemName);
				List<string> cards = rewards.Select((MailRewardData x) => x.ProductName).ToList();
				Action onComplete = delegate
				{
					new ModalModule.OpenMailRewardCall
					{
						RewardKey = "SHOP_ITEM_PURCHASED",
						RewardDataList = rewards,
						IsSkipPresentation = true
					}.Dispatch();
				};
				RandomBoxCardPackData cardPackData = new RandomBoxCardPackData
				{
					RandomBoxKey = shopItemUIData.ShopItemData.Name
				};
				new PreparePrefabOnRoot
				{
					PrefabPath = "Prefabs/Cutscene/RandomBox/RandomBoxRoot",
					Name = "RandomBoxRoot",
					PresentationType = typeof(RandomBoxMainPresentation)
				}.Dispatch();
				// Checks whether any drawn card is Epic. Only then does the extra aura effect
				// play, along with a vibration just before it.
				bool flag = false;
				foreach (string item2 in cards)
				{
					CardData cardData = CardDataRepository.GetCardData(item2);
					if (cardData.rarity == CardRarity.Epic)
					{
						flag = true;
						break;
					}
				}
				if (flag)
				{
					// Timeline after success: vibration at 0.7s and aura at 0.8s (both only for an
					// Epic card), curtain at 1s, and at 2s the hand-off to ShowRandomBox followed
					// by the reset.
					IxmeZa.DOVirtualEx.DelayedCallFix(0.7f, delegate
					{
						VibrationModule.VibrateDevice(CustomAndroidVibration.Default, HapticTypes.Failure, VibrationModule.VibrationConfig.Etc);
					});
					IxmeZa.DOVirtualEx.DelayedCallFix(0.8f, delegate
					{
						GameObject gameObject = CommonTools.EffectTool.PlayOnce("Prefabs/Cutscene/RandomBox/Fx_RandomBox_UIOpenFrontAura", randomBoxIcon.transform.parent);
						gameObject.transform.localPosition = new Vector3(0f, boxImageHeight, 0f);
						gameObject.transform.SetAsFirstSibling();
						despawnList.Add(gameObject);
					});
				}
				IxmeZa.DOVirtualEx.DelayedCallFix(1f, delegate
				{
					GameObject gameObject2 = CommonTools.EffectTool.PlayOnce("Prefabs/Cutscene/RandomBox/Fx_RandomBox_OpenFrontCurtain", randomBoxIcon.transform.parent);
					gameObject2.transform.localPosition = new Vector3(0f, boxImageHeight, 0f);
					despawnList.Add(gameObject2);
				});
				IxmeZa.DOVirtualEx.DelayedCallFix(2f, delegate
				{
					new ShowRandomBox
					{
						CardNames = cards,
						CardPackData = cardPackData,
						SkipIntro = true,
						OnComplete = onComplete
					}.Dispatch();
					resetPresentation();
				});
			}, delegate
			{
				resetPresentation();
			}).Dispatch();
			// Hides the popup's text and buttons while the icon animates. Disabling the layout
			// components keeps them from snapping the icon back into place during the tween.
			SetActiveForRandomBoxPresentation(false);
			RectTransform rectTransform = randomBoxIcon.GetComponent<RectTransform>();
			Tweener tweener = rectTransform.DOAnchoredMove(new Vector2(0f, boxImageHeight), 0.2f).OnComplete(delegate
			{
				// The shake loops forever. It is registered in ActiveTweenPool under the icon's
				// hash code, which is the only thing that lets resetPresentation kill it.
				Tweener tweener2 = rectTransform.DOShakeAnchorPos(1f, 15f, 20, 90f, true, true).SetLoops(-1);
				ActiveTweenPool.Instance.Add(randomBoxIcon.GetHashCode(), tweener2);
				GameObject gameObject = EffectPrefabPool.Spawn("Prefabs/Cutscene/RandomBox/Fx_RandomBox_UIGlow", randomBoxIcon.transform);
				// The glow is placed 200 units above in sprite pixels, scaled to the displayed
				// size. For example, a 340-high rect showing a 680-high sprite gives an offset of
				// 100.
				gameObject.transform.localPosition = new Vector3(0f, 200f * (randomBoxIcon.rectTransform.rect.height / randomBoxIcon.sprite.rect.height), 0f);
				despawnList.Add(gameObject);
				GameObject gameObject2 = CommonTools.EffectTool.PlayLoop("Prefabs/Cutscene/RandomBox/Fx_RandomBox_UIOpenBackStart", randomBoxIcon.transform.parent);
				gameObject2.transform.localPosition = new Vector3(0f, boxImageHeight, 0f);
				gameObject2.transform.SetAsFirstSibling();
				despawnList.Add(gameObject2);
				GameObject gameObject3 = EffectPrefabPool.Spawn("Prefabs/Cutscene/RandomBox/Fx_RandomBox_UIOpenFrontStart", randomBoxIcon.transform.parent);
				gameObject3.transform.localPosition = new Vector3(0f, boxImageHeight, 0f);
				despawnList.Add(gameObject3);
			});
		}


		/// <summary>
		/// Toggles the popup content around the presentation. Turning it back on does not re-show
		/// the info button, probability list or end time; those return only when Handler runs for
		/// the next show.
		/// </summary>
		private void SetActiveForRandomBoxPresentation(bool active)
		{
			ContentSizeFitter component = cardLayout.GetComponent<ContentSizeFitter>();
			component.enabled = active;
			VerticalLayoutGroup component2 = cardLayout.GetComponent<VerticalLayoutGroup>();
			component2.enabled = active;
			randomBoxNameText.gameObject.SetActive(active);
			commentText.gameObject.SetActive(active);
			if (!active)
			{
				infoButton.SetActive(false);
				probabilityCardList.SetActive(false);
				endTimeText.gameObject.SetActive(false);
			}
			buttonGroup.gameObject.SetActive(active);
			freePurchaseText.gameObject.SetActive(active);
			bgTrigger.SetTriggerActive(active);
		}

		/// <summary>
		/// Close animation: input stays blocked from start to finish, and at 0.2s the extra
		/// elements are hidden and the popup is deactivated.
		/// </summary>
		public override Tween GetCloseSequence()
		{
			// The Unity null check covers a popup whose object has already been destroyed; in that
			// case no close sequence is returned.
			if (gameObject == null)
			{
				return null;
			}
			Sequence sequence = DOTween.Sequence();
			sequence.OnStart(delegate
			{
				new ModalModule.EnableInputBlock().Dispatch();
			});
			sequence.OnComplete(delegate
			{
				new ModalModule.DisableInputBlock().Dispatch();
			});
			sequence.InsertCallback(0.2f, delegate
			{
				// Each reference is checked on its own, since the callback runs 0.2s later, when
				// parts of the hierarchy may already be destroyed.
				if (probabilityCardList != null)
				{
					probabilityCardList.SetActive(false);
				}
				if (endTimeText != null)
				{
					endTimeText.gameObject.SetActive(false);
				}
				if(infoButton != null)
				{
					infoButton.SetActive(false);
				}
				if (gameObject != null)
				{
					gameObject.SetActive(false);
				}
			});
			return sequence;
		}
	}
}
