namespace ZenviRen.Presentation
{
	using System.Collections.Generic;
	using UnityEngine;

	public partial class ParticleManager
	{
		/// <summary>
		/// Appear fades the particles in over FadeDuration, Disappear fades them back out.
		/// </summary>
		private enum State
		{
			Appear,
			Disappear,
		}

		public float FadeDuration = 1f;

		private State currentState;
		private float passedTime;
		private Color tintColor;

		private readonly List<Material> materialList = new List<Material>();
		private readonly List<SetPropertyGraphic> graphicList = new List<SetPropertyGraphic>();
	}
}
