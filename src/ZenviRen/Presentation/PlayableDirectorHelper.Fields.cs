/*
 * Holds the state of a timeline helper: a paused or playing state, flags for set-up, completion
 * and waiting, the duration, time scale, time passed, delay and completion callback, a DOTween
 * float tweener, and caches of the director's output bindings, bound objects, particle systems,
 * named sections and timeline script objects.
 */
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.Playables;
using ZenviRen.Timeline;

namespace ZenviRen.Presentation
{
    public partial class PlayableDirectorHelper
    {
        private enum DirectorHelperState
        {
            Paused,
            Playing,
        }

        /// <summary>
        /// The named actions that the timeline's action clips call.
        /// </summary>
        public ActionPool ActionPool = new ActionPool();

        private DirectorHelperState helperState;
        private bool isInitialized;
        private bool isComplete;
        private bool isWaiting;
        private float duration;
        /// <summary>
        /// Defaults to 1, the normal speed.
        /// </summary>
        private float timeScale = 1;
        private float passedTime;
        private float delay;
        private Action onComplete;
        private TweenerCore<float, float, FloatOptions> tween;

        /// <summary>
        /// Unlike the other caches, this list is not created here, so it is null until assigned.
        /// </summary>
        private List<PlayableBinding> cachedOutputs;
        private readonly List<GameObject> cachedGameObjects = new List<GameObject>();
        private readonly List<ParticleSystem> cachedParticles = new List<ParticleSystem>();
        private readonly Dictionary<string, KeyValuePair<float, float>> sections = new Dictionary<string, KeyValuePair<float, float>>();
        private readonly List<TimelineScriptObject> timelineScriptObjects = new List<TimelineScriptObject>();
    }
}
