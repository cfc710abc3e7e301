/*
 * Plays one clip on this object's Animator through a PlayableGraph, advancing it by hand each
 * frame so it can be paused, resumed or skipped. Play arms a clip-length timer for the completion
 * callback, and Update drives the graph and that timer with the same scaled delta.
 */
using Melvezo;
using System;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

namespace ZenviRen.Cutscene
{
    [RequireComponent(typeof(Animator))]
    public partial class PlayableAnimation : MonoBehaviour
    {
        private void Awake()
        {
            playableGraph = PlayableGraph.Create();
            playableGraph.SetTimeUpdateMode(DirectorUpdateMode.GameTime);

            Animator animator = gameObject.GetComponent<Animator>();
            AnimationPlayableOutput playableOutput =  AnimationPlayableOutput.Create(playableGraph, "Animation", animator);
            AnimationClipPlayable clipPlayable =  AnimationClipPlayable.Create(playableGraph, clip);
            playableOutput.SetSourcePlayable(clipPlayable);
            animator.runtimeAnimatorController = null;
        }

        private void OnDestroy()
        {
            playableGraph.Destroy();
        }

        private void Update()
        {
            if (IsPlaying == true)
            {
                playableGraph.Evaluate(Time.deltaTime * timeScale);
            }

            if(whenComplete != null)
            {
                whenComplete.Update(Time.deltaTime * timeScale);
            }
        }

        public void Play(Action onComplete = null)
        {
            whenComplete = new LingeredUpdate(() =>
            {
                if (onComplete != null)
                    onComplete();
                
                whenComplete = null;
                // A looping clip keeps IsPlaying true after its first pass, but the timer is
                // cleared, so it is not updated again.
                if (IsLoop == false)
                    IsPlaying = false;
            }, 
            clip.length,
            ClockType.UnityFrameTime);
            // Awake leaves the graph on GameTime, but Play switches it to Manual, so it advances
            // only through Evaluate; timeScale 0 from Pause then freezes both the clip and the
            // timer.
            playableGraph.SetTimeUpdateMode(DirectorUpdateMode.Manual);
            playableGraph.Play();
            IsPlaying = true;
        }

        public bool IsPlaying { get; private set; }
        public bool IsLoop { get { return clip && clip.isLooping; } }

        public void Pause()
        {
            timeScale = 0;
        }

        public void Resume()
        {
            timeScale = 1;
        }

        public void Skip()
        {
            // For a non-looping clip, Skip evaluates to the clip's end and advances the timer by
            // the full length; a looping clip is only stopped.
            if (IsLoop == false && whenComplete != null)
            {
                playableGraph.Evaluate(clip.length);
                whenComplete.Update(clip.length);
            }
            IsPlaying = false;
        }

        public void Evaluate(float deltaTime)
        {
            playableGraph.Evaluate(deltaTime);
        }
    }
}
