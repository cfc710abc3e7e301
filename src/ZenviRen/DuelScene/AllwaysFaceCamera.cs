using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Keeps the object facing the main camera, as billboards do.
    /// </summary>
    public class AllwaysFaceCamera : MonoBehaviour
    {
        void LateUpdate()
        {
            var cam = Camera.main;
            if (cam == null)
            {
                return;
            }

            transform.LookAt(transform.position + cam.transform.forward, cam.transform.up);
        }
    }
}
