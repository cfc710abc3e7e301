using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.Cutscene
{
    public partial class ComicsPage
    {
        /// <summary>
        /// Whether a touch turns this page once it has played; false leaves the turn to a signal.
        /// </summary>
        [SerializeField] bool useTouchToNext = true;
        /// <summary>
        /// Whether a drag turns the page along with the finger.
        /// </summary>
        [SerializeField] bool useTouchTracking = false;
        /// <summary>
        /// Skipping the comics stops before this page.
        /// </summary>
        [SerializeField] bool isStopSkip = false;
        [SerializeField] bool isShowUI = true;
        /// <summary>
        /// The transition into this page; used unless the global transition is on and the page
        /// doesn't force its own.
        /// </summary>
        [SerializeField] Presentation.Transition.EffectType transitionType = Presentation.Transition.EffectType.None;
        [SerializeField] bool forceUsePageTransition = false;
        /// <summary>
        /// Legacy pages play their PlayableAnimations one after another; others play their
        /// PlayableDirector.
        /// </summary>
        [SerializeField] bool isLegacy = false;

        List<PlayableAnimation> animations = new List<PlayableAnimation>();
        int completedAnimCount;
        Presentation.PlayableDirectorHelper helper;

        List<ComicsCut> cuts = new List<ComicsCut>();
        bool zoomMode;
        int currentCutIndex;

        Action onComplete;
        Action onCutShowed;
    }
}
