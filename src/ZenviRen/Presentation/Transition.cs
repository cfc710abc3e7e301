/*
 * Builds a table of screen-transition effects indexed by EffectType when the singleton is
 * constructed, and hands entries out by type. Each entry holds timing, duration, starting colors
 * for the background and both images, and callbacks. Cross effects supply BeginTransit, which
 * drives both images at once with DOTween and reports through onUpdate and onComplete. The
 * sequential fade supplies BeginTransitIn for the previous image and BeginTransitOut for the next.
 * Slide, vertical and box effects reshape one image's UI mesh through SceneTransitionMesh; move
 * and fade effects tween positions or colors.
 */
using System;
using IxmeZa;
using ZenviRen.Cutscene;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Melvezo;

namespace ZenviRen.Presentation
{
    public class Transition : Singleton<Transition>
    {
        /// <summary>
        /// Starts a cross transition: onUpdate is raised as the tween advances, onComplete at its
        /// end, and initProgress is the point that the slide and cross-fade tweens jump to before
        /// playing.
        /// </summary>
        public delegate void BeginTransitAction(RawImage prevImage, RawImage nextImage,
            Action onUpdate, Action onComplete, float initProgress = 0f);

        public enum TimingType
        {
            Sequential,
            Cross,
        }

        /// <summary>
        /// Values are implicit and contiguous from 0, which InitDB relies on to size and index its
        /// table; None and Random have no effect of their own.
        /// </summary>
        public enum EffectType
        {
            None,

            SimpleFade,
            SimpleCrossFade,
            SimpleMoveLeft,
            SimpleMoveRight,
            SimpleMoveTop,
            SimpleMoveBottom,
            
            SlideDown,          // - Slide
            SlideUp,
            SlideLeft,
            SlideRight,

            VerticalOut,

            BoxOut,             // - Box
            BoxIn,
            PageCurl,

            Random,
        }
        
        public class EffectData
        {
            /// <summary>
            /// Seconds for the whole effect; the simple fade splits it in half between its in and
            /// out steps.
            /// </summary>
            public float Duration;
            public TimingType Timing;

            public Color BgImageInitColor = Color.clear;
            public Color PrevImageInitColor = Color.clear;
            public Color NextImageInitColor = Color.clear;

            /// <summary>
            /// Set by MakeSlide when the effect reshapes the previous image instead of the next.
            /// </summary>
            public bool InversePrevNextOrder;

            public Material PrevImageMaterial;
            public Material NextImageMaterial;

            public bool UseNextImageCapture;

            public Action<RawImage, Action> BeginTransitIn;     // 『BeginTransition』를 쓰지 않을 경우 이것과 BeginTransitOut 을 통해 진행
            public Action<RawImage, Action> BeginTransitOut;    // complete 에서 다음 Transition 을 거친다.
            public BeginTransitAction BeginTransit;

            public Action<RawImage, RawImage, Vector2> OnTouchBegin;
            public Action<RawImage, RawImage, Vector2, Action> OnTouchTracking;
            public Action<RawImage, RawImage, Action<bool>> OnTouchReleased;
            public float CurrentProgress {get;set;}
        }

        public EffectType TransitionType;

        EffectData[] db;

        public Transition()
        {
            InitDB();
        }

        public EffectData GetData(EffectType type)
        {
            // Random redraws from a range starting at 0, so a draw of 0 yields None and a null
            // entry.
            if (type == EffectType.Random)
            {
                type = (EffectType)Melvezo.RandomEx.Random.Next(0, (int)EffectType.Random);
                Debug.Log($"Random Transition: {type}");
            }
            
            return db[(int)type];
        } 

        void InitDB()
        {
            // Sized by the enum's value count; the None and Random slots stay null.
            this.db = new EffectData[Enum.GetValues(typeof(EffectType)).Length];
            this.db[0] = null;
            
            this.db[(int)EffectType.SimpleFade] = MakeSimpleFade();
            this.db[(int)EffectType.SimpleCrossFade] = MakeSimpleCrossFade();
            this.db[(int)EffectType.SimpleMoveLeft] = MakeSimpleMove(new Vector2(-1, 0));
            this.db[(int)EffectType.SimpleMoveRight] = MakeSimpleMove(new Vector2(1, 0));
            this.db[(int)EffectType.SimpleMoveTop] = MakeSimpleMove(new Vector2(0, -1));
            this.db[(int)EffectType.SimpleMoveBottom] = MakeSimpleMove(new Vector2(0, 1));

            // Each function maps progress 0 to 1 onto a normalized edge of the visible rectangle,
            // and omitted edges stay at the full rectangle. SlideDown's bottom goes from 1 to 0,
            // so the next image grows from the top edge downward.
            this.db[(int)EffectType.SlideDown] = MakeSlide(true, null, null, null, (p) => 1f - p);
            this.db[(int)EffectType.SlideUp] = MakeSlide(true, null, null, (p) => p, null);
            this.db[(int)EffectType.SlideLeft] = MakeSlide(true, (p) => 1f - p, null, null, null);
            this.db[(int)EffectType.SlideRight] = MakeSlide(true, null, (p) => p, null, null);
            // VerticalOut opens a strip from the horizontal center, with left going from 0.5 to 0
            // and right from 0.5 to 1; BoxOut does the same on both axes, growing from the center
            // point.
            this.db[(int)EffectType.VerticalOut] = MakeSlide(true, (p) => -p * 0.5f + 0.5f, (p) => p * 0.5f + 0.5f, null, null);
            this.db[(int)EffectType.BoxOut] = MakeSlide(true, (p) => -p * 0.5f + 0.5f, (p) => p * 0.5f + 0.5f, (p) => p * 0.5f + 0.5f, (p) => -p * 0.5f + 0.5f);

            // BoxIn reshapes the previous image instead, shrinking it from full size at progress 0
            // to the center point at progress 1.
            this.db[(int)EffectType.BoxIn] = MakeSlide(false, (p) => p * 0.5f, (p) => -p * 0.5f + 1f, (p) => -p * 0.5f + 1f, (p) => p * 0.5f);

            this.db[(int)EffectType.PageCurl] = MakePageCurl();
        }

        static EffectData MakeSlide(bool applyToNext, Func<float, float> calcLeft = null, Func<float, float> calcRight = null, Func<float, float> calcTop = null, Func<float, float> calcBottom = null)
        {
            EffectData data = new EffectData();

            data.Timing = TimingType.Cross;
            data.Duration = 0.5f;
            data.BgImageInitColor = Color.white;
            // Applying to the previous image flips the draw order and turns off
            // UseNextImageCapture.
            data.InversePrevNextOrder = !applyToNext;
            data.PrevImageInitColor = Color.white;
            data.NextImageInitColor = Color.white;
            data.UseNextImageCapture = applyToNext;

            data.BeginTransit = new BeginTransitAction((prevImage, nextImage, onUpdate, onComplete, initProgress) =>
            {
                var target = applyToNext ? nextImage : prevImage;
                var mesh = target.GetComponent<SceneTransitionMesh>();

                // Rebuilds the target as one quad whose corners come from the edge functions. UVs
                // equal the normalized corners, so the image is cropped, not squeezed. Example: a
                // rect 100 wide with left -50 and l 0.25 puts the left edge at -25 and samples
                // from u 0.25.
                mesh.ModifyMeshAction = (vh, rectTr, progress) =>
                {
                    var prevVCount = vh.currentVertCount;
                    Vector3[] pos = new Vector3[4];

                    // Local corners come bottom-left, top-left, top-right, bottom-right, which the
                    // indices below rely on.
                    rectTr.GetLocalCorners(pos);

                    var left = pos[0].x;
                    var right = pos[3].x;
                    var top = pos[1].y;
                    var bottom = pos[0].y;
                    var z = pos[0].z;
                    var width = right - left;
                    var height = top - bottom;

                    var l = calcLeft == null ? 0 : calcLeft(progress);
                    var r = calcRight == null ? 1 : calcRight(progress);
                    var t = calcTop == null ? 1 : calcTop(progress);
                    var b = calcBottom == null ? 0 : calcBottom(progress);

                    float dy = pos[1].y - pos[0].y;
                    float ny = dy * (1 - progress) + pos[0].y;

                    pos[0].y = ny;
                    pos[3].y = ny;

                    vh.AddVert(new Vector3(l * width + left, b * height + bottom, z), Color.white, new Vector2(l, b)); // pos 0
                    vh.AddVert(new Vector3(l * width + left, t * height + bottom, z), Color.white, new Vector2(l, t)); // pos 1
                    vh.AddVert(new Vector3(r * width + left, t * height + bottom, z), Color.white, new Vector2(r, t)); // pos 2
                    vh.AddVert(new Vector3(r * width + left, b * height + bottom, z), Color.white, new Vector2(r, b)); // pos 3

                    // Indices are offset by the vertices already in the helper, so the quad is
                    // appended rather than overwriting them.
                    vh.AddTriangle(prevVCount, prevVCount + 1, prevVCount + 2);
                    vh.AddTriangle(prevVCount + 2, prevVCount + 3, prevVCount);
                };
                mesh.Progress = 0;

                // The fade to alpha 1 serves as the clock; its elapsed fraction becomes the mesh
                // progress on each update.
                var tween = DG.Tweening.ShortcutExtensions46.DOFade(target, 1, data.Duration);

                tween.Goto(initProgress, andPlay: true);
                // Raised once up front so listeners see the starting state before the first tween
                // update.
                onUpdate?.Invoke();
                tween.OnUpdate(() =>
                {
                    var per = tween.ElapsedPercentage();

                    mesh.Progress = per;
                    onUpdate?.Invoke();
                });

                tween.OnComplete(() =>
                {
                    mesh.ModifyMeshAction = null;
                    onComplete?.Invoke();
                });
            });

            return data;
        }

        static EffectData MakeSimpleMove(Vector2 direction)
        {
            EffectData data = new EffectData();

            data.Timing = TimingType.Cross;
            data.Duration = 0.5f;
            data.BgImageInitColor = Color.white;
            data.PrevImageInitColor = Color.white;
            data.NextImageInitColor = Color.white;
            data.UseNextImageCapture = true;
            data.BeginTransit = new BeginTransitAction((prevImage, nextImage, onUpdate, onComplete, initProgress) =>
            {
                // The offset is one full image size along the direction. With direction (-1, 0)
                // and width 800, the previous image moves 800 left, while the next starts 800 to
                // the right and tweens back to its own position.
                Rect rect = prevImage.rectTransform.rect;
                var move = Vector2.Scale(rect.size, direction);
                Vector3 moveAmount = new Vector3(move.x, move.y);
                Vector3 orgPrevImagePos = prevImage.gameObject.transform.localPosition;
                Vector3 orgNextImagePos = nextImage.gameObject.transform.localPosition;

                prevImage.gameObject.transform.DOLocalMove(prevImage.gameObject.transform.localPosition + moveAmount, data.Duration);
                nextImage.gameObject.transform.localPosition = orgNextImagePos - moveAmount;

                // Only the next image's tween carries the callbacks; both tweens share the same
                // duration.
                var tween = nextImage.gameObject.transform.DOLocalMove(orgNextImagePos, data.Duration);

                if (onUpdate != null)
                {
                    tween.OnUpdate(onUpdate.Invoke);
                }

                tween.OnComplete(() =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }

                    // Positions are restored after onComplete runs, so both images end where they
                    // began.
                    prevImage.gameObject.transform.localPosition = orgPrevImagePos;
                    nextImage.gameObject.transform.localPosition = orgNextImagePos;
                });
            });

            return data;
        }

        static EffectData MakeSimpleCrossFade()
        {
            EffectData data = new EffectData();

            data.Timing = TimingType.Cross;
            data.Duration = 0.5f;
            // The previous image starts opaque white and the next fully clear over a black
            // background; both tween together in opposite directions.
            data.BgImageInitColor = Color.black;
            data.PrevImageInitColor = Color.white;
            data.NextImageInitColor = Color.clear;
            data.UseNextImageCapture = true;
            data.BeginTransit = new BeginTransitAction((prevImage, nextImage, onUpdate, onComplete, initProgress) =>
            {
                prevImage.DOColor(Color.clear, data.Duration);
                var tween = nextImage.DOColor(Color.white, data.Duration);

                // Only the next image's tween is moved to initProgress and carries the callbacks.
                tween.Goto(initProgress, andPlay: true);
                if (onUpdate != null)
                {
                    tween.OnUpdate(onUpdate.Invoke);
                }

                if (onComplete != null)
                {
                    tween.OnComplete(onComplete.Invoke);
                }
            });

            return data;
        }

        static EffectData MakeSimpleFade()
        {
            EffectData data = new EffectData();

            // First the previous image is tinted to black in half the duration. Then the next
            // image, starting black, has its alpha faded to 0 in the other half. Each step calls
            // its onComplete when done.
            data.Timing = TimingType.Sequential;
            data.Duration = 0.25f;
            data.PrevImageInitColor = Color.white;
            data.BeginTransitIn = (prevImage, onComplete) =>
            {
                var tween = prevImage.DOColor(Color.black, data.Duration / 2f);

                if (onComplete != null)
                {
                    tween.OnComplete(onComplete.Invoke);
                }
            };
            data.NextImageInitColor = Color.black;
            data.BeginTransitOut= (nextImage, onComplete) =>
            {
                var tween = nextImage.DOFade(0, data.Duration / 2f);

                if (onComplete != null)
                {
                    tween.OnComplete(onComplete.Invoke);
                }
            };

                return data;
        }

        static EffectData MakePageCurl()
        {
            // Page curl data comes entirely from the factory.
            ComicsPageCurlEffectDataFactory factory = new ComicsPageCurlEffectDataFactory();
            EffectData data = factory.Create();

            return data;
        }
    }
}
