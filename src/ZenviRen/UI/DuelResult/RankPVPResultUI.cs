/*
 * Shows a ranked PVP result: a row of trophy slots, a win streak marker, and the shared PVPInfoUI
 * panel. It is driven by an Initialize message. The handler shows the panel, sizes and fills the
 * trophy row from the target tier and score, then forwards the match details to PVPInfoUI.
 */
using System;
using System.Collections.Generic;
using Melvezo;
using ZenviRen;
using ZenviRen.UI.StateSelector;
using ZenviRen.UI.DeulResult;
using EvtaRel;
using ZenviRen.Data;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DuelResult
{
    public partial class RankPVPResultUI : MVUIPartBehaviour
    {
        /// <summary>
        /// Message that opens this panel; ToTier must not be null because the handler reads its
        /// Trophy count.
        /// </summary>
        public class Initialize : MessageBase
        {
            public PVPTierData ToTier = null;
            public int ToScore = 0;
            public bool IsWinStreak = false;
            public string MyName = null;
            public string OpponentName = null;
            public DeckInfo OpponentDeckInfo = null;
            public TimeSpan PlayTime;
        }

        //---- Member Scene Objects ---- //
        [SceneObject("./RecordGroup")]
        private Transform recordGroup = null;
        
        [SceneObject("./PVPInfoUI")]
        private PVPInfoUI pvpInfoUI = null;

        private List<StateSelector_V3> recordList;

        //---- Members ---- //
        protected override void Awake()
        {
            base.Awake();

            // GetComponentsInChildren returns the selectors in hierarchy order; they are collected
            // once and reused on every result.
            recordList = new List<StateSelector_V3>(recordGroup.GetComponentsInChildren<StateSelector_V3>());
            // Reversed so index 0 is the last selector in hierarchy order, so the slots fill from
            // that end.
            recordList.Reverse();

            gameObject.SetActive(false);
        }

        [Handler]
        void Handler(Initialize msg)
        {
            gameObject.SetActive(true);

            // Slots at or beyond ToTier.Trophy are hidden. Of the visible slots, the first ToScore
            // are Active, e.g. Trophy 3 and ToScore 1 gives Active, Deactive, Deactive, with the
            // rest hidden.
            for (int i = 0; i < recordList.Count; i++)
            {
                if (i < msg.ToTier.Trophy)
                {
                    recordList[i].SetActive(true);
                    recordList[i].Set($"{(i < msg.ToScore? "Active" : "Deactive")}");
                }
                else
                {
                    recordList[i].SetActive(false);
                }
            }

            // The streak marker appears only when the message flags a win streak.
            winningStreak.SetActive(msg.IsWinStreak);

            pvpInfoUI.Initialize(msg.PlayTime, msg.MyName, msg.OpponentName, msg.OpponentDeckInfo);
        }
    }
}
