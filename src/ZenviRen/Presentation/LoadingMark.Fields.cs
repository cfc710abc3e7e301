namespace ZenviRen.Presentation
{
	using UnityEngine;

	public partial class LoadingMark
	{
		/// <summary>
		/// Seconds for one full turn.
		/// </summary>
		[SerializeField] private float duration = 1.0f;

		private Transform tm;
		private float angle;
	}
}
