/*
 * Illustration layer of the swappable portrait. It sets a default fade-material path and a
 * 1024x1024 reference size, and gives both image slots a material on enable. After each swap it
 * places the current image using per-card offset data scaled by Scale.
 */
using UnityEngine;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    public partial class SwappableIllustPortrait : SwappablePortrait
    {
        public SwappableIllustPortrait()
        {
            // Set in the constructor, so the defaults exist before Unity calls OnEnable.
            defaultPortraitImageMaterialPath = "Materials/UI_ScreenedDownwardFade";
            baseTextureSize = new Vector2(1024f, 1024f);
        }

        void OnEnable()
        {
            base.OnEnable();
            // A material assigned to ImageMaterial takes precedence over the bundle lookup.
            if (ImageMaterial != null)
            {
                currentPortraitImage.Material = ImageMaterial;
                prevPortraitImage.Material = ImageMaterial;
            }
            else
            {
                Material mat;
                try
                {
                    mat = IxmeZa.BundleResources.Load<Material>(defaultPortraitImageMaterialPath);
                }
                catch
                {
                    // A failed load leaves the slots' material unchanged and ends OnEnable
                    // silently.
                    return;
                }
                if (mat != null)
                {
                    currentPortraitImage.Material = mat;
                    prevPortraitImage.Material = mat;
                }
            }
        }

        protected override void ReposeCurrentImage()
        {
            float num = 1f;
            if (currentPortraitImage.Sprite != null)
            {
                // Normalizes to the 1024 reference height; for example, a 2048-pixel-tall texture
                // gives 0.5, so it is drawn at the same size as a 1024 one.
                num = baseTextureSize.y / (float)currentPortraitImage.Sprite.texture.height;
            }
            var transform = this.CardOffsetSetter.GetOffsetDataByCardAssetBundleName(currentPortraitImage.CardAssetBundleName).Transform;
            // The card's offset is scaled by Scale and negated.
            Vector2 vector = transform.Offset * Scale * -1f;
            float num2 = transform.Scale * Scale * num;
            // The card's rotation is applied negated about the Z axis.
            Quaternion rotation = Quaternion.Euler(0f, 0f, -transform.Rotation);
            // Reverse mirrors the image horizontally through a negative X scale.
            Vector2 scale = new Vector2(transform.Reverse ? (-num2) : num2, num2);
            currentPortraitImage.Rotation = rotation;
            currentPortraitImage.ResizeWith(vector, scale);
        }
    }
}
