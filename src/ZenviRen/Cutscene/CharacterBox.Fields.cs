using UnityEngine;

namespace ZenviRen.Cutscene
{
    public partial class CharacterBox
    {
        /// <summary>
        /// Where an effect inside the box is parented: the box's mask (not scaled or moved with
        /// the figure) or the figure itself.
        /// </summary>
        public enum EffectParent
        {
            Mask,
            Figure,
        }
    }
}
