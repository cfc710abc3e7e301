/*
 * Builds the leader focus cut: a full-stretch container under the given parent, holding an
 * instance of the leader-focus timeline prefab for one side that is paused as soon as it is
 * created. Construction runs in a fixed order. The images, anchor and pivots are found inside that
 * timeline instance, the leader sprite is loaded into both the leader image and its glow, and the
 * anchor position is saved before being shifted for tall screens. Callers then show or hide the
 * container, drive the timeline, play a scale-up tween while a speech runs, restore the saved
 * anchor and finally destroy the container.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.CommonTools;
using Melvezo;
using System;
using DG.Tweening;
using IxmeZa;

namespace ZenviRen.DuelScene
{
    public partial class AllOutAttackLeaderFocusCut
    {
        private Transform parent;
        private string leaderName;
        private bool isMyLeaders;
        
        /// <summary>
        /// Uniform scale for the leader image and glow; the popup tween multiplies it rather than
        /// replacing it.
        /// </summary>
        private float customScale;
        /// <summary>
        /// Anchor position captured before the tall-screen adjustment and put back by Rollback.
        /// </summary>
        private Vector2 iniLeaderAnchorPosition;

        private readonly int sortingOrder = 30;

        public AllOutAttackLeaderFocusCut(Transform parent, string leaderName, bool isMyLeaders, float customScale)
        {
            this.parent = parent;
            this.leaderName = leaderName;
            this.isMyLeaders = isMyLeaders;
            this.customScale = customScale;
            this.Initialize();
        }

        public Transform Transform => this.gameObjectContainer.transform;
        public Transform BackgroundBox { get; private set; }
        public Transform RearEffectLayer { get; private set; }
        public RectTransform LeaderAnchorRect { get; private set; }
        public Transform LeaderImagePivot { get; private set; }
        public Transform LeaderAnchorPivot { get; private set; }
        public Image LeaderImageComponent { get; private set; }
        public Image LeaderGlowImageComponent { get; private set; }
        public CardDataImageResolution ImageResolution { get; private set; }

        public void Show()
        {
            this.gameObjectContainer.SetActive(true);
        }

        public void Hide()
        {
            this.gameObjectContainer.SetActive(false);
        }

        public void PlayPopupTween(float duration)
        {
            // The tween runs for the given duration plus the speech bubble scale duration from the
            // presentation data; the leader image and glow grow to 1.055 times customScale, the
            // rear layer to 1.055, and the background box is held at 1.
            float totalTime = duration + CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration;
            
            LeaderImageComponent.transform.DOScale(customScale * 1.055F, totalTime);
            RearEffectLayer.transform.DOScale(1.055F, totalTime);
            BackgroundBox.transform.DOScale(1F, totalTime);
            LeaderGlowImageComponent.transform.DOScale(customScale * 1.055F, totalTime);
        }

        public void PlayTimeline()
        {
            this.AllOutStartPresentationTimeline.Play();
        }

        public void PauseTimeline()
        {
            this.AllOutStartPresentationTimeline.Pause();
        }

        public void ResumeTimeline()
        {
            this.AllOutStartPresentationTimeline.Resume();
        }

        void SaveInitialState()
        {
            this.iniLeaderAnchorPosition = this.LeaderAnchorRect.anchoredPosition;
        }

        public void Rollback()
        {
            this.LeaderAnchorRect.anchoredPosition = this.iniLeaderAnchorPosition;
        }

        /// <summary>
        /// Destroying the container also removes the timeline instance created beneath it.
        /// </summary>
        public void DestroySelf()
        {
            UnityEngine.Object.Destroy(this.gameObjectContainer);
        }

        /// <summary>
        /// Children are collected before SetupImages because the images live inside the timeline
        /// instance, and the anchor is saved before the device-height shift so Rollback returns to
        /// the prefab's own position.
        /// </summary>
        void Initialize()
        {
            this.CreateGameObjectContainer();
            this.CollectChildren();
            this.SetupImages();
            this.SaveInitialState();
            this.AdjustLeaderAnchorPositionByDeviceHeight();
        }

        void CollectChildren()
        {
            var sequenceDataGetter = new AllOutAttackSequenceDataGetter();

            this.AllOutStartPresentationTimeline = DirectorTool.PlayOnce(
                sequenceDataGetter.GetPrefabPath(AllOutAttackSequencePrefabType.LeaderFocus, this.isMyLeaders), 
                this.gameObjectContainer.transform);
            // Paused straight after spawning so nothing plays until PlayTimeline is called.
            this.AllOutStartPresentationTimeline.Pause();

            this.LeaderImageComponent = this.AllOutStartPresentationTimeline.transform.FindChildByName<Image>("LeaderImage");
            this.LeaderGlowImageComponent = this.AllOutStartPresentationTimeline.transform.FindChildByName<Image>("LeaderImageGlow");

            this.BackgroundBox = this.AllOutStartPresentationTimeline.transform.FindChildByName("BackgroudBox");
            // Starts at unit scale, the same value PlayPopupTween later tweens it to.
            this.BackgroundBox.transform.localScale = Vector3.one;
            
            this.RearEffectLayer = this.AllOutStartPresentationTimeline.transform.FindChildByName("RearEffectLayer");
            this.LeaderAnchorRect = this.AllOutStartPresentationTimeline.transform.FindChildByName("LeaderAnchor").GetComponent<RectTransform>();
            // These two pivots are searched from the container rather than from the timeline
            // instance.
            this.LeaderImagePivot = this.gameObjectContainer.transform.FindChildByName("LeaderImagePivot");
            this.LeaderAnchorPivot = this.gameObjectContainer.transform.FindChildByName("LeaderAnchorPivot");
        }

        void CreateGameObjectContainer()
        {
            this.gameObjectContainer = new GameObject("AllOutAttackStartCut", typeof(RectTransform));
            RectTransform rt = this.gameObjectContainer.GetComponent<RectTransform>();
            // A zero size delta with anchors at 0 and 1 makes the container fill its parent;
            // SetParent with worldPositionStays false keeps these local values.
            rt.sizeDelta = Vector2.zero;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            this.gameObjectContainer.transform.SetParent(this.parent, false);
        }



        void SetupImages()
        {
            this.LeaderImageComponent.sprite = AssetBundleManager.LoadCardAsset<Sprite>(this.leaderName, $"character", out CardDataImageResolution resolution);
            this.ImageResolution = resolution;
            // Sized to a fixed height constant and then scaled; the glow gets the same sprite,
            // size and scale so it lines up over the leader image.
            this.LeaderImageComponent.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);
            this.LeaderImageComponent.transform.localScale = Vector3.one * this.customScale;

            this.LeaderGlowImageComponent.sprite = this.LeaderImageComponent.sprite;
            this.LeaderGlowImageComponent.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);
            this.LeaderGlowImageComponent.transform.localScale = Vector3.one * this.customScale;
        }

        void AdjustLeaderAnchorPositionByDeviceHeight()
        {
            // Height over width; a 1080 by 2340 screen gives about 2.167.
            float heightAdaptFactor = (float)ResolutionModule.DeviceHeight / (float)ResolutionModule.DeviceWidth;
            // Only ratios above 1.8 move the anchor, but the shift is measured from 1.78, so just
            // past the threshold it is already about 8.4 units, and the 2.167 example moves the
            // anchor up about 163.
            if (heightAdaptFactor > 1.8f)
            {
                float moveYAmount = 421.4f * (heightAdaptFactor - 1.78f);
                var originY = this.LeaderAnchorRect.anchoredPosition.y;
                var adjustedPosition = originY + moveYAmount;
                this.LeaderAnchorRect.anchoredPosition = this.LeaderAnchorRect.anchoredPosition.OverrideY(adjustedPosition);
            }
        }
    }
}
