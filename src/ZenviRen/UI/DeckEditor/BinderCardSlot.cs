/*
 * Drives one card slot in the deck editor's binder. Beyond the base card slot, it shows an upgrade
 * gauge made of a progress bar, a count text and a status, and animates that gauge in and out
 * along with card flips. SetCard fills the gauge from a CardElement and checks the player's gold
 * and particle balances to choose an upgrade status. The flip overrides join a gauge show or hide
 * tween to the base flip. The new, red-dot and recommend flags are stored by SetCard and read
 * again when the show tween completes, not when it is built.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using Melvezo;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DeckEditor
{
	public class BinderCardSlot : DeckEditorCardSlot
	{
		[SerializeField, FoldoutGroup("Gauge Animation")]
		float moveDuration = 0.25f;
		[SerializeField, FoldoutGroup("Gauge Animation")]
		float alphaDuration = 0.25f;
		[SerializeField, FoldoutGroup("Gauge Animation")]
		Ease showEase = Ease.OutCubic;
		[SerializeField, FoldoutGroup("Gauge Animation")]
		Ease hideEase = Ease.InCubic;

		[SceneObject("./UpgradeGauge")]
		MVProgressBar progressBar;
		[SceneObject("./UpgradeGauge")]
		StatusSelector upgradeStatusSelector;
		[SceneObject("./UpgradeGauge")]
		CanvasGroup gaugeCanvasGroup;
		[SceneObject("./Card")]
		StatusSelector cardStatusSelector;
		[SceneObject("./UpgradeGauge/Text")]
		Text countText;
		/// <summary>
		/// The first number is wrapped in white color markup. A result reads like "3 / 5".
		/// </summary>
		const string STR_CARD_COUNT = "<Color=#ffffff>{0}</color> / {1}";

		/// <summary>
		/// This is the gauge's resting local position. The hidden position is this value plus 20
		/// units up.
		/// </summary>
		Vector3 gaugeStartPos;
		bool isNew;
		bool hasIndicator;
		bool isRecommand;

		/// <summary>
		/// Holds the last gauge sequence built, show or hide. OnDestroy kills only this one.
		/// </summary>
		Sequence currentSequence;

		public override SlotType Type { get { return SlotType.Binder; } }

		protected override void Awake()
		{
			base.Awake();

			// This must be captured before ResetCard runs, because ResetCard moves the bar to the
			// raised position.
			gaugeStartPos = progressBar.transform.localPosition;

			ResetCard();
		}

		protected override void OnDestroy()
		{
			if (currentSequence != null && currentSequence.IsActive())
				currentSequence.Kill();
		}

		/// <summary>
		/// Leaves the gauge in its hidden state: bar inactive, card on its back side, marks off,
		/// fully transparent and raised 20 units.
		/// </summary>
		protected override void ResetCard()
		{
			base.ResetCard();

			progressBar.SetActive(false);
			cardView.IsBackSide = true;
			cardStatusSelector.Set(ReddotIndicator.ReddotIndicatorModule.NEW_MARK_OFF);
			cardStatusSelector.Set("RecommendOff");
			gaugeCanvasGroup.alpha = 0.0f;
			progressBar.transform.localPosition = gaugeStartPos + Vector3.up * 20.0f;
		}

		/// <summary>
		/// With isTween false, the slot snaps straight to the shown state: front side, full alpha
		/// and resting position. With isTween true, the hidden state stays in place for a flip
		/// sequence to animate.
		/// </summary>
		public void SetCard(ZenviRen.DeckEditor.CardElement element, bool isTween)
		{
			SetCard(element);
			if (!isTween)
			{
				cardView.IsBackSide = false;
				gaugeCanvasGroup.alpha = 1.0f;
				progressBar.transform.localPosition = gaugeStartPos;
			}
		}

		public override void SetCard(ZenviRen.DeckEditor.CardElement element)
		{
			base.SetCard(element);

			if (element == null)
				return;

			// A card already in the deck cannot be dragged from the binder.
			Dragable = !element.IsInDeck;
			isNew = element.IsNewCard;
			hasIndicator = element.HasIndicator;

			progressBar.SetActive(true);

			//If upgradeable images visible
			var sceneInfoViewButtons = new ZenviRen.DeckEditor.DeckEditorSceneModule.ViewButtons();
			// If the ViewButtons query gets no answer, upgrading is allowed. Otherwise
			// ViewUpgradeButton decides.
			bool isAllowdUpgrade = !sceneInfoViewButtons.Query() || sceneInfoViewButtons.ViewUpgradeButton; //Null is default
			
			// At level 1, both counts are shifted up by one. For example, Level 1 with Extra 2 and
			// NextLevelUpCount 4 shows "3 / 5" and a bar value of 0.6.
			int elementExtra = element.Level == 1 ? element.Extra + 1 : element.Extra;
			int nextLevelUpCount = element.Level == 1 ? element.NextLevelUpCount + 1 : element.NextLevelUpCount;

			// The gauge is shown only when more than one copy is needed and upgrading is allowed.
			// Otherwise it is hidden.
			if (nextLevelUpCount > 1 && isAllowdUpgrade)
			{
				var status = "UnUpgradeable";
				var getMoneyQuery = new MoneyModule.GetMoneyQuery(EvtaRel.MoneyType.Gold.RawValue);
				getMoneyQuery.Query();
				int haveGold = getMoneyQuery.Money;

				// When there are enough extras, only gold decides between Upgradeable and
				// UpgradeableNoCost.
				if (elementExtra >= nextLevelUpCount)
					status = haveGold >= element.NextLevelUpGold ? "Upgradeable" : "UpgradeableNoCost";
				else
				{
					// Missing extras can be covered by particles of the card's rarity. The amount
					// needed is missing extras times RatioOfExtraToParticle, so 3 / 5 with a ratio
					// of 10 needs 20. If there are too few particles, the status stays
					// UnUpgradeable.
					var cardRarity = CardRarityDataRepository.Data[element.CardData.rarity];
					var getMoneyForParticleQuery = new MoneyModule.GetMoneyQuery(cardRarity.ParticleName);
					// A failed query only logs an error. Execution continues with whatever Money
					// holds.
					if (!getMoneyForParticleQuery.Query())
						Trace.Error("Invalid Money Type - Particle");
					int haveParticle = getMoneyForParticleQuery.Money;
					int ExtraForLevelUp = nextLevelUpCount - elementExtra;
					int needParticle = ExtraForLevelUp * cardRarity.RatioOfExtraToParticle;
					if (haveParticle >= needParticle)
						status = haveGold >= element.NextLevelUpGold ? "Upgradeable" : "UpgradeableNoCost";
				}

				upgradeStatusSelector.Set(status);
				countText.CheckDefaultFont().text = string.Format(STR_CARD_COUNT, elementExtra, nextLevelUpCount);
				// This is a float ratio, and it goes above 1 when extras exceed the requirement.
				// For example, 6 / 5 gives 1.2.
				progressBar.Value = (float)elementExtra / (float)nextLevelUpCount;
			}
			else
				progressBar.SetActive(false);

			// The recommend mark applies only to cards not already in the deck.
			isRecommand = element.IsRecommend && !element.IsInDeck;
			cardStatusSelector.Set(isRecommand ? "RecommendOn" : "RecommendOff");

			cardStatusSelector.Set(isNew ? ReddotIndicator.ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicator.ReddotIndicatorModule.NEW_MARK_OFF);
		}

		/// <summary>
		/// Join makes the gauge show start at the same time as the base front flip.
		/// </summary>
		public override Sequence GetFlipFrontsideSequence(bool isImmediatley = false)
		{
			var seq = DOTween.Sequence();
			seq.Append(base.GetFlipFrontsideSequence(isImmediatley));
			seq.Join(GetShowGaugeSequence(isImmediatley));
			return seq;
		}

		public override Sequence GetFlipBacksideSequence(bool isImmediatley = false)
		{
			var seq = DOTween.Sequence();
			seq.Append(base.GetFlipBacksideSequence(isImmediatley));
			seq.Join(GetHideGaugeSequence(isImmediatley));
			return seq;
		}

		/// <summary>
		/// Flipping to empty also hides the gauge, the same way the back-side flip does.
		/// </summary>
		public override Sequence GetFlipEmptySequence(bool isImmediatley = false)
		{
			var seq = DOTween.Sequence();
			seq.Append(base.GetFlipEmptySequence(isImmediatley));
			seq.Join(GetHideGaugeSequence(isImmediatley));
			return seq;
		}

		Sequence GetShowGaugeSequence(bool isImmediatley = false)
		{
			// Kills whatever ActiveTweenPool holds under this slot's hash code. That is the same
			// key the new sequence is added under below.
			ActiveTweenPool.Instance.Kill(GetHashCode(), false);

			// The red dot stays off while the gauge slides in and is restored in OnComplete.
			cardStatusSelector.Set("RedDotOff");

			// Immediate mode scales only the move to almost zero. The alpha step always uses
			// alphaDuration. With the defaults, the move lasts 0.25 × 0.5 = 0.125 s.
			float timeScale = isImmediatley ? 0.00001f : 1.0f;
			var showDuration = moveDuration * 0.5f * timeScale;
			var seq = DOTween.Sequence();
			seq.Append(progressBar.transform.DOLocalMove(gaugeStartPos, showDuration).SetEase(showEase));
			// The fade is appended, so it starts only after the move has finished.
			seq.Append(DOTween.To(() => gaugeCanvasGroup.alpha, a => gaugeCanvasGroup.alpha = a, 1.0f, alphaDuration).SetEase(showEase));
			// isNew, hasIndicator and isRecommand are read here at completion time. This means a
			// SetCard call made after the sequence was built still shows up.
			seq.OnComplete(() =>
			{
				cardStatusSelector.Set(isNew ? ReddotIndicator.ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicator.ReddotIndicatorModule.NEW_MARK_OFF);

				if (hasIndicator)
				{
					cardStatusSelector.Set("RedDotOn");
				}

				cardStatusSelector.Set(isRecommand ? "RecommendOn" : "RecommendOff");
			});

			currentSequence = seq;
			ActiveTweenPool.Instance.Add(GetHashCode(), seq);

			return seq;
		}

		/// <summary>
		/// Unlike the show sequence, this one is not registered in ActiveTweenPool. It is only
		/// stored in currentSequence.
		/// </summary>
		Sequence GetHideGaugeSequence(bool isImmediatley = false)
		{
			float timeScale = isImmediatley ? 0.00001f : 1.0f;
			var hideDuration = moveDuration * 0.5f * timeScale;
			var seq = DOTween.Sequence();
			// The marks are cleared as soon as the sequence starts, before the gauge moves.
			seq.OnStart(() =>
			{
				cardStatusSelector.Set(ReddotIndicator.ReddotIndicatorModule.NEW_MARK_OFF);
				cardStatusSelector.Set("RecommendOff");
			});
			// Moves the bar back to the same raised offset that ResetCard uses.
			seq.Append(progressBar.transform.DOLocalMove(gaugeStartPos + Vector3.up * 20.0f, hideDuration).SetEase(hideEase));
			seq.Append(DOTween.To(() => gaugeCanvasGroup.alpha, a => gaugeCanvasGroup.alpha = a, 0.0f, alphaDuration).SetEase(hideEase));
			currentSequence = seq;
			return seq;
		}
	}
}
