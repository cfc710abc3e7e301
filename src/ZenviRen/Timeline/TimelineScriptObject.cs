/*
 * Registers a timeline behaviour with its owner: Initialize adds a PlayableDirectorHelper if none
 * exists, stores the owner's PlayableDirector, marks the object active, keeps the helper and adds
 * itself to the helper's timeline objects.
 */
using EvtaRel;
using UnityEngine;
using UnityEngine.Playables;
using Melvezo;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;

namespace ZenviRen.Timeline
{
	public partial class TimelineScriptObject : PlayableBehaviour
	{
		public bool Active { get; set; }
		public PlayableDirector Director { get; set; }

		public void Initialize(GameObject owner)
		{
			var helper_ = owner.GetOrAddComponent<ZenviRen.Presentation.PlayableDirectorHelper>();

			Director = owner.GetComponent<PlayableDirector>();
			Active = true;
			Helper = helper_;

			helper_.AddTimelineObject(this);
		}
	}
}
