/*
 * Provides frame-driven timing and fading for a UI portrait. A callback timer, a progress tweener
 * and a float tweener built on that tweener advance by Time.deltaTime only when their Update is
 * called, so an owner must call Update once per frame. PortraitImage wraps a UI Image and keeps a
 * logical position and offset. It sizes the rect from the sprite's pixel rect, mirrors it through
 * negative scale, and drives its alpha through an UpdatingTweenerFloat during FadeIn or FadeOut.
 * PortraitPresentationParameter holds a fade duration in seconds that can be edited in the
 * inspector.
 */
using System;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using Image = UnityEngine.UI.Image;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    [Serializable]
    public class PortraitPresentationParameter
    {
        /// <summary>
        /// Seconds, 0.5 by default. The attribute only sets the label shown in the Odin inspector.
        /// </summary>
        [LabelText("이미지 페이딩 지속시간")] 
        public float FadeDuration = 0.5f;
    }
    
    /// <summary>
    /// One-shot countdown. Start resets the clock and replaces any earlier callback, and each
    /// Update adds the frame's delta until duration is reached, then fires the callback once and
    /// stops ticking.
    /// </summary>
    public class UpdatingUniqueCallbackTimer
    {
        private float duration;
        private Action onComplete;
        
        private float currentTime;

        public bool IsTicking { get; private set; }

        public bool IsCompleted { get; private set; }

        public void Start(float duration, Action onComplete)
        {
            this.duration = duration;
            this.onComplete = onComplete;
            
            ActivateTimer();
        }

        public void Update()
        {
            // Before Start, and after completion, Update does nothing, so ticking cannot fire the
            // callback a second time.
            if (!IsTicking) return;

            currentTime += Time.deltaTime;
            if (currentTime >= duration)
            {
                Complete();
            }
        }

        /// <summary>
        /// Acts only while ticking, unlike Complete, which marks the timer done and invokes the
        /// callback whatever the current state.
        /// </summary>
        public void SkipAndComplete()
        {
            if (IsTicking)
            {
                Complete();
            }
        }

        private void ActivateTimer()
        {
            currentTime = 0;
            IsCompleted = false;
            IsTicking = true;
        }

        public void Complete()
        {
            IsCompleted = true;
            IsTicking = false;
            
            onComplete?.Invoke();
        }
    }
    
    /// <summary>
    /// Interpolates between two floats using the progress of its own UpdatingTweener, and exposes
    /// the result as Value after each Update.
    /// </summary>
    public class UpdatingTweenerFloat
    {
        private float startValue;
        private float endValue;

        public UpdatingTweener Tweener { get; private set; }

        public float Value { get; private set; }

        public UpdatingTweenerFloat()
        {
            Tweener = new UpdatingTweener();
        }

        public void Start(float startValue, float endValue, float duration)
        {
            this.startValue = startValue;
            this.endValue = endValue;
            
            Tweener.Start(duration);
            
            // Value holds startValue until the first Update, so a reader sees the starting value
            // right after Start.
            Value = startValue;
        }

        public void Update()
        {
            Tweener.Update();
            // Mathf.Lerp clamps its factor to 0..1, so once Progress passes 1 Value stays at
            // endValue. For example, 0 to 1 over 0.5 s gives 0.4 after 0.2 s.
            Value = Mathf.Lerp(startValue, endValue, Tweener.Progress);
        }
    }
    
    /// <summary>
    /// Tracks elapsed time against a duration and exposes it as Progress. OnComplete is kept across
    /// Start(duration) calls and is replaced only by the two-argument overload.
    /// </summary>
    public class UpdatingTweener
    {
        private float duration;
        private float currentTime;
        
        public float Progress { get; private set; }
        
        public bool IsTweening { get; private set; }
        
        public bool IsPaused { get; private set; }
        
        public bool IsCompleted { get; private set; }
        
        public Action OnComplete { get; set; }

        public void Start(float duration)
        {
            this.duration = duration;
            Activate();
        }
        
        public void Start(float duration, Action onComplete)
        {
            this.OnComplete = onComplete;
            Start(duration);
        }

        public void Update()
        {
            // Update checks only the pause flag, so time keeps accumulating after completion. The
            // guard in Complete keeps OnComplete to one call per Start.
            if (IsPaused) return;

            DoProgress();

            if (currentTime >= duration)
            {
                Complete();
            }
        }

        private void DoProgress()
        {
            currentTime += Time.deltaTime;
            // A negative duration reports full progress at once. Otherwise Progress is elapsed
            // time over duration, and it can exceed 1 on the completing frame.
            Progress = (duration < 0f) ? 1f : Mathf.Max(currentTime / duration);
        }
        
        public void Pause() => IsPaused = true;

        public void Resume() => IsPaused = false;

        /// <summary>
        /// Restarting clears the pause, so a tweener paused mid-fade ticks again after a new Start.
        /// </summary>
        private void Activate()
        {
            currentTime = 0.0f;
            IsTweening = true;
            IsCompleted = false;
            IsPaused = false;
        }

        public void Complete()
        {
            if (IsCompleted) return;
            
            IsTweening = false;
            IsCompleted = true;
            OnComplete?.Invoke();
        }
    }
    
    /// <summary>
    /// Adapter over a UI Image. It holds the portrait's logical position and offset separately and
    /// writes their sum to the rect transform whenever either one changes.
    /// </summary>
    public class PortraitImage
    {
        private readonly Image imageComponent;
        
        private UpdatingTweenerFloat alphaTweener = new UpdatingTweenerFloat();
        
        private Vector2 position;
        private Vector2 offset;

        public PortraitImage(Image imageComponent)
        {
            this.imageComponent = imageComponent;
        }

        public string CardAssetBundleName { get; set; }

        public Sprite Sprite
        {
            get => imageComponent.sprite;
            set => imageComponent.sprite = value;
        }
        
        /// <summary>
        /// Width over height of the image's main texture, or 1 when there is none. A 1024 by 512
        /// texture gives 2.
        /// </summary>
        public float TextureAspectRatio => imageComponent.mainTexture == null ? 
            1f : imageComponent.mainTexture.width / (float)imageComponent.mainTexture.height;

        public Material Material { get => imageComponent.material; set => imageComponent.material = value; }

        public Vector2 Size { get => imageComponent.rectTransform.sizeDelta; set => imageComponent.rectTransform.sizeDelta = value; }

        /// <summary>
        /// Pixel size of the sprite's rect. Reading it needs a sprite to be assigned.
        /// </summary>
        private Vector2 TextureSize => imageComponent.sprite.rect.size;

        public Vector2 Position
        {
            get => position;
            set
            {
                position = value;
                ReposeImageRectTransform();
            }
        }

        public Vector2 Offset
        {
            get => offset;
            set
            {
                offset = value;
                ReposeImageRectTransform();
            }
        }

        public float Alpha
        {
            get => imageComponent.color.a;
            set => imageComponent.color = imageComponent.color.OverrideAlpha(value);
        }

        public Quaternion Rotation { get => imageComponent.rectTransform.localRotation; set => imageComponent.rectTransform.localRotation = value; }

        public Vector3 Scale { get => imageComponent.rectTransform.localScale; set => imageComponent.rectTransform.localScale = value; }

        public bool IsTweening { get; private set; }

        public void Update()
        {
            // Alpha is copied from the tweener each frame only while a fade runs. Once the tweener
            // stops, the image keeps its final alpha and later Update calls do nothing.
            if (IsTweening)
            {
                alphaTweener.Update();
                Alpha = alphaTweener.Value;
                //포트레매 이미지는 Tweener IsCompleted를 모니터릉 하면안됨!!
                if (!alphaTweener.Tweener.IsTweening)
                    IsTweening = false;
            }
        }

        /// <summary>
        /// Same effect as setting Alpha, done by copying the color, changing a and writing it back,
        /// because Color is a struct.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            var color = imageComponent.color;
            color.a = alpha;
            imageComponent.color = color;
        }

        public void ResizeWith(Vector2 offset, Vector2 size)
        {
            // Both scale axes are forced positive first, so a mirror left by an earlier call is
            // undone before the new size decides the sign.
            SetXScaleToPositive();
            SetYScaleToPositive();

            if (size.x < 0)
            {
                size.x = size.x * -1f;
                SetXScaleToNegative();
            }

            if (size.y < 0)
            {
                size.y = size.y * -1f;
                SetYScaleToNegative();
            }

            // size multiplies the sprite's pixel size, and a negative component mirrors that axis.
            // A sprite rect of 200 by 300 with size (-0.5, 1) gives sizeDelta (100, 300) and a
            // negative scale.x.
            Size = Vector2.Scale(TextureSize, size);
            Offset = offset;
        }

        private void SetXScaleToPositive()
        {
            SetScaleX(Mathf.Abs(Scale.x));
        }

        private void SetXScaleToNegative()
        {
            SetScaleX(-Mathf.Abs(Scale.x));
        }

        private void SetYScaleToPositive()
        {
            SetScaleY(Mathf.Abs(Scale.y));
        }

        private void SetYScaleToNegative()
        {
            SetScaleY(-Mathf.Abs(Scale.y));
        }

        private void SetScaleX(float value)
        {
            var scale = Scale;
            scale.x = value;
            Scale = scale;
        }

        private void SetScaleY(float value)
        {
            var scale = Scale;
            scale.y = value;
            Scale = scale;
        }

        private void ReposeImageRectTransform()
        {
            // The Vector2 sum widens to a Vector3 with z set to 0.
            imageComponent.rectTransform.localPosition = position + offset;
        }

        public void FadeIn(float duration)
        {
            // Fades always start from a fixed alpha, 0 here and 1 in FadeOut, so a fade begun
            // partway jumps to that alpha on the next Update.
            alphaTweener.Start(0f, 1f, duration);
            IsTweening = true;
        }

        public void FadeOut(float duration)
        {
            alphaTweener.Start(1f, 0f, duration);
            IsTweening = true;
        }

        public void PauseTween()
        {
            // While paused, Update still calls the tweener's Update, which returns early. Value is
            // recomputed from the unchanged progress, so the alpha holds.
            alphaTweener.Tweener.Pause();
        }

        public void ResumeTween()
        {
            alphaTweener.Tweener.Resume();
        }
    }
}
