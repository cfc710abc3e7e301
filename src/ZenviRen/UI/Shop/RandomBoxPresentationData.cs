using System;
using DG.Tweening;

namespace ZenviRen.UI.Shop
{
    /// <summary>
    /// The random box presentation's tuning: how the cards move around their ring (radius and
    /// height in canvas units, seconds), how cards and shards float, which shard the cards come
    /// in, and how far a drag turns the ring.
    /// </summary>
    [Serializable]
    public class RandomBoxPresentationData
    {
        public float CardMoveDuration = 0.4f;
        public Ease CardMoveEase = Ease.OutCubic;
        public float CardMoveRadius = 600f;
        public float CardMoveHeight = 120f;

        public float ShardFloatingPeriod = 1.5f;
        public float ShardFloatingX = 6f;
        public float ShardFloatingY = 12f;
        public Ease ShardFloatingEase = Ease.InOutSine;

        public float CardFloatingPeriod = 2f;
        public float CardFloatingX = 4f;
        public float CardFloatingY = 8f;
        public Ease CardFloatingEase = Ease.InOutSine;

        /// <summary>
        /// The suffix of the shard prefabs ("Fx_RandomBox_Shard_R01_" + ShardType).
        /// </summary>
        public string ShardType = "A";

        /// <summary>
        /// Canvas units of drag that turn the ring by one card.
        /// </summary>
        public float DragDistancePerCard = 540f;
    }
}
