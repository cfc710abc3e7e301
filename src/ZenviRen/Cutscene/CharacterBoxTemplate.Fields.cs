using UnityEngine;

namespace ZenviRen.Cutscene
{
	public partial class CharacterBoxTemplate
	{
		/// <summary>
		/// The point the box leaves towards and comes from, relative to the box.
		/// </summary>
		[SerializeField] RectTransform vanishPoint;
	}
}
