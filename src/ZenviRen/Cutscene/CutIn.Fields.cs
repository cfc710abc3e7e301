using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
	public partial class CutIn
	{
		/// <summary>
		/// The cut-in picture that slides through the screen.
		/// </summary>
		[SerializeField] Image image;
	}
}
