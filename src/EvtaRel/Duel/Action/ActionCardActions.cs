using System;
using System.Collections.Generic;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using EvtaRel;
using EvtaRel.Duel.AI;

namespace EvtaRel.Duel.Action {
    /// <summary>
    /// Lets the AI tell, through IsSameAction, whether two candidate actions are the same.
    /// </summary>
    public interface IDuelAIUsableAction {
        bool IsSameAction(IDuelAIUsableAction action);
    }
    public interface IDuelAction {
        [JsonProperty]
        PlayerNo playerNo { get; }
        List<IExecution> Process(Duel duel);
        bool Validate(Duel duel);
    }

    /// <summary>
    /// Enemy is 0, so an unset filter reads as Enemy.
    /// </summary>
    public enum PlayerFilter {
        Enemy,
        Ally,
        All,
    }

    /// <summary>
    /// BestAIScore is 0 and the default. The other members select by stat or at random.
    /// </summary>
    public enum TargetFilter {
        BestAIScore,
        LowestHp,
        HighestHp,
        LowestAttack,
        HighestAttack,
        Random,
    }
}
