/*
 * Shows one card in detail, with its summary text, a hint button for where the card can be got,
 * and an optional upgrade gauge. Both Initialize overloads store the card, level, flags and start
 * point, then call UpdateUI and Open. Only the CardRow overload, or a later Update message, can
 * build the upgrade section, because UpdateUI needs a row to make a CardElement. Opening and
 * closing join a card fly-in or fly-out from startPosition with the button animation. The upgrade
 * button closes the popup and hands off to either the older level-up popup or a direct level-up
 * request, depending on a feature option.
 */
using ZenviRen;
using static ZenviRen.Data.DB;
using ZenviRen.DeckEditor;
using ZenviRen.DuelScene;
using ZenviRen.Localization;
using ZenviRen.ReddotIndicator;
using ZenviRen.Sound;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using CardModule = ZenviRen.CardModule;
using MessageBase = Melvezo.MessageBase;


using EvtaRel.Data;

using ZenviRen.Protocol;
namespace ZenviRen.UI.Modal
{
	public partial class DetailCardPopup : BasePopup
	{
		/// <summary>
		/// Carries a fresh row to Handler, which rebuilds the view and, when setupUpgrade is set,
		/// the upgrade gauge.
		/// </summary>
		public class Update : MessageBase
		{
			public CardRow	CardRow;
		}

		[SceneObject("./")]
		private ButtonGroupUIAnimation			buttonUIAnimation;

		[SceneObject("./")]
		private DetailCardUIAnimation			cardUIAnimation;

		[SceneObject("./CARD_Detail")]
		private CardView						cardView;
		[SceneObject("./CARD_Detail")]
		private CardViewDetailLayout			cardViewDetailLayout;

		[SceneObject("./UpgradeGauge")]
		private MVProgressBar					progressBar;
		[SceneObject("./UpgradeGauge")]
		private StatusSelector					upgradeGaugeStatus;
		[SceneObject("./UpgradeGauge/Text")]
		private Text							upgradeCountText;

		[SceneObject("./UpgradeButton")]
		private Button							upgradeButton;
		[SceneObject("./UpgradeButton")]
		private StatusSelector					upgradeButtonStatusSelector;

		[SceneObject("./CloseButton")]
		private Button							closeButton;

		[SceneObject("./FlowText")]
		private FlowText						flowText;

		[SceneObject("./Background")]
		private Button							background;

		[SceneObject("./CollectionHintButton")]
		private Button							getInfoButton;

		/// <summary>
		/// Null until Initialize; the hint button's handler returns early while it is null.
		/// </summary>
		private CardData						cardData;
		private int								level;
		/// <summary>
		/// Built only when UpdateUI gets a row and setupUpgrade is true; while it is null,
		/// CardLevelUp does nothing.
		/// </summary>
		private CardElement						cardElement = null;

		private bool							setupUpgrade;
		private bool							isRelativeCardPopup;
		/// <summary>
		/// A world-space point handed to the card animation, which converts it into the card
		/// parent's local space. The default is the zero vector.
		/// </summary>
		private Vector3							startPosition;

		protected override void Awake()
		{
			base.Awake();

			closeButton.onClick.AddListener(Close);
			background.onClick.AddListener(Close);

			closeButton.onClick.AddListener(()=>
			{
				SoundModule.PlayUISound(UISound.Cancel, closeButton);
			});

			background.onClick.AddListener(()=>
			{
				SoundModule.PlayUISound(UISound.Cancel, background);
			});

			getInfoButton.onClick.AddListener(()=>
			{
				if(cardData == null)
					return;
				
				SoundModule.PlayUISound(UISound.Click, getInfoButton.gameObject);
				new ModalModule.OpenAcquirableStagePopupCall(cardData.name).Dispatch();
			});


			upgradeButton.onClick.AddListener(()=>
			{
				SoundModule.PlayUISound(UISound.Click, upgradeButton.gameObject);
				CardLevelUp();
			});

			// Hides the warning band on every close so it does not carry over to the next card
			// shown.
			OnClose += ()=>
			{
				cardViewDetailLayout.HideWarningBand();
			};
		}

		[Handler]
		private void Handler(Update msg)
		{
			UpdateUI(msg.CardRow);
		}

		public void Initialize(CardData cardData, int level, bool setupUpgrade, bool isRelativeCardPopup = false, Vector3 startPosition = new Vector3())
		{
			this.cardData					= cardData;
			this.level						= level;

			this.setupUpgrade				= setupUpgrade;
			this.isRelativeCardPopup		= isRelativeCardPopup;
			this.startPosition				= startPosition;

			UpdateUI();
			Open();
		}

		public void Initialize(CardRow cardRow, bool setupUpgrade, bool isRelativeCardPopup = false, Vector3 startPosition = new Vector3())
		{
			// Resolves card data by the row's raw name, and takes the level from the row.
			cardData					= CardDataRepository.GetCardData(cardRow.cardName.RawValue);
			level						= cardRow.level;

			this.setupUpgrade			= setupUpgrade;
			this.isRelativeCardPopup	= isRelativeCardPopup;
			this.startPosition			= startPosition;

			// Passing the row lets UpdateUI build the upgrade section.
			UpdateUI(cardRow);
			Open();
		}

		public override Tween GetOpenSequence()
		{
			var sequence = DOTween.Sequence();
			// This near-instant move to the current position is the sequence's first step; the
			// card and button animations are joined to it, so both start together.
			sequence.Append(gameObject.transform.DOLocalMove(transform.localPosition, 0.0001f));
			sequence.Join(cardUIAnimation.Show(startPosition));
			sequence.Join(buttonUIAnimation.Show());
			return sequence;
		}

		public override Tween GetCloseSequence()
		{
			// Returns no tween when the object is already destroyed (Unity's overloaded null
			// check).
			if (gameObject == null)
				return null;
			var sequence = DOTween.Sequence();
			sequence.Append(gameObject.transform.DOLocalMove(transform.localPosition, 0.0001f));
			sequence.Join(cardUIAnimation.Hide());
			sequence.Join(buttonUIAnimation.Hide());
			return sequence;
		}

		private void UpdateUI(CardRow cardRow = null)
		{
			cardViewDetailLayout.IsRelativeCardPopup	= isRelativeCardPopup;
			cardView.Set(cardData, level);
			new GyroscopeDetailCard.Open(cardView.gameObject).Dispatch();

			//Show Card summary
			flowText.Stop();
			if(cardData.cardType!=CardType.EventCard)
			{
				flowText.Init(LocalizationDataRepository.TranslateText(cardData.summaryKey));
				flowText.Play();
			}

			//get info button
			var getAcquirableStageIdListQuery = new CardModule.GetAcquirableStageIdList()
			{
				CardName = cardData.name
			};
			// True only when the query succeeds and returns at least one stage. The button is
			// usable if the card can be got somewhere, or if the player owns it and it can be
			// bought with gold.
			bool existSomeWhere = getAcquirableStageIdListQuery.Query() && getAcquirableStageIdListQuery.AcquirableStageIdList.Count>0;
			bool isMyCard = new CardModule.IsMyCard()
			{
				CardName = cardData.name
			}.Query();
			getInfoButton .interactable = existSomeWhere  || (isMyCard && cardData.IsPurchasableByGold());

			var stateModule = GameSystem.FindModule<MVStateModule>();
			// The hint button is hidden while the game is in the shop state.
			getInfoButton.SetActive(stateModule.CurrentState != MVStateModule.State.Shop);

			// Without a row, or with setupUpgrade off, the gauge is hidden and the spacer below
			// the card is shown.
			if (cardRow != null && setupUpgrade==true)
			{
				cardElement						= new CardElement(cardRow, -1, false, false);
				SetupUpgrade();
			}
			else
			{
				upgradeGroup						.SetActive(false);
				spaceUnderCard						.SetActive(true);
			}

			//view mode
			var viewButtonsQuery					= new DeckEditorSceneModule.ViewButtons();
			// View mode can only hide more: each button stays active only if it already was and
			// the query allows it.
			if (viewButtonsQuery.Query() == true)
			{
				getInfoButton						.SetActive(getInfoButton.GetActiveSelf() && viewButtonsQuery.VIewGetInfoButton);
				upgradeGroup						.SetActive(upgradeGroup.activeSelf && viewButtonsQuery.ViewUpgradeButton);
			}
		}

		private void SetupUpgrade()
		{
			upgradeGroup									.SetActive(true);
			spaceUnderCard									.SetActive(false);

			cardView.Set(cardData, cardElement.Level);

			// At level 1 both counts are raised by one. Example: Level 1, Extra 2,
			// NextLevelUpCount 3 shows "3/4", fills 0.75 and is not upgradeable. Level 2 with
			// Extra 4 and need 4 shows "4/4" and is upgradeable.
			var extraCount = cardElement.Level != 1 ? cardElement.Extra : (cardElement.Extra + 1);
			var needCount = cardElement.Level != 1 ? cardElement.NextLevelUpCount : (cardElement.NextLevelUpCount + 1);
			// A need of 1 or less skips the ratio and shows a full gauge. The count reads "+5" for
			// 5, and "0" or "-1" as plain numbers.
			if (needCount > 1)
			{
				var isUpgradeable							= extraCount >= needCount;
				upgradeGaugeStatus							.Set(isUpgradeable ? "Upgradeable" : "UnUpgradeable");
				upgradeCountText							.CheckDefaultFont().text = string.Format("{0}/{1}", extraCount, needCount);
				progressBar									.Value = extraCount / (float)needCount;

				var reddotIndicator							= GameSystem.FindModule<ReddotIndicatorModule>();
				// The red dot is shown only when the card is upgradeable and the reddot module
				// reports enhance status for this card name and gold cost.
				if (isUpgradeable && reddotIndicator.GetCardEnhanceIndicatorStatus(cardData.name, cardElement.NextLevelUpGold))
				{
					upgradeButtonStatusSelector					.Set(ReddotIndicatorModule.NEW_MARK_ON);
				}
				else
				{
					upgradeButtonStatusSelector					.Set(ReddotIndicatorModule.NEW_MARK_OFF);
				}
			}
			else
			{
				upgradeGaugeStatus							.Set("UnUpgradeable");
				upgradeButtonStatusSelector					.Set(ReddotIndicatorModule.NEW_MARK_OFF);
				upgradeCountText							.CheckDefaultFont().text = (extraCount <= 0 ? string.Empty : "+") + extraCount;
				progressBar									.Value = 1;
			}
			// The button stays usable whenever the need is positive, even when the gauge reads
			// UnUpgradeable.
			upgradeButton									.interactable = (needCount > 0);
		}

		private void CardLevelUp()
		{
			if (cardElement == null)
			{
				return;
			}

			// Both branches close only this popup first. The legacy option opens the level-up
			// popup with the element; otherwise a level-up request is sent with the card name and
			// current level.
			if (FeatureMatrix.Get("CardLevelUp") == FeatureOption.Legacy)
			{
				QuickClose();//팝업만 닫고
				new ModalModule.OpenCardLevelUpPopup()
				{
					CardElement = cardElement
				}.Dispatch();
			}
			else
			{
				QuickClose(); //팝업만 닫고
				new CardLevelUpModule.RequestCardLevelUp()
				{
					CardName = cardElement.CardData.name,
					Level = cardElement.Level
				}.Dispatch();
			}
		}
	}
}
