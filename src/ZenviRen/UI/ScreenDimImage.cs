/*
 * Creates a full-screen tinted Image inside an ImageContainerOnCamera, which is built on the main
 * camera at the given sorting order. The image uses a multiply material and the given color. The
 * constructor does all of the setup; SetAlpha and DOFade then change only the alpha. DestroySelf
 * tears down the container and clears the references, after which SetAlpha and DOFade can no
 * longer be used.
 */
using ZenviRen.Presentation;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public partial class ScreenDimImage
    {
        private ImageContainerOnCamera container;
        private string gameObjectName;
        private Image screenDimImage;
        private Color dimColor;

        public ScreenDimImage(string gameObjectName, int sortingOrder, Vector2 screenResolution, Color dimColor)
        {
            this.dimColor = dimColor;
            this.gameObjectName = gameObjectName;
            // The container is named after the game object plus "Container".
            container = new ImageContainerOnCamera(gameObjectName + "Container", Camera.main, sortingOrder, screenResolution);

            InitializeScreenDim();
        }

        private void InitializeScreenDim()
        {
            // The object must exist before its Image can be fetched.
            InstantiateScreenDimGameObject();

            screenDimImage = screenDimGameObject.GetComponent<Image>();
            screenDimImage.material = BundleResources.Load<Material>("Materials/UI_Multiply");
            screenDimImage.color = dimColor;

            ExpandScreenDimToWholeScreen();
        }

        private void InstantiateScreenDimGameObject()
        {

            screenDimGameObject = new GameObject(gameObjectName, typeof(Image));
            screenDimGameObject.transform.SetParent(container.ImageContainerGameObject.transform, false);
        }

        private void ExpandScreenDimToWholeScreen()
        {
            var rectTransform = screenDimGameObject.GetComponent<RectTransform>();

            // Anchors stretched from 0 to 1 with a zero size delta make the rect match its parent.
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.sizeDelta = Vector2.zero;
        }

        public void DestroySelf()
        {
            container.DestroySelf();

            screenDimGameObject = null;
            screenDimImage = null;
        }

        public void SetAlpha(float alpha)
        {
            // Keeps the color's RGB and replaces only the alpha.
            screenDimImage.color = screenDimImage.color.OverrideAlpha(alpha);
        }

        public Tweener DOFade(float targetAlpha, float duration)
        {
            // Kills any running tween on the image so fades don't overlap, then returns the new
            // tweener.
            screenDimImage.DOKill();
            return screenDimImage.DOFade(targetAlpha, duration);
        }
    }
}
