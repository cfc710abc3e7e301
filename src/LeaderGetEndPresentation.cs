/*
 * Drives the closing stage of a leader acquisition cutscene. Setup fills in the leader's image,
 * name and description from the data repositories and pools the leader's effects.
 * StartPresentation then plays the timeline and schedules up to three timed effects, and timeline
 * actions later fade in the info panel and enable the tap input. The presentation can close by
 * tap, by the leader select button or by the countdown InfoAppear starts, and each route goes
 * through EndPresentation. SafeEnd uses the isSetup and IsPlaying flags to choose between a
 * completed and an interrupted event, then kills the countdown and proceed-text tweens. Setup must
 * run before StartPresentation, because AddEffects reads the leader name that Setup stores.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using EvtaRel.Data;
using ZenviRen.Data;
using static ZenviRen.Data.DB;

using LocalizationDataRepository = ZenviRen.Data.DB.LocalizationDataRepository;
using DeckModule = ZenviRen.DeckModule;
using DeckInfoEx = ZenviRen.UI.DeckInfoEx;
using CardData = EvtaRel.Data.CardData;
using ZenviRen.UI;
using EvtaRel;
using ZenviRen.Presentation;
using Melvezo;
using IxmeZa;

public partial class LeaderGetEndPresentation : MonoBehaviour
{
    // Properties.

    public bool IsPlaying { get; private set; }

    // Unity API.

    void Awake()
    {
        // Init caches child references and ends by deactivating the object, so it stays hidden
        // until StartPresentation or SetCamera turns it on.
        Init();
    }

    void OnDestroy()
    {
        // Destroying the object counts as an unsuccessful end, so SafeEnd reports an interruption
        // if a presentation was set up or still playing.
        SafeEnd(false);
    }

    // Methods.

    public void Setup(string leaderName)
    {
        // Remember that this presentation was set up.
        isSetup = true;

        // Reset everything.
        Reset();

        // Remember the target leader for presentation.
        targetLeaderName = leaderName;

        // Adjust screen parameters such as internal position...
        AdjustScreenRatio();

        // Prepare leader image.
        var leaderSprite = ZenviRen.AssetBundle.AssetBundleManager.TryLoadHqCardImageAsset(targetLeaderName);

        // The main image and its glow layer share the one sprite loaded above.
        var leaderImageMain = (Image)gameObject.FindChildByName(typeof(Image), "LeaderImage");
        leaderImageMain.sprite = leaderSprite;

        var leaderImageGlow = (Image)gameObject.FindChildByName(typeof(Image), "LeaderImageGlow");
        leaderImageGlow.sprite = leaderSprite;

        // Get basic leader informations.
        var nameText = (Text)gameObject.FindChildByName(typeof(Text), "NameText");
        var descriptionText = (Text)gameObject.FindChildByName(typeof(Text), "DescriptionText");
        var leaderTitleText = (Text)gameObject.FindChildByName(typeof(Text), "LeaderTitleText");
        // The title key comes from the title's own TextTranslator rather than from leader data,
        // and it is reapplied once the other texts are set.
        var leaderTitleTextTranslatorKey = leaderTitleText.transform.GetComponent<ZenviRen.Localization.TextTranslator>().Key;

        var leaderData = LeaderDataRepository.Find(targetLeaderName);
        var cardData = CardDataRepository.GetCardData(targetLeaderName);

        // Set up basic leader texts.
        touchToProceedText = (Text)gameObject.FindChildByName(typeof(Text), "TouchToProceedText");
        // The proceed hint stays hidden until InfoAppear starts its pulsing fade.
        touchToProceedText.gameObject.SetActive(false);

        nameText.SetTextTranslator(cardData.currentAliasKey);

        // Title and description stay disabled while their texts change and are turned back on
        // together afterwards.
        leaderTitleText.enabled = false;
        descriptionText.enabled = false;

        if (LocalizationDataRepository.Contains(leaderData.DescKey))
        {
            // The leader's trigger values become the format arguments of the translated
            // description.
            List<string> descTriggerValues = LeaderDataRepository.GetLeaderTriggerValue(targetLeaderName);
            descriptionText.SetTextTranslator(leaderData.DescKey, descTriggerValues.ToArray());
            // When the leader's trigger is not implemented, a fixed suffix is appended to the
            // description text.
            if (!DB.TriggerDataRepository.IsImplemented(leaderName))
            {
                descriptionText.text += " (미구현)";
            }
        }
        else
        {
            // With no localized description, both the visible text and the translator key are
            // cleared, so no earlier leader's description remains.
            ZenviRen.Localization.FontManager.CheckDefaultFont(descriptionText).text = string.Empty;
            descriptionText.SetTextTranslator(string.Empty);
        }

        leaderTitleText.SetTextTranslator(leaderTitleTextTranslatorKey);

        leaderTitleText.enabled = true;
        descriptionText.enabled = true;

        // Prepare leader effects.
        PrepareEffects();
    }

    public void StartPresentation()
    {
        // Clearing isSetup hands interruption reporting over to the IsPlaying branch of SafeEnd.
        isSetup = false;
        IsPlaying = true;

        gameObject.SetActive(true);
        directorHelper.Play();

        // Effects during timeline play.
        AddEffects();
    }

    public void SetCamera(bool isOn)
    {
        // The camera and the presentation root are shown or hidden together.
        cam.gameObject.SetActive(isOn);
        gameObject.SetActive(isOn);
    }

    // Internal methods.

    void Init()
    {
        cam = gameObject.GetComponentInChildren<Camera>();

        var rawDirectorHelper = gameObject.GetComponentInChildren<PlayableDirectorHelper>();
        directorHelper = rawDirectorHelper.GetOrAddComponent<PlayableDirectorHelper>();

        inputGo = (Button)gameObject.FindChild(typeof(Button), "Input");

        infoRoot = gameObject.FindChild("InfoGroup");
        infoOverlay = gameObject.FindChild("BgMultiply");
        leaderImageGo = gameObject.FindChild("LeaderImage");
        leaderAnchorGo = gameObject.FindChild("LeaderAnchor");
        leaderRearEffectLayer = gameObject.FindChild("RearEffectLayer");

        leaderSelectButton = (Button)gameObject.FindChildByName(typeof(Button), "LeaderSelectButton");
        // The button stays disabled after a click and is enabled again if the submit fails or on
        // the next Setup, so one click makes one submission.
        leaderSelectButton.onClick.AddListener(() =>
        {
            leaderSelectButton.interactable = false;

            // The submission sends the current deck's index and card names along with this leader,
            // and the success dialog names the deck and the leader's translated alias.
            var deckModule = GameSystem.FindModule<DeckModule>();
            deckModule.SubmitDeckList(
                deckModule.CurrentDeckIndex,
                deckModule.CurrentDeckInfo.Cards.Select(cardInfo => cardInfo.CardName).ToList(),
                EnumImpl<LeaderName>.FromRawValue(targetLeaderName),
                () =>
                {
                    var dialogMessage = new ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage();
                    dialogMessage.Description =
                        string.Format(LocalizationDataRepository.TranslateText("Text/ChangeLeader"), DeckInfoEx.GetDisplayName(deckModule.CurrentDeckInfo), LocalizationDataRepository.TranslateText(CardDataRepository.GetCardData(targetLeaderName).currentAliasKey));
                    dialogMessage.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                    dialogMessage.Dispatch();
                },
                () =>
                {
                    Debug.Log("Submit has been failed");
                    leaderSelectButton.interactable = true;
                });
            // The presentation closes right after the submit call, without waiting for either
            // callback.
            EndPresentation();
        });

        // Handlers are registered by name in the director helper's action pool. "Clickable" only
        // reveals the tap input, and that input's click ends the presentation.
        directorHelper.ActionPool.Add("Clickable", (float x) =>
        {
            inputGo.SetActive(true);
        });
        directorHelper.ActionPool.Add("InfoAppear", InfoAppear);

        inputGo.onClick.AddListener(EndPresentation);

        var leaderRectTransform = leaderAnchorGo.GetComponent<RectTransform>();
        // The anchor's prefab Y is stored before any screen adjustment, so Reset can restore it.
        anchorDefaultY = leaderRectTransform.anchoredPosition.y;

        gameObject.SetActive(false);
    }

    void Reset()
    {
        // Reset runs on each Setup and returns the timeline, input, button and leader anchor to
        // their starting state.
        directorHelper.Reset();

        inputGo.SetActive(false);
        leaderSelectButton.interactable = true;

        var leaderRectTransform = leaderAnchorGo.GetComponent<RectTransform>();
        leaderRectTransform.anchoredPosition = leaderRectTransform.anchoredPosition.OverrideY(anchorDefaultY);

        // Effect instances that AddEffects spawned in the previous run are destroyed here.
        foreach (var tempEffect in tempEffects)
        {
            Destroy(tempEffect);
        }
        tempEffects.Clear();
    }

    void EndPresentation()
    {
        // Disable this object.
        gameObject.SetActive(false);

        // EndPresentation can be reached more than once (tap, select button, countdown). SafeEnd's
        // IsPlaying check keeps the completed event to one dispatch per play.
        SafeEnd(true);
    }

    void SafeEnd(bool success)
    {
        // A presentation that was set up but never started only reports an interruption, and its
        // flags and tweens are left as they are.
        if (isSetup && !success)
        {
            new ZenviRen.Presentation.LeaderGetPresentationHelper.PresentationInterrupted().Dispatch();
            return;
        }

        if (IsPlaying)
        {
            IsPlaying = false;
            if (success)
            {
                new ZenviRen.Presentation.LeaderGetPresentationHelper.PresentationCompleted().Dispatch();
            }
            else
            {
                new ZenviRen.Presentation.LeaderGetPresentationHelper.PresentationInterrupted().Dispatch();
            }
        }

        // Killing the countdown stops a pending timer from calling EndPresentation again after an
        // earlier close.
        if (endCountDown != null)
        {
            if (endCountDown.IsPlaying())
            {
                endCountDown.Kill();
            }
            endCountDown = null;
        }

        if (proceedTextTween != null)
        {
            if (proceedTextTween.IsPlaying())
            {
                proceedTextTween.Kill();
            }
            proceedTextTween = null;
        }
    }

    /// <summary>
    /// The director helper passes its float argument as the fade duration for the info group, the
    /// overlay and the select button, each faded from alpha 0 to 1.
    /// </summary>
    void InfoAppear(float duration)
    {
        if (infoRoot == null)
        {
            return;
        }

        infoRoot.SetActive(true);
        var infoCG = infoRoot.GetComponent<CanvasGroup>();
        infoCG.alpha = 0.0f;
        infoCG.DOFade(1.0f, duration);

        infoOverlay.SetActive(true);
        var overlayCG = infoOverlay.GetComponent<CanvasGroup>();
        overlayCG.alpha = 0.0f;
        overlayCG.DOFade(1.0f, duration);

        leaderSelectButton.SetActive(true);
        // GetOrAddComponent makes sure the button has a CanvasGroup to fade.
        var buttonCG = leaderSelectButton.GetOrAddComponent<CanvasGroup>();
        buttonCG.alpha = 0.0f;
        buttonCG.DOFade(1.0f, duration);

        // The countdown is kept in endCountDown so that SafeEnd can cancel it.
        endCountDown = DOVirtualEx.DelayedCallFix(20f, () =>
        {
            EndPresentation();
        });

        PlayProceedText();
    }

    void AdjustScreenRatio()
    {
        var screenRatio = (float)ZenviRen.ResolutionModule.DeviceHeight / (float)ZenviRen.ResolutionModule.DeviceWidth;

        // Only applies for screens with heights of more than 1.8x widths (i.e. iPhone X)
        if (screenRatio > 1.8f)
        {
            // Example: a 1125 by 2436 screen gives a ratio of about 2.165, so distanceDiff = 570 *
            // (2.165 - 1.78) ≈ 219, which is added to the anchor's Y.
            var distanceDiff = 570 * (screenRatio - 1.78f);
            var leaderRectTransform = leaderAnchorGo.GetComponent<RectTransform>();
            // anchorDefaultY is re-read here after Reset has restored the anchor, so repeated
            // Setup calls do not stack the offset.
            anchorDefaultY = leaderRectTransform.anchoredPosition.y;
            leaderRectTransform.anchoredPosition = leaderRectTransform.anchoredPosition.OverrideY(anchorDefaultY + distanceDiff);
        }
    }

    void PrepareEffects()
    {
        // The method returns early when the leader has no presentation data, and nothing is
        // pooled.
        var cardPresentationData = CardDataRepository.GetCardPresentationData(targetLeaderName);
        if (cardPresentationData == null)
        {
            return;
        }

        var effectData = cardPresentationData.LeaderPresentationData;
        if (effectData == null)
        {
            return;
        }

        // Prepare effects with lasting effects in pool.
        const int maxEffects = 3;
        // Up to three prefabs, keyed LeaderGetEffect0 to LeaderGetEffect2, each get one pooled
        // instance ahead of playback.
        for (int i = 0; i < maxEffects; i++)
        {
            var effectName = "LeaderGetEffect" + i;
            if (effectData.EffectPrefab.ContainsKey(effectName))
            {
                var triggerPrefab = effectData.EffectPrefab[effectName];
                EffectPrefabPool.PreparePool(triggerPrefab.Prefab, 1);
            }
        }
    }

    void AddEffects()
    {
        var cardPresentationData = CardDataRepository.GetCardPresentationData(targetLeaderName);
        if (cardPresentationData == null)
        {
            return;
        }

        var effectData = cardPresentationData.LeaderPresentationData;
        if (effectData == null)
        {
            return;
        }

        // Set the size of leader image.
        var leaderImageScale = effectData.TryGetEffectTiming("BattleLineLeaderScale", 1.0f);
        // The scale is read through TryGetEffectTiming. For example, a value of 1.2 gives a local
        // scale of (1.2, 1.2, 1.2), and a missing entry leaves the scale at 1.
        var leaderImageRectTransform = leaderImageGo.GetComponent<RectTransform>();
        leaderImageRectTransform.localScale = Vector3.one * leaderImageScale;

        // Add timed effects.
        for (int i = 0; i < 3; i++)
        {
            // effectKeyword is declared inside the loop, so each delayed callback captures its own
            // name rather than the last one.
            var effectKeyword = "LeaderGetEffect" + i;
            // A missing timing defaults to 0, so that effect fires at once. The prefab is looked
            // up only when the callback runs.
            var effectTiming = effectData.TryGetEffectTiming(effectKeyword, 0f);
            DOVirtualEx.DelayedCallFix(effectTiming, () =>
            {
                if (effectData.EffectPrefab.ContainsKey(effectKeyword))
                {
                    var triggerPrefab = effectData.EffectPrefab[effectKeyword];
                    var effectParent = leaderImageGo.transform;

                    // Any location other than the three listed cases keeps the leader image as the
                    // parent.
                    switch (triggerPrefab.EffectLocation)
                    {
                        case EffectPosition.BattlelineLeaderImage:
                            effectParent = leaderImageGo.transform;
                            break;
                        case EffectPosition.BattlelineLeaderAnchor:
                            effectParent = leaderAnchorGo.transform;
                            break;
                        case EffectPosition.BattlelineLeaderRearEffect:
                            effectParent = leaderRearEffectLayer.transform;
                            break;
                    }

                    switch (triggerPrefab.EffectType)
                    {
                        case EffectType.ParticleSystem:
                            var effectInstance = ZenviRen.CommonTools.EffectTool.PlayOnce(triggerPrefab.Prefab, effectParent, false, null, null, true);
                            // Spawned instances are recorded in tempEffects so that the next Reset
                            // destroys them.
                            tempEffects.Add(effectInstance);
                            break;
                        case EffectType.Timeline:
                            var directorInstance = ZenviRen.CommonTools.DirectorTool.PlayOnce(triggerPrefab.Prefab, effectParent).gameObject;
                            tempEffects.Add(directorInstance);
                            break;
                    }
                }
            });
        }
    }

    void PlayProceedText()
    {
        touchToProceedText.gameObject.SetActive(true);
        // In DOTween, -1 loops with Yoyo make the text fade back and forth between its starting
        // alpha and 1 every 0.8, until SafeEnd kills the tween.
        proceedTextTween = touchToProceedText.DOFade(1f, 0.8f).SetLoops(-1, LoopType.Yoyo);
    }
}
