using Melvezo;
using UnityEngine;

namespace ZenviRen
{
	public partial class LaboratoryUI
	{
		/// <summary>
		/// The blitz PVP entry of the list, shown by the feature matrix.
		/// </summary>
		[SceneObject("./ScrollRect/BlitzPVP")]
		GameObject blitzPVP;
	}
}
