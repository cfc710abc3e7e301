using System.Collections;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Plays the sides that the AI plays: when the main phase of a side is shown, a brain of the
    /// side's AI mode chooses an action and the duel module adds it, again and again until the
    /// side's main phase is over. A side whose mode chooses nothing (Disable) is left to its
    /// player.
    /// </summary>
    public class AIModule : Module
    {
        private Chore thinking;

        public override void OnUnregistering()
        {
            this.thinking.SafeCancel();
            this.thinking = null;
        }

        [Handler]
        private void OnHandle(SetPhaseMessage msg)
        {
            if (msg.PhaseToSet != Phase.MainPhase)
            {
                return;
            }

            this.thinking.SafeCancel();
            this.thinking = Chore.Execute(this.PlayMainPhase(msg.Player));
        }

        private IEnumerator PlayMainPhase(PlayerNo playerNo)
        {
            var duelModule = GameSystem.FindModule<DuelModule>();
            var duel = duelModule.Duel;
            // The mode is read on each think, so a mode set during the duel (SetAIScript) counts
            // from the next action on.
            while (!duel.IsDuelEnd && duel.Phase == Phase.MainPhase && duel.TurnSide == playerNo)
            {
                var brain = new AIBrain(duel, playerNo, duel.GetAIPlayer(playerNo));
                yield return brain.Think();

                if (brain.SelectedAction == null)
                {
                    yield break;
                }

                // A duel the server runs (ServerPveModule) takes the action in once the room's
                // executions are back: the next think waits for them.
                var applied = duelModule is ServerPveModule ? WaitFor.Message<PvpModule.OnNewExecuitionDone>() : null;
                duelModule.AddDuelAction(brain.SelectedAction);
                if (applied != null)
                {
                    yield return applied;
                }
            }
        }
    }
}
