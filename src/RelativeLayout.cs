/*
 * Moves its own RectTransform, and resizes it when both opposite edges have targets, so that its
 * edges or centre line up with points on other transforms. UpdateNow is the single entry point.
 * UpdateTracker claims the properties it will write and resets rotation and stretched scale.
 * UpdateRect then converts each target point into this rect's local space, derives a new size and
 * an offset from the pivot, and applies both. The update mode decides whether this runs on enable,
 * every frame, or only when a caller invokes UpdateNow, and reservedPosition keeps the last
 * computed position for Once mode.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Melvezo;

/// <summary>
/// Relative layout group.
/// Move and resize RectTransform based on reference transforms.
/// </summary>
[ExecuteInEditMode()]
[DisallowMultipleComponent()]
[AddComponentMenu("UI/Relative Layout")]
[RequireComponent(typeof(RectTransform))]
public class RelativeLayout : UIBehaviour, ILayoutSelfController
{
	/// <summary>
	/// Once computes on enable and, in edit mode only, every frame; in play mode it then just
	/// restores the stored position each frame. Manual skips the call in OnEnable, so the rect
	/// moves only when a caller runs UpdateNow.
	/// </summary>
	public enum UpdateTypes
	{
		Once = 0,
		EveryFrame,
		Manual,
	}

	/// <summary>
	/// Shared scratch buffer for GetWorldCorners; every CalculateWorldPoint call overwrites it and
	/// reads it immediately.
	/// </summary>
	static Vector3[] cornersTemp = new Vector3[4];

	DrivenRectTransformTracker tracker;
	RectTransform rectTransformCache;

	/// <summary>How often should update the control point.</summary>
	public UpdateTypes UpdateType;

	public float TopAnchorAlign;
	public float BottomAnchorAlign;
	public float LeftAnchorAlign;
	public float RightAnchorAlign;
	public Transform TopAnchorTarget = null;
	public Transform BottomAnchorTarget = null;
	public Transform LeftAnchorTarget = null;
	public Transform RightAnchorTarget = null;
	public Transform CenterAnchorTarget = null;

	/// <summary>
	/// Anchor points are normalised within the target rect: (0,0) is bottom-left and (1,1)
	/// top-right, as worked out in CalculatePoint. They have no effect when the target is not a
	/// RectTransform.
	/// </summary>
	public Vector2 TopAnchorPoint;

	public Vector2 BottomAnchorPoint;

	public Vector2 LeftAnchorPoint;

	public Vector2 RightAnchorPoint;

	public Vector2 CenterAnchorPoint;

	/// <summary>
	/// Edge offsets are divided by the local scale before use and multiplied back when the move is
	/// applied, so they act in the parent's units rather than this rect's scaled units.
	/// </summary>
	public float TopAnchorOffset = 0f;
	public float BottomAnchorOffset = 0f;
	public float LeftAnchorOffset = 0f;
	public float RightAnchorOffset = 0f;

	public Vector2 CenterAnchorOffset = Vector2.zero;

	/// <summary>
	/// Sentinel meaning no position has been stored; Update compares against this exact value
	/// before pinning the position.
	/// </summary>
	Vector3 reservedPosition = Vector3.one * (float)Int32.MaxValue;

	RectTransform rectTransform { get { return this.rectTransformCache != null ? this.rectTransformCache : (this.rectTransformCache = (RectTransform)this.transform); } }

	protected override void OnEnable()
	{
		base.OnEnable();

		// A fresh tracker drops any driven properties kept from before the disable.
		this.tracker = default(DrivenRectTransformTracker);
		this.reservedPosition = Vector3.one * (float)Int32.MaxValue;

		if (this.UpdateType != UpdateTypes.Manual)
		{
			this.UpdateNow();
		}
	}

	protected override void OnDisable()
	{
		// Releases the driven properties and queues a layout rebuild; the sentinel reset below
		// stops any later pinning of an old position.
		this.tracker.Clear();
		LayoutRebuilder.MarkLayoutForRebuild(this.rectTransform);

		this.reservedPosition = Vector3.one * (float)Int32.MaxValue;

		base.OnDisable();
	}

	[UnityHandler()]
	void Update()
	{
		// In play mode with Once the rect is not recomputed, but if its localPosition drifts from
		// the last computed placement, that placement is written back.
		if (this.UpdateType == UpdateTypes.EveryFrame || (this.UpdateType == UpdateTypes.Once && !Application.isPlaying))
		{
			this.UpdateNow();
		}
		else if (this.reservedPosition != Vector3.one * (float)Int32.MaxValue &&
			this.rectTransform.localPosition != this.reservedPosition)
		{
			this.rectTransform.localPosition = this.reservedPosition;
		}
	}

	/// <summary>
	/// Required by ILayoutSelfController and left empty; all placement happens in UpdateNow.
	/// </summary>
	public void SetLayoutHorizontal()
	{

	}

	public void SetLayoutVertical()
	{

	}

	public void UpdateNow()
	{
		// With no target set there is nothing to align to, so the tracker and rect stay untouched.
		if (!(this.TopAnchorTarget || this.BottomAnchorTarget || this.LeftAnchorTarget || this.RightAnchorTarget || this.CenterAnchorTarget))
		{
			return;
		}

		this.UpdateTracker();
		this.UpdateRect();
	}

	/// <summary>
	/// Corners come in GetWorldCorners order (bottom-left, top-left, top-right, bottom-right), so
	/// the first difference runs up the left edge and the second along the top. For point (0.5, 1)
	/// the result is bottom-left plus full height plus half width, the middle of the top edge.
	/// </summary>
	public static Vector3 CalculatePoint(Vector3[] corners, Vector3 point)
	{
		Vector3 vector3 = corners[1] - corners[0];
		Vector3 vector4 = corners[2] - corners[1];
		return corners[0] + vector3 * point.y + vector4 * point.x;
	}

	/// <summary>
	/// A null target yields the world origin and a plain Transform yields its position whatever the
	/// point; only RectTransforms use the normalised point.
	/// </summary>
	public static Vector3 CalculateWorldPoint(Transform target, Vector3 point)
	{
		if (target == null)
		{
			return Vector3.zero;
		}

		if (!(target is RectTransform))
		{
			return target.position;
		}

		var rectTarget = (RectTransform)target;
		rectTarget.GetWorldCorners(cornersTemp);
		return CalculatePoint(cornersTemp, point);
	}

	void UpdateTracker()
	{
		this.tracker.Clear();

		var prop = DrivenTransformProperties.None;

		// Rotation is always driven and reset to identity because UpdateRect adds a local-space
		// offset straight to localPosition, which only matches the parent axes without rotation.
		prop |= DrivenTransformProperties.Rotation;

		rectTransform.localRotation = Quaternion.identity;

		if (this.TopAnchorTarget || this.BottomAnchorTarget || this.CenterAnchorTarget)
		{
			prop |= DrivenTransformProperties.AnchoredPositionY;
		}

		if (this.LeftAnchorTarget || this.RightAnchorTarget || this.CenterAnchorTarget)
		{
			prop |= DrivenTransformProperties.AnchoredPositionX;
		}

		// Scale is driven and forced to 1 only on a stretched axis, where the size comes from the
		// targets instead.
		if (this.TopAnchorTarget && this.BottomAnchorTarget)
		{
			prop |= DrivenTransformProperties.SizeDeltaY;
			prop |= DrivenTransformProperties.ScaleY;

			this.rectTransform.SetLocalScaleY(1f);
		}

		if (this.LeftAnchorTarget && this.RightAnchorTarget)
		{
			prop |= DrivenTransformProperties.SizeDeltaX;
			prop |= DrivenTransformProperties.ScaleX;

			this.rectTransform.SetLocalScaleX(1f);
		}

		this.tracker.Add(this, this.rectTransform, prop);
	}

	void UpdateRect()
	{
		// Holds localScale; a zero axis would make the offset divisions below infinite, so the
		// update is skipped.
		Vector3 lossyScale = this.rectTransform.localScale;

		if (Mathf.Approximately(lossyScale.x, 0f) || Mathf.Approximately(lossyScale.y, 0f))
		{
			return;
		}

		// Unset targets give the world origin in local space; those values are only read behind
		// the matching target checks.
		Vector3 leftAnchorLocalPosition = CalculateLocalPoint(this.LeftAnchorTarget, this.LeftAnchorPoint);
		Vector3 rightAnchorLocalPosition = CalculateLocalPoint(this.RightAnchorTarget, this.RightAnchorPoint);
		Vector3 topAnchorLocalPosition = CalculateLocalPoint(this.TopAnchorTarget, this.TopAnchorPoint);
		Vector3 bottomAnchorLocalPosition = CalculateLocalPoint(this.BottomAnchorTarget, this.BottomAnchorPoint);
		Vector3 centerAnchorLocalPosition = CalculateLocalPoint(this.CenterAnchorTarget, this.CenterAnchorPoint);

		if (this.LeftAnchorTarget)
		{
			leftAnchorLocalPosition.x += this.LeftAnchorOffset / lossyScale.x;
		}

		if (this.RightAnchorTarget)
		{
			rightAnchorLocalPosition.x += this.RightAnchorOffset / lossyScale.x;
		}

		if (this.TopAnchorTarget)
		{
			topAnchorLocalPosition.y += this.TopAnchorOffset / lossyScale.y;
		}

		if (this.BottomAnchorTarget)
		{
			bottomAnchorLocalPosition.y += this.BottomAnchorOffset / lossyScale.y;
		}

		Vector2 size = this.rectTransform.rect.size;
		var sizeChanged = false;

		// Width becomes the local distance between the two edge points; for example, left at x =
		// -50 and right at x = 150 give 200. The new width is only applied when it differs from
		// the current one beyond Mathf.Approximately.
		if (this.LeftAnchorTarget && this.RightAnchorTarget)
		{
			var tempValue = rightAnchorLocalPosition.x - leftAnchorLocalPosition.x;
			if (!Mathf.Approximately(size.x, tempValue))
			{
				size.x = tempValue;
				sizeChanged = true;
			}
		}

		if (this.TopAnchorTarget && this.BottomAnchorTarget)
		{
			var tempValue = topAnchorLocalPosition.y - bottomAnchorLocalPosition.y;
			if (!Mathf.Approximately(size.y, tempValue))
			{
				size.y = tempValue;
				sizeChanged = true;
			}
		}

		// Min and max corners relative to the pivot for the new size: width 200 with pivot 0.5
		// gives -100 and 100.
		var rectTransformOffsetMin = -Vector2.Scale(size, this.rectTransform.pivot);
		var rectTransformOffsetMax = rectTransformOffsetMin + size;
		var positionChanged = false;

		Vector3 offsetPosition = Vector3.zero;
		// Left wins over right, and right over centre; the offset moves the matching edge onto its
		// target. In the example above, a left point at -50 gives -50 - (-100) = 50.
		if (this.LeftAnchorTarget)
		{
			offsetPosition.x = leftAnchorLocalPosition.x - rectTransformOffsetMin.x;
		}
		else if (this.RightAnchorTarget)
		{
			offsetPosition.x = rightAnchorLocalPosition.x - rectTransformOffsetMax.x;
		}
		else if (this.CenterAnchorTarget)
		{
			// The term min + size/2 is the rect's middle relative to the pivot, which is zero only
			// when the pivot is 0.5.
			offsetPosition.x = centerAnchorLocalPosition.x + this.CenterAnchorOffset.x / lossyScale.x - (rectTransformOffsetMin.x + size.x * 0.5f);
		}

		// Vertically, bottom takes priority over top and then centre, mirroring the horizontal
		// order.
		if (this.BottomAnchorTarget)
		{
			offsetPosition.y = bottomAnchorLocalPosition.y - rectTransformOffsetMin.y;
		}
		else if (this.TopAnchorTarget)
		{
			offsetPosition.y = topAnchorLocalPosition.y - rectTransformOffsetMax.y;
		}
		else if (this.CenterAnchorTarget)
		{
			offsetPosition.y = centerAnchorLocalPosition.y + this.CenterAnchorOffset.y / lossyScale.y - (rectTransformOffsetMin.y + size.y * 0.5f);
		}

		positionChanged = !offsetPosition.Approximately(Vector3.zero);
		if (positionChanged)
		{
			// Turns the local-space offset back into parent units before adding it; the result is
			// stored as the position Once mode restores.
			offsetPosition.Scale(lossyScale);

			this.rectTransform.localPosition = this.rectTransform.localPosition + offsetPosition;
			this.reservedPosition = this.rectTransform.localPosition;
		}

		// The offsets above were computed from the new size, so the move and the resize together
		// yield the target edges.
		if (sizeChanged)
		{
			this.rectTransform.SetSizeWithCurrentAnchors(size);
		}

		if (positionChanged || sizeChanged)
		{
			this.rectTransform.DispatchChanged();
		}
	}

	/// <summary>
	/// Target point expressed in this rect's own local space, including its scale.
	/// </summary>
	Vector3 CalculateLocalPoint(Transform target, Vector3 point)
	{
		var worldPoint = CalculateWorldPoint(target, point);
		return this.rectTransform.InverseTransformPoint(worldPoint);
	}
}
