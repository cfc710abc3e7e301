using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class DuelSceneMainCamera
    {
        /// <summary>
        /// The camera's pose around its target, as set in the scene.
        /// </summary>
        [SerializeField] private Vector3 _target;
        [SerializeField] private float _distance = 10.0f;
        [SerializeField] private float _azimuth;
        [SerializeField] private float _elevation = 45.0f;
        [SerializeField] private float _tilt;
        [SerializeField] private float _fov = 60.0f;
        [SerializeField] private bool syncFovInChildrenCamera;

        /// <summary>
        /// The pose that the init button puts back.
        /// </summary>
        [SerializeField] private Vector3 initTarget;
        [SerializeField] private float initDistance = 10.0f;
        [SerializeField] private float initAzimuth;
        [SerializeField] private float initElevation = 45.0f;
        [SerializeField] private float initTilt;
        [SerializeField] private float initFOV = 60.0f;

        private Camera cameraComponent;
        private Camera[] childrenCameras;
    }
}
