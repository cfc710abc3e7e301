namespace ZenviRen
{
    using UnityEngine;

    public partial class MaterialTextureSetter
    {
        /// <summary>
        /// Where a texture handed to the setter comes from; the setter takes only those of its
        /// Filter, or any when Filter is None.
        /// </summary>
        public enum TextureSoruce
        {
            None,
            LeaderImage,
        }

        [SerializeField] Texture MainTex;
        [SerializeField] TextureSoruce Filter;

        Material localMaterial;
    }
}
