/*
 * Supplies empty and all-bits layer masks and ORs the given integers together into one mask,
 * skipping every -1 entry.
 */
using UnityEngine;

public static class LayerMaskEx
{
    public static LayerMask Nothing => (LayerMask)0;
    public static LayerMask Everything => (LayerMask)(-1);

    public static int GetMask(params int[] layerNumbers)
    {
        LayerMask mask = Nothing;

        foreach (var layer in layerNumbers)
        {
            if (layer != -1)
                mask |= layer;
        }

        return mask;
    }
}
