using UnityEngine.UI;

namespace ZenviRen.UI
{
    /// <summary>
    /// A plain scroll rect for content laid out by its own layout group (the shop's list of
    /// groups).
    /// </summary>
    public class MVScrollRect_V2 : ScrollRect
    {
    }
}
