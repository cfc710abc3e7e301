/*
 * Turns HDR off on the Camera attached to the same GameObject during Awake, and does nothing if
 * there is no Camera.
 */
using UnityEngine;

public partial class CameraConfigHelper : MonoBehaviour
{
    void Awake()
    {
        targetCamera = gameObject.GetComponent<Camera>();
        ModifyCameraConfig();
    }

    private void ModifyCameraConfig()
    {
        if (targetCamera == null)
            return;

        bool isHDREnabled = false;
        targetCamera.allowHDR = isHDREnabled;
    }
}
