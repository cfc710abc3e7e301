using DG.Tweening;
using UnityEngine;

namespace ZenviRen.Data
{
    /// <summary>
    /// The comics' and dialogues' timings and eases, in seconds, as CutsceneDataRepository loads
    /// them.
    /// </summary>
    public class CutscenePresentationData
    {
        public float FadeInDuration;
        public float FadeOutDuration;
        public float ShowDimDuration;
        public float HideDimDuration;
        public float SpeechBubbleScaleDuration;
        public Ease SpeechBubbleScaleUpEase;
        public Ease SpeechBubbleScaleDownEase;
        /// <summary>
        /// Where a leader's speech bubble sits from the leader in the duel.
        /// </summary>
        public Vector3 LeaderSpeechBubbleDistance;
        public float CharacterBoxAppearDuration;
        public Ease CharacterBoxAppearEase;
        public float CharacterBoxDisappearDuration;
        public Ease CharacterBoxDisappearEase;
        public float CharacterBoxTransformDuration;
        public Ease CharacterBoxTransformEase;
        public float CharacterBoxChangeImageDuration;
        public float CharacterBoxIdleScale;
        public float CharacterBoxIdleDuration;
        public float CharacterBoxHitDuration;
        public float CharacterBoxHitStrength;
        public float TouchToProceedFlashDelay;
        public float TouchToProceedFlashDuration;
        /// <summary>
        /// How long a page waits before auto play turns it.
        /// </summary>
        public float AutoContinueWaitTime;
    }
}
