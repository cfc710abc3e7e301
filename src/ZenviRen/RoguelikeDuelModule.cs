/*
 * Runs a roguelike duel with the run's carried-over leader HP. StartDuel seeds the leader HP from
 * RoguelikeUserStatus, starts the duel and applies power-ups. Finish writes the user's remaining
 * HP back, reapplies power-ups and reports success.
 */
using System;
using ZenviRen.Protocol;
using EvtaRel.Duel.Action;
using Melvezo;
using Newtonsoft.Json;
using ZenviRen.Roguelike;

namespace ZenviRen
{
    class RoguelikeDuelModule : ScenarioDuelModule
    {
        [Melvezo.Injection]
        private RoguelikeModule roguelikeModule;

        public RoguelikeDuelModule()
        {
        }

        /// <summary>
        /// Replaces the scenario StartDuel without calling it, so before-start instructions, the
        /// debug start and AddStartDuelAction are skipped.
        /// </summary>
        public override void StartDuel()
        {
            RoguelikeUserStatus status = roguelikeModule.UserStatus;

            AddDuelAction(new SetLeaderHpScript(this.Duel.MyPlayerNo, status.Hp, status.MaxHp - status.Hp));
            AddDuelAction(new DuelActionStartDuel(this.Duel.MyPlayerNo));

            status.ProcessPowerUp(this);
        }

        public override void Finish(PVPResult result, Action success, Action failed)
        {
            RoguelikeUserStatus status = roguelikeModule.UserStatus;
            status.SetHp(Duel.UserPlayer.HP);
            status.ProcessPowerUp(this);

            success();
        }
    }
}
