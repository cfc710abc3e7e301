/*
 * Holds the data for one world map element: its transform, stage name, optional detail object with
 * its transform, and camera offset. Layer is the nearest Canvas above the transform.
 */
using UnityEngine;

namespace ZenviRen.Worldmap
{
    public partial class WorldmapProp
    {
        public Transform Transform;
        public string StageName;
        public Transform DetailTransform;
        public Canvas Layer;
        public Vector3 CameraOffset;

        public WorldmapProp(Transform transf, string stageName, GameObject detail, Transform detailTransf)
        {
            Transform = transf;
            StageName = stageName;
            Detail = detail;
            DetailTransform = detailTransf;
            // The offset starts at zero until SetOffest replaces it.
            CameraOffset = Vector3.zero;
            Layer = transf.GetComponentInParent<Canvas>();
        }
        public void SetOffest(Vector3 offset)
        {
            CameraOffset = offset;
        }

        public bool IsDetail()
        {
            // A detail counts only when both the detail object and its transform are set.
            return Detail != null && DetailTransform != null;
        }
    }
}
