/*
 * Screen size helpers based on Screen.width and Screen.height.
 */
using UnityEngine;

namespace IxmeZa
{
	public static class ScreenEx
	{
		public static readonly Vector2 DEFAULT_SCREEN_SIZE = new Vector2(720, 1280);

		public static Vector2 GetMainGameViewSize()
		{
			return new Vector2(Screen.width, Screen.height);
		}

		public static float GetMainGameViewAspect()
		{
			var size = GetMainGameViewSize();
			return size.x / size.y;
		}

		public static Vector2 GetRenderSizeFromTargetSize(Vector2 targetSize)
		{
			var w = targetSize.x;
			var h = targetSize.y;

			// Stretches one side of the target to match the screen aspect. Example: target
			// 720x1280 on a 1440x1920 screen gives 2 / 1.5, about 1.33, so the width becomes 960.
			var viewAspectRatio = (Screen.width / w) / (Screen.height / h);

			if (viewAspectRatio > 1)
				w = w * viewAspectRatio;
			else
				h = h / viewAspectRatio;

			return new Vector2(w, h);
		}
	}
}
