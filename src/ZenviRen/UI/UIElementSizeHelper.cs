/*
 * Makes a target RectTransform follow the bounds of this graphic's mesh. ModifyMesh records the
 * vertex bounds on each mesh rebuild, and Update resizes and moves the target to match. While
 * enabled, the target is reset to a stretched default and all its properties are marked driven,
 * with the driving released around each write in Update.
 */
namespace ZenviRen.UI
{
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;
	using UnityEngine.Events;
	using Melvezo;
	using IxmeZa;
	using Sirenix.Utilities;

	public partial class UIElementSizeHelper : BaseMeshEffect
	{
		[SerializeField]
		RectTransform targetRectTm;
		DrivenRectTransformTracker tracker;

		void Lock()
		{
			if (targetRectTm == null)
				return;
			
			tracker = new DrivenRectTransformTracker();
			// Casting minus one sets every flag, so all RectTransform properties are driven.
			tracker.Add(
				this,
				targetRectTm,
				(DrivenTransformProperties)(-1));
		}

		void Unlock()
		{
			tracker.Clear();
		}

		void ResetTargetState()
		{
			if (targetRectTm == null)
				return;

			targetRectTm.localPosition = Vector3.zero;
			targetRectTm.localRotation = Quaternion.identity;
			targetRectTm.localScale = Vector3.one;
			targetRectTm.anchorMax = Vector2.one;
			targetRectTm.anchorMin = Vector2.zero;
			targetRectTm.anchoredPosition3D = Vector3.zero;
			targetRectTm.pivot = Vector2.one * 0.5f;
			targetRectTm.sizeDelta = Vector2.zero;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			ResetTargetState();
			Lock();
		}

		protected override void OnDisable()
		{
			Unlock();
			base.OnDisable();
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (targetRectTm == null)
				return;

			var positions = vh.GetPositions();
			if (positions != null)
			{
				if (positions.Count == 0)
					return;

				// Starts as a zero-size rect at the first vertex and grows to cover the rest.
				// Vertices spanning x from -50 to 150 and y from -20 to 20 give size 200×40 and
				// center (50, 0).
				Rect bounds = new Rect(positions[0], Vector2.zero);
				for (int i = 1; i < positions.Count; ++i)
					bounds = bounds.ExpandTo(positions[i]);
				this.bounds = bounds;
			}
			else
			{
				// Used when positions are unavailable: the vertex data is copied into a temporary
				// mesh, read, and destroyed at once.
				Mesh mesh = new Mesh();
				vh.FillMesh(mesh);
				Vector3[] vertices = mesh.vertices;
				DestroyImmediate(mesh);
				if (vertices.Length == 0)
					return;

				Rect bounds = new Rect(vertices[0], Vector2.zero);
				for (int i = 1; i < vertices.Length; ++i)
					bounds = bounds.ExpandTo(vertices[i]);
				this.bounds = bounds;
			}
		}

		void Update()
		{
			if (!bounds.HasValue || targetRectTm == null)
				return;
			
			Rect targetBounds = targetRectTm.rect;
			if (VectorExtMethod.Approximately(targetBounds.size, bounds.Value.size) &&
				VectorExtMethod.Approximately(targetBounds.center, bounds.Value.center))
				return;

			Unlock();
			targetRectTm.SetSizeWithCurrentAnchors(bounds.Value.size);
			targetRectTm.localPosition = new Vector3(bounds.Value.center.x, bounds.Value.center.y, 0f);
			Lock();
			// Cleared only after applying, so the target is not touched again until the next mesh
			// rebuild.
			bounds = null;
		}
	}
} // namespace ZenviRen.UI
