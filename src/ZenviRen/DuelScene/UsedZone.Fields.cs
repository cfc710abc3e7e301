/*
 * Inspector settings and run-time state of the used zone pile. They cover the card back object,
 * its scale, stacking offset and start height, and the durations, delays and eases of the drop,
 * removal, move, scale, rotation and flip tweens. They also hold the owning player, the duel
 * module and the list of cards on the pile.
 */
using System.Collections.Generic;
using DG.Tweening;
using EvtaRel;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class UsedZone
    {
        /// <summary>
        /// The card back put on the pile.
        /// </summary>
        [SerializeField] GameObject cardSprite;
        [SerializeField] float scale = 1f;
        [SerializeField] float offset = 0.02f;
        [SerializeField] float startHeight = 1f;

        [SerializeField] float dropTweenDuration = 0.3f;
        [SerializeField] Ease dropEase = Ease.OutQuad;
        [SerializeField] float removeTweenDuration = 0.3f;
        [SerializeField] Ease removeEase = Ease.OutQuad;

        /// <summary>
        /// The move's duration and delay are Vector3s: one value per axis, paired with moveEaseX,
        /// moveEaseY and moveEaseZ.
        /// </summary>
        [SerializeField] Vector3 moveTweenDuration = new Vector3(0.4f, 0.4f, 0.4f);
        [SerializeField] Vector3 moveTweenDelay = Vector3.zero;
        [SerializeField] Ease moveEaseX = Ease.OutQuad;
        [SerializeField] Ease moveEaseY = Ease.OutQuad;
        [SerializeField] Ease moveEaseZ = Ease.OutQuad;
        [SerializeField] float scaleDuration = 0.4f;
        [SerializeField] float scaleDelay;
        [SerializeField] Ease scaleEase = Ease.OutQuad;
        [SerializeField] float rotationTweenDuration = 0.4f;
        [SerializeField] float rotationDelay;
        [SerializeField] Ease rotationEase = Ease.OutQuad;
        [SerializeField] float flipDuration = 0.3f;
        [SerializeField] float flipDelay;
        [SerializeField] Ease flipEase = Ease.OutQuad;

        PlayerNo player;
        DuelModule duelModule;
        List<UsedZoneHolder> cardGOList = new List<UsedZoneHolder>();
    }
}
