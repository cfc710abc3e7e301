/*
 * Message data for a speedline trigger effect: the origin slot, the end position and the prefab to
 * play, all set through the constructor.
 */
using UnityEngine;

using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class PlaySpeedlineTriggerMessage : PresentationMessageBase
	{
		public Slot From;
		public Vector3 EndPos;
		public TriggerPrefab Speedline;

		public PlaySpeedlineTriggerMessage(Slot from, Vector3 endPos, TriggerPrefab speedline)
		{
			this.From = from;
			this.EndPos = endPos;
			this.Speedline = speedline;
		}
	}
}
