using EvtaRel.Data;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using System;

namespace EvtaRel.Duel.AI {
    /// <summary>
    /// Default is 0 and Smart, the last member, is 15.
    /// </summary>
    public enum AIMode {
        Default,
        Campaign,
        Comics,
        Arena,
        Challenge,
        SpecialOps,
        AIPractice,
        TurnSkip,
        Disable, //AI를 사용하지 않고 랜덤한 Action Execute
        OnlyMove,
        DirectAttack,
        Infinity,//무한 대전
        Infinity_NoRecruit,
        AutoDuel,
        RandomPractice,
        Smart,
    }
}
