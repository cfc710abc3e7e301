/*
 * Records a duel for later replay. OnRegistered creates the ObserveData container, and
 * SetDuelParameter stores a clone of the parameters and of the user's hand, cloned against a
 * cloned deck. AddAction and AddExecution append each action, stamped with the local time, and
 * each execution. Calls made before OnRegistered would hit a null ObserveData.
 */
using System;
using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Melvezo;
using Newtonsoft.Json;

namespace ZenviRen
{
    class ObserveDataModule : Module
    {
        [JsonProperty]
        public ObserveData ObserveData;

        public ObserveDataModule()
        {
        }

        public override void OnRegistered()
        {
            ObserveData = new ObserveData();
        }

        public void SetDuelParameter(DuelParameter duelParameter, Duel duel)
        {
            ObserveData.DuelParameter = duelParameter.Clone() as DuelParameter;
            var deck = duel.UserPlayer.GetDeck().Clone();
            List<CardDesc> cardList = duel.UserPlayer.GetHand().GetCardList();
            ObserveData.Hand = duel.UserPlayer.GetHand().Clone(deck, cardList);
        }

        public void AddAction(IDuelAction action)
        {
            ObserveData.AddAction(DateTime.Now, action);
        }

        public void AddExecution(IExecution execution)
        {
            ObserveData.AddExecution(execution);
        }
    }
}
