/*
 * Base for a two-slot cross-fader, with a current and a previous PortraitImage, each backed by a
 * child Image rebuilt on enable. CrossFade, optionally delayed through crossFadeDelayer, copies
 * the current slot into the previous one and puts the new sprite in the current slot. A subclass
 * then repositions it through ReposeCurrentImage, and the previous slot fades out while the
 * current one fades in. Update advances both images and the delayer, so fades progress only while
 * this component updates.
 */
using System;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    public partial class SwappablePortrait : MonoBehaviour
    {
        public bool IsSwapping
        {
            get
            {
                // True only while both slots are tweening at once; the setter ignores assignments.
                return (this.currentPortraitImage != null && this.currentPortraitImage.IsTweening) && (this.prevPortraitImage != null && this.prevPortraitImage.IsTweening);
            }

            private set {}
        }

        protected void OnEnable()
        {
            // Old children are found by name before the new ones exist, so repeated enables do not
            // stack duplicates. Unity's Destroy is deferred, so old and new briefly coexist.
            RemoveExistPortraitImages();
            currentPortraitImage = CreatePortraitImage(currentPortraitImageName);
            prevPortraitImage = CreatePortraitImage(prevPortraitImageName);
            RemoveSprites();
            // Both slots start invisible and at zero size until the first cross-fade.
            currentPortraitImage.SetAlpha(0f);
            prevPortraitImage.SetAlpha(0f);
            currentPortraitImage.Size = Vector2.zero;
            prevPortraitImage.Size = Vector2.zero;
        }

        void Update()
        {
            if (currentPortraitImage != null)
                currentPortraitImage.Update();
            if (prevPortraitImage != null)
                prevPortraitImage.Update();
            crossFadeDelayer.Update();
        }

        private void RemoveExistPortraitImages()
        {
            RemoveChild(currentPortraitImageName);
            RemoveChild(prevPortraitImageName);
        }

        private void RemoveChild(string name)
        {
            GameObject childObject = gameObject.FindChildByName(name);
            if (childObject != null)
            {
                UnityEngine.Object.Destroy(childObject);
            }
        }

        private PortraitImage CreatePortraitImage(string name)
        {
            var gameObject = new GameObject(name, typeof(Image));
            // Passing false keeps the child's local layout values instead of preserving its world
            // position.
            gameObject.transform.SetParent(transform, false);
            var image = gameObject.GetComponent<Image>();
            return new PortraitImage(image);
        }

        private void RemoveSprites()
        {
            currentPortraitImage.Sprite = null;
            prevPortraitImage.Sprite = null;
        }

        public void SkipCrossFadeDelay()
        {
            // Completing the delayer runs the pending cross-fade now instead of after the delay.
            if (crossFadeDelayer.IsTweening)
                crossFadeDelayer.Complete();
        }

        public void CrossFade(PortraitBundle portraitBundle, float delay)
        {
            // The bundle is captured by the callback and cross-faded once the delayer finishes.
            crossFadeDelayer.Start(delay, delegate ()
            {
                CrossFade(portraitBundle);
            });
        }

        public void CrossFade(PortraitBundle portraitBundle)
        {
            // A broken bundle that cannot reload is dropped, and the current image stays as it is.
            if (portraitBundle.IsBroken() && !portraitBundle.TryReloadSprite())
                return;
            // Only subclasses that set isIgnoreSameImage skip a repeat of the card already shown.
            if (isIgnoreSameImage && (portraitBundle.CardAssetBundleName == currentPortraitImage.CardAssetBundleName))
                return;

            PrepareCrossFade(portraitBundle);
            // The swap comes before repositioning, so ReposeCurrentImage works on the new sprite
            // before the tween starts.
            ReposeCurrentImage();
            PlayCrossFadeTween(Parameter.FadeDuration);
        }

        private void SwitchToNewImage(PortraitBundle newPortraitBundle)
        {
            // All placement state is copied so the outgoing image stays exactly where it was while
            // it fades out.
            this.prevPortraitImage.Sprite = this.currentPortraitImage.Sprite;
            this.prevPortraitImage.CardAssetBundleName = this.currentPortraitImage.CardAssetBundleName;
            this.prevPortraitImage.Size = this.currentPortraitImage.Size;
            this.prevPortraitImage.Offset = this.currentPortraitImage.Offset;
            this.prevPortraitImage.Position = this.currentPortraitImage.Position;
            this.prevPortraitImage.Rotation = this.currentPortraitImage.Rotation;
            this.prevPortraitImage.Scale = this.currentPortraitImage.Scale;

            this.currentPortraitImage.Sprite = newPortraitBundle.Sprite;
            this.currentPortraitImage.CardAssetBundleName = newPortraitBundle.CardAssetBundleName;
        }

        private void PrepareCrossFade(PortraitBundle portraitBundle)
        {
            SwitchToNewImage(portraitBundle);
            // On the first swap the previous slot has no sprite, so its alpha is left unchanged.
            if (this.prevPortraitImage.Sprite != null)
            {
                this.prevPortraitImage.Alpha = 1f;
            }
            // The new image starts fully transparent so FadeIn can raise it.
            this.currentPortraitImage.Alpha = 0f;
        }

        private void PlayCrossFadeTween(float duration)
        {
            if (this.prevPortraitImage != null)
            {
                this.prevPortraitImage.FadeOut(duration);
            }
            if (this.currentPortraitImage != null)
            {
                this.currentPortraitImage.FadeIn(duration);
            }
        }

        public void Pause()
        {
            if (this.prevPortraitImage != null)
            {
                this.prevPortraitImage.PauseTween();
            }
            if (this.currentPortraitImage != null)
            {
                this.currentPortraitImage.PauseTween();
            }
        }

        public void Resume()
        {
            if (this.prevPortraitImage != null)
            {
                this.prevPortraitImage.ResumeTween();
            }
            if (this.currentPortraitImage != null)
            {
                this.currentPortraitImage.ResumeTween();
            }
        }

        protected virtual void ReposeCurrentImage() { }
    }
}
