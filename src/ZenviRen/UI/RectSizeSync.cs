/*
 * Keeps this rect's size equal to the target's rect size plus a margin, on whichever axes are
 * enabled. It listens for the target Graphic's dirty-vertices callback; when the target has no
 * Graphic, an invisible helper Graphic is added so that callback still fires. UpdateSize compares
 * the target's size with the last one seen and resizes this rect only when it differs. OnDisable
 * undoes the hookup by destroying the helper or unregistering the callback.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI
{
	public partial class RectSizeSync : UIBehaviour
	{
		/// <summary>
		/// Draws nothing, because its mesh is cleared. It exists only to raise dirty callbacks when
		/// the rect it sits on changes.
		/// </summary>
		public class RectSizeSyncDirtyTarget : Graphic
		{
			private CanvasGroup canvasGroup;

			/// <summary>
			/// Alpha is 0, so the colour is fully transparent.
			/// </summary>
			public Color GizmoColor = new Color(0f, 1f, 0f, 0f);

			protected override void Awake()
			{
				base.Awake();
				canvasGroup = GetComponent<CanvasGroup>();
			}

			protected override void OnPopulateMesh(VertexHelper vh)
			{
				vh.Clear();
			}

			/// <summary>
			/// Material dirtying is passed on only when a CanvasGroup sits on the same object.
			/// </summary>
			public override void SetMaterialDirty()
			{
				if (!(canvasGroup == null))
				{
					base.SetMaterialDirty();
				}
			}
		}

		[SerializeField]
		[LabelText("Horizontal")]
		[HorizontalGroup("horizontal", 0f, 0, 0, 0)]
		[OnValueChanged("OnChangedValue", false)]
		private bool horizontalFit;

		[SerializeField]
		[LabelText("Vertical")]
		[HorizontalGroup("vertical", 0f, 0, 0, 0)]
		[OnValueChanged("OnChangedValue", false)]
		private bool verticalFit;

		[SerializeField]
		[LabelText("Margin")]
		[HorizontalGroup("horizontal", 0f, 0, 0, 0)]
		[OnValueChanged("OnChangedValue", false)]
		private int horizontalMargin;

		[SerializeField]
		[LabelText("Margin")]
		[HorizontalGroup("vertical", 0f, 0, 0, 0)]
		[OnValueChanged("OnChangedValue", false)]
		private int verticalMargin;

		private Vector2? targetPrevSize = null;

		private Graphic targetRaycastTarget;

		private RectTransform targetRectTransform;

		private RectTransform rectTransform;

		protected override void OnEnable()
		{
			base.OnEnable();
			Graphic component = target.GetComponent<Graphic>();
			if (component == null)
			{
				targetRaycastTarget = target.AddComponent<RectSizeSyncDirtyTarget>();
				// The helper must not block raycasts aimed at objects behind it.
				targetRaycastTarget.raycastTarget = false;
				targetRaycastTarget.RegisterDirtyVerticesCallback(UpdateSize);
			}
			else
			{
				component.RegisterDirtyVerticesCallback(UpdateSize);
			}
			UpdateSize();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			Graphic component = target.GetComponent<Graphic>();
			if (component == null)
			{
				if (targetRaycastTarget != null)
				{
					Object.Destroy(targetRaycastTarget);
					targetRaycastTarget = null;
				}
			}
			else
			{
				component.UnregisterDirtyVerticesCallback(UpdateSize);
			}
		}

		private void UpdateSize()
		{
			if (target == null)
			{
				return;
			}
			if (targetRectTransform == null)
			{
				targetRectTransform = target.GetComponent<RectTransform>();
			}
			if (rectTransform == null)
			{
				rectTransform = GetComponent<RectTransform>();
			}
			Vector2 size = targetRectTransform.rect.size;
			// targetPrevSize starts null, so the first call always resizes. After that, only a
			// changed target size does.
			if (!size.Equals(targetPrevSize))
			{
				targetPrevSize = size;
				Vector2 size2 = rectTransform.rect.size;
				if (horizontalFit)
				{
					// For example, a target 120 wide with a margin of 20 makes this rect 140 wide.
					// The axes left off keep their current size.
					size2.x = size.x + (float)horizontalMargin;
				}
				if (verticalFit)
				{
					size2.y = size.y + (float)verticalMargin;
				}
				rectTransform.SetSizeWithCurrentAnchors(size2);
			}
		}
	}
}
