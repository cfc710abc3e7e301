/*
 * Styles a stage item for one of three clear states. It sets a selector state, the play button's
 * alpha, grayscale on the character and a localized status text, each taken from a serialized
 * PresentationData. Awake finds the PlayButton and Character children by name and adds a
 * CanvasGroup and UIEffect when they are missing, so the Init methods need Awake to have run. The
 * Button attributes expose these methods in the Odin inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using Melvezo;
using DG.Tweening;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;

namespace ZenviRen.UI.SpecialMission
{
    public class StageInfoItemPresentation : MVUIPartBehaviour
    {
        [SceneObject("./")]
        StatusSelector selector;

        [SceneObject("./StatusText")]
        Text clearText;

        [SerializeField]
        PresentationData cleared;
        [SerializeField]
        PresentationData notCleared;
        [SerializeField]
        PresentationData toClear;

        CanvasGroup playButtonCanvasGroup;
        UIEffect uiEffect;

        protected override void Awake()
        {
            base.Awake();

            var playButton = transform.FindChildByName("PlayButton");
            playButtonCanvasGroup = playButton.GetOrAddComponent<CanvasGroup>();

            var characterRoot = transform.FindChildByName("Character");
            uiEffect = characterRoot.GetOrAddComponent<UIEffect>();
        }

        /// <summary>
        /// Applies the to-clear look, then runs a half-second tween that changes nothing, used only
        /// as a timer before calling onComplete; with no callback no tween starts.
        /// </summary>
        public void Play_Presentation(StageDifficulty difficulty, System.Action onComplete = null)
        {
            Init_ToClear(difficulty);

            if (onComplete != null)
            {
                var tween = DOTween.To(() => 0, (float v) => { }, 0, .5f)
                    .OnComplete(() => { onComplete.Invoke(); });
            }
        }

        [Button("Init Cleared")]
        public void Init_Cleared(StageDifficulty difficulty)
        {
            // Only Hard gets the _Hard state; Normal and VeryHard both use "Cleared".
            string selectorStatus = (difficulty == StageDifficulty.Hard) ? "Cleared_Hard" : "Cleared";
            selector.Set(selectorStatus);
            // Only this path sets enabled; the other Init methods change the effect's settings
            // without enabling it.
            uiEffect.enabled = true;
            uiEffect.UseGrayscale = true;
            uiEffect.GrayscaleRamp = cleared.GrayscaleGradient;
            uiEffect.GrayscaleStrength = cleared.GrayscaleStrength;
            clearText.SetTextTranslator("Text/StageCleaer/Complete");
        }

        [Button("Init NotCleared")]
        public void Init_NotCleared()
        {
            selector.Set("NotCleared");
            playButtonCanvasGroup.alpha = notCleared.EffectAlpha;
            uiEffect.UseGrayscale = true;
            uiEffect.GrayscaleRamp = notCleared.GrayscaleGradient;
            uiEffect.GrayscaleStrength = notCleared.GrayscaleStrength;
            clearText.SetTextTranslator("Text/StageCleaer/Locked");
        }

        [Button("Init ToClear")]
        public void Init_ToClear(StageDifficulty difficulty)
        {
            string selectorStatus = (difficulty == StageDifficulty.Hard) ? "ToClear_Hard" : "ToClear";
            selector.Set(selectorStatus);
            playButtonCanvasGroup.alpha = toClear.EffectAlpha;
            // Grayscale is off here, unlike the cleared and not-cleared looks, though the ramp and
            // strength are still copied.
            uiEffect.UseGrayscale = false;
            uiEffect.GrayscaleRamp = toClear.GrayscaleGradient;
            uiEffect.GrayscaleStrength = toClear.GrayscaleStrength;
            clearText.SetTextTranslator("Text/StageCleaer/Locked");
        }

        [Button]
        public void Play_Attention()
        {
        }

        [Button]
        void Play_Presentation()
        {
            // Inspector entry point that previews with Normal and no callback.
            Play_Presentation(StageDifficulty.Normal, null);
        }

        /// <summary>
        /// Per-state tuning set in the inspector; the Init methods read EffectAlpha,
        /// GrayscaleGradient and GrayscaleStrength from it.
        /// </summary>
        [System.Serializable]
        public class PresentationData
        {
            public float EffectAlpha;
            public float LockIconAlpha;
            public Gradient GrayscaleGradient;
            public float GrayscaleStrength;
            public Color TextColor;
        }
    }
}
