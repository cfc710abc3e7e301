using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Changes the look of every graphic and renderer of an object, each through its own copy of
    /// its material.
    /// </summary>
    public class MaterialChanger
    {
        readonly List<Material> materials = new List<Material>();

        public MaterialChanger(GameObject target)
        {
            foreach (var graphic in target.GetComponentsInChildren<Graphic>(true))
            {
                graphic.material = new Material(graphic.material);
                materials.Add(graphic.material);
            }
            foreach (var renderer in target.GetComponentsInChildren<Renderer>(true))
            {
                renderer.material = new Material(renderer.material);
                materials.Add(renderer.material);
            }
        }

        /// <summary>
        /// How brightly it shines (_Shine; 1: as authored).
        /// </summary>
        public void SetShine(float shine)
        {
            foreach (var material in materials)
            {
                material.SetFloat("_Shine", shine);
            }
        }
    }

    public static class MaterialChangerExtMethod
    {
        /// <summary>
        /// Gives the object's graphics and renderers their own materials, to change through the
        /// changer.
        /// </summary>
        public static MaterialChanger ActivateMaterialChanger(this GameObject target)
        {
            return new MaterialChanger(target);
        }
    }
}
