/*
 * Drives one card in the local player's hand through press, drag and release, and updates its
 * enabled look and synergy effect from incoming messages. Initialize caches the card, ghost,
 * transforms, camera, modules and tuning values that every handler relies on. The State field
 * gates which input handlers act: press moves Neutral to Down, begin drag moves Down to Drag, and
 * release returns to Neutral. While dragging, each step moves the card by the pointer's offset
 * from where the drag began, fades it against the ghost above a slanted line, and may flip it face
 * down. Release turns the flip into a discard mark and dispatches the messages that replace, play
 * or rearrange cards.
 */
using UnityEngine;
using DG.Tweening;
using IxmeZa;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.UI;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;

namespace ZenviRen.DuelScene {
  public partial class HandCardBehaviour : MonoBehaviour {
    /// <summary>
    /// Initialize sets Draw; the input handlers set Down, Drag and Neutral; Detail and Discard are
    /// set only through SetDetail and SetDiscard.
    /// </summary>
    public enum State { Neutral, Down, Drag, Detail, Discard, Draw, }

    [HideInInspector]
    public int CardId { get; private set; }
    [HideInInspector]
    public CardView CardView { get; private set; }
    [HideInInspector]
    public bool IsAboveHand { get; private set; }

    [HideInInspector]
    public BoxCollider Collider { get; private set; }
    [HideInInspector]
    public GameObject HitBox { get; private set; }

    [HideInInspector]
    public GameObject RelatedDummy { get; set; }
    [HideInInspector]
    public Vector2 CurrentPoint { get { return rect.anchoredPosition; } }

    public bool isFlipped { get; set; }

    private bool inputLock;
    /// <summary>
    /// Nullable caches so that GlowTime and GlowEase read the presentation data once, on first use.
    /// </summary>
    private float? glowTime;
    private Ease? glowEase;

    private float GlowTime {
      get {
        if (!glowTime.HasValue)
          glowTime = PresentationDataRepository.Data.PlayerHand.GlowTime;

        return glowTime.Value;
      }
    }
    private Ease GlowEase {
      get {
        if (!glowEase.HasValue)
          glowEase = PresentationDataRepository.Data.PlayerHand.GlowEase;

        return glowEase.Value;
      }
    }
    /// <summary>
    /// Offsets from origin, which begin drag or SimulateDrag captures; before either runs they
    /// measure from a zero origin.
    /// </summary>
    private float XDistance {
      get { return rect.anchoredPosition.x - origin.x; }
    }
    private float YDistance {
      get { return rect.anchoredPosition.y - origin.y; }
    }
    /// <summary>
    /// Slanted line y = thresholdConst * x + 100. For example, with CardAngle 45 the slope is 1, so
    /// at XDistance 50 Threshold is 150 and BackThreshold is -50.
    /// </summary>
    private float Threshold {
      get { return thresholdConst * XDistance + 100; }
    }
    private float BackThreshold {
      get { return thresholdConst * XDistance - 100; }
    }
    /// <summary>
    /// Flipping needs YDistance below BackThreshold, but unflipping needs it more than 10 above, so
    /// a card held near the line does not flip back and forth. With BackThreshold -50 it flips
    /// below -50 and unflips above -40.
    /// </summary>
    private bool IsFlipCondition {
      get { return YDistance < BackThreshold; }
    }
    private bool IsUnfilpCondition {
      get { return BackThreshold + 10 < YDistance; }
    }

    public void Initialize(HandCard card_, ParticleSystem ghost_, CanvasGroup ghostCanvasGroup_) {
      card = card_;
      CardId = card.CardId;
      state = State.Draw;
      ghost = ghost_;
      ghostCanvasGroup = ghostCanvasGroup_;

      Collider = GetComponent<BoxCollider>();
      HitBox = transform.FindChildByName("HitBox").gameObject;
      
      rect = GetComponent<RectTransform>();

      canvasGroup = GetComponentInChildren<CanvasGroup>();
      canvasGroup.alpha = 1;

      parentRect = transform.parent.GetComponent<RectTransform>();

      worldCamera = GameObjectEx.Find<Canvas>("Front Layers").worldCamera;

      detailCard = GameSystem.FindModule<UI.DetailCardModule>();
      main = GameSystem.FindModule<DuelSceneMainModule>();
      handModule = GameSystem.FindModule<MyPlayerHandModule>();

      // The collider stays off until a press passes the checks in the Down handler; release turns
      // it off again.
      if (Collider != null)
        Collider.enabled = false;

      selectedScale = PresentationDataRepository.Data.PlayerHand.SelectCardScale;
      selectedDuration = PresentationDataRepository.Data.PlayerHand.SelectCardDuration;
      selectedEase = PresentationDataRepository.Data.PlayerHand.SelectCardEase;

      // Tangent of the configured angle in degrees, used as the slope of both threshold lines.
      thresholdConst = Mathf.Tan(PresentationDataRepository.Data.PlayerHand.CardAngle * Mathf.Deg2Rad);
    }

    /// <summary>
    /// Destroys the dummy if one is set; the RelatedDummy reference itself is not cleared.
    /// </summary>
    public void RemoveFailureRecover() {
      if (RelatedDummy != null)
        Destroy(RelatedDummy);
    }

    public bool IsDrawing() {
      return state == State.Draw;
    }
    public bool IsDragging() {
      return state == State.Drag;
    }
    public bool IsNeutral() {
      return state == State.Neutral;
    }
    public void SetDetail() {
      state = State.Detail;
    }
    public void SetDiscard() {
      state = State.Discard;
    }
    public void SetNeutral() {
      state = State.Neutral;
    }

    /// <summary>
    /// Starts a drag without the begin-drag handler, so no scale tween or downPoint is set; ghost
    /// alpha and flipping are checked once against the current position.
    /// </summary>
    public void SimulateDrag(Vector2 origin_) {
      origin = origin_;
      state = State.Drag;
      AttachGhost();
      FlipIfPossible();
    }

    /// <summary>
    /// CardView is resolved here, before Initialize. The registration with GameSystem is undone in
    /// OnDestroy.
    /// </summary>
    void Awake() {
      CardView = GetComponentInChildren<CardView>();
      GameSystem.RegisterObject(this);
    }

    void OnDestroy() {
      GameSystem.UnregisterObject(this);
    }

    /// <summary>
    /// Converts a screen point into parentRect's local space through the Front Layers canvas
    /// camera.
    /// </summary>
    private Vector2 ScreenPointToLocalPoint(Vector2 currentPosition) {
      Vector2 worldPoint;

      RectTransformUtility.ScreenPointToLocalPointInRectangle(
        parentRect, currentPosition, worldCamera, out worldPoint);

      return worldPoint;
    }

    private void AttachGhost() {
      if (state != State.Drag)
        return;

      // Ghost
      ghost.transform.position = transform.position;
      ghost.transform.localRotation = Quaternion.identity;
      ghost.transform.localScale = transform.localScale;

      if (card.IsAvailable && !ghost.gameObject.activeSelf) {
        ghost.gameObject.SetActive(true);
        ghost.Play();
      }

      // Ghost Alpha
      float currentY = YDistance;
      float currentThreshold = Threshold;
      {
        // Above hand means higher than the upper threshold line, not the back line used for
        // flipping.
        IsAboveHand = currentY > currentThreshold;
      }

      float currentAlpha = 1;
      if (card.IsAvailable && !card.IsMarkedDiscard && IsAboveHand) {
        // Fades by 1 for every 100 units above the line and is capped at 1. For example, 50 units
        // above gives a card alpha of 0.5 and a ghost alpha of 0.5. In any other case the card
        // stays at alpha 1 and the ghost at 0.
        currentAlpha = -0.01f * (currentY - currentThreshold) + 1;
        currentAlpha = currentAlpha > 1 ? 1 : currentAlpha;

        canvasGroup.alpha = currentAlpha;
        ghostCanvasGroup.alpha = 1 - currentAlpha;
      }

      canvasGroup.alpha = currentAlpha;
      ghostCanvasGroup.alpha = 1 - currentAlpha;
    }

    /// <summary>
    /// Does nothing when either flag query fails or the flag is set. For a card already marked for
    /// discard the flip and unflip rules are swapped, so dragging it below the line turns it face
    /// up again.
    /// </summary>
    public void FlipIfPossible() {
      AskFlag askDisableCardReplace = new AskFlag { DuelFlag = DuelFlag.DisableCardReplace };
      if (!askDisableCardReplace.Query() || askDisableCardReplace.HasFlag)
        return;

      AskPlayerFlag askCantNotDiscard = new AskPlayerFlag { PlayerFlag = PlayerFlag.CantNotDiscard };
      if (!askCantNotDiscard.Query() || askCantNotDiscard.HasFlag)
        return;

      if (card.IsAbleToReplace) {
        if (!card.IsMarkedDiscard) {
          if (!isFlipped && IsFlipCondition) {
            FlipCard(true);
          }
          if (isFlipped && IsUnfilpCondition) {
            FlipCard(false);
          }
        }
        else {
          if (isFlipped && IsFlipCondition) {
            FlipCard(false);
          }
          if (!isFlipped && IsUnfilpCondition) {
            FlipCard(true);
          }
        }
      }
    }

    private void FlipCard(bool isBack) {
      // A 180-degree turn about Y shows the back. isFlipped changes at once, while the tween is
      // still running.
      int angle = isBack ? 180 : 0;
      transform.DOLocalRotate(new Vector3(0, angle, 0), PresentationTimingConstants.FlipCardDuration);
      isFlipped = isBack;
    }

    /// <summary>
    /// When forced is true, the existing discard mark is kept rather than being taken from
    /// isFlipped.
    /// </summary>
    private void Release(bool forced = false) {
      if (!forced)
        card.IsMarkedDiscard = isFlipped;

      AskFlag askDisableCardMark = new AskFlag { DuelFlag = DuelFlag.DisableCardMark };
      // If the query fails, Release stops here with no scale reset and no rearrange.
      if (!askDisableCardMark.Query())
        return;

      if (askDisableCardMark.HasFlag)
        card.IsMarkedDiscard = false;

      ReplaceCardQuery replaceCardQuery = new ReplaceCardQuery { CardId = CardId };
      // When a marked card's replace query succeeds, the scale reset, rearrange and rotation below
      // are skipped.
      if (card.IsMarkedDiscard && replaceCardQuery.Query())
        return;

      float currentDefaultScale = PresentationDataRepository.Data.PlayerHand.CardScale;
      float currentDuration = PresentationDataRepository.Data.PlayerHand.SelectCardDuration;
      Tweener tweener = transform.DOScale(new Vector3(currentDefaultScale, currentDefaultScale, 1), currentDuration);
      tweener.SetEase(PresentationDataRepository.Data.PlayerHand.SelectCardEase);

      // The card ended below the back line but is not flipped, so the flip was blocked by a flag
      // or replacing was not allowed.
      bool isDiscardFailed = !isFlipped && IsFlipCondition;
      if (isDiscardFailed) {
        DiscardFailed msg = new DiscardFailed { CardId = CardId };
        msg.Query();
      }

      // Alpha above 0.75 means the card was held less than 25 units above the threshold line, so
      // it only returns to the hand; otherwise ReleaseCard is dispatched before the rearrange.
      if (canvasGroup.alpha > 0.75f) {
        new RearrangeCards().Dispatch();
      } else {
        ReleaseCard msg = new ReleaseCard { CardId = CardId };
        msg.Dispatch();

        new RearrangeCards().Dispatch();
      }

      // Marked cards stay turned to their back; all others rotate back upright.
      if (!card.IsMarkedDiscard)
        transform.DOLocalRotate(Vector3.zero, 0.15f);
    }

    [Handler]
    void OnHandle(UpdateDisable msg) {
      if (CardId != msg.Card.CardId)
        return;

      // A script-forced enable overrides turn, phase, block, slot count and discard mark.
      if (msg.IsForcedByScript) {
        Enable(msg.IsAtBackcycle, msg.CurrentGlowTime);
      }
      else {
        if (!msg.IsMyTurnAndPhase) {
          Disable();
        }
        else {
          if (msg.IsBlockedByScript || msg.ValidSlotCount == 0 || msg.Card.IsMarkedDiscard) {
            Disable();
          }
          else {
            Enable(msg.IsAtBackcycle, msg.CurrentGlowTime);
          }
        }
      }
    }

    [Handler]
    void OnHandle(InputLock msg) {
      // Checked only by the Down handler, so a lock blocks new presses but not a drag already
      // under way.
      inputLock = msg.Value;
    }

    [Handler]
    public void OnHandle(UpdateSynergy msg) {
      if (msg.CardId != CardId)
        return;

      // Without a synergy, or outside the player's own turn and phase, any existing effect is
      // destroyed and the stored synergy is cleared.
      if (!msg.HasSynergy || !msg.IsMyTurnAndPhase) {
        if (synergyEffect != null) {
          EffectTool.Destroy(synergyEffect);
          synergyEffect = null;
          synergy = string.Empty;
        }
        return;
      }

      if (synergyEffect != null) {
        // The emblem texture is reloaded only when the synergy changed; the particles restart on
        // every message either way.
        if (synergy != msg.Synergy) {
          Texture icon = BundleResources.Load<Texture>(msg.EmblemPath);
          var mtss = transform.GetComponentsInChildren<MaterialTextureSetter>();
          foreach(var mts in mtss)
            mts.ApplyMainTexture(icon);

          synergy = msg.Synergy;
        }

        var particles = synergyEffect.GetComponentsInChildren<ParticleSystem>();
        foreach (var particle in particles) {
          particle.Stop();
          particle.Play();
        }
      }
      else {
        EffectTool.PlayLoop(
          "Prefabs/FX002/Fx_Duel_UI_Synergy_Handcard", 
          this.CardView.transform, 
          eff =>
          {
            Texture icon = BundleResources.Load<Texture>(msg.EmblemPath);
            MainTextureTargetContainer mttc = eff.GetComponent<MainTextureTargetContainer>();
            mttc.ApplyTextureUIParticle(icon);
            // The effect and its synergy are recorded only inside the spawn callback.
            synergyEffect = eff;
            synergy = msg.Synergy;
          });
      }
    }

    [Handler("CardSprite")]
    void OnHandle(MVUIInputModule.MVUIDown msg) {
      if (state != State.Neutral ||
        inputLock ||
        detailCard == null ||
        detailCard.IsUseMode() ||
        detailCard.IsMoveMode() ||
        detailCard.IsOpen()) {
        return;
      }

      // The collider is enabled even when the press then misses HitBox.
      if (Collider != null)
        Collider.enabled = true;

      if (msg.GameObject != HitBox)
        return;

      main.UpdateRecommendSlot(CardId);

      state = State.Down;
    }

    [Handler("CardSprite")]
    void OnHandle(MVUIInputModule.MVUIBeginDrag msg) {
      if (state != State.Down)
        return;

      if (handModule.IsObserveMode) // 관전모드
        return;

      state = State.Drag;

      transform.DOScale(new Vector3(selectedScale, selectedScale, 1), selectedDuration).SetEase(selectedEase);

      // Play hold sound
      SoundModule.PlaySoundGroup("Bf_Card_Hold");

      origin = rect.anchoredPosition;

      Vector2 dragPoint = ScreenPointToLocalPoint(msg.Origin);
      // Stores the grab offset. The parentRect width is added here and subtracted in the drag
      // handler, so it cancels out.
      downPoint = origin - dragPoint + new Vector2(parentRect.rect.width, 0);
    }

    [Handler("CardSprite")]
    void OnHandle(MVUIInputModule.MVUIDrag msg) {
      if (state != State.Drag)
        return;

      if (handModule.IsObserveMode) // 관전모드
        return;

      Vector2 dragPoint = ScreenPointToLocalPoint(msg.Origin);
      // Moves the card by the pointer's movement since begin drag. For example, with origin (0,0),
      // a press at (30,10) and the pointer now at (80,60), the card lands at (50,50).
      rect.anchoredPosition = dragPoint - new Vector2(parentRect.rect.width, 0) + downPoint;

      AttachGhost();
      FlipIfPossible();
    }

    [Handler("CardSprite", HandlerPriority.Late)]
    void OnHandle(MVUIInputModule.MVUIUp msg) {
      if (handModule.IsObserveMode) // 관전모드
        return;

      // A card whose detail view is open keeps its Detail state; every other card returns to
      // Neutral.
      if (detailCard.IsOpen() && detailCard.GetCardId() == CardId && state == State.Detail) {
        // 아무것도 안함
      }
      else {
        state = State.Neutral;
      }

      downPoint = Vector2.zero;

      IsAboveHand = false;
      if (Collider != null)
        Collider.enabled = false;

      // 뗀 객체가 내가 필요한 객체가 아닌 경우
      if (msg.GameObject != HitBox)
        return;

      // Cards already being used skip Release but still fade the ghost out below.
      if (!card.IsBeingUsed)
        Release();

      canvasGroup.DOFade(1, 0.3f);
      ghostCanvasGroup.DOFade(0, 0.3f).OnComplete(() => {
        ghost.gameObject.SetActive(false);
      });
    }

    [Handler]
    void OnHandle(SetNeutral msg) {
      if (msg.CardId != CardId)
        return;

      this.SetNeutral();
    }

    void Enable(bool isAtBackcycle, float currentGlowTime) {
      this.CardView.IsGrayscale = false;

      if (!this.CardView.VisibleGlow) {
        if (isAtBackcycle) {
          // Waits out the rest of the current glow cycle, then fades over GlowTime starting from
          // 0, then shows glow and shadow. For example, with GlowTime 1 and currentGlowTime 0.3,
          // the fade starts at 0.7 s and the glow appears at 1.7 s.
          float delayTime = GlowTime - currentGlowTime;
          var sequence = DOTween.Sequence();
          sequence.AppendDelayedCallback(delayTime, () => {
            this.CardView.SetFade(GlowTime, GlowEase, 0);
          });
          sequence.AppendDelayedCallback(GlowTime, () => {
            this.CardView.VisibleGlow = true;
            this.CardView.VisibleShadow = true;
          });
          sequence.Play();
        }
        else {
          // Outside the back cycle, the fade starts at the current point in the cycle and the glow
          // and shadow show at once.
          this.CardView.SetFade(GlowTime, GlowEase, currentGlowTime);
          this.CardView.VisibleGlow = true;
          this.CardView.VisibleShadow = true;
        }
      }
    }

    /// <summary>
    /// Grays the card and hides its glow; the shadow is left as it is.
    /// </summary>
    void Disable() {
      this.CardView.IsGrayscale = true;
      this.CardView.VisibleGlow = false;
    }
  }
}
