/*
 * Single-method contract: AddPresentation receives a list of duel executions and returns nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using ZenviRen.Protocol;
using ZenviRen.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
namespace ZenviRen.DuelScene {
    public interface IPresentationInterpreter {
        void AddPresentation(List<IExecution> executions);
    }
}
