using ZenviRen.AssetBundle;
using UnityEngine;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    public partial class SwappableIllustPortrait
    {
        /// <summary>
        /// The material the images take when none is set here, and the texture height the offsets
        /// were authored for.
        /// </summary>
        readonly string defaultPortraitImageMaterialPath;
        readonly Vector2 baseTextureSize;

        public Material ImageMaterial;

        /// <summary>
        /// Each card's placement in the frame, and the scale over all of them.
        /// </summary>
        public CardOffsetSetter CardOffsetSetter = new CardOffsetSetter();
        public float Scale = 1f;
    }
}
