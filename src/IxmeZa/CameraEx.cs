using UnityEngine;

namespace IxmeZa
{
	public static class CameraEx
	{
		/// <summary>
		/// The world point as the camera shows it on a canvas that fills its view, in the canvas's
		/// units from its centre: the viewport point (0..1) scaled by the canvas size, less half of
		/// it.
		/// </summary>
		public static Vector2 WorldToCanvasPosition(this Camera camera, RectTransform canvas, Vector3 position)
		{
			Vector3 viewport = camera.WorldToViewportPoint(position);
			Vector2 size = canvas.rect.size;

			return new Vector2(viewport.x * size.x - size.x * 0.5f, viewport.y * size.y - size.y * 0.5f);
		}

		/// <summary>
		/// A point behind the camera projects mirrored through the screen centre; it is turned back
		/// so that it lies on the side where it is.
		/// </summary>
		public static Vector3 WorldToScreenPointAndResolveIfReversed(this Camera camera, Vector3 position)
		{
			Vector3 screenPoint = camera.WorldToScreenPoint(position);
			if (screenPoint.z < 0)
			{
				Rect pixelRect = camera.pixelRect;
				screenPoint.x = pixelRect.xMin + pixelRect.xMax - screenPoint.x;
				screenPoint.y = pixelRect.yMin + pixelRect.yMax - screenPoint.y;
			}
			return screenPoint;
		}
	}
}
