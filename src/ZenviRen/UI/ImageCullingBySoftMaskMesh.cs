/*
 * Replaces a Simple image's quad with a single quad cut to the rectangle of the nearest SoftMask
 * above it, so the image is trimmed to that rectangle instead of being faded by the mask. Awake
 * finds the mask and checks the image, and disables the component when the mask is missing or the
 * image is not Simple. ModifyMesh maps the mask rect into the image's local space, clamps the four
 * edges to it and shrinks the UVs to match. Update marks the vertices dirty whenever either
 * transform reports a change, so the cut follows movement and resizing.
 */
namespace ZenviRen.UI
{
	using UnityEngine;
	using UnityEngine.UI;

    /// <summary>
    /// 이미지의 일부를 잘라냅니다.
    /// 소프트 마스크의 영향을 받지 않으며, 대신 소프트 마스크의 컬링 방식으로 소프트 마스크의 크기에 맞춰 이미지가 잘립니다.
    /// 이미지 타입이 SIMPLE 타입이 아니라면 동작하지 않습니다.
    /// </summary>
    public class ImageCullingBySoftMaskMesh : BaseMeshEffect
	{
        /// <summary>
        /// Set only in Awake; while it stays null, ModifyMesh and Update do nothing.
        /// </summary>
        private RectTransform softMaskRectTm;

        private RectTransform rectTm;

        protected override void Awake()
        {
            base.Awake();

            var softMask = GetComponentInParent<SoftMasking.SoftMask>();
            if (softMask == null)
            {
                Debug.LogWarning("계층 구조의 위쪽에 소프트 마스크가 없습니다.");
                enabled = false;
                return;
            }
            softMaskRectTm = softMask.GetComponent<RectTransform>();

            var img = GetComponent<Image>();
            if (img != null && img.type == Image.Type.Simple)
            {
                // Forces a rebuild so the first draw already uses the cut quad.
                graphic.SetVerticesDirty();
            }
            else
            {
                Debug.LogWarning("Image 컴포넌트가 없거나 Simple 타입이 아닙니다.");
                enabled = false;
                return;
            }
        }

        /// <summary>
        /// 캐싱된 RectTransform 컴포넌트입니다.
        /// </summary>
        public RectTransform RectTm
        {
            get
            {
                if (rectTm == null)
                {
                    rectTm = GetComponent<RectTransform>();
                }
                return rectTm;
            }
        }


        public override void ModifyMesh(VertexHelper vh)
        {
            if (enabled == false)
            {
                return;
            }


            if (softMaskRectTm == null)
            {
                return;
            }

            // Carries points from the mask's local space through world space into this image's
            // local space, so both rects are compared in one coordinate system.
            var mat = RectTm.worldToLocalMatrix * softMaskRectTm.localToWorldMatrix;
            var maskRect = softMaskRectTm.rect;
            // Only two opposite corners are mapped, so the cut is always an axis-aligned box in
            // the image's space.
            var maskMin = mat.MultiplyPoint3x4(new Vector2(maskRect.xMin, maskRect.yMin));
            var maskMax = mat.MultiplyPoint3x4(new Vector2(maskRect.xMax, maskRect.yMax));

            var imageRect = RectTm.rect;
            // rectTm is already cached at this point because RectTm was read above; every vertex
            // uses this one z value.
            var z = rectTm.localPosition.z;

            float left = imageRect.xMin;
            float bottom = imageRect.yMin;
            float right = imageRect.xMax;
            float top = imageRect.yMax;

            // UVs start at the full 0 to 1 range and shrink only on the sides the mask cuts.
            float u0 = 0;
            float v0 = 0;
            float u1 = 1;
            float v1 = 1;

            if (imageRect.xMin < maskMin.x) // 좌
            {
                // The UV is the fraction of the width removed: for an image from -50 to 50 and a
                // mask edge at -20, u0 = 30 / 100 = 0.3 and left becomes -20.
                u0 = (maskMin.x - imageRect.xMin) / (imageRect.xMax - imageRect.xMin);
                left = maskMin.x;
            }

            // A side that already lies inside the mask keeps its edge and UV, so a mask larger
            // than the image leaves the quad as it was.
            if (imageRect.xMax > maskMax.x) // 우
            {
                u1 = (maskMax.x - imageRect.xMin) / (imageRect.xMax - imageRect.xMin);
                right = maskMax.x;
            }

            if (imageRect.yMin < maskMin.y) // 하
            {
                v0 = (maskMin.y - imageRect.yMin) / (imageRect.yMax - imageRect.yMin);
                bottom = maskMin.y;
            }

            if (imageRect.yMax > maskMax.y) // 상
            {
                v1 = (maskMax.y - imageRect.yMin) / (imageRect.yMax - imageRect.yMin);
                top = maskMax.y;
            }

            // The color comes from the Image component, not from the incoming vertices.
            var imageColor = graphic.GetComponent<Image>().color;

            // Vertices go bottom-left, top-left, top-right, bottom-right, and the two triangles
            // below index that order.
            vh.Clear();
            vh.AddVert(new Vector3(left, bottom, z), imageColor, new Vector2(u0, v0));
            vh.AddVert(new Vector3(left, top, z), imageColor, new Vector2(u0, v1));
            vh.AddVert(new Vector3(right, top, z), imageColor, new Vector2(u1, v1));
            vh.AddVert(new Vector3(right, bottom, z), imageColor, new Vector2(u1, v0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        private void Update()
        {
            if (softMaskRectTm == null)
            {
                return;
            }

            // This is checked every frame, so moving or resizing either rect rebuilds the cut.
            if (softMaskRectTm.hasChanged || RectTm.hasChanged)
            {
                graphic.SetVerticesDirty();
            }
        }
	}
}
