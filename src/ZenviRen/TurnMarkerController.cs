/*
 * Shows whose turn it is and counts down the main-phase timer on the two turn markers. SetTurnData
 * runs for each turn: it records the side, replaces the countdown coroutine with one bound to that
 * player and turn, and updates the markers. StartTurnTimerMessage then sets the deadline and
 * starts that coroutine. At the deadline, the coroutine asks for an end-phase action if the same
 * local main phase is still running. It also records that the turn ended by timeout, which the
 * next turn-begin passes when it closes the old marker.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Melvezo;
using SELRINOR.Network;

namespace ZenviRen
{
    public partial class TurnMarkerController : Module
    {
        public Dictionary<string, Material> CountDownMatrials { get; private set; }

        /// <summary>
        /// At or below this many seconds, the marker switches to the "LessThanSeconds" format and
        /// plays alert effects.
        /// </summary>
        private const int LESS_SECOND = 10;

        private bool isMyTurn;
        private Chore updateText;
        private DateTime mainPhaseEndTime;
        /// <summary>
        /// Recomputed from UTC on each read; it goes negative after the deadline. Before any timer
        /// message arrives, it is negative too, because the deadline still holds the default
        /// DateTime.
        /// </summary>
        public float TimeLeft { get { return (float)(mainPhaseEndTime - DateTime.UtcNow).TotalSeconds; } }

        // 타임아웃으로 턴이 넘어가는 건지, 사용자가 턴 넘김을 해서 넘어가는 건지
        private bool turnChangeByTimeout;

        public override void OnRegistered()
        {
            myTurnMarker.SetActive(false);
            oppTurnMarker.SetActive(false);
            CountDownMatrials = new Dictionary<string, Material>();
        }

        public override void OnUnregistering()
        {
            updateText.CancelIfNotOnStack();
        }

        public void SetTurnData(DuelType duelType, int turn, bool isMyTurn, PlayerNo playerNo, Phase phase)
        {
            this.isMyTurn = isMyTurn;

            // The previous countdown is cancelled before a new one is created. The new one does
            // not start here; only StartTurnTimerMessage executes it.
            updateText.CancelIfNotOnStack();
            updateText = Chore.Create(UpdateTurnTimerText(playerNo, turn));

            // The countdown has already been created, so the timer and timeout still work when
            // this duel type hides the markers.
            if (duelType.IsTurnMarkerOff())
                return;

            var isShowTurnMarker = GameSystem.IsConfigOn("HideTurnMarker") == false;
            turnMarkerPrefab.SetActive(isShowTurnMarker);
            turnText.SetStringFormatArgs(turn);
            turnText.ApplyTranslate();

            var onTurnObj = isMyTurn ? myTurnMarker : oppTurnMarker;
            var readyForTurnObj = isMyTurn ? oppTurnMarker : myTurnMarker;

            // At turn begin, the incoming side's marker gets ready, and the other side's timer
            // ends; it is told whether the previous turn timed out.
            if (phase == Phase.TurnBeginPhase)
            {
                onTurnObj.ReadyForTurn();
                readyForTurnObj.EndTimer(turnChangeByTimeout);
            }
            else
            {
                onTurnObj.SetActive(true);
            }
        }

        [Handler]
        public void OnHandle(StartTurnTimerMessage msg)
        {
            // Ignored until SetTurnData has created the countdown chore.
            if (myTurnMarker == null || oppTurnMarker == null || updateText == null)
                return;

            isMyTurn = msg.IsMyTurn;
            // Example: TurnTime 30 sets the deadline 30 seconds from now, so TimeLeft starts near
            // 30.
            mainPhaseEndTime = DateTime.UtcNow + TimeSpan.FromSeconds(msg.TurnTime);

            if (isMyTurn)
                myTurnMarker.ReadyForCountDown();
            else
                oppTurnMarker.ReadyForCountDown();

            // Reset for the new countdown; EndTurnByTimeout sets it back to true.
            turnChangeByTimeout = false;
            updateText.Execute();
        }

        [Handler]
        public void Onhandle(RestartTurnTimerMessage msg)
        {
            var duelModule = GameSystem.FindModule<DuelModule>();
            // A restart request becomes a duel action for the local player.
            duelModule.AddDuelAction(new DuelActionRestartTurnTimer(duelModule.Duel.MyPlayerNo));
        }

        private IEnumerator UpdateTurnTimerText(PlayerNo playerNo, int turn)
        {
            var lastAlertTime = -1f;

            while (TimeLeft > 0)
            {
                var onTurnObj = isMyTurn ? myTurnMarker : oppTurnMarker;

                if (TimeLeft <= LESS_SECOND)
                {
                    onTurnObj.UpdateTimer("LessThanSeconds", TimeLeft);

                    // The first alert fires on the first frame at or below 10 seconds. The next
                    // fires once TimeLeft drops below the last alert time minus one; after an
                    // alert at 9.98, the next comes below 8.98, so alerts land about once per
                    // second. PlayAlertEffect receives the seconds truncated to a whole number.
                    if (lastAlertTime < 0 || TimeLeft < lastAlertTime - 1)
                    {
                        lastAlertTime = TimeLeft;
                        onTurnObj.PlayAlertEffect((int)TimeLeft);
                    }
                }
                else
                {
                    onTurnObj.UpdateTimer("SecondsOrMore", TimeLeft);
                }

                // TimeLeft is checked once per frame.
                yield return WaitFor.Update();
            }

            // Runs when time runs out, even on the opponent's turn; EndTurnByTimeout decides
            // whether to act.
            EndTurnByTimeout(playerNo, turn);
        }

        private void EndTurnByTimeout(PlayerNo playerNo, int turn)
		{
            var duelModule = GameSystem.FindModule<DuelModule>();

            // Acts only on the local player's turn, for the player and turn this countdown was
            // created with, during the main phase. A countdown left over from an earlier turn does
            // nothing.
            if (duelModule.Duel.TurnSide == duelModule.Duel.MyPlayerNo &&
                duelModule.Duel.TurnSide == playerNo &&
                duelModule.Duel.Phase == Phase.MainPhase &&
                duelModule.Duel.Turn == turn)
            {
                var duelAction = duelModule.Duel.CreateEndPhaseAction(true);
                // PvP duels queue the end-phase action through AddDuelActionAndIgnoreOtherAction;
                // other duels use the plain queue.
                if(duelModule is PvpModule pvpModule)
                {
                    pvpModule.AddDuelActionAndIgnoreOtherAction(duelAction);
                }
                else
                {
                    duelModule.AddDuelAction(duelAction);
                }

            }

			// Set even when no action was sent, so the next turn-begin treats the turn change as a
			// timeout.
			turnChangeByTimeout = true;
		}
	}
}
