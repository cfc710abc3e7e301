namespace ZenviRen.Presentation
{
	using UnityEngine;

	public partial class HolderableAnimator
	{
		private Animator animator;
		private bool isInitialized;
		private bool isComplete;

		/// <summary>
		/// The summed length of the controller's clips, and the time played so far.
		/// </summary>
		private float totalLength;
		private float passedTime;
	}
}
