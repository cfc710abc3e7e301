using UnityEngine;

public partial class ResolutionAdjuster
{
    /// <summary>
    /// The rect this one is scaled to fit inside.
    /// </summary>
    public RectTransform RootRect;
}
