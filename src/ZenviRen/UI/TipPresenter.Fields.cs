using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public partial class TipPresenter
    {
        /// <summary>
        /// The label the tips are written to; a child Text when not set.
        /// </summary>
        [SerializeField] Text TargetTextComponent;
        /// <summary>
        /// Seconds from enabling to the first tip.
        /// </summary>
        [SerializeField] float StartWaitingDuration = 1.0f;
        /// <summary>
        /// Seconds from one tip's fade to the next.
        /// </summary>
        [SerializeField] float TipPresentationInterval = 5.0f;
        /// <summary>
        /// Seconds of each fade out and fade in.
        /// </summary>
        [SerializeField] float FadeDuration = 0.5f;

        bool isInitialized;
        TipSentenceKeys tipSentenceKeys;
        TipSentenceRandomPicker tipSentencePicker;
        Sequence currentPresentationSequence;
        Sequence crossFadeSequence;
    }
}
