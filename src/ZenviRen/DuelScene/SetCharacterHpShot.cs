using EvtaRel;
using EvtaRel.Duel;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The character's HP changes; with a floating message, the change (modifiedHp) pops up over
    /// it. The shot lasts as long as the gauge takes to follow.
    /// </summary>
    public class SetCharacterHpShot : PresentationShotBase
    {
        public SetCharacterHpShot(int cardId, int resultHp, int modifiedHp, bool hasFloatingMessage)
        {
            messages.Add(duration, new SetCharacterHpMessage { CardID = cardId, Hp = resultHp });
            if (hasFloatingMessage && modifiedHp != 0)
            {
                messages.Add(duration, new ShowCharacterFloatingMessage { CardID = cardId, LifeBonus = modifiedHp });
            }
            duration += PresentationDataRepository.Data.Character.CharacterSetHPDuration;
        }
    }

    public class SetCharacterBaseHpShot : PresentationShotBase
    {
        public SetCharacterBaseHpShot(int cardId, int baseHp)
        {
            messages.Add(duration, new SetCharacterHpMessage { CardID = cardId, Hp = baseHp });
            duration += PresentationDataRepository.Data.Character.CharacterSetHPDuration;
        }
    }

    /// <summary>
    /// A trigger sets the character's maximum HP.
    /// </summary>
    public class SetCharacterHPbyTriggerShot : PresentationShotBase
    {
        public SetCharacterHPbyTriggerShot(int cardId, int maxHp)
        {
            messages.Add(duration, new SetCharacterHpMaxMessage { CardID = cardId, Hp = maxHp });
            duration += PresentationDataRepository.Data.Character.CharacterSetHPDuration;
        }
    }

    /// <summary>
    /// The character's attack changes; a modified attack pops up the change over it.
    /// </summary>
    public class SetCharacterBaseAtkShot : PresentationShotBase
    {
        public SetCharacterBaseAtkShot(int cardId, int attack) : this(cardId, attack, 0)
        {
        }

        public SetCharacterBaseAtkShot(int cardId, int attack, int modifiedAttack)
        {
            messages.Add(duration, new SetCharacterAttackMessage { CardID = cardId, Attack = attack });
            if (modifiedAttack != 0)
            {
                messages.Add(duration, new ShowCharacterFloatingMessage { CardID = cardId, PowerBonus = modifiedAttack });
            }
        }
    }

    /// <summary>
    /// The character changes sides; without presentation the change is made at once.
    /// </summary>
    public class SetCharacterControllerShot : PresentationShotBase
    {
        public SetCharacterControllerShot(CardDesc card, PlayerNo newController, bool isPresentation)
        {
            messages.Add(duration, new SetCharacterControllerMessage { CardID = card.CardId, Card = card, NewController = newController });
            if (isPresentation)
            {
                duration += PresentationDataRepository.Data.Character.CharacterSwapDuration;
            }
        }
    }

    /// <summary>
    /// The character's gradient (exhausted, ...) turns on or off, with the data's effect.
    /// </summary>
    public class SetCharacterGradientShot : PresentationShotBase
    {
        public SetCharacterGradientShot(TriggerPresentationData data, int cardId, EvtaRel.Duel.Character.GradientType gradientType, bool isTurnOn)
        {
            messages.Add(duration, new SetCharacterGradientMessage { CardID = cardId, GradientType = (Character.GradientType)gradientType, IsTurnOn = isTurnOn });
            if (gradientType == EvtaRel.Duel.Character.GradientType.Exhausted)
            {
                messages.Add(duration, new PlayExhaustedPresentationMessage { CardID = cardId, IsTurnOn = isTurnOn, Trigger = data });
                duration += data.Duration;
            }
        }
    }

    public class RemoveCharacterShot : PresentationShotBase
    {
        public RemoveCharacterShot(int cardId, SlotEnum slotEnum, bool playPresentation)
        {
            messages.Add(duration, new RemoveCharacterMessage { CardID = cardId, SlotEnum = slotEnum, PlayPresentation = playPresentation });
            if (playPresentation)
            {
                duration += PresentationTimingConstants.KOBasic;
            }
        }
    }

    public class SwapCharacterShot : PresentationShotBase
    {
        public SwapCharacterShot(int startCardId, int endCardId, SlotEnum startSlotEnum, SlotEnum endSlotEnum)
        {
            messages.Add(duration, new SwapCharacterMessage { CardID = startCardId, EndCardId = endCardId, StartSlotEnum = startSlotEnum, EndSlotEnum = endSlotEnum });
            duration += PresentationDataRepository.Data.Character.CharacterSwapDuration;
        }
    }

    /// <summary>
    /// A synergy of the character's team turns on (count above 0) or off.
    /// </summary>
    public class SetSynergyShot : PresentationShotBase
    {
        public SetSynergyShot(int cardId, int synergyCount, PlayerNo playerNo, string collectionTeam, bool isIncrease)
        {
            messages.Add(duration, new SetSynergyMessage { CardID = cardId, IsOn = synergyCount > 0, IsIncrease = isIncrease, PlayerNo = playerNo, CollectionTeam = collectionTeam });
        }
    }

    public class SetRecruitOptionShot : PresentationShotBase
    {
        public SetRecruitOptionShot(SlotEnum slotEnum, RecruitOption option, bool isCharacter)
        {
            messages.Add(duration, new SetRecruitOptionMessage { EnumSlot = slotEnum, Option = option, isCharacter = isCharacter });
        }
    }

    /// <summary>
    /// The standby mark over a character that waits to act: the data's effects play on its slot
    /// when the mark is set.
    /// </summary>
    public class SetCharacterStandbyMarkShot : PresentationShotBase
    {
        public SetCharacterStandbyMarkShot(TriggerPresentationData data, Slot slot, int cardId, bool isSet, bool isMy)
        {
            if (isSet)
            {
                foreach (var prefab in data.TriggerPrefab.Values)
                {
                    TriggerMessage.PlayPrefab(messages, duration, slot, prefab);
                }
                duration += data.Duration;
            }
        }
    }
}
