using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// LayerMask helpers. The int overloads treat each value as a bit mask, not as a layer index.
/// </summary>
public static class LayerMaskExtMethod
{
    /// <summary>
    /// LayerMask를 반전시킨다.
    /// </summary>
    /// <param name="original">기존 LayerMask</param>
    /// <returns>레이어 마스크가 반전된 결과</returns>
    public static LayerMask Inverse(this LayerMask original) => ~original;

    /// <summary>
    /// 원하는 layer name을 LayerMask에 포함시킨다.
    /// </summary>
    /// <param name="layerMask">대상 layerMask</param>
    /// <param name="layerNames">added layerNames</param>
    /// <returns>추가된 layer mask</returns>
    public static LayerMask Add(this LayerMask layerMask, params string[] layerNames)
    {
        if (layerNames == null)
            return layerMask;

        // The int from GetMask goes to the int overload as one mask value.
        return layerMask.Add(LayerMask.GetMask(layerNames));
    }

    /// <summary>
    /// 원하는 layer value를 LayerMask에 포함시킨다.
    /// </summary>
    /// <param name="layerMask">대상 layerMask</param>
    /// <param name="layers">added layerValues</param>
    /// <returns>추가된 layer mask</returns>
    public static LayerMask Add(this LayerMask layerMask, params int[] layers)
    {
        if (layers == null)
            return layerMask;

        // Example: Add(8) adds bit value 8, which is layer 3, not layer 8.
        return layerMask | LayerMaskEx.GetMask(layers);
    }

    /// <summary>
    /// 원하는 layer name을 LayerMask에서 제외시킨다.
    /// </summary>
    /// <param name="layerMask">대상 layerMask</param>
    /// <param name="layerNames">removing layerNames</param>
    /// <returns>제외된 layer mask</returns>
    public static LayerMask Remove(this LayerMask layerMask, params string[] layerNames)
    {
        if (layerNames == null)
            return layerMask;

        return layerMask.Remove(LayerMask.GetMask(layerNames));
    }

    /// <summary>
    /// 원하는 layer value를 LayerMask에서 제외시킨다.
    /// </summary>
    /// <param name="layerMask">대상 layerMask</param>
    /// <param name="layers">removing layerValue</param>
    /// <returns>제외된 layer mask</returns>
    public static LayerMask Remove(this LayerMask layerMask, params int[] layers)
    {
        if (layers == null)
            return layerMask;

        var invertMask = layerMask.Inverse();
        // Equals layerMask & ~mask. Example: 0b1011 minus 0b0010 gives 0b1001.
        return ~(invertMask | LayerMaskEx.GetMask(layers));
    }

    /// <summary>
    /// LayerMask 클래스를 통해 포함된 전체 레이어 이름들을 배열로 받아온다.
    /// </summary>
    /// <param name="original">기존 LayerMask</param>
    /// <returns>레이어 이름들 (null, empty는 제외)</returns>
    public static string[] GetLayerNames(this LayerMask original)
    {
        List<string> layerNames = new List<string>();

        // Checks all 32 bits. At i = 31, 1 << 31 is negative, but the equality test still holds.
        for (int i = 0; i < 32; i++)
        {
            var ilm = 1 << i;

            if ((original & ilm) == ilm)
            {
                var convertedLayerName = LayerMask.LayerToName(i);

                // Set bits whose layer has no name are left out.
                if (string.IsNullOrEmpty(convertedLayerName) == false)
                    layerNames.Add(convertedLayerName);
            }
        }

        return layerNames.ToArray();
    }
}
