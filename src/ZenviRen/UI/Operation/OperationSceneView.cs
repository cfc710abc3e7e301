/*
 * Fills the operation stage screen when InitStageCall arrives. Each icon is given a status from
 * its stage's clear data. The next reset time is derived and shown in local 12-hour form, and a
 * once-per-second countdown chore is restarted toward it. Other handlers open a stage's start
 * popup after a short delay and ask the server to reset the trial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenviRen.Localization;
using ZenviRen.UI.Modal;
using EvtaRel;
using DG.Tweening;
using Melvezo;
using SELRINOR.Network;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Operation
{
    partial class OperationSceneView : MVUIPartBehaviour
    {
        [SceneObject("./Text_RemainTime")] private Text remainTimeText;
        [SceneObject("./Text_ResetTime")] private Text resetTimeText;

        /// <summary>
        /// Next reset moment as a server timestamp. The countdown runs only while it lies in the
        /// future.
        /// </summary>
        SilvervineServerEngine.Timestamp resetDate;

        private Chore remainTimeChore;

        protected override void Awake()
        {
            base.Awake();

            // Created here but started only by OnInitView. OnDestroy cancels it so the countdown
            // stops with the view.
            remainTimeChore = Chore.Create(RemainTimeChore);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            remainTimeChore.Cancel();
        }

        [Handler]
        void OnInitView(OperationMessage.InitStageCall msg)
        {
            // Stays true until the first uncleared stage, so earlier stages show Complete, that
            // stage Current, and later ones Locked. Example: with stages 1 and 2 cleared and 3
            // not, icons 0 and 1 are Complete, icon 2 is Current, and the rest are Locked.
            bool isOn = true;

            OperationStageIcon[] icons = operationGroup.GetComponentsInChildren<OperationStageIcon>();
            for (int i = 0; i < icons.Length; i++)
            {
                // Icon position i maps to operation stage number i+1. Both msg.Data and
                // operationDecks are read for every icon, so they must have an entry per icon.
                int stageID = StoryModeConverter.GetStageModeIndex(StoryModeConverter.StageMode.Operation, i + 1);
                Data.OperationData operationData = msg.Data[stageID];
                Protocol.TrialOpponent opponentData = Data.DB.OperationDataManager.operationDecks[i];
                DeckInfo deckInfo = Data.DB.OperationDataManager.GetDeckInfo(opponentData.userName);

                OperationStageIcon icon = icons[i];

                if (!isOn)
                {
                    icon.Init(OperationStageIcon.IconStatus.Locked, opponentData.level, deckInfo, stageID, opponentData.userName, i);
                }
                else
                {
                    if (operationData.ClearData.IsCleared())
                    {
                        icon.Init(OperationStageIcon.IconStatus.Complete, opponentData.level, deckInfo, stageID, opponentData.userName, i);
                    }
                    else
                    {
                        icon.Init(OperationStageIcon.IconStatus.Currtent, opponentData.level, deckInfo, stageID, opponentData.userName, i);
                        isOn = false;
                    }
                }
            }

            // The reset date is converted with the account's timezone offset and then moved one
            // day later.
            resetDate = (msg.ResetDate.ToTimestamp(GameSystem.FindModule<ServerDataModule>().User.Account.TryRead().timezoneOffset) + TimeSpan.FromDays(1));

            DateTime parsedResetTime = TimeZone.CurrentTimeZone.ToLocalTime(resetDate.ToDateTime(SilvervineServerEngine.Timezone.UTC));

            string suffix = "AM";
            int hour = parsedResetTime.Hour;
            int minute = parsedResetTime.Minute;

            // 12-hour form: 15:05 shows "PM 03:05", 12:30 shows "PM 12:30", and 09:00 shows "AM
            // 09:00".
            if (parsedResetTime.Hour >= 12)
            {
                suffix = "PM";
                if (hour > 12)
                    hour -= 12;
            }

            FontManager.CheckDefaultFont(resetTimeText).text = $"{suffix} {hour:00}:{minute:00}";

            // Cancelling before Execute makes a repeated init restart a single countdown against
            // the new resetDate.
            remainTimeChore.Cancel();
            remainTimeChore.Execute();

            if (msg.IsResettable)
            {
                new OperationMessage.ResetStageCall().Dispatch();
            }
        }

        IEnumerator RemainTimeChore()
        {
            // If resetDate has already passed, the loop never runs and the remaining-time text
            // keeps its previous value.
            var nowTimestamp = SilvervineServerEngine.Timestamp.FromDateTime(DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC);

            while (resetDate > nowTimestamp)
            {
                nowTimestamp = SilvervineServerEngine.Timestamp.FromDateTime(DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC);

                TimeSpan remains = resetDate - nowTimestamp;
                // Drops fractional seconds, so 3 h 5 min 7.8 s displays as 03:05:07.
                remains = TimeSpan.FromSeconds(Math.Floor(remains.TotalSeconds));

                FontManager.CheckDefaultFont(remainTimeText).text = remains.ToString();

                yield return WaitFor.Seconds(1f);
            }

        }

        [Handler]
        IEnumerator OnShowPopup(OperationMessage.ShowOperationAddIcon msg)
        {
            yield return WaitFor.Seconds(1f);

            var operationData = Data.DB.OperationDataManager.GetOperationDataByID(msg.StageID);

            // After the one-second wait, the popup opens only when the stage number is no greater
            // than the number of children under operationGroup.
            if(operationData.Number <= operationGroup.transform.childCount)
            {
                var mode = new ModalModule.OpenOperationStartMessage();
                mode.StageID = msg.StageID;
                mode.IsPresentationOn = false;

                mode.Dispatch();
            }
        }

        [Handler]
        void OnResetStage(OperationMessage.ResetStageButtonCall msg)
        {
            var network = GameSystem.FindModule<SELRINOR.Network.RPCModule>();

            // Calls the Testing RPC to force a trial reset. Success does nothing here and failure
            // only logs the server's message.
            network.Testing.ForceResetTrialAsync(
                (result) => { }, // Success
                (result) => { Trace.Error("ForceResetTrialAsync is Failed: " + result.msg); } // Error
            );
        }
    }
}
