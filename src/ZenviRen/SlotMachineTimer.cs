/*
 * Runs a countdown for the slot machine spin phase. StartSlotTimerMessage sets the end time and
 * starts a coroutine that updates myTurnMarker each frame with the seconds left. When time runs
 * out, it calls the message's stop action and ends the timer.
 */
using Melvezo;
using ZenviRen.Presentation;
using ZenviRen.UI.Modal;
using EvtaRel;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZenviRen
{
    partial class SlotMachineTimer : Module
    {
        #region timer
        DateTime        spinningPhaseEndTime;
        Chore           updateTimer;

        /// <summary>
        /// Seconds until the end time. For example, an end time 10.5 s ahead gives 10.5; this goes
        /// negative once the time has passed.
        /// </summary>
        public float    TimeLeft => (float)(spinningPhaseEndTime - DateTime.UtcNow).TotalSeconds;
        #endregion

        public static readonly int PickWaitTime = 3;
        public static readonly int ActionCardWaitTime = 3;
        
        public override void OnRegistered()
        {
            myTurnMarker.Passive.SetActive(false);
        }

        public void StopTurnTimer()
        {
            updateTimer.CancelIfNotOnStack();
            myTurnMarker.EndTimer(false);
        }

        IEnumerator UpdateTurnTimerText(PlayerNo playerNo, Action stopAction)
        {
            while (TimeLeft > 0)
            {
                myTurnMarker.UpdateTimer("SecondsOrMore", TimeLeft);
                yield return WaitFor.Update();
            }

            // The caller's stop action runs before the marker timer ends.
            stopAction();
            StopTurnTimer();
        }

        [Handler]
        public void OnHandle(StartSlotTimerMessage msg)
        {
            if (msg.ShowTimer)
            {
                myTurnMarker.ReadyForCountDown();
            }
            // Any running countdown is cancelled before being replaced, so only one coroutine
            // updates the marker.
            updateTimer.CancelIfNotOnStack();
            spinningPhaseEndTime = msg.EndTime;
            updateTimer = Chore.Create(UpdateTurnTimerText(msg.Player, msg.StopAction));
            updateTimer.Execute();
        }
    }
}
