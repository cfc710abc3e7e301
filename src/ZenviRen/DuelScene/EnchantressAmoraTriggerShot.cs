/*
 * Queues a start effect and a message that hands the given card transforms to the discard
 * presentation. Duration is then advanced only to CardDiscardStartTime, so the shot's length
 * covers the time up to the discard start.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using Newtonsoft.Json;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class EnchantressAmoraTriggerShot : TriggerShotBase
    {
        public EnchantressAmoraTriggerShot(TriggerPresentationData trigger, Slot from, List<Transform> cardList) : base(trigger)
        {
            var timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect() { From = from, Trigger = trigger });

            messages.Add(duration, new EnchantressAmoraTriggerMessage() { From = from, Trigger = trigger, TargetCards = cardList});

            duration += timing["CardDiscardStartTime"];


        }


    }
}
