using UnityEngine;
using ZenviRen.CommonTools;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The colours that a resource cell lights up in.
    /// </summary>
    public enum CellColor
    {
        GREEN,
    }

    /// <summary>
    /// The resource cells of a player's board: they light up in a colour when a skill hands out
    /// resources.
    /// </summary>
    public class CharacterResourceEffect : MonoBehaviour
    {
        /// <summary>
        /// Plays the cells' light-up effect of the colour on this object.
        /// </summary>
        public GameObject PlayEffect(CellColor color)
        {
            switch (color)
            {
                case CellColor.GREEN:
                    return EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_ResourceCell_Green", transform);
                default:
                    return null;
            }
        }
    }
}
