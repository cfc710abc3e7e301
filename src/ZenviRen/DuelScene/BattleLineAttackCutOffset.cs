using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Where a character sits in its cut of the group cut-in: its local position and scale, and
    /// whether it is moved further out on screens taller than the base screen.
    /// </summary>
    public class BattleLineAttackCutOffset
    {
        public Vector3 Position = Vector3.zero;
        public Vector3 Scale = Vector3.one;
        public bool IsResolutionHeightAdaptive;
    }
}
