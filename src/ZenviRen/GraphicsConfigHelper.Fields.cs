namespace ZenviRen
{
	using UnityEngine;

	public partial class GraphicsConfigHelper
	{
		/// <summary>
		/// Whether the children are shown at each graphics quality.
		/// </summary>
		[SerializeField]
		bool showChildrenWhenLowQuality = true;
		[SerializeField]
		bool showChildrenWhenNormalQuality = true;
		[SerializeField]
		bool showChildrenWhenHighQuality = true;
	}
}
