/*
 * Runs page-to-page transitions for a comics book by capturing the previous and next pages into
 * two render textures and letting a transition effect animate the RawImages that show them.
 * OnRegistered sizes the capture camera and both textures to the book rect. Transit handles
 * automatic turns with no effect, a cross effect that animates both captures together, or a
 * sequential effect that plays a transit-in on the old capture, swaps pages, then plays a
 * transit-out. The touch methods pass the first touch's screen position to the effect's touch
 * callbacks; OnTouchBegin makes the captures that tracking and release then work on. Effects come
 * from Singleton<Transition>.GetData, keyed by the next page's TransitionType.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Melvezo;
using ZenviRen.Presentation;
using ZenviRen.CommonTools;

using Transition = ZenviRen.Presentation.Transition;
using TransitionType = ZenviRen.Presentation.Transition.EffectType;

namespace ZenviRen.Cutscene
{
    public class ComicsTransitionModule : Module
    {
        [SceneObject("ComicsCanvas/ComicsBook/Transition")]
        GameObject gameObject;
        [SceneObject("ComicsCanvas/ComicsBook/Transition/CaptureCamera")]
        Camera captureCamera;
        [SceneObject("ComicsCanvas/ComicsBook/Transition/PrevRT")]
        RawImage prevRT;
        [SceneObject("ComicsCanvas/ComicsBook/Transition/NextRT")]
        RawImage nextRT;

        public override void OnRegistered()
        {
            RectTransform transform = Melvezo.GameObjectEx.Find<RectTransform>("Root/ComicsCanvas/ComicsBook");

            // An orthographic size of half the rect height makes the view span exactly the book's
            // height.
            captureCamera.aspect = transform.sizeDelta.x / transform.sizeDelta.y;
            captureCamera.orthographicSize = transform.sizeDelta.y / 2f;

            prevRT.rectTransform.sizeDelta = transform.sizeDelta;
            // The textures are sized to the book rect with the fraction truncated (1080.5 becomes
            // 1080) and carry a 24-bit depth buffer.
            prevRT.texture = new RenderTexture((int)transform.sizeDelta.x, (int)transform.sizeDelta.y, 24);

            nextRT.rectTransform.sizeDelta = transform.sizeDelta;
            nextRT.texture = new RenderTexture((int)transform.sizeDelta.x, (int)transform.sizeDelta.y, 24);

            gameObject.SetActive(false);
        }

        public override void OnUnregistering()
        {
            // Releases the textures created in OnRegistered; the pattern match skips any texture
            // that is not a RenderTexture.
            if (prevRT.texture is RenderTexture rt1)
            {
                rt1.Release();
            }
            if (nextRT.texture is RenderTexture rt2)
            {
                rt2.Release();
            }
        }

        void CaptureRTsForTransitionEffect(ComicsPage prevPage, ComicsPage nextPage)
        {
            // Both images are hidden while capturing; ShowTransitionEffectObject turns them on
            // again afterwards.
            prevRT.SetActive(false);
            nextRT.SetActive(false);

            CameraTool.CaptureSceneScreen(prevRT, captureCamera);

            // The next page is active only for its capture, so it stays hidden behind the effect
            // during the drag.
            nextPage.gameObject.SetActive(true);
            CameraTool.CaptureSceneScreen(nextRT, captureCamera);
            nextPage.gameObject.SetActive(false);
        }

        void ShowTransitionEffectObject()
        {
            gameObject.SetActive(true);
            prevRT.SetActive(true);
            nextRT.SetActive(true);
        }

        void HideTransitionEffectObject()
        {
            gameObject.SetActive(false);
            prevRT.SetActive(false);
            nextRT.SetActive(false);
        }

        public void OnTouchBegin(ComicsPage prevPage, ComicsPage nextPage)
        {
            if (nextPage.TransitionType == TransitionType.None)
                return;

            Transition.EffectData transitionEffectData = Singleton<Transition>.Single.GetData(nextPage.TransitionType);
            // Effects without a touch-begin handler make no capture and show nothing; tracking and
            // release each check their own handler.
            if (transitionEffectData.OnTouchBegin != null)
            {
                ResetPrevNextRTColorAndMaterial(transitionEffectData);
                CaptureRTsForTransitionEffect(prevPage, nextPage);
                ShowTransitionEffectObject();

                Vector2 touchStartPosInScreenSpace = GetTouchPosition();
                transitionEffectData.OnTouchBegin(prevRT, nextRT, touchStartPosInScreenSpace);
            }
        }

        public void OnTouchTracking(ComicsPage prevPage, ComicsPage nextPage, System.Action sendForceReleaseTouchSignal)
        {
            if (nextPage.TransitionType == TransitionType.None)
                return;

            Transition.EffectData transitionEffectData = Singleton<Transition>.Single.GetData(nextPage.TransitionType);
            if (transitionEffectData.OnTouchTracking != null)
            {
                Vector2 touchPosInScreenSpace = GetTouchPosition();
                transitionEffectData.OnTouchTracking(prevRT, nextRT, touchPosInScreenSpace, sendForceReleaseTouchSignal);
            }
        }

        public void OnTouchReleased(ComicsPage prevPage, ComicsPage nextPage, Action<bool> sendAllowedToTransitToNextPageSignal)
        {
            if (nextPage.TransitionType == TransitionType.None)
                return;

            Transition.EffectData transitionEffectData = Singleton<Transition>.Single.GetData(nextPage.TransitionType);

            bool hasOnReleaseTouch = transitionEffectData.OnTouchReleased != null;
            if (hasOnReleaseTouch)
            {
                Action<bool> hideTransitionObjectToRawImagesAction = (signal) =>
                {
                    if (!signal)
                        HideTransitionEffectObject();
                };
                // The += combines the caller's delegate with the hide action on this local
                // parameter, so each signal first reaches the caller and then, when it is false,
                // hides the transition images.
                transitionEffectData.OnTouchReleased(prevRT, nextRT, sendAllowedToTransitToNextPageSignal += hideTransitionObjectToRawImagesAction);
            }
            else
            {
                // otherwise, just move to next page
                sendAllowedToTransitToNextPageSignal(true);
            }
        }

        Vector2 GetTouchPosition()
        {
			Vector2 touchPositionInScreenSpace = Vector2.zero;
			// Only the first touch is read; with no touch the position is the zero vector.
			if (Input.touchCount > 0)
			{
				touchPositionInScreenSpace = Input.GetTouch(0).position;
			}
            return touchPositionInScreenSpace;
        }

        public void Transit(ComicsPage prevPage, ComicsPage nextPage, System.Action onComplete)
        {
            // Shown before branching; NoneTransit hides it again straight away.
            gameObject.SetActive(true);

            if (nextPage.TransitionType == TransitionType.None)
            {
                NoneTransit(prevPage, nextPage, onComplete);
            }
            else
            {
                // Kept hidden until CrossTransit or SequentialTransit has made its captures.
                prevRT.SetActive(false);
                nextRT.SetActive(false);

                Transition.EffectData data = Singleton<Transition>.Single.GetData(nextPage.TransitionType);

                ResetPrevNextRTColorAndMaterial(data);
                BeginTransitionEffect(data, prevPage, nextPage, onComplete);
            }
        }

        void BeginTransitionEffect(Transition.EffectData effectData, ComicsPage prevPage, ComicsPage nextPage, System.Action onComplete)
        {
            // For any other timing value, nothing starts and onComplete is not called.
            switch (effectData.Timing)
            {
            case Transition.TimingType.Cross:
                CrossTransit(effectData, prevPage, nextPage, onComplete);
                break;
            case Transition.TimingType.Sequential:
                SequentialTransit(effectData, prevPage, nextPage, onComplete);
                break;
            }
        }

        void NoneTransit(ComicsPage prevPage, ComicsPage nextPage, System.Action onComplete)
        {
            prevPage.SetActive(false);
            nextPage.SetActive(true);
            gameObject.SetActive(false);

            // Runs synchronously, before Transit returns.
            onComplete();
        }

        void SequentialTransit(Transition.EffectData effectData, ComicsPage prevPage, ComicsPage nextPage, System.Action onComplete)
        {
            // Sequential order: capture the previous page, play BeginTransitIn on it, swap the
            // pages and show only nextRT, play BeginTransitOut, then hide and complete. A missing
            // callback skips its stage.
            Action endTransitOut = () =>
            {
                gameObject.SetActive(false);
                onComplete();
            };

            Action beginTransitOut = () =>
            {
                prevPage.SetActive(false);
                nextPage.SetActive(true);

                prevRT.SetActive(false);
                nextRT.SetActive(true);

                if (effectData.BeginTransitOut != null)
                    effectData.BeginTransitOut(nextRT, endTransitOut);
                else
                    endTransitOut();
            };

            Action beginChangePage = () =>
            {
                beginTransitOut();
            };

            {
                Action beingTransition = () =>
                {
                    CameraTool.CaptureSceneScreen(prevRT, captureCamera);
                    prevRT.SetActive(true);

                    if (effectData.BeginTransitIn != null)
                        effectData.BeginTransitIn(prevRT, beginChangePage);
                    else
                        beginChangePage();
                };
                beingTransition();
            }
        }

        void CrossTransit(Transition.EffectData effectData, ComicsPage prevPage, ComicsPage nextPage, System.Action onComplete)
        {
            Action endTransitCrossEffect = () =>
            {
                // The previous page is hidden only at the end, after the effect has finished
                // drawing over it.
                prevPage.SetActive(false);
                gameObject.SetActive(false);
                if (effectData.InversePrevNextOrder)
                    SwapPrevNextRTRenderOrder();
                onComplete();
            };

            Action beginTransition = () =>
            {
                // The previous page is captured first, then the next page is activated and
                // captured; unlike the touch path, the next page stays active under the effect.
                CameraTool.CaptureSceneScreen(prevRT, captureCamera);
                nextPage.SetActive(true);
                CameraTool.CaptureSceneScreen(nextRT, captureCamera);

                prevRT.SetActive(true);
                nextRT.SetActive(true);
                // Swapping here and again in endTransitCrossEffect leaves the sibling order as it
                // was once the transition ends.
                if (effectData.InversePrevNextOrder)
                    SwapPrevNextRTRenderOrder();

                if (effectData.BeginTransit != null)
                    effectData.BeginTransit(prevRT, nextRT, null, endTransitCrossEffect, 0f);
                else
                    endTransitCrossEffect();
            };
            beginTransition();
        }

        void ShaderTransit()
        {
        }

        void SwapPrevNextRTRenderOrder()
        {
            // For example, with prev at index 2 and next at 3, moving prev to 3 shifts next to 2,
            // and setting next to 2 then changes nothing, so the two swap.
            var prevRTTransform = prevRT.transform;
            var currentSiblingIndex = prevRTTransform.GetSiblingIndex();
            prevRTTransform.SetSiblingIndex(nextRT.transform.GetSiblingIndex());
            nextRT.transform.SetSiblingIndex(currentSiblingIndex);
        }

        void ResetPrevNextRTColorAndMaterial(Transition.EffectData effectData)
        {
            // These are reset before each effect, because an effect such as the page curl replaces
            // prevRT's material, which would otherwise stay for the next transition.
            prevRT.color = effectData.PrevImageInitColor;
            prevRT.material = effectData.PrevImageMaterial;

            nextRT.color = effectData.NextImageInitColor;
            nextRT.material = effectData.NextImageMaterial;
        }
    }
}
