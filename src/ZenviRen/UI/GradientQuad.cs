/*
 * Mesh effect that replaces a Simple-type Image's geometry with a single quad spanning its
 * RectTransform, giving each corner its own color so the colors blend across the quad. Other image
 * types keep their built mesh.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    [RequireComponent(typeof(Image))]
    [ExecuteInEditMode]
    public class GradientQuad : BaseMeshEffect // Image AND link this script
    {
        private Image image;
        private RectTransform rectTransform;

        public Color BottomLeft = Color.white;
        public Color TopLeft = Color.white;
        public Color TopRight = Color.white;
        public Color BottomRight = Color.white;

        #region MonoBehaviours
        protected override void OnEnable()
        {
            base.OnEnable();
            // ModifyMesh reads these cached references, and its IsActive check keeps it from
            // running while the component is disabled.
            this.image = this.gameObject.GetComponent<Image>();
            this.rectTransform = this.gameObject.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Image만 해당, 각 꼭지점의 색을 할당
        /// </summary>
        public override void ModifyMesh(VertexHelper vh)
        {
            if (IsActive() == false)
            {
                return;
            }

            if (this.image.type != Image.Type.Simple)
            {
                return;
            }

            // After Clear, currentVertCount is 0, so the indices start at 0. GetLocalCorners
            // returns bottom-left, top-left, top-right, then bottom-right, matching the color
            // fields and the UVs 0,0 through 1,0.
            vh.Clear();

            int vertexCount = vh.currentVertCount;

            var corners = new Vector3[4];
            this.rectTransform.GetLocalCorners(corners);

            vh.AddVert(corners[0], this.BottomLeft, new Vector2(0f, 0f));
            vh.AddVert(corners[1], this.TopLeft, new Vector2(0f, 1f));
            vh.AddVert(corners[2], this.TopRight, new Vector2(1f, 1f));
            vh.AddVert(corners[3], this.BottomRight, new Vector2(1f, 0f));

            // Triangles 0-1-2 and 2-3-0 together cover the quad.
            vh.AddTriangle(vertexCount + 0, vertexCount + 1, vertexCount + 2);
            vh.AddTriangle(vertexCount + 2, vertexCount + 3, vertexCount + 0);
        }
        #endregion
    }
}
