/*
 * Pairs a card's info with the state of the slot that holds it.
 */
using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class CardSlotInfo
    {
        public CardInfo Card;
        public CardSlotState SlotState;
    }
}
