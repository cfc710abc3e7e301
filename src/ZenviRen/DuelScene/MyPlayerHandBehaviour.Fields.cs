using System.Collections.Generic;
using EvtaRel;
using Melvezo;
using UnityEngine;
using ZenviRen.Sound;

namespace ZenviRen.DuelScene
{
    partial class MyPlayerHandBehaviour
    {
        /// <summary>
        /// A draw waiting its turn in the queue.
        /// </summary>
        struct DrawParameter
        {
            public CardDesc CardDesc;
            public int LibraryCount;
            public int Index;
            public HandCard AddedCard;
            public DrawSound Sound;
        }

        /// <summary>
        /// Where cards leaving the hand wait for their removal, out of the hand's count.
        /// </summary>
        [SerializeField] Transform removeRoot;

        [SceneObject("Front Layers")] Canvas frontLayersCanvas;
        [SceneObject("GameCamera")] Camera gameCamera;

        MyPlayerHandModule module;
        HandCardPool cardPool;
        DetailCardDragHandler handler;
        RectTransform handDrawRoot;

        List<HandCardBehaviour> cards;
        Queue<DrawParameter> drawCardQueue;
        float drawDelay;
        Dictionary<int, Vector2> releasedPositionCache;

        ParticleSystem cardInReadyEffect;
        CanvasGroup cardInReadyCanvasGroup;

        bool isWatchVisualized;
        bool isHide;
        bool isDiscardingSomething;
    }
}
