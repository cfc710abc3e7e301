/*
 * Reports when an Animator's playback has finished. The total duration is the sum of the lengths
 * of every clip in its controller. Update advances an elapsed counter by animator speed times
 * delta time and marks it complete once the total is passed. Reset restarts the counter; JumpTime
 * seeks within the current clip.
 */
namespace ZenviRen.Presentation
{
	using UnityEngine;

	[RequireComponent(typeof(Animator))]
	public partial class HolderableAnimator : MonoBehaviour, IHolderable
	{
		public float Duration { get { return this.totalLength; } }

		private void Awake()
		{
			if (false == this.isInitialized)
				this.Initialize();
		}

		public void Initialize()
		{
			this.animator = this.GetComponent<Animator>();

			foreach (AnimationClip clip in this.animator.runtimeAnimatorController.animationClips)
			{
				this.totalLength += clip.length;
			}

			this.isComplete = false;
			this.isInitialized = true;
		}

		private void Update()
		{
			if (true == this.isComplete)
				return;

			// Completion is flagged on the first frame after the elapsed time exceeds the total.
			if (this.totalLength < this.passedTime)
			{
				this.isComplete = true;
				return;
			}

			this.passedTime += this.animator.speed * Time.deltaTime;
		}

		public void Reset()
		{
			this.passedTime = 0;
			this.isComplete = false;
		}

		public void JumpTime(float seconds)
		{
			var currentClip = this.GetCurrentAnimationClip();
			if (currentClip)
			{
				// Converts seconds to normalized time: 0.5 s into a 2 s clip plays from 0.25.
				// passedTime is not changed by this.
				this.animator.Play(currentClip.name, 0, seconds / currentClip.length);
			}
		}

		public void SetTimeScale(float scale)
		{
			this.animator.speed = scale;
		}

		public bool IsComplete()
		{
			return this.isComplete;
		}

		private AnimationClip GetCurrentAnimationClip()
		{
			foreach (AnimationClip clip in this.animator.runtimeAnimatorController.animationClips)
			{
				// A clip named "Entry" is never taken as the current clip.
				bool isEntry = clip.name == "Entry";
				if (this.animator.GetCurrentAnimatorStateInfo(0).IsName(clip.name) && false == isEntry)
				{
					return clip;
				}
			}

			return null;
		}
	}
}
