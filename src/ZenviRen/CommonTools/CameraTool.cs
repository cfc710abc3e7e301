using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.CommonTools
{
    /// <summary>
    /// Screen captures into raw images, for transitions that show the screen left behind.
    /// </summary>
    public static class CameraTool
    {
        /// <summary>
        /// Renders the camera (or every camera, in depth order, when none is given) into a
        /// screen-sized render texture that the image then shows. A texture already there of the
        /// screen's size is drawn over; the caller releases it.
        /// </summary>
        public static void CaptureSceneScreen(RawImage image, Camera camera = null)
        {
            var texture = PrepareTexture(image);

            if (camera != null)
            {
                RenderInto(camera, texture);
                return;
            }

            var cameras = Camera.allCameras;
            System.Array.Sort(cameras, (a, b) => a.depth.CompareTo(b.depth));
            foreach (var each in cameras)
                RenderInto(each, texture);
        }

        /// <summary>
        /// Fills the image's render texture with the color.
        /// </summary>
        public static void ClearRenderTexture(RawImage image, Color color)
        {
            var texture = PrepareTexture(image);
            var active = RenderTexture.active;
            RenderTexture.active = texture;
            GL.Clear(true, true, color);
            RenderTexture.active = active;
        }

        static RenderTexture PrepareTexture(RawImage image)
        {
            var texture = image.texture as RenderTexture;
            if (texture == null || texture.width != Screen.width || texture.height != Screen.height)
            {
                texture = new RenderTexture(Screen.width, Screen.height, 24);
                image.texture = texture;
            }
            if (!texture.IsCreated())
                texture.Create();
            return texture;
        }

        static void RenderInto(Camera camera, RenderTexture texture)
        {
            var target = camera.targetTexture;
            camera.targetTexture = texture;
            camera.Render();
            camera.targetTexture = target;
        }
    }
}
