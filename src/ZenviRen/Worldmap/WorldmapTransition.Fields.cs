using System;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Worldmap
{
	public partial class WorldmapTransition
	{
		/// <summary>
		/// The pause before and after each move, and the time a pan within a region takes.
		/// </summary>
		const float TRANSITION_DELAY = 1f;
		const float CAMERA_MOVE_DURATION = 1.6f;

		static readonly ContinueMessage continueMessage = new ContinueMessage();

		RawImage prevRT;
		RawImage nextRT;
		Camera gameCamera;

		Chore chore;
		Action onCompleteAction;
	}
}
