using System.Collections.Generic;
using UnityEngine;
using ZenviRen.Protocol;
using ZenviRen.Data;
using ZenviRen.Roguelike;
using EvtaRel.Character.Entity;
using EvtaRel.Character.Ability;
using EvtaRel.Duel.Player;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
namespace ZenviRen.DuelScene {
    public interface IPresentationInterpreter {
        /// <summary>
        /// Takes a whole batch of executions as an ordered list in one call.
        /// </summary>
        void AddPresentation(List<IExecution> executions);
    }
}
