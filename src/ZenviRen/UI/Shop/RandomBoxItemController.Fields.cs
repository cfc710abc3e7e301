using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Presentation;

namespace ZenviRen.UI.Shop
{
    public partial class RandomBoxItemController
    {
        /// <summary>
        /// sin 45°: ring heights below this share of the full height are flattened.
        /// </summary>
        const float SIN_45_RAD = 0.70710678f;

        /// <summary>
        /// The card's opening timeline.
        /// </summary>
        public PlayableDirectorHelper Helper;

        /// <summary>
        /// The shard (ShardRoot, turned by ShardContainer) and the card (in CardContainer), on
        /// their own canvas; BlackImage darkens the card until it opens.
        /// </summary>
        public Canvas Canvas;
        public Transform ShardRoot;
        public Transform ShardContainer;
        public GameObject CardContainer;
        public Image BlackImage;

        private bool isRegistered;
        private RandomBoxPresentationData presData;
        private RandomBoxMainPresentation mainPresentation;
        private readonly List<Tween> tweenKeeper = new List<Tween>();
        private readonly List<GameObject> despawnList = new List<GameObject>();
        private HolderableAnimator[] holderableAnimators;
        private MeshRenderer[] cachedMeshRenderers;
        private Material meshMaterial;

        /// <summary>
        /// The card's slot on the ring, counted from the front, and its angle.
        /// </summary>
        private int position;
        private float unitAngle;
        private float currentAngle;
    }
}
