using UnityEngine;

namespace ZenviRen.Presentation
{
	public partial class UIImageWithNormalMap
	{
		/// <summary>
		/// The normal map lit on the image, and the material that draws it in place of UI/Default.
		/// </summary>
		[SerializeField] private Sprite normalMapSprite;
		private Material replacingMaterial;

		private int spMainTex;
		private int spNormalTex;
		private int spLightDirection;
	}
}
