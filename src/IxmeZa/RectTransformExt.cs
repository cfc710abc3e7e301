/*
 * Extension helpers that measure, test and reposition RectTransforms. Contains and IsCollide use
 * the edge box from GetEdgePositions, which lies in the parent's space and ignores rotation and
 * scale. GetRectInOtherTransform, GetWorldSize and both Raycast overloads start from world
 * corners, so rotation and scale are included.
 */
using UnityEngine;

namespace IxmeZa
{
	public static class RectTransformExt
	{
		public static bool Contains(this RectTransform transform, Vector2 localPosition)
		{
			// margin holds left, right, bottom and top in x, y, z and w; all edges are inclusive.
			var margin = transform.GetEdgePositions();
			return margin[0] <= localPosition.x && localPosition.x <= margin[1] && margin[2] <= localPosition.y && localPosition.y <= margin[3];
		}

		public static Vector4 GetEdgePositions(this RectTransform transform)
		{
			Vector3 p = transform.localPosition;
			// rect is measured from the pivot, so adding it to localPosition gives the edges in
			// the parent's space.
			return new Vector4(p.x + transform.rect.xMin,
				transform.localPosition.x + transform.rect.xMax,
				transform.localPosition.y + transform.rect.yMin,
				transform.localPosition.y + transform.rect.yMax);
		}

		public static Rect GetRectInOtherTransform(this RectTransform rectTm, Transform otherTm)
		{
			Vector3[] v = new Vector3[4];
			rectTm.GetWorldCorners(v);

			// World corners come in the order bottom-left, top-left, top-right, bottom-right, so
			// v[0] and v[2] are opposite corners.
			Vector3 min = otherTm.worldToLocalMatrix.MultiplyPoint(v[0]);
			Vector3 max = otherTm.worldToLocalMatrix.MultiplyPoint(v[2]);

			Rect rect = default(Rect);
			rect.x = min.x;
			rect.y = min.y;
			rect.width = max.x - min.x;
			rect.height = max.y - min.y;

			return rect;
		}

		public static bool IsCollide(this RectTransform a, RectTransform b)
		{
			var amargin = GetEdgePositions(a);
			var bmargin = GetEdgePositions(b);
			// The boxes overlap unless one lies wholly left of, right of, below or above the
			// other; touching edges count as a hit.
			return !(amargin.y < bmargin.x || bmargin.y < amargin.x || amargin.z > bmargin.w || bmargin.z > amargin.w);
		}

		public static Vector2 GetWorldSize(this RectTransform transform)
		{
			Vector3[] v = new Vector3[4];
			transform.GetWorldCorners(v);

			// v[2] - v[1] is the top edge, which gives the width, and v[1] - v[0] is the left
			// edge, which gives the height.
			Vector3 xAxies = v[2] - v[1];
			return new Vector2(xAxies.magnitude, (v[1] - v[0]).magnitude);
		}

		public static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
		{
			if (rectTransform == null) return;

			Vector2 size = rectTransform.rect.size;
			Vector2 deltaPivot = rectTransform.pivot - pivot;
			// Shifts the position by the pivot change times the size so the rect stays in place.
			// Example: size (100, 50) moving from pivot (0.5, 0.5) to (0, 0) subtracts (50, 25).
			Vector3 deltaPosition = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y);
			rectTransform.pivot = pivot;
			rectTransform.localPosition -= deltaPosition;
		}

		public static bool Raycast(Ray ray, Vector3 v0, Vector3 v1, Vector3 v2)
		{
			Vector3 A = v1 - v0;
			Vector3 B = v2 - v0;

			Vector3 normal = Vector3.Cross(A, B).normalized;
			float dist = (-Vector3.Dot(ray.origin, normal) + Vector3.Dot(v0, normal)) / Vector3.Dot(ray.direction, normal);
			if (dist < 0.0f) return false;
			Vector3 pointOnTriangle = ray.origin + dist * ray.direction;

			Vector3 C = pointOnTriangle - v0;

			var denominator = A.x * B.y - B.x * A.y;

			// Barycentric weights use only the x and y of the hit point; all three must be
			// non-negative, so points on edges count as hits.
			float beta = (C.x * B.y - C.y * B.x) / denominator;
			float gamma = (-C.x * A.y + C.y * A.x) / denominator;
			float alpha = 1 - beta - gamma;

			return beta >= 0.0f && gamma >= 0.0f && alpha >= 0.0f;
		}

		public static bool Raycast(this RectTransform transform, Ray ray)
		{
			Vector3[] corners = new Vector3[4];
			transform.GetWorldCorners(corners);

			// Splits the quad into the triangles 0-1-2 and 2-3-0.
			return Raycast(ray, corners[0], corners[1], corners[2]) ||
					Raycast(ray, corners[2], corners[3], corners[0]);
		}

		public static void Stretch(this RectTransform transform)
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
			transform.sizeDelta = Vector2.zero;

			transform.anchorMin = Vector2.zero;
			transform.anchorMax = Vector2.one;
			transform.offsetMin = Vector2.zero;
			transform.offsetMax = Vector2.zero;
		}
	}
}
