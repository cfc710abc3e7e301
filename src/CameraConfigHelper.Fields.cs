using UnityEngine;

public partial class CameraConfigHelper
{
    /// <summary>
    /// The camera on this object, found in Awake.
    /// </summary>
    private Camera targetCamera;
}
