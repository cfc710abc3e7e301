using System.Collections.Generic;
using UnityEngine;
using ZenviRen.Sound;

namespace ZenviRen.DuelScene
{
    public partial class ProjectileController
    {
        /// <summary>
        /// How long after arriving the effect goes back to the pool.
        /// </summary>
        [SerializeField] float DespawnDelay = 1f;

        /// <summary>
        /// Parts of the effect hidden once it arrives.
        /// </summary>
        [SerializeField] List<GameObject> OnArriveOff = new List<GameObject>();
    }

    partial class WebLineController
    {
        [SerializeField] public Transform Head;
        [SerializeField] public Transform Tail;
        [SerializeField] public GameObject WebHit;
        [SerializeField] public GameObject LensGlow;
        [SerializeField] public GameObject ResourceImage;
        [SerializeField] SoundTag soundTag;

        bool isRegistered;
        MusicLane musicLane;
    }
}
