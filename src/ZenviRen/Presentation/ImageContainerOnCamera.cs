using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// A canvas drawn by the camera at the sorting order, scaled from the reference resolution,
    /// for images laid over the camera's picture. Without a camera it is drawn over the screen.
    /// </summary>
    public class ImageContainerOnCamera
    {
        public GameObject ImageContainerGameObject { get; private set; }

        public ImageContainerOnCamera(string gameObjectName, Camera camera, int sortingOrder, Vector2 referenceResolution)
        {
            ImageContainerGameObject = new GameObject(gameObjectName, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));

            var canvas = ImageContainerGameObject.GetComponent<Canvas>();
            canvas.renderMode = camera == null ? RenderMode.ScreenSpaceOverlay : RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = camera;
            canvas.sortingOrder = sortingOrder;

            var scaler = ImageContainerGameObject.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = referenceResolution;
        }

        public void DestroySelf()
        {
            if (ImageContainerGameObject != null)
            {
                Object.Destroy(ImageContainerGameObject);
            }
            ImageContainerGameObject = null;
        }
    }
}
