/*
 * Background layer of the swappable portrait. On enable it moves itself to the first sibling so it
 * draws behind the others, and it ignores cross-fades to the card already shown. After each swap
 * it sizes the current image to the parent's width or height, keeping the texture's aspect ratio.
 */
using ZenviRen.AssetBundle.DownloadPresentation;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    public class SwappableBackgroundPortrait : SwappablePortrait
    {
        void OnEnable()
        {
            // The base call creates both image slots before the flag and sibling order are set.
            base.OnEnable();
            isIgnoreSameImage = true;
            // UI siblings draw in order, so the first sibling renders beneath the rest.
            gameObject.transform.SetAsFirstSibling();
        }
        protected override void ReposeCurrentImage()
        {
            FitCurrentImageToScreen();
        }

        private void FitCurrentImageToScreen()
        {
            if (ShouldBeFitToWidth())
            {
                FitCurrentImageToParentWidth();
            }
            else
            {
                FitCurrentImageToParentHeight();
            }
        }

        private bool ShouldBeFitToWidth()
        {
            // For example, a 16:9 screen (about 1.78) with a square texture (1.0) fits to width,
            // because the screen is wider than the image.
            return (ScreenAspectRatio() >= currentPortraitImage.TextureAspectRatio);
        }

        private float ScreenAspectRatio()
        {
            return ((float)Screen.width / (float)Screen.height);
        }

        private void FitCurrentImageToParentHeight()
        {
            Vector2 size = currentPortraitImage.Size;
            size.y = ParentHeight();
            // For example, a parent height of 1080 and an aspect ratio of 2.0 give a size of 2160
            // by 1080.
            size.x = size.y * currentPortraitImage.TextureAspectRatio;
            currentPortraitImage.Size = size;
        }

        private void FitCurrentImageToParentWidth()
        {
            Vector2 size = currentPortraitImage.Size;
            size.x = ParentWidth();
            // For example, a parent width of 1920 and an aspect ratio of 1.0 give a size of 1920
            // by 1920.
            size.y = size.x / currentPortraitImage.TextureAspectRatio;
            currentPortraitImage.Size = size;
        }

        private float ParentHeight()
        {
            return ParentRectTransform().rect.height;
        }

        private float ParentWidth()
        {
            return ParentRectTransform().rect.width;
        }

        private RectTransform ParentRectTransform()
        {
            // The parent must carry a RectTransform; sizes come from its rect, while the
            // width-or-height choice uses the screen.
            return gameObject.transform.parent.GetComponent<RectTransform>();
        }
    }
}
