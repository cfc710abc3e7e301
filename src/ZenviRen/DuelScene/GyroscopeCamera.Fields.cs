using System;
using UnityEngine;
using static ZenviRen.GyroModule;

namespace ZenviRen.DuelScene
{
    partial class GyroscopeCamera
    {
        /// <summary>
        /// What moves with the camera: the backgrounds behind the board and the opponent's leader.
        /// </summary>
        [SerializeField] Transform bgTransform;
        [SerializeField] Transform layeredBgTransform;
        [SerializeField] Transform opponentLeaderTransform;

        Transform tr;
        bool hold;

        GyroQuery gyroQuery = new GyroQuery();
        DampFunctionQuery dampQuery = new DampFunctionQuery();
        Func<float, Quaternion, Quaternion> dampFunc;

        Quaternion rotation;
        Quaternion originalRotation;
        Vector3 originalPosition;
        Vector3 originalOpponentPosition;
        float camLookAtDistance;

        // The gyroscope settings of the duel camera, read from the presentation data.
        float speed;
        float max;
        float hardMax;
        float ratio;
        float overReturnSpd;
        float returnSpd;
        float backgroundRatio;
        float oppOffsetRatio;
    }
}
