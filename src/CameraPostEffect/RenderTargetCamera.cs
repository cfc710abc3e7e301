/*
 * Gives the attached camera its own render texture, sized from a raw image's rect, and shows it in
 * that image; SetTarget frees any earlier texture first, and OnDestroy frees the last.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CameraPostEffect
{
    /// <summary>
    /// Renders its camera into a texture shown by a raw image, sized to the image.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class RenderTargetCamera : MonoBehaviour
    {
        RenderTexture renderTexture;

        public void SetTarget(RawImage image)
        {
            Release();
            var size = image.rectTransform.rect.size;
            // Sides are truncated and kept at least one pixel, so a 0.4 by 300 rect gets a 1 by
            // 300 texture.
            renderTexture = new RenderTexture(Mathf.Max(1, (int)size.x), Mathf.Max(1, (int)size.y), 24);
            GetComponent<Camera>().targetTexture = renderTexture;
            image.texture = renderTexture;
        }

        void OnDestroy()
        {
            Release();
        }

        void Release()
        {
            if (renderTexture == null)
                return;
            var camera = GetComponent<Camera>();
            // The camera is unhooked only while it still renders into this texture, so a target
            // set elsewhere stays.
            if (camera != null && camera.targetTexture == renderTexture)
                camera.targetTexture = null;
            renderTexture.Release();
            renderTexture = null;
        }
    }
}
