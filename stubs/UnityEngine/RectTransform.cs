// Stand-in for Unity's UnityEngine.RectTransform: a Transform with UI anchors, pivot and size; its
// rect follows from those and the parent's rect.
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1,
        }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchoredPosition = Vector2.zero;
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        RectTransform() {}

        // The anchored position is kept when anchors or pivot change; the local position follows.
        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; PlaceFromAnchoredPosition(); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; PlaceFromAnchoredPosition(); } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; PlaceFromAnchoredPosition(); } }

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set
            {
                m_AnchoredPosition = value;
                PlaceFromAnchoredPosition();
            }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, localPosition.z); }
            set
            {
                m_AnchoredPosition = new Vector2(value.x, value.y);
                Vector2 reference = AnchorReference;
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, value.z);
            }
        }

        // The point in the parent's space that the anchored position is measured from: the anchors'
        // reference point (between them, by the pivot) in the parent's rect. A root has none.
        Vector2 AnchorReference
        {
            get
            {
                var parentRect = parent as RectTransform;
                if (parentRect == null)
                    return Vector2.zero;
                Rect p = parentRect.rect;
                return new Vector2(
                    p.xMin + p.width * Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                    p.yMin + p.height * Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            }
        }

        // The local position for the anchored position (after a change of anchors, pivot or parent).
        internal void PlaceFromAnchoredPosition()
        {
            Vector2 reference = AnchorReference;
            Vector3 p = localPosition;
            localPosition = new Vector3(reference.x + m_AnchoredPosition.x, reference.y + m_AnchoredPosition.y, p.z);
        }

        // The anchored position for the local position (after the local or world position was set).
        internal void AnchoredPositionFromPlace()
        {
            Vector2 reference = AnchorReference;
            m_AnchoredPosition = new Vector2(m_LocalPosition.x - reference.x, m_LocalPosition.y - reference.y);
        }

        Vector2 ParentSize
        {
            get
            {
                var parentRect = parent as RectTransform;
                if (parentRect != null)
                    return parentRect.rect.size;
                return new Vector2(Screen.width, Screen.height);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentSize;
                Vector2 size = new Vector2(
                    parentSize.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x,
                    parentSize.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - (m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot));
                m_SizeDelta -= offset;
                anchoredPosition = m_AnchoredPosition + Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - (m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot));
                m_SizeDelta += offset;
                anchoredPosition = m_AnchoredPosition + Vector2.Scale(offset, m_Pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentSize;
            int i = (int)axis;
            Vector2 delta = m_SizeDelta;
            delta[i] = size - parentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            m_SizeDelta = delta;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.x, r.y, 0f);
            fourCornersArray[1] = new Vector3(r.x, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.y, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            GetLocalCorners(fourCornersArray);
            Matrix4x4 m = localToWorldMatrix;
            for (int i = 0; i < 4; i++)
                fourCornersArray[i] = m.MultiplyPoint(fourCornersArray[i]);
        }
    }
}
