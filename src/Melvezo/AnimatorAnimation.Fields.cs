using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

namespace Melvezo
{
	public partial class AnimatorAnimation
	{
		public enum PlayState
		{
			Stopped,
			Playing,
			Paused,
			Delaying,
		}

		/// <summary>
		/// One clip being played. The setters and calls check that the clip is still held by its
		/// AnimatorAnimation; a removed clip logs and refuses.
		/// </summary>
		public interface IClipInfo
		{
			AnimationClip Clip { get; }
			float Length { get; }
			bool IsLoop { get; set; }
			PlayState State { get; }

			float Speed { get; set; }
			float Weight { get; set; }
			float DelayTime { get; set; }
			float FadeInRange { get; set; }
			float FadeOutRange { get; set; }
			float CrossFadeRange { get; set; }
			float CurrentTime { get; set; }

			bool Pause();
			bool Resume();
			bool Remove();
		}

		private partial class ClipInfo
		{
			private AnimationClipPlayable playable;
			private int inputIndex;
			private float lastTime;
			private bool isConnected;
		}

		private partial class PlayableBehaviour
		{
			public AnimatorAnimation Holder;
		}

		/// <summary>
		/// PlayCompleted goes to this receiver (as its filter); without one it goes unfiltered
		/// unless FilteredOnlyDispatching is set.
		/// </summary>
		[HideInInspector]
		public object MessageReceiver;
		public bool FilteredOnlyDispatching;
		/// <summary>
		/// A looping clip reports PlayCompleted at each wrap.
		/// </summary>
		public bool DispatchCompletedWhenLoop;
		/// <summary>
		/// Rolling clips' weights are scaled to sum to 1.
		/// </summary>
		public bool UseNormalizedWeight = true;

		public event Action<IClipInfo> OnPlayCompleted;

		private Animator animator;
		private List<ClipInfo> clipInfoes = new List<ClipInfo>();
		private List<ClipInfo> clipInfoPool = new List<ClipInfo>();
		private List<ClipInfo> notifyQueue = new List<ClipInfo>();
		private List<ClipInfo> despawnQueue = new List<ClipInfo>();
	}

	/// <summary>
	/// Playable calls that differ between engine versions.
	/// </summary>
	public static class Compatible
	{
		public static void PlayablePlay<T>(T playable) where T : struct, IPlayable
		{
			playable.Play();
		}

		public static void PlayablePause<T>(T playable) where T : struct, IPlayable
		{
			playable.Pause();
		}
	}

	/// <summary>
	/// A read-only view of a list whose items are read as T.
	/// </summary>
	public class ReadOnlyListCasted<T> : IReadOnlyList<T>
	{
		System.Collections.IList list;

		public ReadOnlyListCasted(System.Collections.IList list)
		{
			this.list = list;
		}

		public int Count { get { return list.Count; } }

		public T this[int index] { get { return (T)list[index]; } }

		public IEnumerator<T> GetEnumerator()
		{
			for (int i = 0; i < list.Count; ++i)
				yield return (T)list[i];
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
