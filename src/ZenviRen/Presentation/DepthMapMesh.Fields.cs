using UnityEngine;

namespace ZenviRen.Presentation
{
    public partial class DepthMapMesh
    {
        /// <summary>
        /// The depth map (red channel, small: 100x100 is advised) and the image drawn on the mesh.
        /// </summary>
        [SerializeField] private Texture2D depthTexture;
        [SerializeField] private Sprite imageSprite;

        private MeshFilter meshFilter;
        private MeshRenderer meshRenderer;
        private Material cachedMaterial;
    }
}
