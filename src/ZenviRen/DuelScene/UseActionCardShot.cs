using EvtaRel;
using EvtaRel.Duel;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// An action card leaves its player's hand, shows in the centre (when isShowCenter) and goes
    /// to the used zone, unless it is reusable.
    /// </summary>
    public class UseActionCardShot : PresentationShotBase
    {
        public UseActionCardShot(Duel duel, PlayerNo playerNo, CardDesc card, bool isReusable, bool isShowCenter)
        {
            if (duel.MyPlayerNo != playerNo)
            {
                messages.Add(duration, new DiscardOpponentCardMessage { CardsToDiscard = new System.Collections.Generic.List<CardDesc> { card } });
            }

            if (isShowCenter)
            {
                messages.Add(duration, new ShowCenterCardFromHandMessage { Player = playerNo, CardToShow = card, IsReUsable = isReusable });
                duration += PresentationDataRepository.Data.PlayerHand.CenterPositionDuration;
                duration += PresentationDataRepository.Data.Common.ShowCenterCardWaitDuration;
                duration += PresentationDataRepository.Data.Common.ShowCenterCardFadeOutDuration;
            }

            // As RecruitCharacterShot does: my card leaves the hand after it has shown in the centre.
            if (duel.MyPlayerNo == playerNo)
            {
                messages.Add(duration, new DiscardMyCardMessage { CardIdToDiscard = card.CardId });
            }

            if (!isReusable)
            {
                messages.Add(duration, new AddCardToUsedZoneMessage { Player = playerNo, CardID = card.CardId });
            }

            messages.Add(duration, new DuelSceneMainModule.UpdateAfterUseCardMessage { PlayerNo = playerNo });
        }
    }

    public class RemoveUsedZoneCardShot : PresentationShotBase
    {
        public RemoveUsedZoneCardShot(PlayerNo playerNo, int cardId)
        {
            messages.Add(duration, new RemoveUsedZoneCardMessage { Player = playerNo, CardID = cardId });
        }
    }

    /// <summary>
    /// A card taken out of the library shows in the centre and goes away.
    /// </summary>
    public class RemoveLibraryCardShot : PresentationShotBase
    {
        public RemoveLibraryCardShot(PlayerNo playerNo, CardDesc card)
        {
            messages.Add(duration, new ShowCenterCardFromLibraryMessage { Player = playerNo, CardToShow = card, IsRemove = true });
            duration += PresentationDataRepository.Data.Common.ShowCenterCardFadeInDuration;
            duration += PresentationDataRepository.Data.Common.ShowCenterCardWaitDuration;
            duration += PresentationDataRepository.Data.Common.ShowCenterCardFadeOutDuration;
        }
    }

    /// <summary>
    /// A hand card's cost is read from the card when the hand is drawn: the shot shows nothing.
    /// </summary>
    public class SetHandCardCostShot : PresentationShotBase
    {
        public SetHandCardCostShot(PlayerNo playerNo, int cardId, int cost)
        {
        }
    }

    /// <summary>
    /// A script sets the library's top card, which stays hidden: the shot shows nothing.
    /// </summary>
    public class SetLibraryTopShotScript : PresentationShotBase
    {
    }

    /// <summary>
    /// A character recruited by a script or an effect appears on its slot with its stats on the
    /// battlefield; a quick recruit doesn't wait for its appearance.
    /// </summary>
    public class RecruitCharacterScriptShot : PresentationShotBase
    {
        public RecruitCharacterScriptShot(Duel duel, SlotEnum slotEnum, CardDesc card, bool isQuickRecruit, WaveOrder waveOrder)
        {
            var character = duel.Battlefield.GetSlot(slotEnum).GetCharacter();
            var presentationData = CardDataRepository.GetCardPresentationData(card.Name);

            messages.Add(duration, new RecruitCharacterMessage
            {
                SlotEnum = slotEnum,
                CardToRecruit = card,
                Hp = character != null ? character.MaxHP : 0,
                PresentationData = presentationData.Common.Appear,
            });

            if (!isQuickRecruit)
            {
                duration += presentationData.GetRecruitDuration();
            }

            if (character != null)
            {
                messages.Add(duration, new SetCharacterHpMessage { CardID = card.CardId, Hp = character.GetHp() });
                messages.Add(duration, new SetCharacterAttackMessage { CardID = card.CardId, Attack = character.GetAttack() });
            }
        }
    }
}
