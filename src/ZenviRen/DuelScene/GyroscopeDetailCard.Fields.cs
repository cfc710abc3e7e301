using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    partial class GyroscopeDetailCard
    {
        public partial class Open
        {
            /// <summary>
            /// The detail card's sprite root, holding the background, the character and the effects.
            /// </summary>
            public GameObject CardSprite;
        }

        bool isOpen;
        Quaternion rotation;
        Func<float, Quaternion, Quaternion> dampFunc;

        // The gyroscope settings of the detail card, read from the presentation data.
        float speed;
        float max;
        float hardMax;
        float overReturnSpd;
        float returnSpd;
        float characterRatio;
        float backgroundRatio;
        float characterRotationRatio;
        float xyRatio;

        GameObject cardSprite;
        RemapImage background;
        MaskedImage character;
        List<MaskedImage> fxList;
        List<CardViewFx> fxDataList;
        Vector2 backgroundOffset;
        Vector2 characterOffset;
        List<Vector2> fxOffsets;
    }
}
