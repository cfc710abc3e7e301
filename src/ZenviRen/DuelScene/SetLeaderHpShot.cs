using EvtaRel;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The leader's HP changes; the shot lasts as long as the gauge takes to follow.
    /// </summary>
    public class SetLeaderHpShot : PresentationShotBase
    {
        public SetLeaderHpShot(PlayerNo playerNo, int hp, int damage)
        {
            messages.Add(duration, new SetLeaderHpMessage { Player = playerNo, Hp = hp, Damage = damage });
            duration += PresentationDataRepository.Data.Leader.LeaderSetHPDuration;
        }
    }

    /// <summary>
    /// The leader heals: the gauge follows with the recovery effect.
    /// </summary>
    public class SetLeaderHpRecoveryShot : PresentationShotBase
    {
        public SetLeaderHpRecoveryShot(PlayerNo playerNo, int hp, int damage)
        {
            messages.Add(duration, new SetLeaderHpRecoveryMessage { Player = playerNo, Hp = hp, Damage = damage });
            duration += PresentationDataRepository.Data.Leader.LeaderSetHPDuration;
        }
    }

    /// <summary>
    /// The challenge penalty takes HP from the leader as damage does.
    /// </summary>
    public class SetLeaderHpByChallengePenaltyShot : SetLeaderHpShot
    {
        public SetLeaderHpByChallengePenaltyShot(PlayerNo playerNo, int hp, int penalty) : base(playerNo, hp, penalty)
        {
        }
    }

    /// <summary>
    /// A trigger sets the leader's maximum HP.
    /// </summary>
    public class SetLeaderMaxHpbyTriggerShot : PresentationShotBase
    {
        public SetLeaderMaxHpbyTriggerShot(PlayerNo playerNo, int maxHp)
        {
            messages.Add(duration, new SetLeaderMaxHpMessage { Player = playerNo, MaxHp = maxHp, PlayPresentation = true });
            duration += PresentationDataRepository.Data.Leader.LeaderSetHPDuration;
        }
    }

    /// <summary>
    /// The leader's own ability raises its maximum HP by additionalHp.
    /// </summary>
    public class SetLeaderMaxHpByLeaderAblityShot : PresentationShotBase
    {
        public SetLeaderMaxHpByLeaderAblityShot(PlayerNo playerNo, int maxHp, int additionalHp, Leader leader)
        {
            messages.Add(duration, new SetLeaderMaxHpMessage { Player = playerNo, MaxHp = maxHp, AdditionalHp = additionalHp, PlayPresentation = true });
            duration += PresentationDataRepository.Data.Leader.LeaderSetHPDuration;
        }
    }

    public class SetLeaderHideHpShot : PresentationShotBase
    {
        public SetLeaderHideHpShot(PlayerNo playerNo, bool active)
        {
            messages.Add(duration, new SetLeaderHideHpMessage { Player = playerNo, Active = active });
        }
    }

    public class SpawnLeaderShot : PresentationShotBase
    {
        public SpawnLeaderShot(PlayerNo playerNo)
        {
            messages.Add(duration, new SpawnLeaderMessage { PlayerNo = playerNo });
            duration += PresentationTimingConstants.LeaderSpawnDuration;
        }
    }

    public class ShowOpponentLeaderShot : PresentationShotBase
    {
        public ShowOpponentLeaderShot()
        {
            messages.Add(duration, new ShowOpponentLeaderMessage());
            duration += PresentationTimingConstants.LeaderAppearDuration;
        }
    }
}
