/*
 * Shows one card as a pre-rendered texture, with shadow, glow, grayscale, back-side and
 * watched-marker overlays. Set stores the card and level and fills the ability tag text. Only when
 * the card name, view data key or level differs from the last render does it build a
 * RenderRequest, and it shows the loading image if no texture is ready yet. The reply handler
 * applies the texture if it still belongs to the current card, then fades the loading overlay out.
 * Shadow and glow appear only when both the caller's flag and the HandGlowing graphics setting are
 * on; Awake reads that setting and a broadcast handler keeps it current.
 */
using System.Collections;
using System.Diagnostics;
using ZenviRen;
using ZenviRen.AssetBundle;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using EvtaRel;
using EvtaRel.Data;
using DG.Tweening;
using DG.Tweening.Core;
using Melvezo;
using IxmeZa;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

[ExecuteInEditMode]
public class CardViewImage : CardView
{
    /// <summary>
    /// Full UV rect from (0,0) to (1,1), reapplied with every new texture so the whole render is
    /// shown.
    /// </summary>
    static readonly Rect defaultRect = new Rect(Vector2.zero, Vector2.one);

    [SerializeField]
    CardViewType viewType;

    [SceneObject("./Shadow")]
    Image shadow;
    [SceneObject("./Glow")]
    Image glow;
    [SceneObject("./Image")]
    RawImage image;
    [SceneObject("./Image")]
    UIEffect effect;
    [SceneObject("./Loading")]
    RawImage loading;
    [SceneObject("./BackSide")]
    Image backSide;
    Image watchedCardMarker;

    Text attackInfoText;

    /// <summary>
    /// Visibility the callers asked for, kept apart from the enabled flags so that a graphics
    /// setting change can restore exactly what was requested.
    /// </summary>
    bool visibleShadow;
    bool visibleGlow;
    bool visibleWatchMarker;

    /// <summary>
    /// Both always hold the same HandGlowing config value; they are set together in Awake and in
    /// the config change handler.
    /// </summary>
    bool glowEnabled;
    bool shadowEnabled;

    /// <summary>
    /// Card, view data and level of the last render request; Set compares against them to skip
    /// redundant renders, and the reply and language handlers read them.
    /// </summary>
    CardData dataTemp;
    CardViewData viewDataTemp;

    /// <summary>
    /// Starts at -1 so that it never equals the default level of 1 on the first Set.
    /// </summary>
    int levelTemp = -1;

    Tweener glowTween;
    Tweener grayscaleTween;

    protected CardData Data;
    protected int Level;
    
    public override CardViewType ViewType => viewType;

    [ShowInInspector]
    public override bool IsGrayscale
    {
        get => effect != null && effect.UseGrayscale;
        set
        {
            if (effect)
                SetGrayscale(value);
        }
    }

    [ShowInInspector]
    public override bool IsBackSide
    {
        get => backSide != null && backSide.IsActive();
        set
        {
            if (backSide)
                backSide.SetActive(value);
        }
    }

    [ShowInInspector]
    public override bool VisibleShadow
    {
        // Reports the requested flag, not whether the object is active, and is false when no
        // shadow image is bound.
        get => shadow != null && visibleShadow;
        set
        {
            visibleShadow = value;
            if (shadow)
                shadow.SetActive(value && shadowEnabled);
        }
    }

    [ShowInInspector]
    public override bool VisibleGlow
    {
        get => glow != null && visibleGlow;
        set
        {
            visibleGlow = value;
            if (glow)
                glow.SetActive(value && glowEnabled);
        }
    }

    [ShowInInspector]
    public override bool VisibleWatchMarker
    {
        get => visibleWatchMarker;
        set
        {
            visibleWatchMarker = value;

            // The marker is looked up by path in Awake and may be absent, in which case only the
            // flag is stored.
            if (watchedCardMarker == null)
                return;

            watchedCardMarker.gameObject.SetActive(visibleWatchMarker);
        }
    }

    public bool IsLoading => loading != null && loading.IsActive();

    protected override void Awake()
    {
        base.Awake();

        var shadowGlowValue = GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.HandGlowing).GetValueBool();
        glowEnabled = shadowGlowValue;
        shadowEnabled = shadowGlowValue;

        // May be null when the child is missing; every use below checks for that.
        attackInfoText = transform.FindChildByName<Text>("AttackInfoText");

        watchedCardMarker = transform.FindChildByPath<Image>("MyCardMarking/Icon_ShowMyCard");
    }

    public override void Set(CardData data, int level = 1, int aIPenaltyAddStatRatioAIPenalty = 0)
    {
        Data = data;
        Level = level;

        // The view data is looked up by card name and this view's type; its Key drives the change
        // check and its Hash goes into the request.
        var viewData = CardDataRepository.FindCardViewData(data.name, viewType);

        var prevDataName = dataTemp != null ? dataTemp.name : string.Empty;
        var nextDataName = data != null ? data.name : string.Empty;

        var prevViewDataKey = viewDataTemp != null ? viewDataTemp.Key : string.Empty;
        var nextViewDataKey = viewData != null ? viewData.Key : string.Empty;

        var dataHash = data.Hash;
        var translateHash = data.TranslateHash;
        var viewHash = viewData.Hash;

        // Resolution is not part of the change check below, so HQ bundles becoming ready does not
        // by itself cause a re-render of the same card.
        var imageResolution = AssetBundleManager.IsHQReady ? CardDataImageResolution.High : CardDataImageResolution.Mid;

        if (attackInfoText != null)
        {
            if (data.AbilityTag.HasValue && data.AbilityTag != AbilityTag.None)
            {
                // The tag's enum name is appended to "AbilityTag/" to form the localization key.
                var abilityTagKey = $"AbilityTag/{data.AbilityTag}";
                attackInfoText.CheckDefaultFont().text = LocalizationDataRepository.TranslateText(abilityTagKey);
            }
            else
            {
                attackInfoText.CheckDefaultFont().text = string.Empty;
            }

            // Set hides empty text but never reactivates it; SetActiveAbilityTag can show it
            // again.
            if (attackInfoText.text.IsNullOrEmpty())
                attackInfoText.gameObject.SetActive(false);
        }
        
        if (prevDataName != nextDataName || prevViewDataKey != nextViewDataKey || levelTemp != level)
        {
            // The cache is updated before the request so that the reply handler compares against
            // this card and not the previous one.
            dataTemp = data;
            viewDataTemp = viewData;
            levelTemp = level;

            var req = new CardViewImageRenderModule.RenderRequest(
                this,
                viewType,
                data,
                viewData,
                level,
                dataHash,
                translateHash,
                viewHash,
                imageResolution);

            req.Request(this);

            // When the texture is already available after Request, no loading image appears;
            // otherwise the reply handler fills it in later.
            if (req.Texture == null)
                ShowLoadingImage();
        }
    }

    /// <summary>
    /// Drops replies whose card name no longer matches the current card, so a late reply for an
    /// earlier card cannot overwrite a newer image.
    /// </summary>
    [ReplyHandler]
    IEnumerator Handler(CardViewImageRenderModule.RenderRequest req)
    {
        var reqName = req.Data.name;

        var dataName = dataTemp.name;

        if (reqName == dataName)
        {
            image.texture = req.Texture;
            image.uvRect = defaultRect;

            if (loading.IsActive())
            {
                var timeTracker = TimeTracker.Create(0.05f, ClockType.DateTime);

                float progress;
                float alpha;

                while (timeTracker.IsIntervalOver == false)
                {
                    yield return WaitFor.Update();

                    // Alpha fades from 1 to 0 over 0.05 s with a cubic ease-in, e.g. halfway gives
                    // progress 0.125 and alpha 0.875.
                    progress = Easing.CubicIn(timeTracker.IntervalRate01);
                    alpha = Mathf.Lerp(1.0f, 0.0f, progress);
                    loading.color = loading.color.OverrideAlpha(alpha);
                }
            }

            loading.SetActive(false);
        }
    }

    [Handler]
    void Handler(GraphicsConfigModule.GraphicsConfigChangedBroadcast msg)
    {
        // Ignored while grayscale is on, so a grayed card keeps its old flags until the next
        // change arrives.
        if (msg.ConfigType == GraphicsConfigModule.ConfigType.HandGlowing && !IsGrayscale)
        {
            var value = msg.ConfigValue.GetValueBool();
            shadowEnabled = value;
            glowEnabled = value;

            if (shadow)
                shadow.SetActive(visibleShadow && shadowEnabled);
            if (glow)
                glow.SetActive(visibleGlow && glowEnabled);
        }
    }

    public void SetActiveAbilityTag(bool isActive)
    {
        if (attackInfoText != null)
            attackInfoText.SetActive(isActive);
    }

    public void SetEnableAbilityTag(bool isEnabled)
    {
        if (attackInfoText != null)
            attackInfoText.enabled = isEnabled;
    }

    void ShowLoadingImage()
    {
        loading.SetActive(true);
        loading.color = loading.color.OverrideAlpha(1.0f);
    }

    void SetGrayscale(bool enable)
    {
        // Killing the previous tween stops its OnComplete from later overwriting UseGrayscale with
        // an outdated value.
        grayscaleTween?.Kill();

        if (Application.isPlaying)
        {
            // Grayscale is switched on first so the strength tween is visible; when turning off it
            // stays on until strength reaches 0, so IsGrayscale reads true during that fade.
            effect.UseGrayscale = true;

            var targetStrength = !enable ? 0.0f : 1.0f;

            grayscaleTween = DOTween.To(
                () => effect.GrayscaleStrength,
                strength => effect.GrayscaleStrength = strength,
                targetStrength, 
                PresentationDataRepository.Data.PlayerHand.GlowTime * 0.5f);

            grayscaleTween.OnComplete(() =>
            {
                effect.UseGrayscale = enable;
            });
        }
        else
        {
            // Outside play mode no tween runs and the switch is immediate.
            effect.UseGrayscale = enable;
        }
    }

    public override void SetFade(float glowDuration, Ease glowEase, float syncTime = 0)
    {
        // The glow tween is created once and yoyos forever between full and zero alpha; later
        // calls ignore the new duration and ease and only seek to syncTime so cards pulse in step.
        if (glowTween == null)
        {
            glowTween =
                glow.DOFade(0, glowDuration)
                    .SetEase(glowEase)
                    .SetLoops(-1, LoopType.Yoyo);
        }
        
        glowTween.Goto(syncTime, true);
    }

    [Handler]
    void OnChangeLanguage(ChangeLanguageMessage msg)
    {
        if (dataTemp == null)
            return;

        if (viewDataTemp == null)
            return;

        // Unlike Set, this always re-requests without a change check, since new translated text
        // changes the render while name, key and level stay the same.
        var dataHash = dataTemp.Hash;
        var translateHash = dataTemp.TranslateHash;
        var imageResolution = AssetBundleManager.IsHQReady ? CardDataImageResolution.High : CardDataImageResolution.Mid;

        var req = new CardViewImageRenderModule.RenderRequest(
            this,
            viewType,
            dataTemp,
            viewDataTemp,
            levelTemp,
            dataHash,
            translateHash,
            viewDataTemp.Hash,
            imageResolution);

        req.Request(this);

        if (req.Texture == null)
            ShowLoadingImage();
    }

    public override CardInfo GetCardInfo()
    {
        // Uses Data and Level from the latest Set call, which are stored even when no new render
        // is requested.
        return new CardInfo(Data.name, Level);
    }
}
