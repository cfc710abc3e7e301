/*
 * Drives a CharacterPortraitPresentation through the Unity lifecycle. Awake builds the
 * presentation and starts it. OnEnable resets it and starts it again, and OnDisable ends it.
 * Update runs whatever updateAction holds, which polls the presentation only between
 * StartPresentation and EndPresentation and does nothing otherwise.
 */
using System;
using ZenviRen.AssetBundle;
using ZenviRen.AssetBundle.DownloadPresentation;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Presentation
{
    public partial class CharacterPortraitPresentationLayer : MonoBehaviour
    {
        private void Awake()
        {
            // Awake runs before the first OnEnable, so on first activation the presentation is
            // started here and then reset and started again in OnEnable.
            Initialize();
            StartPresentation();
        }

        private void OnEnable()
        {
            portraitPresentation.Reset();
            this.StartPresentation();
        }

        private void OnDisable()
        {
            this.EndPresentation();
        }

        private void Update()
        {
            updateAction();
        }

        private void Initialize()
        {
            InitializeValidCardAssetBundleRepository();

            portraitPresentation = new CharacterPortraitPresentation(
                gameObject,
                IllustPortraitPresentationParameter,
                BackgroundPortraitPresentationParameter,
                EffectImageFadeInDuration,
                validAssetBundleRepository);
            portraitPresentation.InitializeLogics();

            // Update calls updateAction without a null check, so it gets an empty action here
            // before anything else runs.
            updateAction = () => { };
        }

        private void InitializeValidCardAssetBundleRepository()
        {
            validAssetBundleRepository = new ValidCardAssetBundleRepository();
        }

        public void StartPresentation()
        {
            portraitPresentation.Start(
                ShowCharactersWaitingDuration,
                ShowBackgroundWaitingDuration);

            // Polling is turned on only after Start has run with both waiting durations.
            updateAction = () =>
            {
                portraitPresentation.Poll();
            };
        }

        public void EndPresentation()
        {
            portraitPresentation.End();
            updateAction = DoNothingAction();
        }

        private Action DoNothingAction()
        {
            return () => { };
        }

        /// <summary>
        /// An inspector button, disabled in play mode and labelled as a step to take before
        /// applying the prefab; it clears the children of every SwappablePortraitTester found under
        /// this object.
        /// </summary>
        [Button("프리팹 Apply 전에 반드시 눌러주세요"), DisableInPlayMode]
        private void DestroyEveryExistingPortraitImages()
        {
            SwappablePortraitTester[] testers =
                this.gameObject.GetComponentsInChildren<SwappablePortraitTester>();

            foreach (var tester in testers)
            {
                tester.ClearChildren();
            }
        }
    }
}
