/*
 * Base for the custom layout groups: it triggers child alignment on its own events instead of
 * through Unity's layout calculations, and passes size changes up a chain of nested groups.
 * UpdateAlign runs the subclass's UpdateChildAlign and then reports this group's sizeDelta to a
 * MVLayoutGroup on the parent object. That parent re-aligns only when the reported child is new or
 * its size changed, and the re-alignment can climb further up the chain. Alignment runs straight
 * away when possible, or one frame later when a canvas layout rebuild is in progress or the
 * children changed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.MVLayoutGroup
{
	public partial class MVLayoutGroup : LayoutGroup
	{
		public MVLayoutGroup()
		{
			childList = new List<KeyValuePair<GameObject, Vector2>>();
		}

		protected override void Awake()
		{
			base.Awake();
			SetDirtyOverrided();
		}

		public void UpdateAlign()
		{
			// Children must be aligned first, because a subclass may resize this rect while
			// fitting and the parent needs the updated size.
			UpdateChildAlign();
			UpdateParentLayoutGroup();
		}

		protected virtual void UpdateChildAlign()
		{
		}

		private void UpdateParentLayoutGroup()
		{
			if (base.transform.parent != null)
			{
				MVLayoutGroup component = base.transform.parent.GetComponent<MVLayoutGroup>();
				if (component != null)
				{
					// Reports this group's size so that an enclosing MVLayoutGroup can re-align
					// around it.
					component.UpdateAlignByChild(base.gameObject, base.rectTransform.sizeDelta);
				}
			}
		}

		private void UpdateAlignByChild(GameObject child, Vector2 size)
		{
			// A missing child yields a default pair whose Key is null. The parent re-aligns only
			// for a new child or a changed size, so reporting the same size again does
			// nothing.
			KeyValuePair<GameObject, Vector2> keyValuePair = childList.FirstOrDefault((KeyValuePair<GameObject, Vector2> x) => x.Key == child);
			if (keyValuePair.Key == null)
			{
				childList.Add(new KeyValuePair<GameObject, Vector2>(child, size));
				UpdateAlign();
			}
			else if (keyValuePair.Value != size)
			{
				childList[childList.IndexOf(keyValuePair)] = new KeyValuePair<GameObject, Vector2>(child, size);
				UpdateAlign();
			}
		}

		/// <summary>
		/// Aligning during a canvas layout rebuild is put off by one frame through the coroutine.
		/// Otherwise it runs at once. An inactive group does nothing.
		/// </summary>
		private void SetDirtyOverrided()
		{
			if (!this.IsActive())
			{
				return;
			}
			if (!CanvasUpdateRegistry.IsRebuildingLayout())
			{
				UpdateAlign();
			}
			else
			{
				StartCoroutine(DelayedSetDirty());
			}
		}

		private IEnumerator DelayedSetDirty()
		{
			yield return null;
			UpdateAlign();
		}

		/// <summary>
		/// These layout passes are left empty, so the base group does no work in Unity's layout
		/// rebuild. Each subclass overrides one axis to run its alignment.
		/// </summary>
		public override void CalculateLayoutInputVertical()
		{
		}

		public override void SetLayoutHorizontal()
		{
		}

		public override void SetLayoutVertical()
		{
		}

		protected override void OnRectTransformDimensionsChange()
		{
			base.OnRectTransformDimensionsChange();
			SetDirtyOverrided();
		}

		protected override void OnTransformChildrenChanged()
		{
			// This is always deferred by one frame, so children added or removed in the same frame
			// are counted in a single alignment.
			StartCoroutine(DelayedSetDirty());
		}

		protected override void OnDidApplyAnimationProperties()
		{
			SetDirtyOverrided();
		}
	}
}
