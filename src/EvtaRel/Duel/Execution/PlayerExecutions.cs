/*
 * Each class here records one change to a single player's state, chosen by PlayerNo, and applies
 * it in Execute through duel.GetPlayer. Constructors copy their arguments into readonly fields;
 * only SetPlayerResourceCount converts one, turning a slot index into an optional SlotEnum. Most
 * Execute methods overwrite a value with an absolute one, so the last execution of a kind wins.
 * IncreaseTimeoutCount, ActionRecord and SetLeaderMaxHpByLeaderAblity add to what is already
 * there, so each run counts. SetLeaderHpByChallengePenalty and SpawnLeader keep the base class's
 * empty Execute.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Data;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// Carries the resource count after the change, not only the delta. Execute overwrites
    /// ResourceCount with ResultResourceCount and uses ChangeResourceCount only to decide on and
    /// size the objective record.
    /// </summary>
    public class SetPlayerResourceCount : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int ResultResourceCount;
        public readonly int ChangeResourceCount;

        /// <summary>
        /// The slot the resource was picked up from, or null.
        /// </summary>
        public readonly SlotEnum? FromSlotEnum;

        public readonly bool IsMuteGetResourceVoice;

        /// <param name="fromSlotIndex">Index of the slot the resource came from; -1 for none.</param>
        public SetPlayerResourceCount(PlayerNo playerNo, int resultResourceCount, int changeResourceCount, int fromSlotIndex, bool isMuteGetResourceVoice)
        {
            PlayerNo = playerNo;
            ResultResourceCount = resultResourceCount;
            ChangeResourceCount = changeResourceCount;
            // Any negative index gives null, not only the documented -1; zero and up are passed to
            // ConvertIndexToSlotEnum.
            FromSlotEnum = fromSlotIndex < 0 ? (SlotEnum?)null : SlotEnumExtMethod.ConvertIndexToSlotEnum(fromSlotIndex);
            IsMuteGetResourceVoice = isMuteGetResourceVoice;
        }

        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(PlayerNo);
            player.ResourceCount = ResultResourceCount;
            // Only a gain that came from a slot counts toward AcquireResources. With result 5,
            // change 2 and slot index 3, ResourceCount becomes 5 and 2 is recorded. With index -1,
            // or a change of 0 or -2, the count is still set but nothing is recorded.
            if (ChangeResourceCount > 0 && FromSlotEnum.HasValue)
            {
                player.Records.Add(ObjectiveType.AcquireResources, ChangeResourceCount);
            }
        }
    }

    public class SetPlayerMaxResourceCount : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int ResourceMaxCount;

        public SetPlayerMaxResourceCount(PlayerNo playerNo, int resourceMaxCount)
        {
            PlayerNo = playerNo;
            ResourceMaxCount = resourceMaxCount;
        }

        public override void Execute(Duel duel)
        {
            // Only the cap changes; ResourceCount is not clamped to the new maximum here, unlike
            // HP in SetLeaderMaxHp.
            duel.GetPlayer(PlayerNo).MaxResourceCount = ResourceMaxCount;
        }
    }

    public class SetPlayerRecentUsedCardCost : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int Cost;

        public SetPlayerRecentUsedCardCost(PlayerNo playerNo, int cost)
        {
            PlayerNo = playerNo;
            Cost = cost;
        }

        public override void Execute(Duel duel)
        {
            duel.GetPlayer(PlayerNo).RecentUsedCardCost = Cost;
        }
    }

    public class SetLeaderHp : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int Hp;
        public readonly int Damage;
        public readonly bool IsPresentation;
        public readonly bool IsRecoveryEffect;

        public SetLeaderHp(PlayerNo playerNo, int hp, int damage, bool isPresentation, bool isRecoveryEffect)
        {
            PlayerNo = playerNo;
            Hp = hp;
            Damage = damage;
            IsPresentation = isPresentation;
            IsRecoveryEffect = isRecoveryEffect;
        }

        public override void Execute(Duel duel)
        {
            // HP is set outright, with no clamp to MaxHp or to zero, so Hp must already be the
            // final value.
            duel.GetPlayer(PlayerNo).HP = Hp;
        }
    }

    public class SetLeaderMaxHp : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int ResultHp;

        public SetLeaderMaxHp(PlayerNo playerNo, int resultHp)
        {
            PlayerNo = playerNo;
            ResultHp = resultHp;
        }

        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(PlayerNo);
            player.MaxHp = ResultHp;
            // Lowering the maximum pulls HP down with it, but raising it leaves HP alone. HP 20
            // with a new maximum of 15 becomes 15, while HP 10 stays 10 whether the maximum goes
            // to 15 or 30.
            player.HP = Math.Min(player.HP, ResultHp);
        }
    }

    /// <summary>
    /// A leader ability raising the leader's maximum HP; the HP rises by the same amount.
    /// </summary>
    public class SetLeaderMaxHpByLeaderAblity : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int ResultHp;
        public readonly int AdditionalHp;

        public SetLeaderMaxHpByLeaderAblity(PlayerNo playerNo, int resultHp, int additionalHp)
        {
            PlayerNo = playerNo;
            ResultHp = resultHp;
            AdditionalHp = additionalHp;
        }

        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(PlayerNo);
            player.MaxHp = ResultHp;
            // HP grows by AdditionalHp with no clamp, unlike SetLeaderMaxHp. MaxHp 20 and HP 18
            // with ResultHp 25 and AdditionalHp 5 give MaxHp 25 and HP 23.
            player.HP += AdditionalHp;
        }
    }

    public class SetLeaderHideHp : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly bool Active;

        public SetLeaderHideHp(PlayerNo playerNo, bool active)
        {
            PlayerNo = playerNo;
            Active = active;
        }

        public override void Execute(Duel duel)
        {
            duel.GetPlayer(PlayerNo).HideHp = Active;
        }
    }

    /// <summary>
    /// Shows an advanced-arena leader starting below its maximum HP; the HP itself is already set.
    /// </summary>
    public class SetLeaderHpByChallengePenalty : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int Hp;
        public readonly int Penalty;

        public SetLeaderHpByChallengePenalty(PlayerNo playerNo, int hp, int penalty)
        {
            PlayerNo = playerNo;
            Hp = hp;
            Penalty = penalty;
        }
    }

    public class SetLeaderIgnoreDamage : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly bool IgnoreDamage;
        public readonly bool IsPresentation;

        public SetLeaderIgnoreDamage(PlayerNo playerNo, bool ignoreDamage, bool isPresentation)
        {
            PlayerNo = playerNo;
            IgnoreDamage = ignoreDamage;
            IsPresentation = isPresentation;
        }

        public override void Execute(Duel duel)
        {
            duel.GetPlayer(PlayerNo).IgnoreDamage = IgnoreDamage;
        }
    }

    public class SetLeaderIgnoreConsumeResource : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly bool IgnoreConsumeResource;
        public readonly bool IsPresentation;

        public SetLeaderIgnoreConsumeResource(PlayerNo playerNo, bool ignoreConsumeResource, bool isPresentation)
        {
            PlayerNo = playerNo;
            IgnoreConsumeResource = ignoreConsumeResource;
            IsPresentation = isPresentation;
        }

        public override void Execute(Duel duel)
        {
            duel.GetPlayer(PlayerNo).IgnoreConsumeResource = IgnoreConsumeResource;
        }
    }

    public class SetPlayerFlag : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly PlayerFlag Flag;

        /// <summary>
        /// Turns the flag lasts; -1 until it is unset.
        /// </summary>
        public readonly int Duration;

        public SetPlayerFlag(PlayerNo playerNo, PlayerFlag flag, int duration = -1)
        {
            PlayerNo = playerNo;
            Flag = flag;
            Duration = duration;
        }

        public override void Execute(Duel duel)
        {
            duel.GetPlayer(PlayerNo).SetFlag(Flag, Duration);
        }
    }

    public class UnsetPlayerFlag : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly PlayerFlag Flag;
        public readonly int Duration;

        public UnsetPlayerFlag(PlayerNo playerNo, PlayerFlag flag, int duration = -1)
        {
            PlayerNo = playerNo;
            Flag = flag;
            Duration = duration;
        }

        public override void Execute(Duel duel)
        {
            duel.GetPlayer(PlayerNo).UnsetFlag(Flag);
        }
    }

    public class SetPlayerCondition : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly PlayerCondition Condition;

        public SetPlayerCondition(PlayerNo playerNo, PlayerCondition condition)
        {
            PlayerNo = playerNo;
            Condition = condition;
        }

        public override void Execute(Duel duel)
        {
            // The player gets the result of Condition.Clone(), not Condition itself. The readonly
            // field keeps the object this execution was built with.
            duel.GetPlayer(PlayerNo).AddCondition((PlayerCondition)Condition.Clone());
        }
    }

    public class RemovePlayerCondition : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int ConditionId;

        public RemovePlayerCondition(PlayerNo playerNo, int conditionId)
        {
            PlayerNo = playerNo;
            ConditionId = conditionId;
        }

        public override void Execute(Duel duel)
        {
            duel.GetPlayer(PlayerNo).RemoveCondition(ConditionId);
        }
    }

    public class SetPlayerConditionElapsedTurn : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int ConditionId;
        public readonly int ElapsedTurn;

        public SetPlayerConditionElapsedTurn(PlayerNo playerNo, int conditionId, int elapsedTurn)
        {
            PlayerNo = playerNo;
            ConditionId = conditionId;
            ElapsedTurn = elapsedTurn;
        }

        public override void Execute(Duel duel)
        {
            var condition = duel.GetPlayer(PlayerNo).FindCondition(ConditionId);
            // When FindCondition returns null the execution does nothing, so a missing condition
            // id is not an error here.
            if (condition != null) condition.ElapsedTurn = ElapsedTurn;
        }
    }

    public class SetMaxHandAfterDraw : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int MaxHandAfterDrawCount;

        public SetMaxHandAfterDraw(PlayerNo playerNo, int maxHandAfterDrawCount)
        {
            PlayerNo = playerNo;
            MaxHandAfterDrawCount = maxHandAfterDrawCount;
        }

        public override void Execute(Duel duel)
        {
            duel.GetPlayer(PlayerNo).MaxHandAfterDraw = MaxHandAfterDrawCount;
        }
    }

    public class IncreaseTimeoutCount : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;

        public IncreaseTimeoutCount(PlayerNo playerNo)
        {
            PlayerNo = playerNo;
        }

        public override void Execute(Duel duel)
        {
            // Each run adds exactly one, and nothing in this class resets the count.
            duel.GetPlayer(PlayerNo).TimeoutCount++;
        }
    }

    /// <summary>
    /// Counts an action of the player under its key, such as ["ActionCard", card name].
    /// </summary>
    public class ActionRecord : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        /// <summary>
        /// Parts of the record key. Execute joins them with "/" into one string, so a part that
        /// itself contains "/" can produce the same key as a different list.
        /// </summary>
        public readonly List<string> Key;
        public readonly int Value;

        public ActionRecord(PlayerNo playerNo, List<string> key, int value = 1)
        {
            PlayerNo = playerNo;
            Key = key;
            Value = value;
        }

        public override void Execute(Duel duel)
        {
            var records = duel.GetPlayer(PlayerNo).ActionRecords;
            // ["ActionCard", "X"] becomes "ActionCard/X"; a null Key makes string.Join throw
            // ArgumentNullException.
            var key = string.Join("/", Key);
            int count;
            // For a new key TryGetValue leaves count at 0, so the first record stores Value. With
            // the default Value of 1, the count goes 1, 2, 3 over repeated actions.
            records.TryGetValue(key, out count);
            records[key] = count + Value;
        }
    }

    public class UseCardRecord : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly string UseCardType;
        public readonly string CardName;

        public UseCardRecord(PlayerNo playerNo, string useCardType, string cardName)
        {
            PlayerNo = playerNo;
            UseCardType = useCardType;
            CardName = cardName;
        }

        public override void Execute(Duel duel)
        {
            // Each run appends one combined string; UseCardType "Action" and CardName "X" give
            // "Action:X".
            duel.GetPlayer(PlayerNo).UseCardRecords.Add(UseCardType + ":" + CardName);
        }
    }

    public class ShowedCardRecord : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly string CardName;
        public readonly int Level;

        public ShowedCardRecord(PlayerNo playerNo, string cardName, int level)
        {
            PlayerNo = playerNo;
            CardName = cardName;
            Level = level;
        }

        public override void Execute(Duel duel)
        {
            // Assigns under the card name, so a later record for the same card replaces the level
            // rather than adding to it.
            duel.GetPlayer(PlayerNo).ShowedCardRecords[CardName] = Level;
        }
    }

    public class ObjectiveRecord : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly ObjectiveType Type;
        public readonly int Value;

        public ObjectiveRecord(PlayerNo playerNo, ObjectiveType type, int value)
        {
            PlayerNo = playerNo;
            Type = type;
            Value = value;
        }

        public override void Execute(Duel duel)
        {
            // Feeds the same Records.Add call that SetPlayerResourceCount uses for
            // AcquireResources, with any objective type and value.
            duel.GetPlayer(PlayerNo).Records.Add(Type, Value);
        }
    }

    public class ChangeLeader : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly string LeaderName;
        public readonly string LeaderDescKey;
        public readonly bool HasShot;

        public ChangeLeader(PlayerNo playerNo, string leaderName, string leaderDescKey, bool hasShot)
        {
            PlayerNo = playerNo;
            LeaderName = leaderName;
            LeaderDescKey = leaderDescKey;
            HasShot = hasShot;
        }

        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(PlayerNo);
            var leader = player.Leader;
            // The new Leader takes its name from this execution but keeps the old leader's
            // DefaultLeaderHp and LeaderSkillUsable. With no current leader it gets 0 and false.
            player.SetNewLeader(new Leader(LeaderName, leader == null ? 0 : leader.DefaultLeaderHp,
                leader != null && leader.LeaderSkillUsable, null));
        }
    }

    /// <summary>
    /// Holds only the player number and keeps the base class's empty Execute, so running it leaves
    /// the duel as it was.
    /// </summary>
    public class SpawnLeader : ExecutionBase
    {
        public readonly PlayerNo playerNo;

        public SpawnLeader(PlayerNo playerNo)
        {
            this.playerNo = playerNo;
        }
    }

    public class SetSynergy : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int CardId;
        public readonly string CollectionTeam;
        public readonly int SynergyCount;
        public readonly bool IsIncrease;

        public SetSynergy(PlayerNo playerNo, int cardId, string collectionTeam, int synergyCount, bool isIncrease)
        {
            PlayerNo = playerNo;
            CardId = cardId;
            CollectionTeam = collectionTeam;
            SynergyCount = synergyCount;
            IsIncrease = isIncrease;
        }

        public override void Execute(Duel duel)
        {
            // Stores the absolute SynergyCount under CollectionTeam, overwriting any earlier count
            // for that team whether IsIncrease is true or false.
            duel.GetPlayer(PlayerNo).SynergyCounts[CollectionTeam] = SynergyCount;
        }
    }
}
