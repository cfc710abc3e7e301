// Stand-in for Unity's UI layout (LayoutGroup and its kinds, ContentSizeFitter, the layout interfaces,
// LayoutUtility, CanvasUpdateRegistry): state holders; the stand-in runs no layout pass of its own.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController {}

    public interface ILayoutSelfController : ILayoutController {}

    public interface ILayoutIgnorer
    {
        bool ignoreLayout { get; }
    }

    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        [NonSerialized] protected DrivenRectTransformTracker m_Tracker;
        [NonSerialized] Vector2 m_TotalMinSize;
        [NonSerialized] Vector2 m_TotalPreferredSize;
        [NonSerialized] Vector2 m_TotalFlexibleSize;

        protected LayoutGroup() {}

        public RectOffset padding { get { return m_Padding; } set { SetProperty(ref m_Padding, value); } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { SetProperty(ref m_ChildAlignment, value); } }

        protected RectTransform rectTransform { get { return transform as RectTransform; } }

        // The active children that take part in layout.
        protected List<RectTransform> rectChildren
        {
            // Built anew on each read, unlike Unity, which returns a list cached by
            // CalculateLayoutInputHorizontal.
            get
            {
                var list = new List<RectTransform>();
                foreach (Transform child in transform)
                {
                    var rect = child as RectTransform;
                    if (rect == null || !rect.gameObject.activeInHierarchy)
                        continue;
                    var ignorer = rect.GetComponent<ILayoutIgnorer>();
                    if (ignorer != null && ignorer.ignoreLayout)
                        continue;
                    list.Add(rect);
                }
                return list;
            }
        }

        public virtual void CalculateLayoutInputHorizontal() {}
        public abstract void CalculateLayoutInputVertical();
        public virtual float minWidth { get { return m_TotalMinSize.x; } }
        public virtual float preferredWidth { get { return m_TotalPreferredSize.x; } }
        public virtual float flexibleWidth { get { return m_TotalFlexibleSize.x; } }
        public virtual float minHeight { get { return m_TotalMinSize.y; } }
        public virtual float preferredHeight { get { return m_TotalPreferredSize.y; } }
        public virtual float flexibleHeight { get { return m_TotalFlexibleSize.y; } }
        public virtual int layoutPriority { get { return 0; } }
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMinSize[axis] = totalMin;
            m_TotalPreferredSize[axis] = totalPreferred;
            m_TotalFlexibleSize[axis] = totalFlexible;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        /// <summary>
        /// Only the tracker is cleared here; Unity's LayoutGroup also marks its rect for a layout
        /// rebuild when disabled.
        /// </summary>
        protected override void OnDisable()
        {
            m_Tracker.Clear();
            base.OnDisable();
        }

        protected override void OnDidApplyAnimationProperties() { SetDirty(); }

        /// <summary>
        /// Only the base is called, unlike Unity, where a root layout group also calls SetDirty
        /// when its rect changes size.
        /// </summary>
        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
        }

        protected virtual void OnTransformChildrenChanged() { SetDirty(); }

        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
                return;
            currentValue = newValue;
            SetDirty();
        }

        protected void SetDirty()
        {
            if (IsActive())
                LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;
        [SerializeField] protected bool m_ReverseArrangement;

        public float spacing { get { return m_Spacing; } set { SetProperty(ref m_Spacing, value); } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { SetProperty(ref m_ChildForceExpandWidth, value); } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { SetProperty(ref m_ChildForceExpandHeight, value); } }
        public bool childControlWidth { get { return m_ChildControlWidth; } set { SetProperty(ref m_ChildControlWidth, value); } }
        public bool childControlHeight { get { return m_ChildControlHeight; } set { SetProperty(ref m_ChildControlHeight, value); } }
        public bool reverseArrangement { get { return m_ReverseArrangement; } set { SetProperty(ref m_ReverseArrangement, value); } }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected HorizontalLayoutGroup() {}

        /// <summary>
        /// These three methods do nothing in this stub, and the same goes for the vertical group,
        /// so minWidth, preferredWidth and the other totals stay zero and no child is sized or
        /// moved; Unity's group sums its children's sizes, padding and spacing and places them.
        /// </summary>
        public override void CalculateLayoutInputVertical() {}
        public override void SetLayoutHorizontal() {}
        public override void SetLayoutVertical() {}
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected VerticalLayoutGroup() {}

        public override void CalculateLayoutInputVertical() {}
        public override void SetLayoutHorizontal() {}
        public override void SetLayoutVertical() {}
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner
        {
            UpperLeft = 0,
            UpperRight = 1,
            LowerLeft = 2,
            LowerRight = 3,
        }

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1,
        }

        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1,
            FixedRowCount = 2,
        }

        [SerializeField] protected Corner m_StartCorner = Corner.UpperLeft;
        [SerializeField] protected Axis m_StartAxis = Axis.Horizontal;
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        protected GridLayoutGroup() {}

        public Corner startCorner { get { return m_StartCorner; } set { SetProperty(ref m_StartCorner, value); } }
        public Axis startAxis { get { return m_StartAxis; } set { SetProperty(ref m_StartAxis, value); } }
        public Vector2 cellSize { get { return m_CellSize; } set { SetProperty(ref m_CellSize, value); } }
        public Vector2 spacing { get { return m_Spacing; } set { SetProperty(ref m_Spacing, value); } }
        public Constraint constraint { get { return m_Constraint; } set { SetProperty(ref m_Constraint, value); } }
        public int constraintCount { get { return m_ConstraintCount; } set { SetProperty(ref m_ConstraintCount, Mathf.Max(1, value)); } }

        /// <summary>
        /// Empty here; Unity's grid works out its size from cell size, spacing and constraint and
        /// places the children in cells.
        /// </summary>
        public override void CalculateLayoutInputVertical() {}
        public override void SetLayoutHorizontal() {}
        public override void SetLayoutVertical() {}
    }

    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode
        {
            Unconstrained = 0,
            MinSize = 1,
            PreferredSize = 2,
        }

        [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

        protected ContentSizeFitter() {}

        /// <summary>
        /// The setters only store the mode and mark nothing for rebuild, and both layout methods
        /// are empty, so the rect is never resized; Unity's fitter marks itself dirty and sets the
        /// rect to the chosen min or preferred size.
        /// </summary>
        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

        public virtual void SetLayoutHorizontal() {}
        public virtual void SetLayoutVertical() {}
    }

    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class AspectRatioFitter : UIBehaviour, ILayoutSelfController
    {
        [SerializeField] float m_AspectRatio = 1f;

        protected AspectRatioFitter() {}

        /// <summary>
        /// The setter marks nothing dirty and the layout methods are empty, so the ratio is never
        /// applied, unlike Unity.
        /// </summary>
        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }

        public virtual void SetLayoutHorizontal() {}
        public virtual void SetLayoutVertical() {}
    }

    public static class LayoutUtility
    {
        public static float GetPreferredSize(RectTransform rect, int axis) { return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect); }
        public static float GetMinWidth(RectTransform rect) { return GetValue(rect, e => e.minWidth, 0f); }
        public static float GetMinHeight(RectTransform rect) { return GetValue(rect, e => e.minHeight, 0f); }
        public static float GetPreferredWidth(RectTransform rect) { return Mathf.Max(GetMinWidth(rect), GetValue(rect, e => e.preferredWidth, 0f)); }
        public static float GetPreferredHeight(RectTransform rect) { return Mathf.Max(GetMinHeight(rect), GetValue(rect, e => e.preferredHeight, 0f)); }

        // The value of the layout element with the highest priority (the largest on a tie).
        static float GetValue(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            if (rect == null)
                return 0f;
            float value = defaultValue;
            int priority = int.MinValue;
            foreach (ILayoutElement e in rect.GetComponents<ILayoutElement>())
            {
                if (e is Behaviour b && !b.isActiveAndEnabled)
                    continue;
                float v = property(e);
                if (v < 0f)
                    continue;
                if (e.layoutPriority > priority)
                {
                    priority = e.layoutPriority;
                    value = v;
                }
                else if (e.layoutPriority == priority && v > value)
                {
                    value = v;
                }
            }
            return value;
        }
    }

    public class CanvasUpdateRegistry
    {
        // The stand-in runs no canvas rebuild: layout and graphics are never mid-rebuild.
        public static bool IsRebuildingLayout() { return false; }
        public static bool IsRebuildingGraphics() { return false; }
    }
}
