using UnityEngine;

public partial class CardViewImageRenderModule
{
	/// <summary>
	/// The card prefabs that are rendered, and the canvas holding their instances.
	/// </summary>
	GameObject handCardPrefab;
	GameObject compactCardPrefab;
	GameObject canvas;
}
