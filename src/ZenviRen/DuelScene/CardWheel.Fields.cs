/*
 * Declares a card wheel's state: inspector settings for slot count, slot gap, spin speed and
 * direction, its owner, its pivots, slot views and queued cards, and the spin and stop progress.
 */
using System;
using System.Collections.Generic;
using EvtaRel;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class CardWheel
    {
        /// <summary>
        /// These defaults apply unless the inspector overrides them.
        /// </summary>
        [SerializeField] int slotCount = 7;
        [SerializeField] float slotGap = 20f;
        [SerializeField] float spinSpeed = 250f;
        [SerializeField] bool isLeftSpin;

        PlayerNo playerNo;
        bool isMyWheel;

        RectTransform cardSlotRect;
        RectTransform cardSlotPivot;
        RectTransform centerPivot;

        readonly List<CardWheelSlot> cardWheelSlots = new List<CardWheelSlot>();
        /// <summary>
        /// The cards on the wheel, in the order they come round.
        /// </summary>
        readonly List<CardSlotInfo> insertedCardInfos = new List<CardSlotInfo>();
        int nextSwitchCardIndex;

        bool isSpinning;
        float currentSpeed;

        bool isReadyForStop;
        bool isStopping;
        string stopCardName;
        int stoppingIndex;
        Action onStopWheel;
    }
}
