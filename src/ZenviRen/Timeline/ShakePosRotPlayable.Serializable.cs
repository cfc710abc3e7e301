/*
 * Timeline clip asset that combines a position shake and a rotation shake. Each has its own
 * strength, vibrato, randomness, fade-out and snapping settings. CreatePlayable wraps the
 * Behaviour template in a ScriptPlayable and passes the owner and this asset to the behaviour so
 * it can configure both shakes.
 */
using System;

using UnityEngine;
using UnityEngine.Playables;
using DG.Tweening;

namespace ZenviRen.Timeline
{
	[Serializable]
	public class ShakePosRotPlayable : GeneratedAnimationPlayable
	{
		public bool IsPosSnapping;
		public bool IsRotSnapping;

		public ShakePosRotBehaviour Behaviour = new ShakePosRotBehaviour();

		public Vector3 PosStrength = Vector3.zero;
		public int PosVibrato = 10;
		public float PosRandomness = 90f;
		public bool IsPosFadeOut = true;

		public Vector3 RotStrength = Vector3.zero;
		public int RotVibrato = 10;
		public float RotRandomness = 90f;
		public bool IsRotFadeOut = true;

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
		{
			var playable = ScriptPlayable<ShakePosRotBehaviour>.Create(graph, Behaviour, 0);
			var behaviour = playable.GetBehaviour();

			behaviour.Initialize(owner, this);
			return playable;
		}
	}
}
