/*
 * Maps each CharacterBoxPlacement to a normalized corner, used as both anchor and pivot.
 */
using UnityEngine;

namespace ZenviRen.Cutscene
{
    public static class CharacterBoxPlacementExt
    {
        public static Vector2 Pivot( this CharacterBoxPlacement placement ){
            // The enum's integer value indexes pivots: 0 is top-left, 1 top-right, 2 bottom-left,
            // 3 bottom-right; any other value throws IndexOutOfRangeException.
            return pivots[ (int) placement ];
        }
        public static Vector2 [] pivots = {
            new Vector2(0,1),
            new Vector2(1,1),
            new Vector2(0,0),
            new Vector2(1,0)
            };
    }
}
