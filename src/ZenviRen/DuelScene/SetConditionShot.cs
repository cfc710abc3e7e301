using EvtaRel;
using EvtaRel.Duel;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// A condition is put on a character; the character shows it at once.
    /// </summary>
    public class SetConditionShot : PresentationShotBase
    {
        public SetConditionShot(Duel duel, int targetCardId, Condition condition)
        {
            messages.Add(duration, new SetCharacterConditionMessage { CardID = targetCardId, Condition = condition });
        }
    }

    public class RemoveConditionShot : PresentationShotBase
    {
        public RemoveConditionShot(int cardId, int conditionId)
        {
            messages.Add(duration, new RemoveCharacterConditionMessage { CardID = cardId, ConditionId = conditionId });
        }
    }

    /// <summary>
    /// A player's condition has no look of its own on the board: the shot shows nothing.
    /// </summary>
    public class SetPlayerConditionShot : PresentationShotBase
    {
        public SetPlayerConditionShot(PlayerNo playerNo)
        {
        }
    }

    /// <summary>
    /// An area condition shows through the characters that it affects
    /// (SetAreaConditionEffectCharacterShot): the shot of the area itself shows nothing.
    /// </summary>
    public class SetAreaConditionShot : PresentationShotBase
    {
        public SetAreaConditionShot(Duel duel, AreaCondition condition)
        {
        }
    }

    public class RemoveAreaConditionShot : PresentationShotBase
    {
        public RemoveAreaConditionShot(Duel duel, int conditionId)
        {
        }
    }

    /// <summary>
    /// A character enters (isAdd) or leaves an area condition: its condition marks follow.
    /// </summary>
    public class SetAreaConditionEffectCharacterShot : PresentationShotBase
    {
        public SetAreaConditionEffectCharacterShot(int conditionId, int cardId, bool isAdd)
        {
            if (!isAdd)
            {
                messages.Add(duration, new RemoveCharacterConditionMessage { CardID = cardId, ConditionId = conditionId });
            }
        }
    }

    public class SetSlotConditionShot : PresentationShotBase
    {
        public SetSlotConditionShot(SlotEnum slotEnum, SlotCondition condition)
        {
            messages.Add(duration, new SetSlotConditionMessage { SlotEnum = slotEnum, Condition = condition });
        }
    }

    public class RemoveSlotConditionShot : PresentationShotBase
    {
        public RemoveSlotConditionShot(SlotEnum slotEnum, int conditionId)
        {
            messages.Add(duration, new RemoveSlotConditionMessage { SlotEnum = slotEnum, ConditionId = conditionId });
        }
    }

    /// <summary>
    /// The count of cosmic cube shards on the slot.
    /// </summary>
    public class SetCosmicCubeConditionCountShot : PresentationShotBase
    {
        public SetCosmicCubeConditionCountShot(SlotEnum slotEnum, int count)
        {
            messages.Add(duration, new SetCosmicCubeShardCountMessage { SlotEnum = slotEnum, shardCount = count });
        }
    }
}
