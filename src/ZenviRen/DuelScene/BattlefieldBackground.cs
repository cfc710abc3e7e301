/*
 * Builds and switches the duel scene's background from a list of per-stage settings, and applies
 * each entry's mask, color grading, side glows and ambience, plus a full-screen fade overlay.
 * Start calls Initialize, which fits image1 and image2 to the canvas width and then applies the
 * first entry. Later, a name lookup or a graphics-config broadcast reapplies an entry through
 * ChangeBackgroundInternal. That method either hands off to the legacy path or clears the layer
 * containers and builds generated Image layers with static, yoyo or zoom-and-fade motion.
 * Generated layers copy image1's rect size and position, so Initialize must run before them.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using System;
using System.Collections.Generic;
using ZenviRen.Sound;
using ZenviRen.UI;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public partial class BattlefieldBackground : MonoBehaviour
    {
        /// <summary>
        /// One background layer: a sprite path plus the scale that the legacy path uses both as the
        /// front layer's tween target and as the base layer's resting scale.
        /// </summary>
        [Serializable]
        public class BackgroundElement
        {
            /// <summary>
            /// Names the static method below as the inspector hook for this field; that hook hands
            /// the string back unchanged.
            /// </summary>
            [Inspect("OnInspectSpritePath")]
            public string TexturePath;
            public float TargetScale;

            public BackgroundElement()
            {
                // Defaults to 1. In the legacy path, a scale of about 1 means the layer gets no
                // scale tween and is simply made fully opaque when motion is on.
                TargetScale = 1f;
            }

            private static string OnInspectSpritePath(string value, GUIContent label)
            {
                return OnInspectImagePath<Sprite>(value, label);
            }
        }

        [Serializable]
        public partial class TextureData
        {
            /// <summary>
            /// Background名稱
            /// </summary>
            public string name;

            /// <summary>
            /// When true, ChangeBackgroundInternal returns through ChangeBackgroundInternalLegacy,
            /// which ignores PresentationType and all Yoyo and Zoom settings below.
            /// </summary>
            public bool UseLegacyPresentation;

            /// <summary>
            /// 使用中的Background圖案
            /// </summary>
            [Inspect("OnInspectSpritePath")]
            public string backgroundPath;

            /// <summary>
            /// 背景圖案的總層數
            /// </summary>
            public List<BackgroundElement> Elements;

            /// <summary>
            /// Mask圖案
            /// </summary>
            [Inspect("OnInspectSpritePath")]
            public string maskPath;

            /// <summary>
            /// Color Map
            /// </summary>
            [Inspect("OnInspectTexturePath")]
            public string colorMapPath;

            /// <summary>
            /// Mask的Color
            /// </summary>
            public Color maskColor = Color.white;

            /// <summary>
            /// Color map的顏色混合程度，1表示完全使用color map，0表示完全不使用color map
            /// </summary>
            public float gradientStrength = 1f;

            /// <summary>
            /// 空氣牆的顏色
            /// </summary>
            public Color opponentGlow = Color.white;

            /// <summary>
            /// 空氣牆的顏色
            /// </summary>
            public Color myGlow = Color.white;

            #region 新動態背景參數，會覆蓋掉Sprite的相關參數

            /// <summary>
            /// 決定動態背景使用哪些圖片
            /// </summary>
            public PresentationType PresentationType;

            /// <summary>
            /// 決定動態背景使用哪些音效
            /// </summary>
            public SoundManager.StageType SoundType;

            /// <summary>
            /// Pivot for layers built by the non-legacy path; the legacy path uses this component's
            /// own pivot field instead.
            /// </summary>
            public Vector2 Pivot = new Vector2(0.29f, 0.56f);

            /// <summary>
            /// Scale for resetting bg image.
            /// </summary>
            public float BackgroundScale = 1f;

            /// <summary>
            /// 第一種動態背景的設定
            /// The bg scale.
            /// </summary>
            public float YoyoStartScale = 1f;

            /// <summary>
            /// Each yoyo leg runs for half of YoyoDuration, so one full out-and-back cycle takes
            /// YoyoDuration; with the default of 5, that is 2.5 s growing from YoyoStartScale to
            /// this value and 2.5 s shrinking back.
            /// </summary>
            public float YoyoEndScale = 3f;

            public Ease YoyoScaleEase = Ease.InOutQuart;

            public float YoyoDuration = 5f;

            /// <summary>
            /// 漸進放大動態背景設定
            /// </summary>
            public Image.FillMethod fillMethod;

            /// <summary>
            /// The zoom starts from this scale and is reset to it at the end of every loop.
            /// </summary>
            public float ZoomStartScale = 1f;

            public float ZoomEndScale = 3f;

            public Ease ScaleEase = Ease.InQuart;

            /// <summary>
            /// Applies only to the alpha tween, which runs in the last part of each zoom cycle.
            /// </summary>
            public Ease FadeEase = Ease.InCubic;

            /// <summary>
            /// 放大總時間 (秒)
            /// </summary>
            public float ZoomDuration = 10;

            /// <summary>
            /// 0~1，0是ZoomDuration * FadeTiming開始淡出。
            /// </summary>
            public float FadeTiming = 0.8f;

            /// <summary>
            /// 放大動態背景要實際存在幾份（會比較吃效能）
            /// </summary>
            public int NumTunnellingImages = 3;

            #endregion Image Zoom Background

            private static string OnInspectSpritePath(string value, GUIContent label)
            {
                return OnInspectImagePath<Sprite>(value, label);
            }

            private static string OnInspectTexturePath(string value, GUIContent label)
            {
                return OnInspectImagePath<Texture2D>(value, label);
            }
        }

        /// <summary>
        /// 色彩設定檔
        /// </summary>
        public List<TextureData> Data
        {
            // Returns the serialized list itself, so edits through this property change the same
            // list that ChangeBackground and ChangeBackgroundByIndex search.
            get { return this.data; }
        }

        /// <summary>
        /// 目前載入的顏色檔
        /// </summary>
        public TextureData CurrentBackgroundData { get; private set; }

        /// <summary>
        /// 取得遮蔽用物件
        /// </summary>
        public Image CutsceneOverlay
        {
            get { return this.cutsceneOverlay; }
        }

        /// <summary>
        /// Sizes image1 and image2 to the canvas width while keeping image1's aspect ratio, moves
        /// both by one shared offset, then applies entry 0.
        /// </summary>
        private void Initialize()
        {
            Canvas parentCanvas = base.gameObject.GetComponentInParent<Canvas>();
            Vector2 canvasSize = parentCanvas.GetSize();

            // scale to fit screen width
            float scale = canvasSize.x / image1.rectTransform.sizeDelta.x;
            // Example: a 1920-wide canvas and a 1280x720 image give scale 1.5, so both images
            // become 1920x1080.
            var targetSize = new Vector2(canvasSize.x, image1.rectTransform.sizeDelta.y * scale);
            image1.rectTransform.sizeDelta = targetSize;
            image2.rectTransform.sizeDelta = targetSize;

            // move left edge and bottom edge to screen edges
            var imageEdges = image1.rectTransform.GetEdgePositions();
            var targetPosition = new Vector3(-canvasSize.x / 2f - imageEdges.x, canvasSize.y / 2f - imageEdges.w);
            // The offset is computed once from image1's edges and added to both images, so image2
            // keeps its placement relative to image1.
            image1.rectTransform.localPosition += targetPosition;
            image2.rectTransform.localPosition += targetPosition;

            // Uses the current motion setting; if the list is empty, nothing is applied.
            ChangeBackgroundByIndex(0);
        }

        /// <summary>
        /// Creates a RectTransform object with an Image set to its native size; every caller then
        /// runs ResetBGImageObject, which overwrites that size.
        /// </summary>
        private GameObject CreateBGImageObject(string name, Sprite texture)
        {
            GameObject bgImageObject = new GameObject(name, new Type[] { typeof(RectTransform) });
            var image = bgImageObject.AddComponent<Image>();
            image.sprite = texture;
            image.SetNativeSize();

            return bgImageObject;
        }

        /// <summary>
        /// Copies image1's sizeDelta and localPosition (plus offset), so every generated layer
        /// shares the frame set up in Initialize; the scale is uniform on all three axes.
        /// </summary>
        private void ResetBGImageObject(ref GameObject bgImageObject, float initScale, Vector2 pivot, Vector2 offset)
        {
            RectTransform bgRect = bgImageObject.GetComponent<RectTransform>();
            bgRect.sizeDelta = this.image1.rectTransform.sizeDelta;
            bgRect.SetPivot(pivot);
            bgRect.localPosition = this.image1.rectTransform.localPosition + new Vector3(offset.x, offset.y);
            bgRect.localScale = new Vector3(initScale, initScale, initScale);
            bgRect.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Tweens are stopped before the children are destroyed. The pooled ones come from
        /// layerContainer, and DOKill on layerBackContainer covers the unpooled scale tweens that
        /// the legacy path starts on base layers.
        /// </summary>
        private void ClearExistBGImageObject()
        {
            KillTweenOfBGImages();
            foreach (Transform t in this.layerBackContainer.GetComponentsInChildren<Transform>())
            {
                t.DOKill();
            }
            this.layerContainer.ClearChildren();
            this.layerBackContainer.ClearChildren();
        }

        /// <summary>
        /// GetComponentsInChildren also returns layerContainer itself, so the legacy sequence
        /// pooled under the container's hash code is killed here as well.
        /// </summary>
        private void KillTweenOfBGImages()
        {
            // kill tweens with existing objects
            Transform[] transforms = this.layerContainer.GetComponentsInChildren<Transform>();
            foreach (Transform t in transforms)
            {
                ActiveTweenPool.Instance.Kill(t.GetHashCode(), false);
            }
        }

        /// <summary>
        /// Adds one untweened image per path directly under layerContainer at BackgroundScale;
        /// later paths become later siblings and draw on top.
        /// </summary>
        private void AttachStaticBGImageObjects(TextureData data, List<string> texturePaths)
        {
            float startScale = data.BackgroundScale;
            Vector2 pivot = data.Pivot;
            Vector2 offset = data.Offset;

            foreach (var texturePath in texturePaths)
            {
                var bgImageObj = this.CreateBGImageObject("bgImage", BundleResources.Load<Sprite>(texturePath));
                bgImageObj.transform.SetParent(this.layerContainer.transform);
                ResetBGImageObject(ref bgImageObj, startScale, pivot, offset);
            }
        }

        /// <summary>
        /// Puts all images under a single bgLayer object, and each image gets its own endless scale
        /// yoyo.
        /// </summary>
        private void AttachYoyoBGImageObjects(TextureData data, List<string> texturePaths)
        {
            float startScale = data.YoyoStartScale;
            float endScale = data.YoyoEndScale;
            Vector2 offset = data.Offset;
            Vector2 pivot = data.Pivot;
            float duration = data.YoyoDuration;
            Ease ease = data.YoyoScaleEase;

            var bgLayerObj = new GameObject("bgLayer", new Type[] {typeof(RectTransform)});
            bgLayerObj.transform.SetParent(this.layerContainer, false);

            for (int i = 0; i < texturePaths.Count; i++)
            {
                var texturePath = texturePaths[i];
                var bgImageObj = this.CreateBGImageObject("bg" + i, BundleResources.Load<Sprite>(texturePath));
                bgImageObj.transform.SetParent(bgLayerObj.transform);
                ResetBGImageObject(ref bgImageObj, startScale, pivot, offset);

                // Start scale
                var bgRect = bgImageObj.GetComponent<RectTransform>();
                // SetLoops(-1, Yoyo) repeats forever and reverses direction on each loop.
                Tweener tw = bgRect.DOScale(endScale, duration*0.5f)
                    .SetLoops(-1, LoopType.Yoyo).SetEase(ease);
                    // Keyed by the image's transform hash, which is what KillTweenOfBGImages looks
                    // up when it walks layerContainer's children.
                    ActiveTweenPool.Instance.Add(bgImageObj.transform.GetHashCode(), tw);
            }
        }

        /// <summary>
        /// Builds NumTunnellingImages copies of the whole image stack, one bgLayer each. Every
        /// image scales from ZoomStartScale to ZoomEndScale over ZoomDuration and fades out during
        /// the last part of that time.
        /// </summary>
        private void AttachZoomAndFadeBGImageObjects(TextureData data, List<string> texturePaths)
        {
            // Fetch arguments
            float startScale = data.ZoomStartScale;
            float targetScale = data.ZoomEndScale;
            Vector2 pivot = data.Pivot;
            Vector2 offset = data.Offset;
            Ease scaleEase = data.ScaleEase;
            Ease fadeEase = data.FadeEase;
            int tunnelImageCount = data.NumTunnellingImages;
            // Example: ZoomDuration 10 and FadeTiming 0.8 give 8 s fully opaque and 2 s fading,
            // which adds back up to the 10 s cycle.
            float opaqueDuration = data.ZoomDuration * data.FadeTiming;
            float fadeDuration = data.ZoomDuration * (1f - data.FadeTiming);

            GameObject[] bgLayers = new GameObject[tunnelImageCount];

            for (int layerNumber = 0; layerNumber < tunnelImageCount; layerNumber++)
            {
                var bgLayer = bgLayers[layerNumber];
                bgLayer = new GameObject("bgLayer" + layerNumber, new Type[] { typeof(RectTransform) });
                bgLayer.transform.SetParent(this.layerContainer, false);

                for (int i = 0; i < texturePaths.Count; i++)
                {
                    var texturePath = texturePaths[i];
                    var bgImageObj = this.CreateBGImageObject("bg" + i, BundleResources.Load<Sprite>(texturePath));
                    bgImageObj.transform.SetParent(bgLayer.transform);
                    ResetBGImageObject(ref bgImageObj, startScale, pivot, offset);

                    // Start scale
                    var bgRect = bgImageObj.GetComponent<RectTransform>();
                    var bgImage = bgImageObj.GetComponent<Image>();
                    var seq = DOTween.Sequence();
                    // Staggers the copies evenly across one cycle: with 3 copies and a 10 s cycle,
                    // they start at 0, about 3.33 and about 6.67 s.
                    float delay = ((float) layerNumber)/tunnelImageCount*(opaqueDuration + fadeDuration);
                    // Join runs the fade alongside the scale, and the fade's SetDelay holds it
                    // back until opaqueDuration has passed.
                    seq.Append(bgRect.DOScale(targetScale, opaqueDuration + fadeDuration).SetEase(scaleEase))
                        .Join(bgImage.DOFade(0f, fadeDuration).SetDelay(opaqueDuration).SetEase(fadeEase))
                        .SetLoops(-1)
                        .OnStepComplete(() =>
                        {
                            bgImage.color = Color.white;
                            bgRect.localScale = new Vector3(startScale, startScale, startScale);
                            bgLayer.transform.SetAsFirstSibling();
                        });
                    // Jumps the sequence ahead by its stagger delay and keeps it playing rather
                    // than paused.
                    seq.Goto(delay, true);
                    ActiveTweenPool.Instance.Add(bgImageObj.transform.GetHashCode(), seq);
                }
            }
        }

        /// <summary>
        /// On devices that support 3D textures, ensures a ColorGradingCamera on gameCamera and
        /// passes it the entry's color map, gradient and strength; otherwise disables any existing
        /// one and logs a warning.
        /// </summary>
        private void AddColorGradingCamera(TextureData data)
        {
            if (SystemInfo.supports3DTextures)
            {
                var colorGradingCamera = this.gameCamera.GetOrAddComponent<ColorGradingCamera>();
                colorGradingCamera.SetColorMap(BundleResources.Load<Texture2D>(data.colorMapPath),
                    data.gradient, data.gradientStrength);
            }
            else
            {
                ColorGradingCamera gradingCamera = this.gameCamera.GetComponent<ColorGradingCamera>();
                if (gradingCamera != null)
                {
                    gradingCamera.enabled = false;
                }

                Debug.LogWarning("The device does not support 3D texture.");
            }
        }

        /// <summary>
        /// Does nothing for null. CurrentBackgroundData is set before the legacy split, so the
        /// config handler can reapply whichever entry was last chosen on either path.
        /// </summary>
        private void ChangeBackgroundInternal(TextureData data, bool enableMotion = true)
        {
            if (data == null) return;

            CurrentBackgroundData = data;

            // Change ambience audio
            if (MasterAudio.SafeInstance != null)
            {
                if (CurrentBackgroundData.AmbienceName.IsNullOrEmpty())
                {
                    SoundModule.StopAllAmbience();
                }
                else
                {
                    SoundModule.ChangeAmbience(CurrentBackgroundData.AmbienceName);                    
                }                
            }



            // Legacy background presentation system
            if (data.UseLegacyPresentation)
            {
                ChangeBackgroundInternalLegacy(data, enableMotion);
                return;
            }

            // Switch container to Legacies
            this.layerContainerObj.SetActive(true);
            // containerObj holds image1 and image2; this path shows only the generated layers in
            // layerContainer.
            this.containerObj.SetActive(false);
            this.layerBackContainerObj.SetActive(false);

            // Clearing first keeps layers from piling up across switches.
            ClearExistBGImageObject();

            List<string> texturePaths = new List<string>();
            // Use the Elements of the Data.
            bool useElements = data.Elements.Count > 0;
            if (useElements)
            {
                for (int i = 0; i < data.Elements.Count; i++)
                {
                    var texturePath = data.Elements[i].TexturePath;
                    texturePaths.Add(texturePath);
                }
            }
            else // Only take backgroundPath into texturePaths
            {
                texturePaths.Add(data.backgroundPath);
            }

            // Attach BGImages with LBG presentations.
            if (enableMotion)
            {
                var presentationType = data.PresentationType;
                // Any value outside the three listed cases falls back to the static layout.
                switch (presentationType)
                {
                    case PresentationType.Static:
                        AttachStaticBGImageObjects(data, texturePaths);
                        break;
                    case PresentationType.Yoyo:
                        AttachYoyoBGImageObjects(data, texturePaths);
                        break;
                    case PresentationType.ZoomAndFade:
                        AttachZoomAndFadeBGImageObjects(data, texturePaths);
                        break;
                    default:
                        AttachStaticBGImageObjects(data, texturePaths);
                        break;
                }
            }
            else
            {
                // With motion off, every presentation type gets the static layout.
                AttachStaticBGImageObjects(data, texturePaths);
                KillTweenOfBGImages();
            }


            // Attach base maskPath overlay.
            mask.sprite = BundleResources.Load<Sprite>(data.maskPath);
            mask.color = data.maskColor;

            // Refreshed after the sprite change, but only when the mask has a NotchSupportHelper.
            var notchHelper = this.mask.GetComponent<NotchSupportHelper>();
            if (notchHelper)
            {
                notchHelper.Refresh();
            }

            AddColorGradingCamera(data);

            // Glow objects are looked up by path on every switch; a missing object or Image is
            // skipped without error.
            GameObject obj = GameObjectEx.Find("Root/OppnentSideGlow");
            if (obj != null)
            {
                var image = obj.GetComponent<Image>();
                if (image != null)
                {
                    image.color = data.opponentGlow;
                }
            }

            obj = GameObjectEx.Find("Root/MySideGlow");
            if (obj != null)
            {
                var image = obj.GetComponent<Image>();
                if (image != null)
                {
                    image.color = data.myGlow;
                }
            }
        }

        /// <summary>
        /// With Elements, builds one fully opaque base layer per element in layerBackContainer and
        /// a front layer in layerContainer that starts at startAlpha and grows to its TargetScale,
        /// all in one looping sequence. Without Elements, it shows image1 and image2 and toggles
        /// their DOTweenAnimation components.
        /// </summary>
        private void ChangeBackgroundInternalLegacy(TextureData data, bool enableMotion)
        {
            //fade, 前兩層為第一張圖與第二張圖比較
            if (data.Elements.Count > 0)
            {
                this.containerObj.SetActive(false);
                this.layerContainerObj.SetActive(true);
                this.layerBackContainerObj.SetActive(true);

                ClearExistBGImageObject();

                // Base layer0 is built before the loop, so the loop's first pass reuses it as
                // backObj instead of creating another.
                GameObject bgObj = new GameObject("base layer0", new Type[] { typeof(RectTransform) });
                bgObj.transform.SetParent(this.layerBackContainer);
                bgObj.transform.localPosition = Vector3.zero;
                bgObj.transform.localScale = new Vector3(data.Elements[0].TargetScale,
                    data.Elements[0].TargetScale, data.Elements[0].TargetScale);
                bgObj.transform.localRotation = Quaternion.identity;

                Image bgImage = bgObj.AddComponent<Image>();
                bgImage.sprite = BundleResources.Load<Sprite>(data.Elements[0].TexturePath);
                bgImage.SetNativeSize();

                RectTransform bgRT = (RectTransform) bgObj.transform;
                bgRT.sizeDelta = this.image1.rectTransform.sizeDelta;
                bgRT.SetPivot(this.pivot);
                bgRT.localPosition = this.image1.rectTransform.localPosition;

                Sequence seq = DOTween.Sequence();
                // Pooled under layerContainer's hash code, which KillTweenOfBGImages reaches
                // because the container is in its own GetComponentsInChildren result.
                ActiveTweenPool.Instance.Add(this.layerContainer.GetHashCode(), seq);

                for (int i = 0; i < data.Elements.Count; i++)
                {
                    BackgroundElement b = data.Elements[i];
                    GameObject imageObj = new GameObject("layer" + i, new Type[] { typeof(RectTransform) });
                    imageObj.transform.SetParent(this.layerContainer);
                    imageObj.transform.localPosition = Vector3.zero;
                    imageObj.transform.localScale = Vector3.one;
                    imageObj.transform.localRotation = Quaternion.identity;

                    Image image = imageObj.AddComponent<Image>();
                    image.sprite = BundleResources.Load<Sprite>(b.TexturePath);
                    // Front layers start at startAlpha; with motion off they stay at that alpha
                    // and at scale 1.
                    image.color = new Color(1f, 1f, 1f, this.startAlpha);

                    RectTransform rt = (RectTransform) imageObj.transform;
                    rt.sizeDelta = bgRT.sizeDelta;
                    rt.SetPivot(this.pivot);
                    rt.localPosition = bgRT.localPosition;

                    Vector3 targetScale = new Vector3(data.Elements[i].TargetScale, data.Elements[i].TargetScale, data.Elements[i].TargetScale);

                    GameObject backObj;

                    // Each iteration declares its own backObj, so the step-complete callback below
                    // captures this element's base layer.
                    if (i > 0)
                    {
                        backObj = new GameObject("base layer" + i, new Type[] { typeof(RectTransform) });
                        backObj.transform.SetParent(this.layerBackContainer);
                        backObj.transform.localPosition = Vector3.zero;
                        backObj.transform.localScale = targetScale;
                        backObj.transform.localRotation = Quaternion.identity;

                        Image backImage = backObj.AddComponent<Image>();
                        backImage.sprite = BundleResources.Load<Sprite>(data.Elements[i].TexturePath);
                        backImage.SetNativeSize();

                        RectTransform backRT = (RectTransform)backObj.transform;
                        backRT.sizeDelta = bgRT.sizeDelta;
                        backRT.SetPivot(this.pivot);
                        backRT.localPosition = bgRT.localPosition;
                    }
                    else
                    {
                        backObj = bgObj;
                    }

                    if (enableMotion)
                    {
                        // A TargetScale of about 1 means no zoom, so the layer is just made opaque
                        // and adds nothing to the sequence.
                        if (data.Elements[i].TargetScale.Approximately(1f))
                        {
                            image.color = Color.white;
                        }
                        else
                        {
                            // Joined tweens all start at the sequence's beginning and run in
                            // parallel.
                            Tweener scaleTween = rt.DOScale(data.Elements[i].TargetScale, this.scaleDuration);
                            scaleTween.SetEase(Ease.OutQuad);
                            seq.Join(scaleTween);

                            // One callback is added per zooming element. At the end of each loop,
                            // it snaps the base layer back to TargetScale and grows it by 1.3/1.2
                            // over a quarter of scaleDuration; for example, 1.2 snaps to 1.2 and
                            // then grows to 1.3. These tweens are not pooled, which is why
                            // ClearExistBGImageObject also calls DOKill.
                            seq.onStepComplete += () =>
                            {
                                backObj.transform.localScale = targetScale;
                                backObj.transform.DOScale(targetScale*1.3f/1.2f, scaleDuration/4f).SetEase(Ease.OutQuad);
                            };

                            // The fade is joined only when startAlpha is below 1.
                            if (startAlpha < 1f)
                            {
                                Tweener fadeTween = image.DOFade(1f, this.fadeDuration);
                                fadeTween.SetEase(Ease.OutQuad);
                                seq.Join(fadeTween);
                            }
                        }
                    }
                }

                if (enableMotion)
                {
                    // Loops only when motion is on; each restart replays the front layers' zoom
                    // and fade from their starting values.
                    seq.SetLoops(-1);
                }
            }
            else
            {
                this.layerContainerObj.SetActive(false);
                this.layerBackContainerObj.SetActive(false);
                this.containerObj.SetActive(true);

                image1.sprite = BundleResources.Load<Sprite>(data.backgroundPath);
                // Both images share the same sprite.
                image2.sprite = this.image1.sprite;
                // The motion flag only enables or disables the DOTweenAnimation components on
                // image1 and image2.
                if (!enableMotion)
                {
                    image1.GetComponent<DOTweenAnimation>().enabled = false;
                    image2.GetComponent<DOTweenAnimation>().enabled = false;
                }
                else
                {
                    image1.GetComponent<DOTweenAnimation>().enabled = true;
                    image2.GetComponent<DOTweenAnimation>().enabled = true;
                }
            }

            mask.sprite = BundleResources.Load<Sprite>(data.maskPath);
            mask.color = data.maskColor;

            var notchHelper = this.mask.GetComponent<NotchSupportHelper>();
            if (notchHelper)
            {
                notchHelper.Refresh();
            }

            // Same logic as AddColorGradingCamera, except that the unsupported branch calls
            // SetActive(false) on the component.
            if (SystemInfo.supports3DTextures)
            {
                ColorGradingCamera colorGradingCamera = this.gameCamera.GetOrAddComponent<ColorGradingCamera>();
                colorGradingCamera.SetColorMap(BundleResources.Load<Texture2D>(data.colorMapPath),
                    data.gradient, data.gradientStrength);
            }
            else
            {
                ColorGradingCamera gradingCamera = this.gameCamera.GetComponent<ColorGradingCamera>();
                if (gradingCamera != null)
                {
                    gradingCamera.SetActive(false);
                }

                Debug.LogWarning("The device does not support 3D texture.");
            }

            GameObject obj = GameObjectEx.Find("Root/OppnentSideGlow");
            if (obj != null)
            {
                Image image = obj.GetComponent<Image>();
                if (image != null)
                {
                    image.color = data.opponentGlow;
                }
            }

            obj = GameObjectEx.Find("Root/MySideGlow");
            if (obj != null)
            {
                Image image = obj.GetComponent<Image>();
                if (image != null)
                {
                    image.color = data.myGlow;
                }
            }
        }

        /// <summary>
        /// An out-of-range index is silently ignored, and the motion flag comes from the graphics
        /// config.
        /// </summary>
        private void ChangeBackgroundByIndex(int index)
        {
            if (index < 0 || index >= this.data.Count)
            {
                return;
            }

            bool enableMotion = GraphicsConfigModule.ConfigType.BattlefieldBackgroundMotion
                .GetConfigValue().GetValueBool();
            this.ChangeBackgroundInternal(this.data[index], enableMotion);
        }

        /// <summary>
        /// 根據名稱換背景特效
        /// </summary>
        /// <returns> <c>true</c>, if background was changed, <c>false</c> otherwise.</returns>
        /// <param name="newBgName">New bg name.</param>
		public bool ChangeBackground(string newBgName)
        {
            // The motion flag is read from the graphics config on each call.
            bool enableMotion = GraphicsConfigModule.ConfigType.BattlefieldBackgroundMotion
                .GetConfigValue().GetValueBool();
            // Names are compared exactly with ==, so case matters, and with duplicate names the
            // first match wins.
            foreach (TextureData t in this.data)
            {
                if (t.name == newBgName)
                {
                    this.ChangeBackgroundInternal(t, enableMotion);
                    return true;
                }
            }
            // No bg found, switch to default bg
            this.ChangeBackgroundInternal(this.data[0], enableMotion);
            // False means the name was not found and entry 0 was applied instead.
            return false;
        }

        /// <summary>
        /// 畫面截圖給GraphicRenderTexture用
        /// </summary>
        public void RenderNow()
        {
            // The overlay's state is saved here, the overlay is hidden during the capture so the
            // cover is left out, and the saved state is restored afterward.
            bool cutsceneOverlayState = this.cutsceneOverlay.gameObject.activeSelf;
            GraphicRenderTexture grt = this.gameObject.GetOrAddComponent<GraphicRenderTexture>();
            RectTransform rtTransform = this.gameObject.GetComponent<RectTransform>();
            if (NotchSupport.Enabled)
            {
                var notchComponent = this.gameObject.transform.GetComponentInParent<NotchSupport>();
                if (notchComponent != null)
                {
                    // Grows the rect outward by the notch margins times MarginRatio: offsetMin
                    // takes the negated right and bottom margins, and offsetMax takes the left and
                    // top margins.
                    rtTransform.offsetMin = -new Vector2(notchComponent.MarginRight,
                                                notchComponent.MarginBottom) * notchComponent.MarginRatio;
                    rtTransform.offsetMax = new Vector2(notchComponent.MarginLeft,
                                                notchComponent.MarginTop) * notchComponent.MarginRatio;
                }
            }
            grt.Target = rtTransform;
            // Makes the main camera current before GraphicRenderTexture renders the target rect.
            Camera.SetupCurrent(Camera.main);
            this.cutsceneOverlay.gameObject.SetActive(false);
            grt.RenderNow();
            this.cutsceneOverlay.gameObject.SetActive(cutsceneOverlayState);
        }

        /// <summary>
        /// 用黑色覆蓋場景，遮住沒有轉場特效時換技能等場面
        /// </summary>
        public void CoverOverlay()
        {
            // Shows the overlay and hides the ScreenEffect object found under the scene root;
            // ControlOverlay shows ScreenEffect again.
            this.cutsceneOverlay.gameObject.SetActive(true);
            GameObject screenEffectObject = this.transform.root
                .FindChildByName("ScreenEffect").gameObject;
            screenEffectObject.SetActive(false);
        }

        /// <summary>
        /// 透過sequence控制遮蔽用物件的淡入淡出效果
        /// </summary>
        /// <returns>The overlay.</returns>
        /// <param name="endAlpha">0:淡出 or 1:淡入.</param>
        /// <param name="duration">Duration.</param>
        public Tween ControlOverlay(float endAlpha, float duration, bool isCustomStart = false, float startAlpha = 0f, Action onComplete = null)
        {
            // Re-enables ScreenEffect and the overlay, optionally sets the overlay's starting
            // alpha first, and returns the fade tween so the caller can chain or kill it.
            GameObject screenEffectObject = this.transform.root
                .FindChildByName("ScreenEffect").gameObject;
            screenEffectObject.SetActive(true);
            this.cutsceneOverlay.gameObject.SetActive(true);
            if (isCustomStart)
            {
                cutsceneOverlay.color = cutsceneOverlay.color.OverrideAlpha(startAlpha);
            }
            Tween overlayTween = cutsceneOverlay.DOFade(endAlpha, duration).OnComplete(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                // The overlay is hidden only when the fade target is about 0, so a fade-in leaves
                // it active.
                if (endAlpha.Approximately(0f))
                {
                    this.cutsceneOverlay.gameObject.SetActive(false);
                }
            });
            return overlayTween;
        }

        [UnityHandler]
        private void Awake()
        {
            // Registers with GameSystem in Awake; OnDestroy unregisters only while GameSystem is
            // still initialized.
            GameSystem.RegisterObject(this);
        }

        [UnityHandler]
        private void OnDestroy()
        {
            if (GameSystem.IsInitialized)
            {
                GameSystem.UnregisterObject(this);
            }
        }

        [UnityHandler]
        private void Start()
        {
            // Initialize runs in Start, after Awake has registered this component.
            Initialize();
        }

        [Handler]
        private void OnHandle(GraphicsConfigModule.GraphicsConfigChangedBroadcast msg)
        {
            // Only the background-motion setting triggers a rebuild, and it reapplies the current
            // entry. If no entry has been applied yet, CurrentBackgroundData is null and
            // ChangeBackgroundInternal returns at once.
            if (msg.ConfigType == GraphicsConfigModule.ConfigType.BattlefieldBackgroundMotion)
            {
                var enabled = msg.ConfigValue.GetValueBool();
                ChangeBackgroundInternal(CurrentBackgroundData, enabled);
            }
        }

        /// <summary>
        /// Returns the value unchanged for any T; the type argument only differs between the Sprite
        /// and Texture2D callers.
        /// </summary>
        private static string OnInspectImagePath<T>(string value, GUIContent label) where T : UnityEngine.Object
        {
            return value;
        }

        #region Debug Handlers

        private void OnChangeBackground()
        {
        }

        #endregion

    }
}
