/*
 * Plays presentation shots on a scaled timeline clock. Queued shots are built into timed messages
 * and an end marker, which go into a sorted TimelineList. A shot is built once the clock reaches
 * the end time of the shot before it. Update advances the clock and dispatches every message whose
 * time has passed. BeginInterrupt and EndInterrupt pairs, which may nest, park queued and new
 * shots, then return them and rewind the clock. The static Scheduler wraps one shared context, and
 * speed and skip changes reach that context as dispatched messages handled by its Handler methods.
 */
using System;
using System.Collections.Generic;
using Melvezo;

namespace ZenviRen.Presentation {

	internal class SchedulerContext : IScheduler {
		/// <summary>
		/// Empty marker placed on the timeline at each shot's end time; one shared instance serves
		/// every shot.
		/// </summary>
		private class EndShotMessage : PresentationMessageBase {
		}

		public float TimeScele {
			get { return this.currentTimeScale; }
		}

		public void Clear() {
			this.interruptedShots.Clear();
			this.shotQueue.Clear();
			this.messageQueue.Clear();

			this.BeginInterruptElapsedSeconds = 0;
			this.elapsedSeconds = 0.0f;
			this.nextProcessShotSeconds = 0.0f;
			this.interruptMode = 0;

			this.currentTimeScale = 1.0f;
		}

		public void BeginInterrupt() {
			// Only the outermost BeginInterrupt parks pending shots and saves the clock; nested
			// calls just raise the count.
			bool justBegined = this.interruptMode == 0;

			this.interruptMode++;

			if (justBegined) {
				while (this.shotQueue.Count > 0) {
					this.interruptedShots.Enqueue(this.shotQueue.Dequeue());
				}

				this.BeginInterruptElapsedSeconds = this.elapsedSeconds;
			}
		}

		public void EndInterrupt() {
			this.interruptMode--;

			if (this.interruptMode < 0) {
				UnityEngine.Debug.LogError("BeginInterrupt/EndInterrupt 페어의 개수가 맞지 않습니다. 버그가 있습니다.");
			}

			// Every call, nested or not, rewinds the clock to the saved value if messages are
			// still scheduled and otherwise restarts it at 0. It then sets the next shot start to
			// the latest scheduled message time. Example: saved 3.0 with the last message at 5.0
			// gives elapsed 3.0 and next start 5.0.
			if (this.messageQueue.Count > 0) {
				this.elapsedSeconds = this.BeginInterruptElapsedSeconds;
			} else {
				this.elapsedSeconds = 0.0f;
			}

			this.nextProcessShotSeconds =
				this.messageQueue.Count <= 0 ?
				0 : this.messageQueue.Last.Value.Key;

			// Parked shots return only once the count is back to 0, keeping their order: shots
			// pending at BeginInterrupt come before those added during it.
			if (this.IsInteruppted() == false) {
				while (this.interruptedShots.Count > 0) {
					this.shotQueue.Enqueue(this.interruptedShots.Dequeue());
				}
			}
		}

		public void Update(float gameDeltaSeconds) {
			// A global time scale of 0 is restored to 1 here; the slow-frame check at the end of
			// this method is what sets it to 0.
			if (Melvezo.FloatExtMethod.Approximately(UnityEngine.Time.timeScale, 0.0f)) {
				UnityEngine.Time.timeScale = 1.0f;
			}

			float preProcessRealtimeSeconds = UnityEngine.Time.realtimeSinceStartup;

			float timeScale = this.currentTimeScale;

			float deltaSeconds = gameDeltaSeconds * timeScale;

			this.elapsedSeconds += deltaSeconds;
			this.Process();

			// Once both queues are empty and the clock has passed the point where the next shot
			// would start, the timeline is rebased to 0 so the next shot starts there.
			if (this.shotQueue.Count == 0 && this.messageQueue.Count == 0) {
				if (this.elapsedSeconds > this.nextProcessShotSeconds) {
					this.elapsedSeconds = 0;
					this.nextProcessShotSeconds = 0;
				}
			}

			float postProcessRealtimeSeconds = UnityEngine.Time.realtimeSinceStartup; ;

			float elapsedRealtimeDeltaSeconds = postProcessRealtimeSeconds - preProcessRealtimeSeconds;

			// If processing took more than 0.1 real seconds, Unity's time scale is zeroed until
			// the next Update resets it.
			if (elapsedRealtimeDeltaSeconds > 0.1f) {
				UnityEngine.Time.timeScale = 0.0f;
			}
		}

		public void AddShot(IPresentationShot shot) {
			// While interrupted, new shots are parked. Otherwise Process runs at once, but
			// dispatch needs a time strictly below the clock, so a message at exactly the current
			// clock waits for a later Update.
			if (this.IsInteruppted()) {
				this.interruptedShots.Enqueue(shot);
			} else {
				this.shotQueue.Enqueue(shot);
				//커맨드 바로 재생
				this.Process();
			}
		}

		/// <summary>
		/// Pops due nodes from the front of the sorted list and runs the action on each, stopping
		/// at the first whose time has not yet passed.
		/// </summary>
		private void ProcessAndRemoveElapsed<T>(TimelineList<T> list, Action<T> action) {
			var next = list.First;

			for (var it = list.First; it != null; it = next) {
				var node = it.Value;

				if (node.Key >= this.elapsedSeconds) {
					break;
				}

				next = it.Next;
				list.Remove(it);

				action(it.Value.Value);
			}
		}

		private bool IsInteruppted() {
			return this.interruptMode > 0;
		}

		private void Process() {
			// Re-entry guard: a shot added by a dispatched message is queued but only expanded on
			// a later Process.
			if (this.processing) {
				return;
			}

			this.processing = true;

			//큐에 있는 샷들을 메시지로 풀어 헤친다
			while (this.nextProcessShotSeconds <= this.elapsedSeconds) {
				if (this.shotQueue.Count > 0) {
					var shot = this.shotQueue.Dequeue();
					var duration = shot.Build();

					foreach (var pair in shot.GetMessages()) {
						// Message times are relative to the shot, so each is offset by the shot's
						// start and its AdditionalDelay. The start advances only by duration, so
						// the delay shifts this shot without pushing later ones. Example: start 2,
						// delay 0.5 and a message at 1 give 3.5.
						this.messageQueue.Add(pair.Key + this.nextProcessShotSeconds + shot.AdditionalDelay, pair.Value);
					}

					this.messageQueue.Add(duration + this.nextProcessShotSeconds + shot.AdditionalDelay, this.endShotMsg);

					this.nextProcessShotSeconds += duration;
				} else {
					break;
				}
			}

			if (true) {
				var next = this.messageQueue.First;

				for (var it = this.messageQueue.First; it != null; it = next) {
					var node = it.Value;

					if (node.Key >= this.elapsedSeconds) {
						break;
					}

					next = it.Next;
					// Due messages are collected and removed first and dispatched afterwards, so
					// handlers run against an already updated timeline.
					this.messagesToDispatch.Add(it.Value.Value);
					this.messageQueue.Remove(it);
				}
			}

			foreach (var message in this.messagesToDispatch) {
				//적정시간이 흐른 메시지 디스패치
				message.Dispatch(message.Filter);
			}

			this.messagesToDispatch.Clear();

			this.processing = false;
		}

		[Handler]
		private void OnTimeJump(PresentationTimeJumpMessage msg) {
			// Moving the clock forward makes every message due within the jump fire on the next
			// Process.
			this.elapsedSeconds += msg.JumpSeconds;
		}

		[Handler]
		private void OnChangeTimeScale(PresentationChangeTimeScaleMessage msg) {
			this.currentTimeScale = msg.TimeScale;
		}

		private readonly EndShotMessage endShotMsg = new EndShotMessage();
		private float currentTimeScale = 1.0f;
		private int interruptMode;

		private float elapsedSeconds;
		private float nextProcessShotSeconds;

		private float BeginInterruptElapsedSeconds;
		private bool processing;

		private readonly Queue<IPresentationShot> interruptedShots = new Queue<IPresentationShot>();
		private readonly TimelineList<PresentationMessageBase> messageQueue = new TimelineList<PresentationMessageBase>();
		private readonly Queue<IPresentationShot> shotQueue = new Queue<IPresentationShot>();
		private List<PresentationMessageBase> messagesToDispatch = new List<PresentationMessageBase>();
	}


	public static class Scheduler {
		private static readonly SchedulerContext SCHEDULER = new SchedulerContext();

		public static void Register() {
			Handlers.Add(SCHEDULER);
		}

		public static void Unregister() {
			Handlers.Remove(SCHEDULER);
		}

		public static void Clear() {
			SCHEDULER.Clear();
		}

		public static void Add(IPresentationShot shot) {
			SCHEDULER.AddShot(shot);
		}

		public static void Update(float deltaSeconds) {
			SCHEDULER.Update(deltaSeconds);
		}

		public static void BeginInterrupt() {
			SCHEDULER.BeginInterrupt();
		}

		public static void EndInterrupt() {
			SCHEDULER.EndInterrupt();
		}

		public static void Skip(float seconds) {
			var msg = new PresentationTimeJumpMessage();

			msg.JumpSeconds = seconds;

			msg.Dispatch();
		}

		public static void MultiplySpeed(float scale) {
			var msg = new PresentationChangeTimeScaleMessage();

			// Multiplies the current scale, so two calls with 2 give 4; ResetSpeed returns it to
			// 1.
			msg.TimeScale = SCHEDULER.TimeScele * scale;

			msg.Dispatch();
		}

		public static void ResetSpeed() {
			var msg = new PresentationChangeTimeScaleMessage();

			msg.TimeScale = 1.0f;

			msg.Dispatch();
		}
	}
}
