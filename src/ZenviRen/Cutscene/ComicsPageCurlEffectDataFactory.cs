/*
 * Builds the effect data for a page-curl transition and wires its callbacks, all of which share
 * and update the one data instance that Create returns. BeginTransit plays an automatic curl
 * through a DOTween tween. OnTouchBegin, OnTouchTracking and OnTouchReleased let a finger drag the
 * curl by changing data.CurrentProgress. The touch path needs OnTouchBegin to run first, because
 * it records the start position and loads the tracking properties that the other two read. Both
 * paths wrap the previous page's image in a ComicsPageCurlEffectAppliedImage, which owns the
 * curled mesh and its shadow.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Melvezo;
using ZenviRen.CommonTools;
using ZenviRen.Sound;
using ZenviRen.Presentation;

namespace ZenviRen.Cutscene
{
    public class ComicsPageCurlEffectDataFactory
    {
        public ComicsPageCurlEffectDataFactory()
        {
        }

        public Transition.EffectData Create()
        {
            ComicsPageCurlEffectData data = new ComicsPageCurlEffectData();
            data.Timing = Transition.TimingType.Cross;
            // BeginTransit overwrites this with PageCurlDuration from the global properties before
            // it builds the tween.
            data.Duration = 0.5f;
            data.InversePrevNextOrder = true;

            data.BgImageInitColor = Color.white;
            data.PrevImageInitColor = Color.white;
            data.NextImageInitColor = Color.white;

            data.UseNextImageCapture = true;

            data.BeginTransit = (prevImage, nextImage, onUpdate, onComplete, initProgress) =>
            {
                RawImage pageToCurlImage = prevImage;

                // Properties are reloaded from the global set at every start, which replaces any
                // ConeApexEnd or SkewBias values that touch tracking changed earlier.
                data.PageCurlProperties = GlobalComicsPageProperties.PageCurlProperties.Clone();
                var pageCurlProperty = data.PageCurlProperties;
                data.Duration = pageCurlProperty.PageCurlDuration;
                Ease pageCurlEaseType = pageCurlProperty.PageCurlEaseType;

                float easedProgress = 0f;
                // Animates a local float from 0 to 1 over Duration with the configured ease; the
                // OnUpdate closure reads easedProgress through the captured variable.
                DG.Tweening.Core.TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions> tweener = DOTween.To(() => easedProgress, v => easedProgress = v, 1.0f, data.Duration).SetEase(pageCurlEaseType);
                // Seeks by time, not by eased value, so a turn that follows a drag resumes near
                // the finger's position. For example, CurrentProgress 0.4 with Duration 0.5 jumps
                // to 0.2 s, and the true argument keeps the tween playing.
                tweener.Goto(data.CurrentProgress * data.Duration, true);

                // Must run before the applied image is built, so the near plane already lets
                // geometry in front of the camera's usual near distance render.
                EnsureEnoughCameraFrustumDistance();
                var pageCurlEffectImage = new ComicsPageCurlEffectAppliedImage(pageToCurlImage, data);
                // Reports the initial state once before the first tween tick. CrossTransit passes
                // null here, which is why every call uses ?.
                onUpdate?.Invoke();

                tweener.OnUpdate(() =>
                {
                    // The Progress setter writes both the mesh and data.CurrentProgress.
                    pageCurlEffectImage.Progress = easedProgress;
                    onUpdate?.Invoke();
                });

                tweener.OnComplete(() =>
                {
                    // Tears down before onComplete: this detaches the mesh modifier, resets
                    // CurrentProgress to 0 and destroys the shadow object.
                    pageCurlEffectImage.DestroySelf();
                    onComplete?.Invoke();
                });

                SoundModule.PlaySoundGroup("UI_Comicbook_LtoR");
            };

            data.OnTouchBegin = (prevImage, nextImage, touchPos) =>
            {
                // Setting both positions to the touch-down point makes the first tracking delta
                // measure from where the finger started.
                data.TouchStartPosition = touchPos;
                data.TouchPrevPosition = touchPos;

                RawImage pageToCurlImage = prevImage;

                EnsureEnoughCameraFrustumDistance();

                data.PageCurlProperties = GlobalComicsPageProperties.PageCurlProperties.Clone();
                // Only the touch path loads the tracking properties; BeginTransit never reads
                // them.
                data.TouchTrackingProperties = GlobalComicsPageProperties.TouchTrackingProperties.Clone();
                var pageCurlEffectImage = new ComicsPageCurlEffectAppliedImage(pageToCurlImage, data);
                // Starts the drag from a flat page and also zeroes data.CurrentProgress.
                pageCurlEffectImage.Progress = 0f;
            };

            data.OnTouchTracking = (prevImage, nextImage, touchPos, sendForceReleaseTouchSignal) =>
            {
                // The mesh is attached by OnTouchBegin's applied image. Without it the drag cannot
                // be shown, so a release is forced.
                SceneTransitionMesh mesh = prevImage.GetComponent<SceneTransitionMesh>();
                if (mesh != null)
                {
                    Vector2 deltaPosition = touchPos - data.TouchPrevPosition;
                    data.TouchPrevPosition = touchPos;
                    data.PrevDeltaPosition = deltaPosition;

                    // Starting further right damps the drag. The start x is capped at 0.8 of the
                    // width, then (1 - x) is raised to the calibration power; a start at half
                    // width with calibration 2 gives 0.25.
                    float pageCurlReductionTermWithinTouchStartPosition = Mathf.Min(data.TouchStartPosition.x / Screen.width, 0.8f);
                    float pageCurlReductionBase = pageCurlReductionTermWithinTouchStartPosition;
                    float pageCurlReductionTermBase = Mathf.Pow((1f - pageCurlReductionBase), data.TouchTrackingProperties.TouchStartPositionRelativeCalibration);

                    float touchTrackingTerm = touchPos.x / Screen.width;
                    // Friction grows as the finger moves right. With HorizontalFriction 1, the
                    // right edge gives 1 - 0.5 = 0.5.
                    float pageCurlReductionFriction = 1.0f - (0.5f * data.TouchTrackingProperties.HorizontalFriction * touchTrackingTerm);

                    float touchVerticalTerm = touchPos.y / Screen.height;
                    // Screen y grows upward, so with positive VerticalFriction, touches higher on
                    // the screen damp the drag more.
                    float updownFriction = 1.0f - 0.5f * data.TouchTrackingProperties.VerticalFriction * touchVerticalTerm;

                    float deltaNormX = deltaPosition.x / Screen.width;
                    float touchPosNormX = touchTrackingTerm;
                    float deltaYNorm = deltaPosition.y / Screen.height;

                    // These in-place changes accumulate over frames, so moving upward keeps
                    // lowering ConeApexEnd and raising SkewBias until the next reload.
                    data.PageCurlProperties.ConeApexEnd -= deltaYNorm * data.TouchTrackingProperties.BendingMildnessAlongYOffset;
                    data.PageCurlProperties.SkewBias += deltaYNorm * data.TouchTrackingProperties.SkewFactorAlongYOffset;

                    // Caps progress by the finger's x position. At x=0 the cap is 0.66, at 0.5 it
                    // is 0.5, and at 1 it is 0, so the further left the finger, the more the page
                    // may curl.
                    float clampBoundOnX = (-0.68f)*touchPosNormX*touchPosNormX + (0.02f)*touchPosNormX + (0.66f);

                    // A leftward drag has a negative delta and so raises progress. With every
                    // factor at 1, a move of 0.1 of the width to the left adds 0.1.
                    data.CurrentProgress -= deltaNormX * pageCurlReductionTermBase * pageCurlReductionFriction * updownFriction * data.TouchTrackingProperties.TouchTrackiingSensitivity;
                    data.CurrentProgress = Mathf.Clamp(data.CurrentProgress, 0, clampBoundOnX);
                    mesh.Progress = data.CurrentProgress;
                }
                else
                {
                    sendForceReleaseTouchSignal();
                }

                // This check also runs after the mesh-less branch, so the signal can be sent twice
                // in one call.
                if (data.CurrentProgress > data.TouchTrackingProperties.ForcePageTurnThreshold)
                {
                    sendForceReleaseTouchSignal();
                }
            };

            data.OnTouchReleased = (prevImage, nextImage, sendAllowedToMoveToNextPageSignal) =>
            {
                // A turn is accepted either when progress passes JudgeAsPageTurnThreshold or when
                // the last frame was a leftward flick of at least JudgeAsSlidedThreshold of the
                // screen width.
                bool shouldProgressTransit = data.CurrentProgress >= data.TouchTrackingProperties.JudgeAsPageTurnThreshold;
                float normalizedPrevDeltaMovementOnX = Mathf.Abs(data.PrevDeltaPosition.x / Screen.width);
                bool shouldQuicklyTransit = (data.PrevDeltaPosition.x < 0) && (normalizedPrevDeltaMovementOnX >= data.TouchTrackingProperties.JudgeAsSlidedThreshold);
                if (shouldProgressTransit || shouldQuicklyTransit)
                {
                    sendAllowedToMoveToNextPageSignal(true);
                }
                else
                {
                    // Each rejected release shrinks progress. For example, 0.4 with a rollback
                    // speed of 2 becomes 0.2, and values below the snap threshold drop to 0.
                    data.CurrentProgress /= data.TouchTrackingProperties.PageRollbackSpeed;
                    if (data.CurrentProgress < data.TouchTrackingProperties.PageRollbackSnapThreshold)
                        data.CurrentProgress = 0f;

                    SceneTransitionMesh mesh = prevImage.GetComponent<SceneTransitionMesh>();
                    if (mesh != null)
                    {
                        mesh.Progress = data.CurrentProgress;
                    }

                    // False is sent only once progress has reached 0, so a release call that
                    // leaves the page partly curled sends no signal.
                    bool hasReachedTransitionBase = data.CurrentProgress.Approximately(0.0f);
                    if (hasReachedTransitionBase)
                    {
                        sendAllowedToMoveToNextPageSignal(false);
                    }
                }
            };

            return data;
        }

        void EnsureEnoughCameraFrustumDistance()
        {
            // Camera.main is looked up on each access, and scenes without a main camera are left
            // unchanged.
            if (Camera.main != null)
            {
                Camera.main.nearClipPlane = -1000;
            }
        }
    }
}
