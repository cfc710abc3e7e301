namespace ZenviRen.Presentation
{
	using DG.Tweening;
	using Melvezo;
	using UnityEngine;

	public partial class EffectTestor
	{
		/// <summary>
		/// The effect prefab tried (with or without ".prefab"), and whether the effect pool is
		/// emptied before each try.
		/// </summary>
		[SerializeField] string effectPrefabPath;
		[SerializeField] bool cleanMode;

		bool started;
		Tween tw;
		/// <summary>
		/// The wall clock, finer than the frame clock, for the load times.
		/// </summary>
		Clock hrTimer = new Clock(ClockType.DateTime);
	}
}
