/*
 * Resizes its RectTransform to the layout system's preferred size on each axis, clamped between a
 * configured minimum and maximum, where a bound of zero means that side is unlimited. Every resize
 * goes through SetDirty, which runs on enable, when the rect's dimensions change, when either
 * bound is assigned through its property, and when a Graphic on the same object marks its vertices
 * dirty. SetDirty does nothing while the component is inactive. The two ILayoutSelfController
 * passes are empty, so the size is set only through AdjustSize.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// RectTransform의 사이즈를 특궁한 상황에서 변경시키는 스크립트
/// </summary>


[AddComponentMenu("Layout/Content Size Adjuster", 140)]
[ExecuteInEditMode]
[DisallowMultipleComponent]
[RequireComponent(typeof(RectTransform))]
public class ContentSizeAdjuster : UnityEngine.EventSystems.UIBehaviour, ILayoutSelfController
{
    [SerializeField, FormerlySerializedAs("MinSize")]
    private Vector2 minSize;
    [SerializeField, FormerlySerializedAs("MaxSize")]
    private Vector2 maxSize;

    protected ContentSizeAdjuster()
    {
    }

    public Vector2 MinSize
    {
        get { return minSize; }
        set
        {
            minSize = value;
            SetDirty();
        }
    }

    public Vector2 MaxSize
    {
        get { return maxSize; }
        set
        {
            maxSize = value;
            SetDirty();
        }
    }

    private RectTransform rectTransformCache;

    private RectTransform rectTransform
    {
        get
        {
            // The Unity object check also treats a destroyed cached component as missing, so the
            // reference is fetched again; the cast cannot fail because RequireComponent guarantees
            // a RectTransform.
            if (!rectTransformCache)
            {
                rectTransformCache = (RectTransform)transform;
            }

            return rectTransformCache;
        }
    }
    private Graphic graphic;

    protected override void OnEnable()
    {
        base.OnEnable();
        
        // The Graphic is kept in a field so that OnDisable unregisters the same callback it
        // registered here.
        graphic = GetComponent<Graphic>();

        if (graphic)
        {
            graphic.RegisterDirtyVerticesCallback(SetDirty);
        }

        SetDirty();
    }

    protected override void OnDisable()
    {
        if (graphic)
        {
            graphic.UnregisterDirtyVerticesCallback(SetDirty);
            graphic = null;
        }

        base.OnDisable();        
    }

    protected override void OnRectTransformDimensionsChange()
    {
        SetDirty();
    }

    public virtual void SetLayoutHorizontal()
    {
    }

    public virtual void SetLayoutVertical()
    {
    }

    protected void SetDirty()
    {
        if (!IsActive())
        {
            return;
        }

        AdjustSize();
    }

    private void AdjustSize()
    {
        var adjustedSize = new Vector2(
                GetAdjustedSize(0, minSize.x, maxSize.x),
                GetAdjustedSize(1, minSize.y, maxSize.y)
            );

        // Resizing changes the rect's dimensions, which calls OnRectTransformDimensionsChange and
        // so AdjustSize again; this comparison makes that second pass stop once the size already
        // matches.
        if (!rectTransform.rect.size.Approximately(adjustedSize))
        {
            rectTransform.SetSizeWithCurrentAnchors(adjustedSize);
        }
    }

    /// <summary>
    /// Axis 0 is width and 1 is height. With min 0 and max 300, a preferred width of 450 gives 300;
    /// with min 100 and max 0, a preferred width of 80 gives 100 and a preferred width of 450 stays
    /// 450.
    /// </summary>
    private float GetAdjustedSize(int axis, float min, float max)
    {
        // A negative minimum counts as 0, and a nonzero maximum below the minimum is raised to it. With
        // min 100 and max 50 the size is fixed at 100.
        min = Mathf.Max(0, min);
        // A maximum of about zero stays zero, which means no upper limit.
        max = Mathf.Approximately(max, 0f) ? 0f : Mathf.Max(min, max);

        // The preferred size comes from the layout elements on this object, such as a Text or an
        // Image.
        var preferredSize = LayoutUtility.GetPreferredSize(rectTransform, axis);

        if (!Mathf.Approximately(min, 0f))
        {
            preferredSize = Mathf.Max(preferredSize, min);
        }

        if (!Mathf.Approximately(max, 0f))
        {
            preferredSize = Mathf.Min(preferredSize, max);
        }

        return preferredSize;
    }    
}
