using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using EvtaRel;
using EvtaRel.Duel.Execution;
using EvtaRel.Data;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Action;
using UnityEngine;
using EvtaRel.Duel;

namespace EvtaRel {
    /// <summary>
    /// Newtonsoft stores this by name in JSON, so reordering keeps saved data but renaming breaks
    /// it. The default in code is Player1, not Neutral or Unoccupied.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]//ToString을 Enum마다 오버라이드 안해도돼서 편함
    public enum PlayerNo {
        Player1,
        Player2,
        Neutral,
        Unoccupied,
        /// <summary>
        /// No side at all, as before any turn.
        /// </summary>
        None,
    }

    /// <summary>
    /// Invalid is 0, so an unset Phase reads as Invalid. JSON holds the name.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Phase {
        Invalid,
        TurnBeginPhase,
        EveryTurnTriggerPhase,
        MainPhase,
        LeaderAutoAttackPhase,
        BattleLineAttackPhase,
        DrawPhase,
        TurnEndPhase,
        SlotBeginPhase,
        SlotSpinningPhase,
        SlotActionCardPhase,
        SlotMainPhase,
    }

    /// <summary>
    /// Slot1 is 0, so (int)SlotEnum.Slot5 is 4 and Slot12 is 11. JSON still writes names such as
    /// "Slot5".
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SlotEnum {
        Slot1,
        Slot2,
        Slot3,
        Slot4,
        Slot5,
        Slot6,
        Slot7,
        Slot8,
        Slot9,
        Slot10,
        Slot11,
        Slot12,
    }

    /// <summary>
    /// Turn side, phase, winner and turn count are exposed only through getters.
    /// </summary>
    public interface IDuel {
        PlayerNo TurnSide { get; }
        Phase Phase { get; }
        bool IsDuelEnd { get; }

        /// <summary> 듀얼의 승자 </summary>
        PlayerNo Winner { get; }

        /// <summary> 현재 횟수 </summary>
        int Turn { get; }

        /// <summary> 다음 페이즈 가져오기 </summary>
        Phase GetNextPhase();

        /// <summary> 유저의 Action을 실행함 </summary>
        List<DuelExecutionItem> ExecuteAction(string actionName, string actionData);

        /// <summary> 턴 종료시 가져옴 </summary>
        IDuelAction CreateEndPhaseAction(bool byTimeout);

        /// <summary> 게임포기시 가져옴. </summary>
        IDuelAction CreateConcedeDuelAction(PlayerNo playerNo);

        /// <summary> 듀얼액션 실행 </summary>
        List<DuelExecutionItem> ExecuteAction(IDuelAction action);

        /// <summary> 패배해도 보상을 받을 수 있는지 확인 </summary>
        bool AbleToGetLoseReward(PlayerNo playerNo);

        /// <summary> 강제로 패배처리 </summary>
        List<DuelExecutionItem> ForceLose(PlayerNo loserPlayerNo);

        /// <summary> 타임아웃 횟수 </summary>
        int GetTimeoutCount(PlayerNo playerNo);

        /// <summary> 자동으로 다음 페이즈로 넘어가는 페이즈인지 </summary>
        bool IsAutoStartPhase(Phase phase);

        /// <summary> 듀얼의 특정 Phase 이후의 Phase 가져오기. </summary>
        Phase GetNextPhase(Phase phase);

        /// <summary> 듀얼 종료 보고서 가져오기 </summary>
        DuelFinishRecord CreateFinishRecord(PlayerNo playerNo);

        /// <summary> 시리얼라이즈 </summary>
        string Serialize();
    }

    /// <summary>
    /// One overload builds a duel from decks, levels and a seed. The other builds it from a
    /// serialized string.
    /// </summary>
    public interface IDuelGenerator {
        /// <summary> 내가 주도하는 게임</summary>
        IDuel Generate(DuelType duelType, int level1, int level2, DeckInfo deck1, DeckInfo deck2, int randomSeed, bool useDevDuelOptions, ChallengeDuelOptions arenaDuelOptions, bool useDebugDuelOptions);
        /// <summary> 내가 종속되는 게임</summary>
        IDuel Generate(string serializedDuel, bool useDevDuelOptions, bool useLightPVPOptions);
    }
}
