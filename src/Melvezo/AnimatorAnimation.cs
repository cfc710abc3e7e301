/*
 * Drives an Animator from a playable graph built in Awake, replacing the Animator's own graph.
 * Each requested clip gets a pooled ClipInfo that owns one AnimationClipPlayable bound to a fixed
 * input slot of a shared mixer. A script playable in the same graph calls PrepareFrame every
 * frame. That step counts down delayed clips, reads playing clips' times and queues completions,
 * then despawns finished clips, rederives the component State from the clip states, reweights the
 * mixer inputs and finally dispatches completion messages. Only Playing or Paused clips are wired
 * into the mixer.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;
using Object = UnityEngine.Object;

namespace Melvezo
{
	[RequireComponent(typeof(Animator))]
	[AddComponentMenu("SUF/AnimatorAnimation")]
	public partial class AnimatorAnimation : MonoBehaviour
	{
		private partial class ClipInfo
			: IClipInfo
		{
			/// <summary>
			/// Binds the wrapper to one clip playable and one mixer slot; the slot index never
			/// changes, so a pooled object reused later still owns the same slot. Length is cached
			/// from the clip once.
			/// </summary>
			public ClipInfo(AnimatorAnimation holder_, AnimationClipPlayable playable_, int inputIndex)
			{
				this.Holder = holder_;
				this.playable = playable_;
				this.inputIndex = inputIndex;

				this.Clip = playable.GetAnimationClip();
				this.Length = Clip.length;
			}

			#region IClipInfo
			float IClipInfo.Speed
			{
				get
				{
					return this.Speed;
				}
				set
				{
					// Every interface setter and action starts with CheckValid, so calls on a
					// despawned object only log an error and change nothing.
					if (CheckValid() == false)
						return;

					if (Holder.CheckSpeedArg(value) == false)
						return;

					Speed = value;

					// The playable speed is this clip's Speed times the holder's PlaySpeed, pushed
					// only while connected; SwitchToPlaying and SwitchToPaused apply it on connect
					// otherwise.
					if (IsRolling == true)
						playable.SetSpeed(Speed * Holder.PlaySpeed);
				}
			}

			float IClipInfo.Weight
			{
				get
				{
					return Weight;
				}
				set
				{
					if (CheckValid() == false)
						return;

					// The fade factor is applied at once, e.g. Weight 0.8 at time 0.25 with
					// FadeInRange 0.5 gives 0.4, and ProcessWeighting may then overwrite the mixer
					// value with a normalized or cross-fade weight.
					Weight = value;
					AdjustedWeight = Weight * GetFadeFactor();

					SetEffectiveWeight(AdjustedWeight);
					Holder.ProcessWeighting();
				}
			}

			float IClipInfo.DelayTime
			{
				get
				{
					return this.DelayTime;
				}
				set
				{
					if (CheckValid() == false)
						return;

					if (Holder.CheckDelayArg(value) == false)
						return;

					// A rolling clip is disconnected and sent back to Delaying with the new delay;
					// CurrentTime is kept, so it resumes from the same point when the countdown
					// ends.
					if (IsRolling == true)
					{
						this.DelayTime = value;
						SwitchToDelaying();
						Holder.ProcessWeighting();
					}
					else
					{
						this.DelayTime = value;
					}
				}
			}

			float IClipInfo.FadeInRange
			{
				get
				{
					return FadeInRange;
				}
				set
				{
					if (CheckValid() == false)
						return;

					if (Holder.CheckRangeArg(value) == false)
						return;

					FadeInRange = value;
				}
			}

			float IClipInfo.FadeOutRange
			{
				get
				{
					return FadeOutRange;
				}
				set
				{
					if (CheckValid() == false)
						return;

					if (Holder.CheckRangeArg(value) == false)
						return;

					FadeOutRange = value;
				}
			}

			float IClipInfo.CrossFadeRange
			{
				get
				{
					return CrossFadeRange;
				}
				set
				{
					if (CheckValid() == false)
						return;

					if (Holder.CheckRangeArg(value) == false)
						return;

					CrossFadeRange = value;
				}
			}

			float IClipInfo.CurrentTime
			{
				get
				{
					return this.CurrentTime;
				}
				set
				{
					if (CheckValid() == false)
						return;

					CurrentTime = value;
					lastTime = value;

					// When not rolling, the new time reaches the playable on the next connect,
					// since both Switch methods call SetTime with CurrentTime.
					if (IsRolling == true)
						playable.SetTime(value);
				}
			}

			/// <summary>
			/// A playing clip pauses and stays connected; a delaying clip becomes Stopped but keeps
			/// its remaining DelayTime, which Resume turns back into a countdown.
			/// </summary>
			bool IClipInfo.Pause()
			{
				if (CheckValid() == false)
					return false;

				// 정상적인 방법으로는 호출될 수 없음.
				if (IsPaused == true || IsStopped == true)
					return false;

				if (IsPlaying == true)
					SwitchToPaused();
				else
					SwitchToStopped();

				Holder.CheckState();
				return true;
			}

			/// <summary>
			/// Reverses Pause: Paused goes back to Playing, Stopped goes to Delaying with whatever
			/// DelayTime it still holds, then the holder state is rederived.
			/// </summary>
			bool IClipInfo.Resume()
			{
				if (CheckValid() == false)
					return false;

				// 정상적인 방법으로는 호출될 수 없음.
				if (IsPlaying == true || IsDelaying == true)
					return false;

				if (IsPaused == true)
					SwitchToPlaying();
				else
					SwitchToDelaying();

				Holder.CheckState();
				return true;
			}

			/// <summary>
			/// The object goes back to the pool rather than being destroyed; a held reference
			/// becomes valid again if a later play of the same clip reuses it.
			/// </summary>
			bool IClipInfo.Remove()
			{
				if (CheckValid() == false)
					return false;

				Holder.DespawnClip(this);
				Holder.CheckState();
				return true;
			}
			#endregion

			#region Prop
			public AnimatorAnimation Holder { get; private set; }
			public bool IsValid { get; private set; }

			public AnimationClip Clip { get; private set; }
			public float Length { get; private set; }

			public bool IsLoop { get; set; }
			public float Speed { get; private set; }
			public float Weight { get; private set; }
			public float DelayTime { get; private set; }

			public float FadeInRange { get; private set; }
			public float FadeOutRange { get; private set; }
			public float CrossFadeRange { get; private set; }

			public PlayState State { get; private set; }
			public bool IsStopped { get { return State == PlayState.Stopped; } }
			public bool IsPlaying { get { return State == PlayState.Playing; } }
			public bool IsPaused { get { return State == PlayState.Paused; } }
			public bool IsDelaying { get { return State == PlayState.Delaying; } }
			/// <summary>
			/// Rolling means connected to the mixer; only these states count toward weight sums and
			/// the holder's Playing or Paused state.
			/// </summary>
			public bool IsRolling { get { return IsPlaying == true || IsPaused == true; } }
			public float CurrentTime { get; private set; }

			// Fade 를 곱하기 전의 Weight
			public float AdjustedWeight { get; private set; }
			// 최종 적용된 Weight
			public float EffectiveWeight { get; private set; }
			#endregion

			#region Public
			/// <summary>
			/// Invalidating also disconnects the playable and forces Stopped, so a despawned object
			/// holds no mixer input.
			/// </summary>
			public void Validate(bool value)
			{
				IsValid = value;

				if (IsValid == false)
					SwitchToStopped();
			}

			/// <summary>
			/// Resets every per-use field so a pooled object carries nothing over except its clip,
			/// length and slot; the caller must follow with a Switch method to leave Stopped.
			/// </summary>
			public void SetParam(bool isLoop, float speed, float weight, float delayTime)
			{
				this.IsLoop = isLoop;
				this.Speed = speed;
				this.Weight = weight;
				this.DelayTime = delayTime;
				this.FadeInRange = 0f;
				this.FadeOutRange = 0f;
				this.CrossFadeRange = 0f;
				this.CurrentTime = 0f;
				this.lastTime = 0f;
				this.AdjustedWeight = this.Weight;
				this.EffectiveWeight = this.AdjustedWeight;
				this.State = PlayState.Stopped;
			}

			public void SetFadeParam(float fadeInRange, float fadeOutRange, float crossFadeRange)
			{
				this.FadeInRange = fadeInRange;
				this.FadeOutRange = fadeOutRange;
				this.CrossFadeRange = crossFadeRange;
			}

			/// <summary>
			/// DelayTime is zeroed so GetRemainingTime stops counting a delay that has already been
			/// served.
			/// </summary>
			public void SwitchToPlaying()
			{
				this.DelayTime = 0f;
				Connect();
				playable.SetTime(CurrentTime);
				playable.SetSpeed(Speed * Holder.PlaySpeed);
				Compatible.PlayablePlay(playable);
				this.State = PlayState.Playing;
			}

			public void SwitchToStopped()
			{
				Disconnect();
				this.State = PlayState.Stopped;
			}

			public void SwitchToPaused()
			{
				this.DelayTime = 0f;
				Connect();
				playable.SetTime(CurrentTime);
				playable.SetSpeed(Speed * Holder.PlaySpeed);
				Compatible.PlayablePause(playable);
				this.State = PlayState.Paused;
			}

			public void SwitchToDelaying()
			{
				Disconnect();
				this.State = PlayState.Delaying;
			}

			/// <summary>
			/// Remaining time of the current pass at combined speed, plus any pending delay. E.g.
			/// Length 2, time 0.5, speed 2 gives 0.75. A wrapped looping time is first reduced
			/// below Length, e.g. 5 with Length 2 becomes 1.
			/// </summary>
			public float GetRemainingTime()
			{
				float speed = Holder.PlaySpeed * Speed;

				if (CurrentTime <= Length)
					return (Length - CurrentTime) / speed + DelayTime;

				float time = CurrentTime;
				while (Length < time)
					time -= Length;

				return (Length - time) / speed + DelayTime;
			}

			/// <summary>
			/// Ramps 0 to 1 over CrossFadeRange seconds of clip time, e.g. range 0.4 at time 0.1
			/// gives 0.25; callers only use it when the range is above zero.
			/// </summary>
			public float GetCrossFadeFactor()
			{
				return Mathf.Clamp01(CurrentTime / CrossFadeRange);
			}

			/// <summary>
			/// Counts down in frame delta seconds; on reaching zero the clip starts from
			/// CurrentTime, discarding any overshoot, and true tells PrepareFrame to rederive the
			/// holder state.
			/// </summary>
			public bool UpdateDelaying(float delta)
			{
				DelayTime -= delta;

				if (0f < DelayTime)
					return false;

				SwitchToPlaying();
				return true;
			}

			/// <summary>
			/// Time is read back from the playable, which the graph advances at the clip's speed. A
			/// non-looping clip signals completion once time reaches Length and returns true. It
			/// stays Playing until ProcessDespawning removes it in the same frame.
			/// </summary>
			public bool UpdatePlaying(float delta)
			{
				lastTime = CurrentTime;
				CurrentTime = (float)playable.GetTime();
				AdjustedWeight = Weight * GetFadeFactor();

				if (IsLoop == false)
				{
					if (CurrentTime < Length)
						return false;

					Holder.SignalPlayCompleted(this);
					return true;
				}

				// A pass boundary is detected by floored pass counts, e.g. Length 2 with times 1.9
				// then 2.1 gives counts 0 and 1. A looping clip asset keeps the overshoot (time
				// 0.1); any other clip restarts from 0.
				float lastCount = (lastTime / Length);
				float curCount = (CurrentTime / Length);
				if (Mathf.FloorToInt(lastCount) != Mathf.FloorToInt(curCount))
				{
					if (Clip.isLooping == true)
					{
						// Time 을 효율적으로 처리하기 위해.
						lastTime -= Length;
						CurrentTime -= Length;
						playable.SetTime(CurrentTime);
					}
					else
					{
						lastTime = 0f;
						CurrentTime = 0f;
						playable.SetTime(0f);
					}

					Holder.SignalPlayCompleted(this);
				}

				return false;
			}

			/// <summary>
			/// Writes the mixer input directly, even while the clip is disconnected, so Connect
			/// later restores the same value.
			/// </summary>
			public void SetEffectiveWeight(float w)
			{
				this.EffectiveWeight = w;

				Holder.mixer.SetInputWeight(inputIndex, EffectiveWeight);
			}
			#endregion

			#region Private
			private bool CheckValid()
			{
				if (IsValid == false)
				{
					Debug.LogError("ClipInfo.CheckValid(): Accessed invalid object.");
					return false;
				}

				return true;
			}

			/// <summary>
			/// Mixer inputs are grown on demand because slot numbers are handed out by SpawnClip,
			/// not by the mixer; isConnected makes repeated calls harmless.
			/// </summary>
			private void Connect()
			{
				if (isConnected == true)
					return;

				AnimationMixerPlayable mixer = Holder.mixer;

				if (mixer.GetInputCount() <= inputIndex)
					mixer.SetInputCount(inputIndex + 1);

				mixer.ConnectInput(inputIndex, playable, 0);
				mixer.SetInputWeight(inputIndex, EffectiveWeight);

				isConnected = true;
			}

			/// <summary>
			/// The input count is left as is, so the slot stays reserved for this object while it
			/// is delaying, stopped or pooled.
			/// </summary>
			private void Disconnect()
			{
				if (isConnected == false)
					return;

				AnimationMixerPlayable mixer = Holder.mixer;

				playable.GetGraph().Disconnect(mixer, inputIndex);

				isConnected = false;
			}

			/// <summary>
			/// Fade-in ramps up over the first FadeInRange seconds and fade-out ramps down over the
			/// last FadeOutRange seconds before Length, e.g. Length 3, out 1, time 2.5 gives 0.5;
			/// fade-in is tested first, and times past Length clamp to 0.
			/// </summary>
			private float GetFadeFactor()
			{
				if (0f < FadeInRange && CurrentTime <= FadeInRange)
					return Mathf.Clamp01(CurrentTime / FadeInRange);

				if (0f < FadeOutRange)
				{
					float start = Length - FadeOutRange;
					if (start <= CurrentTime)
						return 1f - Mathf.Clamp01((CurrentTime - start) / FadeOutRange);
				}

				return 1f;
			}
			#endregion
		}

		/// <summary>
		/// Derived from the clip states by DecideAnimatorState; only the Transit methods and
		/// CheckState assign it.
		/// </summary>
		public PlayState State { get; private set; }

		public bool IsStopped { get { return State == PlayState.Stopped; } }
		public bool IsPlaying { get { return State == PlayState.Playing; } }
		public bool IsPaused { get { return State == PlayState.Paused; } }
		public bool IsDelaying { get { return State == PlayState.Delaying; } }

		/// <summary>
		/// Multiplied into every clip's playable speed; Awake sets it to 1.
		/// </summary>
		public float PlaySpeed { get; private set; }

		/// <summary>
		/// Read-only view over the live list, created in Awake, so callers cannot add or remove
		/// entries.
		/// </summary>
		public ReadOnlyListCasted<IClipInfo> ClipInfoes { get; private set; }

		/// <summary>
		/// Completion payload; one static instance is shared by all components and its ClipInfo is
		/// cleared after each dispatch.
		/// </summary>
		public class PlayCompleted
			: MessageBase
		{
			public IClipInfo ClipInfo;
		}

		/// <summary>
		/// Despawns every live clip first, so only the new clip remains.
		/// </summary>
		public bool PlaySingle(AnimationClip clip, bool isLoop = false, float speed = 1f, float weight = 1f)
		{
			Stop();
			return Play(clip, isLoop, speed, weight);
		}

		/// <summary>
		/// Adds the clip on top of those already playing without fading; if the same clip is
		/// already live, a separate ClipInfo and playable are created for it.
		/// </summary>
		public bool Play(AnimationClip clip, bool isLoop = false, float speed = 1f, float weight = 1f)
		{
			if (CheckSpeedArg(speed) == false)
				return false;

			ClipInfo c = SpawnClip(clip);

			c.SetParam(isLoop, speed, weight, 0f);

			c.SwitchToPlaying();
			TransitToPlaying();
			return true;
		}

		/// <summary>
		/// Fade-in plus fade-out must fit inside the clip, e.g. length 2 accepts 0.5 + 1.5 but
		/// rejects 1 + 1.5.
		/// </summary>
		public bool PlayAdditive(AnimationClip clip, float fadeInRange, float fadeOutRange, float speed = 1f, float weight = 1f)
		{
			if (CheckSpeedArg(speed) == false)
				return false;

			if (CheckFadeInOutRangeArg(fadeInRange, fadeOutRange, clip.length) == false)
				return false;

			DoPlayAdditive(clip, fadeInRange, fadeOutRange, false, speed, weight);
			return true;
		}

		/// <summary>
		/// Fade-out is fixed at 0 because a looping clip never reaches its end.
		/// </summary>
		public bool PlayAdditiveLoop(AnimationClip clip, float fadeInRange, float speed = 1f, float weight = 1f)
		{
			if (CheckSpeedArg(speed) == false)
				return false;

			if (CheckFadeInOutRangeArg(fadeInRange, 0f, clip.length) == false)
				return false;

			DoPlayAdditive(clip, fadeInRange, 0f, true, speed, weight);
			return true;
		}

		/// <summary>
		/// Removes from the front until empty because DespawnClip edits the list, which a foreach
		/// would not allow.
		/// </summary>
		public void Stop()
		{
			if (IsStopped == true)
				return;

			while (0 < clipInfoes.Count)
				DespawnClip(clipInfoes[0]);

			TransitToStopped();
		}

		/// <summary>
		/// Playing clips pause in place; delaying clips drop to Stopped keeping their remaining
		/// delay, so Resume can restart the countdown.
		/// </summary>
		public bool Pause()
		{
			// 정상적인 방법으로는 호출될 수 없음.
			if (IsStopped == true || IsPaused == true)
				return false;

			foreach (ClipInfo c in clipInfoes)
			{
				if (c.IsPlaying == true)
					c.SwitchToPaused();
				else if (c.IsDelaying == true)
					c.SwitchToStopped();
			}

			TransitToPaused();
			return true;
		}

		public bool Resume()
		{
			// 정상적인 방법으로는 호출될 수 없음.
			if (IsPlaying == true || IsStopped == true)
				return false;

			foreach (ClipInfo c in clipInfoes)
			{
				if (c.IsPaused == true)
					c.SwitchToPlaying();
				else if (c.IsStopped == true)
					c.SwitchToDelaying();
			}

			CheckState();
			return true;
		}

		/// <summary>
		/// The clip waits delay seconds before starting, with no fades.
		/// </summary>
		public bool Queue(AnimationClip clip, float delay, bool isLoop = false, float speed = 1f, float weight = 1f)
		{
			if (CheckSpeedArg(speed) == false)
				return false;

			if (CheckDelayArg(delay) == false)
				return false;

			DoQueueAdditive(clip, delay, 0f, 0f, isLoop, speed, weight);
			return true;
		}

		public bool QueueAdditive(AnimationClip clip, float delay, float fadeInRange, float fadeOutRange, float speed = 1f, float weight = 1f)
		{
			if (CheckSpeedArg(speed) == false)
				return false;

			if (CheckDelayArg(delay) == false)
				return false;

			if (CheckFadeInOutRangeArg(fadeInRange, fadeOutRange, clip.length) == false)
				return false;

			DoQueueAdditive(clip, delay, fadeInRange, fadeOutRange, false, speed, weight);
			return true;
		}

		public bool QueueAdditiveLoop(AnimationClip clip, float delay, float fadeInRange, float speed = 1f, float weight = 1f)
		{
			if (CheckSpeedArg(speed) == false)
				return false;

			if (CheckDelayArg(delay) == false)
				return false;

			if (CheckFadeInOutRangeArg(fadeInRange, 0f, clip.length) == false)
				return false;

			DoQueueAdditive(clip, delay, fadeInRange, 0f, true, speed, weight);
			return true;
		}

		/// <summary>
		/// 현재 재생중인 모든 애니메이션들이 루핑이 아니라는 전제가 필요함.
		/// 아니라면, 꼬리를 찾을 수 없음.
		/// </summary>
		public bool QueueAtTail(AnimationClip clip, bool isLoop = false, float speed = 1f, float weight = 1f)
		{
			if (CheckSpeedArg(speed) == false)
				return false;

			if (CheckIsWillNotLooping() == false)
				return false;

			if (IsStopped == true)
				return Play(clip, isLoop, speed, weight);

			float delay = CalculateRemainingTime();
			QueueClip(clip, delay, isLoop, speed, weight);
			return true;
		}

		/// <summary>
		/// The delay is shortened by the fade range so the ramp ends as the tail ends, e.g.
		/// remaining 1.5 and range 0.5 gives delay 1.0; with remaining 0.3 the range shrinks to 0.3
		/// and delay becomes 0.
		/// </summary>
		public bool QueueCrossFaded(AnimationClip clip, float crossFadeRange, float speed = 1f)
		{
			if (CheckSpeedArg(speed) == false)
				return false;

			if (CheckIsWillNotLooping() == false)
				return false;

			if (IsStopped == true)
				return Play(clip, false, speed);

			// 애니메이션이 끝난 시점에 딱 맞게 Trigger 함.
			float delay = CalculateRemainingTime();

			if (delay < crossFadeRange)
				crossFadeRange = delay;

			delay -= crossFadeRange;

			ClipInfo c = QueueClip(clip, delay, false, speed, 1f);
			c.SetFadeParam(0f, 0f, crossFadeRange);
			return true;
		}

		/// <summary>
		/// Returns the first live entry using this clip, or null; pooled entries are not searched.
		/// </summary>
		public IClipInfo FindClipInfo(AnimationClip clip)
		{
			foreach (ClipInfo c in clipInfoes)
			{
				if (c.Clip == clip)
					return c;
			}

			return null;
		}

		public bool IsWillLooping()
		{
			return clipInfoes.Any(c => c.IsLoop == true);
		}

		/// <summary>
		/// Maximum over live clips; with no clips it returns float.MinValue.
		/// </summary>
		public float CalculateRemainingTime()
		{
			float maxTime = float.MinValue;
			foreach (ClipInfo c in clipInfoes)
			{
				float time = c.GetRemainingTime();

				if (maxTime < time)
					maxTime = time;
			}

			return maxTime;
		}

		/// <summary>
		/// Non-looping clips complete once their time reaches Length, so current loops finish
		/// within their current pass.
		/// </summary>
		public void StopLooping()
		{
			foreach (ClipInfo c in clipInfoes)
				c.IsLoop = false;
		}

		/// <summary>
		/// Returns false when the object has no AnimatorAnimation component.
		/// </summary>
		public static bool SetReceiver(GameObject obj, object receiver)
		{
			AnimatorAnimation a = obj.GetComponent<AnimatorAnimation>();
			if (a == null)
				return false;

			a.MessageReceiver = receiver;
			return true;
		}

		public static bool SetReceiver(Animator animator, object receiver)
		{
			AnimatorAnimation a = animator.GetComponent<AnimatorAnimation>();
			if (a == null)
				return false;

			a.MessageReceiver = receiver;
			return true;
		}

		/// <summary>
		/// The Animator's own graph is stopped so it does not drive the same Animator. The script
		/// output exists only to receive PrepareFrame callbacks, and the animation output feeds the
		/// mixer to the Animator.
		/// </summary>
		private void Awake()
		{
			this.State = PlayState.Stopped;
			this.PlaySpeed = 1f;

			this.ClipInfoes = new ReadOnlyListCasted<IClipInfo>(clipInfoes);
			this.animator = GetComponent<Animator>();

			// 기존의 AnimationClip 을 강제로 비활성화 시킴.
			PlayableGraph oldGraph = animator.playableGraph;
			oldGraph.Stop();

			this.graph = PlayableGraph.Create();
			graph.SetTimeUpdateMode(DirectorUpdateMode.GameTime);

			var output = ScriptPlayableOutput.Create(graph, "ScriptOutput");
			var outputPlayable = ScriptPlayable<PlayableBehaviour>.Create(graph);
			outputPlayable.GetBehaviour().Holder = this;
			output.SetSourcePlayable(outputPlayable);

			this.output = AnimationPlayableOutput.Create(graph, "Output", animator);
			this.mixer = AnimationMixerPlayable.Create(graph);
			this.output.SetSourcePlayable(mixer);
		}

		/// <summary>
		/// Pausing keeps every clip and its time, so playback can later continue through Resume.
		/// </summary>
		private void OnDisable()
		{
			if (IsPlaying == true || IsDelaying == true)
				Pause();
		}

		private void OnDestroy()
		{
			Cleanup();
		}

		/// <summary>
		/// Stops all clips and clears the message receiver.
		/// </summary>
		private void OnDespawn()
		{
			Stop();
			MessageReceiver = null;
		}

		#region Check
		/// <summary>
		/// Zero is rejected too, since GetRemainingTime divides by speed.
		/// </summary>
		private bool CheckSpeedArg(float speed)
		{
			if (speed <= 0f)
			{
				Debug.LogError("AnimatorAnimation.CheckSpeedArg(): speed should be > 0: " + speed);
				return false;
			}
			return true;
		}

		private bool CheckDelayArg(float delay)
		{
			if (delay < 0f)
			{
				Debug.LogError("AnimatorAnimation.CheckDelayArg(): delay should be >= 0: " + delay);
				return false;
			}
			return true;
		}

		private bool CheckRangeArg(float range)
		{
			if (range < 0f)
			{
				Debug.LogError("AnimatorAnimation.CheckRangeArg(): FadeRange should be >= 0: " + range);
				return false;
			}
			return true;
		}

		private bool CheckFadeInOutRangeArg(float fadeInRange, float fadeOutRange, float length)
		{
			if (length < fadeInRange + fadeOutRange)
			{
				Debug.LogError(
					"AnimatorAnimation.CheckFadeInOutRangeArg(): Animation Length < FadeInRange + FadeOutRange: " +
					length + " < " + fadeInRange + " + " + fadeOutRange);
				return false;
			}
			return true;
		}

		private bool CheckIsWillNotLooping()
		{
			if (IsWillLooping() == true)
			{
				Debug.LogError("AnimatorAnimation.CheckIsWillNotLooping(): Current animation is looping. Can't found tail point.");
				return false;
			}
			return true;
		}
		#endregion

		/// <summary>
		/// Pooled objects are matched by clip asset. New ones get the slot numbered by the count of
		/// live plus pooled objects, which is every object created so far, e.g. two live and one
		/// pooled gives slot 3.
		/// </summary>
		private ClipInfo SpawnClip(AnimationClip clip)
		{
			ClipInfo c = RetrieveFromPool(clip);
			if (c == null)
			{
				AnimationClipPlayable playable = AnimationClipPlayable.Create(graph, clip);
				int inputIndex = clipInfoes.Count + clipInfoPool.Count;

				c = new ClipInfo(this, playable, inputIndex);
			}

			c.Validate(true);
			clipInfoes.Add(c);
			return c;
		}

		private ClipInfo RetrieveFromPool(AnimationClip clip)
		{
			for (int i = 0; i < clipInfoPool.Count; ++i)
			{
				ClipInfo c = clipInfoPool[i];
				if (c.Clip == clip)
				{
					clipInfoPool.SwitchingRemoveAt(i);
					return c;
				}
			}

			return null;
		}

		/// <summary>
		/// The playable is kept, so a later spawn of the same clip reuses both the playable and its
		/// slot.
		/// </summary>
		private void DespawnClip(ClipInfo c)
		{
			c.Validate(false);
			clipInfoes.Remove(c);
			clipInfoPool.Add(c);
		}

		/// <summary>
		/// While the component is paused, the queued clip is held in Stopped so that Resume moves
		/// it into Delaying.
		/// </summary>
		private ClipInfo QueueClip(AnimationClip clip, float delay, bool isLoop, float speed, float weight)
		{
			ClipInfo c = SpawnClip(clip);

			c.SetParam(isLoop, speed, weight, delay);

			if (IsPaused == true)
				c.SwitchToStopped();
			else
				c.SwitchToDelaying();

			return c;
		}

		private void DoPlayAdditive(AnimationClip clip, float fadeInRange, float fadeOutRange, bool isLoop, float speed, float weight)
		{
			ClipInfo c = SpawnClip(clip);

			c.SetParam(isLoop, speed, weight, 0f);
			c.SetFadeParam(fadeInRange, fadeOutRange, 0f);

			c.SwitchToPlaying();
			TransitToPlaying();
		}

		/// <summary>
		/// The delay is divided by PlaySpeed because delays count down in frame delta time, e.g. 2
		/// at PlaySpeed 2 waits 1 second. A stopped component moves to Delaying so the graph runs
		/// and PrepareFrame counts down.
		/// </summary>
		private void DoQueueAdditive(AnimationClip clip, float delay, float fadeInRange, float fadeOutRange, bool isLoop, float speed, float weight)
		{
			delay /= PlaySpeed;
			ClipInfo c = QueueClip(clip, delay, isLoop, speed, weight);
			c.SetFadeParam(fadeInRange, fadeOutRange, 0f);

			if (IsStopped == true)
				TransitToDelaying();
		}

		/// <summary>
		/// Stop runs first so every clip is disconnected and the graph stopped before it is
		/// destroyed.
		/// </summary>
		private void Cleanup()
		{
			Stop();

			clipInfoes.Clear();
			clipInfoPool.Clear();

			graph.Destroy();

			MessageReceiver = null;
		}

		#region Transit
		/// <summary>
		/// Weights are recomputed at once so the new set of rolling clips is mixed correctly this
		/// frame.
		/// </summary>
		private void TransitToPlaying()
		{
			StartGraph();
			ProcessWeighting();
			this.State = PlayState.Playing;
		}

		/// <summary>
		/// The graph keeps running; paused playables do not advance, and PrepareFrame returns early
		/// while Paused.
		/// </summary>
		private void TransitToPaused()
		{
			StartGraph();
			this.State = PlayState.Paused;
		}

		private void TransitToStopped()
		{
			StopGraph();
			this.State = PlayState.Stopped;
		}

		/// <summary>
		/// The graph must run so PrepareFrame callbacks can count delays down.
		/// </summary>
		private void TransitToDelaying()
		{
			StartGraph();
			this.State = PlayState.Delaying;
		}

		/// <summary>
		/// Any rolling clip plus any playing or delaying clip gives Playing, and rolling clips that
		/// are all paused give Paused. With no rolling clip, a delaying one gives Delaying;
		/// otherwise the state is Stopped.
		/// </summary>
		private PlayState DecideAnimatorState()
		{
			bool isRolling = clipInfoes.Any(c => c.IsRolling == true);
			bool isDelaying = clipInfoes.Any(c => c.IsDelaying == true || c.IsPlaying == true);

			if (isRolling == true)
			{
				if (isDelaying == true)
					return PlayState.Playing;
				else
					return PlayState.Paused;
			}
			else
			{
				if (isDelaying == true)
					return PlayState.Delaying;
				else
					return PlayState.Stopped;
			}
		}

		/// <summary>
		/// Transit methods run only on a change, so the graph is started or stopped once per
		/// transition.
		/// </summary>
		private void CheckState()
		{
			PlayState preState = State;

			this.State = DecideAnimatorState();

			if (preState != State)
			{
				switch (State)
				{
				case PlayState.Playing: TransitToPlaying(); break;
				case PlayState.Paused: TransitToPaused(); break;
				case PlayState.Stopped: TransitToStopped(); break;
				case PlayState.Delaying: TransitToDelaying(); break;
				}
			}
		}
		#endregion

		private void StartGraph()
		{
			if (graph.IsPlaying() == false)
			{
				graph.Play();
				// 에디터에서 자꾸 Animator 가 정지 되기 때문에.
				animator.playableGraph.Play();
			}
		}

		private void StopGraph()
		{
			if (graph.IsPlaying() == true)
			{
				graph.Stop();
				// 에디터에서 자꾸 Animator 가 정지 되기 때문에.
				animator.playableGraph.Stop();
			}
		}

		/// <summary>
		/// Order matters: clips are updated, finished ones despawned before the state is rederived,
		/// then weights are set. Notifications go last, and a non-looping clip's handler receives
		/// an object that is already invalid.
		/// </summary>
		private void PrepareFrame(FrameData frameData)
		{
			if (IsStopped == true || IsPaused == true)
				return;

			bool changeState = false;
			foreach (ClipInfo c in clipInfoes)
			{
				if (c.IsDelaying == true)
					changeState |= c.UpdateDelaying(frameData.deltaTime);
				else if (c.IsPlaying == true)
					changeState |= c.UpdatePlaying(frameData.deltaTime);
			}

			ProcessDespawning();

			if (changeState == true)
				CheckState();

			ProcessWeighting();
			ProcessNotifying();
		}

		/// <summary>
		/// A cross-fade takes priority; otherwise weights are normalized only when
		/// UseNormalizedWeight is set, and without either the fade factors computed each frame
		/// reach the mixer only through the Weight setter.
		/// </summary>
		private void ProcessWeighting()
		{
			ClipInfo crossFadingClip = FindCrossFadingClip();
			if (crossFadingClip != null)
				AssignCrossFadeWeight(crossFadingClip);
			else if (UseNormalizedWeight == true)
				AssignNormalizedWeight();
		}

		/// <summary>
		/// Completions are queued rather than acted on, because PrepareFrame is still iterating the
		/// live list; looping clips are never despawned here and notify only if
		/// DispatchCompletedWhenLoop is set.
		/// </summary>
		private void SignalPlayCompleted(ClipInfo c)
		{
			if (c.IsLoop == true)
			{
				if (DispatchCompletedWhenLoop == true)
					this.notifyQueue.Add(c);
			}
			else
			{
				this.notifyQueue.Add(c);
				this.despawnQueue.Add(c);
			}
		}

		private void ProcessDespawning()
		{
			foreach (ClipInfo c in despawnQueue)
				DespawnClip(c);
			despawnQueue.Clear();
		}

		private void ProcessNotifying()
		{
			foreach (ClipInfo c in notifyQueue)
				NotifyPlayCompleted(c);
			notifyQueue.Clear();
		}

		/// <summary>
		/// The message is skipped only when FilteredOnlyDispatching is set and no receiver exists;
		/// the OnPlayCompleted event is raised regardless.
		/// </summary>
		private void NotifyPlayCompleted(ClipInfo c)
		{
			if (FilteredOnlyDispatching == false || MessageReceiver != null)
			{
				playCompletedMsg.ClipInfo = c;
				playCompletedMsg.Dispatch(MessageReceiver);
				playCompletedMsg.Filter = null;
				playCompletedMsg.ClipInfo = null;
			}

			if (this.OnPlayCompleted != null)
				this.OnPlayCompleted(c);
		}

		/// <summary>
		/// Sums AdjustedWeight over rolling clips; a near-zero sum returns 1 so callers can divide
		/// without blowing up.
		/// </summary>
		private float GetActiveWeightSum()
		{
			float sum = clipInfoes.Where(c => c.IsRolling == true).Sum(c => c.AdjustedWeight);

			// 0 으로 나누기 방지.
			if (-0.001f < sum && sum < 0.001f)
				return 1f;

			return sum;
		}

		/// <summary>
		/// Scales rolling clips so their weights sum to 1, e.g. 0.5 and 1.5 become 0.25 and 0.75.
		/// </summary>
		private void AssignNormalizedWeight()
		{
			float toNormal = 1f / GetActiveWeightSum();

			foreach (ClipInfo c in clipInfoes)
			{
				if (c.IsRolling == false)
					continue;

				c.SetEffectiveWeight(c.AdjustedWeight * toNormal);
			}
		}


		/// <summary>
		/// The incoming clip gets the ramp factor directly and the others share the rest in
		/// proportion, e.g. factor 0.25 with two other clips of weight 1 gives them 0.375 each.
		/// </summary>
		private void AssignCrossFadeWeight(ClipInfo crossFadingClip)
		{
			float crossFadeFactor = crossFadingClip.GetCrossFadeFactor();
			float activeSum = GetActiveWeightSum() - crossFadingClip.AdjustedWeight;
			float fadeSize = 1f - crossFadeFactor;
			float toNormal = fadeSize / activeSum;

			foreach (ClipInfo c in clipInfoes)
			{
				if (c == crossFadingClip)
					c.SetEffectiveWeight(crossFadeFactor);
				else if (c.IsRolling == true)
					c.SetEffectiveWeight(c.AdjustedWeight * toNormal);
			}
		}

		/// <summary>
		/// Returns the first rolling clip still inside its cross-fade range; after that, ordinary
		/// weighting resumes.
		/// </summary>
		private ClipInfo FindCrossFadingClip()
		{
			foreach (ClipInfo c in clipInfoes)
			{
				if (c.IsRolling == false)
					continue;

				if (0f < c.CrossFadeRange && c.CurrentTime <= c.CrossFadeRange)
					return c;
			}

			return null;
		}

		private AnimationPlayableOutput output;
		private AnimationMixerPlayable mixer;

		private PlayableGraph graph;

		private static readonly PlayCompleted playCompletedMsg = new PlayCompleted();

		private partial class PlayableBehaviour
			: UnityEngine.Playables.PlayableBehaviour
		{
			/// <summary>
			/// Clears the back-reference to the component when the graph destroys the playable.
			/// </summary>
			public override void OnPlayableDestroy(Playable playable)
			{
				Holder = null;
			}

			/// <summary>
			/// The graph calls this on every frame it evaluates, which is how the component's
			/// PrepareFrame runs.
			/// </summary>
			public override void PrepareFrame(Playable playable, FrameData info)
			{
				Holder.PrepareFrame(info);
			}
		}
	}
}
