/*
 * Sets the main texture on the first non-null shared material of this object's Renderer when
 * enabled, and later whenever ApplyMainTexture is called. Because the material is shared, other
 * renderers using it see the change too.
 */
namespace ZenviRen
{
    using UnityEngine;

    public partial class MaterialTextureSetter : MonoBehaviour
    {
        private void OnEnable()
        {
            var renderer = GetComponent<Renderer>();

            if (renderer != null)
            {
                foreach (var material in renderer.sharedMaterials)
                {
                    if (material != null)
                    {
                        // If no material is found, localMaterial keeps its previous value.
                        localMaterial = material;
                        break;
                    }
                }
            }

            ApplyMainTexture(MainTex);
        }

        public void ApplyMainTexture(Texture texture, TextureSoruce textureSource = TextureSoruce.None)
        {
            if (localMaterial == null || texture == null)
            {
                return;
            }

            // A Filter of None accepts any source; otherwise only calls tagged with the same
            // source apply.
            if ((Filter == TextureSoruce.None) || (Filter == textureSource))
            {
                localMaterial.mainTexture = texture;
            }
        }
    }
}
