/*
 * Plays a timed card-pack opening sequence. Setup stores the card names, pack data and camera and
 * starts a fresh tween list; StartPresentation then builds the pack image and screen dim, blocks
 * input, and schedules delayed callbacks that show, glow, shake and open the pack, add vibration
 * and an aura only when an epic card is present, and finally end the run. Every delayed call goes
 * into tweenKeeper so an interrupted run can kill the ones still pending. SafeEnd is the single
 * exit: success dispatches OpenRandomBox and destroys the object, while destruction mid-run kills
 * pending calls, releases the input block and dispatches PresentationInterrupted.
 */
using ZenviRen;
using ZenviRen.CommonTools;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using ZenviRen.UI.Shop;
using EvtaRel;
using DG.Tweening;
using IxmeZa;
using MoreMountains.NiceVibrations;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class RandomBoxIntroPresentation : MonoBehaviour
{
    /// <summary>
    /// True from StartPresentation until SafeEnd's first run; SafeEnd clears it first, so its
    /// success or interruption work happens at most once.
    /// </summary>
    public bool IsPlaying { get; private set; }
    
    private void OnDestroy()
    {
        // Destruction during a run takes the interruption branch; after a successful end both
        // flags are already false, so this call does nothing.
        SafeEnd(false);
    }

    public void StartPresentation()
    {
        // Clearing isSetup marks the run as started, so SafeEnd stops treating destruction as a
        // setup-only interruption.
        isSetup = false;
        this.IsPlaying = true;
        // Builds a fresh pack image from randomBoxCardPackData, which Setup must already have
        // stored.
        ResetCardPackImageOnCamera(gameCamera);
        SetScreenDim();
        
        SoundModule.PlayPlaylistSimple(Playlist.RandomBoxIntro);

        // Input stays blocked until the 2.6 s callback releases it, or until SafeEnd releases it
        // on interruption.
        DisableTouch();

        // The image stays hidden until the first delayed call at 0.05 s shows it.
        cardPackImage.Hide();

        // Timeline: show, glow and shake at 0.05 s, open effect at 1.0 s, epic vibration at 1.2 s,
        // epic aura at 1.3 s, curtain at 1.5 s, end at 2.5 s, input release at 2.6 s, cleanup at
        // 2.7 s.
        tweenKeeper.Add(
            DOVirtualEx.DelayedCallFix(0.05f, ShowCardPackCallback(), false)
        );
        
        tweenKeeper.Add(
            DOVirtualEx.DelayedCallFix(0.05f, PlayGlowCardPackImageCallback(), false)
        );
        
        tweenKeeper.Add(
            DOVirtualEx.DelayedCallFix(0.05f, PlayShakeCardPackImageCallback(), false)
        );
        
        tweenKeeper.Add(
            DOVirtualEx.DelayedCallFix(1.0f, PlayOpenEffectCallback(), false)
        );
        
        tweenKeeper.Add(
            DOVirtualEx.DelayedCallFix(1.2f, VibrateDeviceIfEpicCardExistTweenCallback(), false)
        );
        
        tweenKeeper.Add(
            DOVirtualEx.DelayedCallFix(1.3f, PlayAuraEffectIfEpicCardExistTweenCallback(), false)
        );
        
        tweenKeeper.Add(
            DOVirtualEx.DelayedCallFix(1.5f, PlayFrontCurtainEffectTweenCallback(), false)
        );
        
        // At 2.5 s EndPresentation dispatches OpenRandomBox and destroys this object.
        tweenKeeper.Add(
            DOVirtualEx.DelayedCallFix(2.5f, PlayRandomBoxTweenCallback(), false)
        );
        
        tweenKeeper.Add(
            DOVirtualEx.DelayedCallFix(2.6f, EnableTouchTweenCallback(), false)
        );
        
        tweenKeeper.Add(
            DOVirtualEx.DelayedCallFix(2.7f, DestroyPresentationTweenCallback(), false)
        );
    }

    public void Setup(List<string> cardNames, RandomBoxCardPackData cardPackData, Camera gameCamera)
    {
        isSetup = true;

        // Reset replaces tweenKeeper, so tweens from an earlier run are no longer tracked or
        // killed.
        Reset();

        this.cardNames = cardNames;
        this.randomBoxCardPackData = cardPackData;
        this.gameCamera = gameCamera;
    }

    private void Reset()
    {
        tweenKeeper = new List<Tween>();
    }

    private void EndPresentation()
    {
        SafeEnd(true);
    }

    private void SafeEnd(bool success)
    {
        // Destroyed after Setup but before StartPresentation: no tweens or input block exist yet,
        // so only PresentationInterrupted is sent and isSetup is cleared to prevent a repeat.
        if(isSetup && success == false)
        {
            this.isSetup = false;

            RandomBoxPresentationHelper.PresentationInterrupted presentationSuccess
                                    = new RandomBoxPresentationHelper.PresentationInterrupted();
            presentationSuccess.Dispatch(null);

            return;
        }
        if(this.IsPlaying == true)
        {
            this.IsPlaying = false;

            if (success)
            {
                RandomBoxPresentationHelper.OpenRandomBox presentationSuccess
                                    = new RandomBoxPresentationHelper.OpenRandomBox();
                presentationSuccess.Dispatch(null);

                Destroy(this.gameObject);
            }
            else
            {
                // Only tweens still playing are killed; Kill(false) skips completion, so their
                // callbacks never fire.
                foreach(Tween tween in tweenKeeper)
                {
                    if (tween.IsPlaying())
                    {
                        tween.Kill(false);
                    }
                }

                // Undoes the input block from DisableTouch, since the 2.6 s release will no longer
                // run.
                var inputBlock = new ModalModule.DisableInputBlock();
                inputBlock.Dispatch(null);

                RandomBoxPresentationHelper.PresentationInterrupted presentationInterrupted 
                                    = new RandomBoxPresentationHelper.PresentationInterrupted();
                presentationInterrupted.Dispatch(null);
            }
        }
    }

    private void ResetCardPackImageOnCamera(Camera camera)
    {
        cardPackImage = new RandomBoxCardPackImage("BoxImage", randomBoxCardPackData);
        cardPackImage.SetParent(this.transform);
        cardPackImage.SetSize(randomBoxImageSize);
    }

    private void SetScreenDim()
    {
        // Sorting one below openingPresentationSortingOrder keeps the dim beneath the presentation
        // content.
        screenDimImage = new ScreenDimImage(screenDimGameObjectName, 
                                            openingPresentationSortingOrder - 1, 
                                            screenResolution, 
                                            dimColor
        );
    }

    private void DisableTouch()
    {
        var inputBlock = new ModalModule.EnableInputBlock();
        inputBlock.Dispatch(null);
    }

    private TweenCallback ShowCardPackCallback()
    {
        return delegate
        {
            cardPackImage.Show();
        };
    }

    private TweenCallback EnableTouchTweenCallback()
    {
        return delegate
        {
            var inputBlock = new ModalModule.DisableInputBlock();
            inputBlock.Dispatch(null);
        };
    }

    private TweenCallback PlayShakeCardPackImageCallback()
    {
        return delegate
        {
            PlayShakeCardPackImage();
        };
    }

    private void PlayShakeCardPackImage()
    {
        // shakeFactor rises from 0 to shakeMagnitude on an InCubic curve; the Shake setter
        // multiplies every offset by it, so the shake starts still and grows sharply toward the
        // end.
        float shakeFactor = 0f;
        DOTween.To(() => shakeFactor, value => shakeFactor = value, shakeMagnitude, shakeDuration)
               .SetEase(Ease.InCubic);

        float vibratoFactor = 50f;
        DOTween.To(() => vibratoFactor, value => vibratoFactor = value, 100f, shakeDuration)
               .SetEase(Ease.InCubic);

        // Shake arguments: duration shakeDuration, strength 1, vibrato from vibratoFactor,
        // randomness 90, Z axis ignored, no fade-out.
        DOTween.Shake(() => (Vector3)cardPackImage.ImageComponent.rectTransform.anchoredPosition,
                      value => cardPackImage.ImageComponent.rectTransform.anchoredPosition = value * shakeFactor,
                      shakeDuration,
                      1,
                      (int)vibratoFactor,
                      90f,
                      true,
                      false);
    }

    private TweenCallback PlayGlowCardPackImageCallback()
    {
        return delegate
        {
            PlayGlowCardPackEffect();
        };
    }

    private void PlayGlowCardPackEffect()
    {
        RectTransform imageRectTransform = cardPackImage.ImageComponent.rectTransform;
        // The glow is spawned once while the open-back effect loops on the same image.
        EffectPrefabPool.Spawn(glowEffectPrefabPath, imageRectTransform, null);
        EffectTool.PlayLoop(openBackEffectPrefabPath, imageRectTransform, null);
    }

    private TweenCallback PlayOpenEffectCallback()
    {
        return delegate
        {
            PlayOpenEffect();
        };
    }

    private void PlayOpenEffect()
    {
        EffectPrefabPool.Spawn(openStartEffectPrefabPath, cardPackImage.ImageComponent.rectTransform, null);
    }

    private TweenCallback VibrateDeviceIfEpicCardExistTweenCallback()
    {
        return delegate
        {
            VibrateDeviceIfEpicCardExist();
        };
    }

    private void VibrateDeviceIfEpicCardExist()
    {
        // Stops at the first epic card, so several epic cards still vibrate only once; an empty
        // list vibrates nothing.
        foreach (string cardName in cardNames)
        {
            if (IsEpicCard(cardName))
            {
                VibrationModule.VibrateDevice(CustomAndroidVibration.Default, HapticTypes.Failure, VibrationModule.VibrationConfig.Etc);
                break;
            }
        }
    }

    private TweenCallback PlayAuraEffectIfEpicCardExistTweenCallback()
    {
        return delegate
        {
            PlayAuraEffectIfEpicCardExist();
        };
    }

    private void PlayAuraEffectIfEpicCardExist()
    {
        // Same first-epic-card rule as the vibration: one aura at most.
        foreach (string cardName in cardNames)
        {
            if (IsEpicCard(cardName))
            {
                EffectTool.PlayOnce(auraEffectPrefabPath, cardPackImage.ImageComponent.transform, true, null, null, false);
                break;
            }
        }
    }

    private TweenCallback PlayFrontCurtainEffectTweenCallback()
    {
        return delegate
        {
            EffectTool.PlayOnce(frontCurtainEffectPrefabPath, cardPackImage.ImageComponent.transform, true, null, null, false);
        };
    }

    private TweenCallback PlayRandomBoxTweenCallback()
    {
        return delegate
        {
            EndPresentation();
        };
    }

    private TweenCallback DestroyPresentationTweenCallback()
    {
        return delegate
        {
            // Cleanup removes the pack image and dim created in StartPresentation.
            cardPackImage.DestroySelf();
            screenDimImage.DestroySelf();
        };
    }

    private bool IsEpicCard(string cardName)
    {
        // Looks up each name in CardDataRepository and compares its rarity with Epic.
        return CardDataRepository.GetCardData(cardName).rarity == CardRarity.Epic;
    }
}
