using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel {
    /// <summary>
    /// Written to JSON by name. Values are plain 0 to 8 without [Flags], so OR-ing two members
    /// gives another member: DisableMoveTo | DisableMoveFrom is 1 | 2 = 3, which is
    /// DisableActionCard.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SlotFlag {
        DisableRecruit,
        DisableMoveTo,
        DisableMoveFrom,
        DisableActionCard,
        LockedSlot,
        ReserveLockSlot,
        Recruited,
        DisableMoveAfterAttack,
        DisableMoveToWithoutCharacter,
    }

    /// <summary>
    /// Normal is 0, so an unset floor reads as Normal.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SlotFloorEffect {
        Normal,
        Flame,
        Ice,
    }

    /// <summary>
    /// Written to JSON by name. Values run 0 to 25 without [Flags], so several flags cannot be
    /// packed together with | without losing members.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CharacterFlag {
        ProcessMyLeaderAbility,
        CharacterAbility,
        JustEntered,
        ProcessEtb,
        Combat,
        CanNotMove,
        CanNotAttack,
        CanNotCounterAttack,
        CanNotMatch,
        CanNotTrigger,
        Immortal,
        Moved,
        BeforeIndex,
        AfterIndex,
        Unbeatable,
        BattleLineTwice,
        Armadillo,
        BattleLineAttack,
        ChargeAfterBattleLineAttack,
        JustSlotEntered,
        ExileAfterKnockOut,
        ProcessOpponentLeaderAbility,
        Poison,
        JustTransform,
        BattleLineWin,
        ProcessStandBy,
    }

    /// <summary>
    /// There is no StringEnumConverter here, unlike the enums around it. All is 0 and the default.
    /// </summary>
    public enum TargetOrder {
        All,
        Random,
        RandomAllowOverlap,
        Nearest,
        MaximumHp,
        MinimumHp,
        MaximumAttack,
        MinimumAttack,
        FarFirst,
        NearFirst,
        MinimumTarget,
    }

    /// <summary>
    /// SourceSlot is 0, so an unset base reads as SourceSlot. This enum also has no
    /// StringEnumConverter.
    /// </summary>
    public enum TargettingBase {
        SourceSlot,
        SelectedSlot,
        NeedPrevTarget,
        RecruitMarkCondition,
        NonTarget,
        MyLeader,
        OpponentLeader,
    }

    /// <summary>
    /// Values run from AllSlot 0 to PlayerHasResource 52. With no StringEnumConverter, any integer
    /// copy of a value depends on this order.
    /// </summary>
    public enum TargettingFilter {
        AllSlot, //전체 슬롯 얻기
        EmptySlot, //빈슬롯 얻기
        SelectedSlot, //선택한 슬롯 얻기
        Character, //캐릭터가 있는 슬롯 얻기
        Ally, //캐릭터가 있는 내편 슬롯 얻기
        AllySlot, //내 슬롯 얻기 ( 캐릭터 유무와 상관없음 )
        Enemy, //캐릭터가 있는 적군 슬롯 얻기
        ExceptSelf, //캐릭터가 있는 나를 제외한 슬롯 얻기
        Neighbor, //캐릭터가 있는 이웃 슬롯 얻기 ( 세로 일렬 , 가로 일열 )
        NotNeighbor, //캐릭터가 있는 이웃에 있지 않은 슬롯 얻기
        MovableCharacter, //이동 가능한 캐릭터가 있는 슬롯만 얻기
        CrossNeighbor, //캐릭터가 있는 대각선이웃 슬롯 얻기 
        Front, //캐릭터가 있는 앞방향 슬롯 얻기
        FrontLine, //캐릭터가 있는 앞줄 슬롯 얻기
        SameLine, //캐릭터가 있는 세로줄 슬롯 얻기
        SameLane, //캐릭터가 있는 가로줄 슬롯 얻기
        NotSameLane, //캐릭터가 있는 가로줄이 아닌 슬롯 얻기
        CrossAll, //캐릭터가 있는 대각선 모든 슬롯 얻기
        CrissCross, //캐릭터가 있는 대각선 좌우 슬롯 얻기
        HigherThanTargetHp, //비교 타겟보다 HP가 높은 슬롯( 안붙어 있어도 됨 )
        LowerThanTargetHp, //비교 타겟보다 HP가 낮은 슬롯( 안붙어 있어도 됨 )
        HigherThanTargetAttack, //비교 타겟보다 공격력이 높은 슬롯( 안붙어 있어도 됨 )
        LowerThanTargetAttack, //비교 타겟보다 공격력이 낮은 슬롯( 안붙어 있어도 됨 )
        WithoutBottomLine, //맨앞줄을 제외한 슬롯 얻기
        RightLane, //오른쪽 라인에 있는 슬롯 얻기
        TwoByTwo, //2x2
        ThreeByThree, //3x3
        Self, //자기자신
        RearLane, //비교 캐릭터 보다 똑같이나 뒷라인
        RearFace, //비교 캐릭터 보다 똑같이나 뒷페이스
        FrontLane, //비교 캐릭터 보다 똑같이나 앞라인
        FrontFace, //비교 캐릭터 보다 똑같이나 앞페이스
        AbleToRecruit, //소환 가능한 슬롯
        Edge, //모서리 슬롯
        ResourceSlot, //자원원천이 활성화된 슬롯
        LockedSlot, //슬롯연동 비활성화된 슬롯
        EngageCharacter, //materailCharacter가 공격 가능한 슬롯
        NotKnockOuted,//아직 쓰러지지 않은 캐릭터
        BeforeSlot,//앞쪽 슬롯
        HasSlotFlag,//플래그가 셋팅된 슬롯
        Matched, //지난번에 매치된 캐릭터
        RandomLineOrLane, //세로줄 또는 가로줄 전체
        HasRecruitCharacterInLibrary, //소환할 수 있는 캐릭터가 라이브러리에 있는지
        HasNeighborCharacter, //주변(십자)에 캐릭터가 있는 슬롯
        HasTrigger, //발동할 트리거가 있는 슬롯
        ChargedCharacter, //차지된 캐릭터
        NotChargedCharacter, //차지상태가 아닌 캐릭터
        LowerThanTargetCost, //비교 타겟보다 코스트가 낮은 슬롯( 안붙어 있어도 됨 )
        HigherThanTargetCost, //비교 타겟보다 코스트가 높은 슬롯( 안붙어 있어도 됨 )
        CharacterNotExist, //캐릭터가 없는 슬롯 
        MovableSlot, //이동 가능한 슬롯
        OutsidetheBoxFilter,
        PlayerHasResource,
    }

    /// <summary>
    /// Written to JSON by name. The blank lines between groups do not restart numbering:
    /// Player1Ready is 0 and AlreadyDropResource is 51.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DuelFlag {
        Player1Ready, //플레이어1이 입장했음
        Player2Ready, //플레이어2가 입장했음 
        DuelStarted, //듀얼 시작
        CombatOccured,//전투 발생함
        DisableCharacterMove, //캐릭터 이동 불가능 함
        DisableEndPhase, //턴 종료 불가능 함
        DisableAutoDraw, // 턴 시작시 드로우 불가능 함
        DisableEndDuel, // 결투 끝낼 수 없음
        DisableTurnAnnouncement, // 결투 턴공지 표출 불가능
        DisableUseHand, // 손패 사용불가
        DisableKO, // KO를 처리하지 않음
        DisableTurnSkipButton, //결투 턴 스킵버튼 표출 불가능
        DisableCardReplace,
        DisableCardSwap, //카드 교체 불가능
        DisableCardMark, //카드 마크 불가능
        DisableCharacterMoveAttackAIOnly, //캐릭터 이동, 공격 명령 AI불가능
        DisableLeaderKO, //결전지도자 KO 불가능
        DisableTurnHud, //결투 턴 HUD 표출 불가능
        DisableBattleLineExhaust, // 배틀라인 소모되지 않음
        DisableExhaustReduceStat, //소모된 캐릭터는 스탯감소가 되지 않음
        DisableHalfDamageCounter, // 공격받은 캐릭터가 굥격자에게 데미지를 가하지 않음 
        DisableDetailCardPopup, //결투 내용중인 카드 상세보기 불가능
        DisableSlotRecommend, //리소르 슬롯 추천 하이라이트 불가능
        DisableLeaderInfo, //결전지도자 정보 표출 불가능
        DisableLeaderSpeech, //결전지도자 대사 표출 불가능

        CampaignDisableTrigger, //캠페인 전용:이벤트카드, 손에서 발동되는 트리거 효과
        CampaignAllAttackByPlayer, //캠페인 전용:전체 플레이어가 공격받는중(결전지도자 X)
        CampaignAllAttackByOpponent, //캠페인 전용:전체 상대가 공격받는중(결전지도자 X)
        CampaignOnlyFlag1,
        CampaignOnlyFlag2,
        CampaignOnlyFlag3,
        CampaignOnlyFlag4,
        CampaignOnlyFlag5,
        CampaignOnlyFlag6,
        CampainApplySynergy,
        ShowBrief, //브리핑읽음
        CampaignOnlyUsedLivingFlame, //캠페인 전용: 살아있는 불꽃 사용함
        CampaignOnlyUsedHeimdallsClairvoyance, //캠페인 전용:헤임달의 선견지명 사용함
        AlreadyAiPracticeAdvice, //이미 에이아이 튜토리얼 종료함
        AlreadyAiPracticeAdvice2, //이미 에이아이 튜토리얼 종료함 
        AlreadyDiscardAdvice, //이미 봐림 튜토리얼 종료함
        UseSimpleAllOutAttack, //간단한 연출의 올아웃아티택 연출 사용 
        UseCharacterFigureMask, //캐릭터 실루엣을 찾을 수 있는 마스크 사용
        DisableCharacterGaugeUI, //결투 중 캐릭터 UI를 기존 hp, attack 수치로 사용
        WaitYieldCutscene,
        UseHandCardEffect, //손패 카드 테두리 색환

        SimpleDrawCard, // 드로우 연출을 심플하게 송출해줌
        DisableCardDestroyEffect, //카드 파괴 연출 생략
        DisableDiscardSound, //카드 버리기 SE 사용 불가
        DisableDrawSound, //드로우 SE 사용불가

        DisableDropResource, //리소스 흘리기 슬롯 관련 UI 표시 억제
        AlreadyDropResource, //플레이어 즉시시작턴시 리소스 흘리기함
    }

    /// <summary>
    /// Written to JSON by name. DrawCard is 0 and ActionCardUsed is 23.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PlayerFlag {
        DrawCard, //카드 드로우가 발생함
        DisableAutoDraw, //턴당 첫드로우가 자동으로 되지 않음
        MultiWaveMode, //배틀라인 공격을 하는데 다중 페이즈 사용
        BattleLineAttackOccurred, //배틀라인 공격이 발생함
        DiscardCard, //플레이어가 카드를 버림
        Knockouted,
        CanNotUseEventCard, //이벤트 카드 사용 불가능 
        BattleLineTaunt,
        CardCostZero, //카드코스트는 0으로 처리함
        CardCostRaise,
        BattleLineWin,
        CantNotDiscard, //카드를 헌드에서 제외하지 못함
        CanNotDefeat,
        ProcessLeaderAfterBattleLineAttack, //배틀라인 공격 후 리더스킬 발동
        ProcessLeaderAfterBattleLineAttacked, //배틀라인 공격당한 후 리더스킬 발동
        RecentUsedCardCost, //액션 카드 사용 시 최근 사용 카드 코스트 사용
        MarkAfterMovedLeaderSkill, //캐릭터 이동 후 마크발동 리더스킬 사용
        TurnTimeout, //턴당 횟수 초과
        DisableBattleLineAttack, //배틀라인 공격 금지
        IgnoreUseUserDeck,//UserDeck 슬롯 사용 금지
        UseCharacterStandby,
        RecruitUnlimited, //캐릭터 소환상한없음
        SlotReady, //슬롯 데이터 준비됨
        ActionCardUsed, //액션 카드를 사용함
    }

    /// <summary>
    /// This is the only member, so default(PresentationType) is SlotMachineStart.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PresentationType {
        SlotMachineStart,
    }
}
