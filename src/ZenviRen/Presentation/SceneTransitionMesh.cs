/*
 * Lets outside code rebuild a UI graphic's mesh from a progress value: setting Progress marks the
 * vertices dirty, and the next ModifyMesh hands the vertex helper, RectTransform and progress to
 * ModifyMeshAction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Presentation
{
    [ExecuteInEditMode]
    public class SceneTransitionMesh : BaseMeshEffect
    {
        private float progress;

        private Image image;

        private RectTransform rectTransform;

        public Action<VertexHelper, RectTransform, float> ModifyMeshAction
        {
            set;
            get;
        }

        public float Progress
        {
            set
            {
                progress = value;
                SetVerticesDirty();
            }

            get => progress;
        }

        private void SetVerticesDirty()
        {
            if (graphic != null)
            {
                graphic.SetVerticesDirty();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            image = gameObject.GetComponent<Image>();
            rectTransform = gameObject.GetComponent<RectTransform>();
            SetVerticesDirty();
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            
            if (IsActive() == false)
                return;

            // Images that are not Simple, such as sliced or tiled ones, keep their normal mesh.
            if (image != null && image.type != Image.Type.Simple)
            {
                return;
            }

            if (ModifyMeshAction != null)
            {
                // The default geometry is wiped, so the action must add every vertex itself; with
                // no action set, the mesh is left as built.
                vh.Clear();
                ModifyMeshAction(vh, rectTransform, progress);
            }
        }
    }
}
