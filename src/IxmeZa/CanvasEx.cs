using UnityEngine;

namespace IxmeZa
{
	public static class CanvasEx
	{
		/// <summary>
		/// The size of the canvas's rect, in its own units.
		/// </summary>
		public static Vector2 GetSize(this Canvas canvas)
		{
			return ((RectTransform)canvas.transform).rect.size;
		}

		/// <summary>
		/// Where the world point shows on the canvas, in the canvas's local space: seen through the
		/// camera that draws the canvas (none for an overlay canvas, whose world is in pixels).
		/// </summary>
		public static Vector3 GetCanvasPosition(this Canvas canvas, Vector3 worldPosition)
		{
			Camera camera = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
			Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(camera, worldPosition);

			Vector2 localPoint;
			RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)canvas.transform, screenPoint, camera, out localPoint);
			return localPoint;
		}
	}
}
