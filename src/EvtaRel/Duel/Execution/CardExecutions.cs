/*
 * Executions that move card ids between a player's library, hand and used zone, register tokens,
 * and set a card's cost or availability, each applied to the Duel through its Execute method. Most
 * look up the player by PlayerNo and change that player's zones in place. Cards that leave the
 * hand go through CardZoneRule.PutToUsedZone, which sends them to the owner's used zone unless
 * they are tokens or disposable. UseActionCard also queues an event card's effect in the duel's
 * UsedEventCardInfos for TriggerProcessor to fire later. DrawCardScript and
 * UseActionCardFromLibrary reuse their base's Execute, and a few others declare no Execute of
 * their own and only hold their fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// Moves cards from the top of the library into the hand.
    /// </summary>
    public class DrawCard : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        /// <summary>
        /// The ids are added to the hand in this list's order.
        /// </summary>
        public readonly List<int> CardIdList;

        /// <summary>
        /// Cards left in the library after the draw.
        /// </summary>
        public readonly int LibraryCount;

        /// <summary>
        /// Drawn to replace discarded cards.
        /// </summary>
        public readonly bool IsReplaced;

        public DrawCard(PlayerNo playerNo, List<int> cardIdList, int libraryCount, bool isReplaced)
        {
            PlayerNo = playerNo;
            CardIdList = cardIdList;
            LibraryCount = libraryCount;
            IsReplaced = isReplaced;
        }

        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(PlayerNo);
            // Each id is removed from both the library and the used zone before it joins the hand,
            // so it ends up only in the hand wherever it was drawn from.
            foreach (var cardId in CardIdList)
            {
                player.GetLibrary().RemoveCard(cardId);
                player.GetUsedZone().RemoveCard(cardId);
                player.GetHand().AddCard(cardId);
            }
            // The DrawCard flag is set only when at least one card was drawn, so an empty list
            // changes nothing.
            if (CardIdList.Count > 0)
            {
                player.SetFlag(PlayerFlag.DrawCard, -1);
            }
        }
    }

    /// <summary>
    /// A scripted draw always has IsReplaced false.
    /// </summary>
    public class DrawCardScript : DrawCard
    {
        public DrawCardScript(PlayerNo playerNo, List<int> cardIdList, int libraryCount)
            : base(playerNo, cardIdList, libraryCount, false)
        {
        }
    }

    /// <summary>
    /// Puts one card into the hand from the library or the used zone.
    /// </summary>
    public class AddHandCard : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int CardId;

        public AddHandCard(PlayerNo playerNo, int cardId)
        {
            PlayerNo = playerNo;
            CardId = cardId;
        }

        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(PlayerNo);
            player.GetLibrary().RemoveCard(CardId);
            player.GetUsedZone().RemoveCard(CardId);
            // The HasCard check keeps an id that is already in the hand from being added a second
            // time.
            if (!player.GetHand().HasCard(CardId))
            {
                player.GetHand().AddCard(CardId);
            }
        }
    }

    /// <summary>
    /// Takes cards out of the hand into the used zone.
    /// </summary>
    public class RemoveHandCard : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly List<int> CardIdList;

        public RemoveHandCard(PlayerNo playerNo, List<int> cardIdList)
        {
            PlayerNo = playerNo;
            CardIdList = cardIdList;
        }

        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(PlayerNo);
            foreach (var cardId in CardIdList)
            {
                // Only an id that was actually removed from the hand goes on to the used zone, so
                // ids not in the hand are skipped.
                if (player.GetHand().RemoveCard(cardId))
                {
                    CardZoneRule.PutToUsedZone(duel, player, cardId);
                }
            }
        }
    }

    /// <summary>
    /// The player discards cards from the hand into the used zone.
    /// </summary>
    public class DiscardCard : RemoveHandCard
    {
        public DiscardCard(PlayerNo playerNo, List<int> cardIdList) : base(playerNo, cardIdList)
        {
        }

        public override void Execute(Duel duel)
        {
            // The base call moves the cards first, and then the flag and the record are updated.
            base.Execute(duel);
            duel.GetPlayer(PlayerNo).SetFlag(PlayerFlag.DiscardCard, -1);
            // The record grows by the list's length, for example by 3 for three ids, whether or
            // not each id was in the hand.
            duel.GetPlayer(PlayerNo).Records.Add(ObjectiveType.ReplaceCard, CardIdList.Count);
        }
    }

    public class DiscardCardPresentationScript : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly List<int> CardIdList;

        public DiscardCardPresentationScript(PlayerNo playerNo, List<int> cardIdList)
        {
            PlayerNo = playerNo;
            CardIdList = cardIdList;
        }
    }

    public class RegisterTokenCard : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly CardDesc Card;

        public RegisterTokenCard(PlayerNo playerNo, CardDesc card)
        {
            PlayerNo = playerNo;
            Card = card;
        }

        public override void Execute(Duel duel)
        {
            // The player registers the result of Card.Clone(), not the Card object this execution
            // holds.
            duel.GetPlayer(PlayerNo).RegisterToken((CardDesc)Card.Clone());
        }
    }

    public class RemoveLibraryCard : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int CardId;
        /// <summary>
        /// Execute does not read IsShot.
        /// </summary>
        public readonly bool IsShot;

        public RemoveLibraryCard(PlayerNo playerNo, int cardId, bool isShot)
        {
            PlayerNo = playerNo;
            CardId = cardId;
            IsShot = isShot;
        }

        public override void Execute(Duel duel)
        {
            // Only the library is touched, and the card goes to no other zone.
            duel.GetPlayer(PlayerNo).GetLibrary().RemoveCard(CardId);
        }
    }

    public class RemoveUsedZoneCard : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int CardId;

        public RemoveUsedZoneCard(PlayerNo playerNo, int cardId)
        {
            PlayerNo = playerNo;
            CardId = cardId;
        }

        public override void Execute(Duel duel)
        {
            duel.GetPlayer(PlayerNo).GetUsedZone().RemoveCard(CardId);
        }
    }

    /// <summary>
    /// Puts cards of the used zone back at the bottom of the library, in the given order.
    /// </summary>
    public class AddCardToLibraryFromUsedZone : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly List<int> CardIds;
        public readonly bool ShowPresentation;

        public AddCardToLibraryFromUsedZone(PlayerNo playerNo, List<int> cardIds, bool showPresentation)
        {
            PlayerNo = playerNo;
            CardIds = cardIds;
            ShowPresentation = showPresentation;
        }

        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(PlayerNo);
            foreach (var cardId in CardIds)
            {
                // An id is added to the library only if it was actually taken out of the used
                // zone, so ids missing from the used zone are skipped.
                if (player.GetUsedZone().RemoveCard(cardId))
                {
                    player.GetLibrary().AddCard(cardId);
                }
            }
        }
    }

    /// <summary>
    /// Moves the library's cards of the given names to its top, the first name on top.
    /// </summary>
    public class SetLibraryTopScript : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly List<string> CardNames;

        public SetLibraryTopScript(PlayerNo playerNo, List<string> cardNames)
        {
            PlayerNo = playerNo;
            CardNames = cardNames;
        }

        public override void Execute(Duel duel)
        {
            var library = duel.GetPlayer(PlayerNo).GetLibrary();
            // Names are walked from last to first, and each card is inserted at index 0, which
            // leaves the first name on top. For names [A, B], B is moved to 0 first, then A is
            // moved to 0 above it. Names with no card in the library are skipped.
            for (int i = CardNames.Count - 1; i >= 0; i--)
            {
                var card = library.FindCardByName(CardNames[i]);
                if (card != null)
                {
                    library.RemoveCard(card.CardId);
                    library.InsertCard(0, card.CardId);
                }
            }
        }
    }

    public class SetHandCardCost : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int CardId;
        public readonly int Cost;

        public SetHandCardCost(PlayerNo playerNo, int cardId, int cost)
        {
            PlayerNo = playerNo;
            CardId = cardId;
            Cost = cost;
        }

        public override void Execute(Duel duel)
        {
            var card = duel.FindCardDesc(CardId);
            // The card is looked up through the duel rather than the player's hand. A negative
            // cost is raised to 0, so -2 becomes 0, and an unknown id changes nothing.
            if (card != null) card.CardCost = Math.Max(0, Cost);
        }
    }

    public class SetCardAvailable : ExecutionBase
    {
        public readonly int CardId;
        public readonly bool IsAvailable;

        public SetCardAvailable(int cardId, bool isAvailable)
        {
            CardId = cardId;
            IsAvailable = isAvailable;
        }

        public override void Execute(Duel duel)
        {
            var card = duel.FindCardDesc(CardId);
            // An unknown id changes nothing.
            if (card != null) card.IsCardAvailable = IsAvailable;
        }
    }

    public class InitializeHandCardExecution : ExecutionBase
    {
        public readonly List<int> CardIdList;

        public InitializeHandCardExecution(List<int> cardIdList)
        {
            CardIdList = cardIdList;
        }
    }

    /// <summary>
    /// Uses an event card from the hand: the card leaves the hand (a reusable one stays), and its
    /// effect waits in UsedEventCardInfos until TriggerProcessor fires it.
    /// </summary>
    public class UseActionCard : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly SlotEnum? SlotEnum;
        public readonly int CardId;
        public readonly bool IsResuable;
        public readonly bool IsShowCenter;
        public readonly bool IsShowBattleLog;

        public UseActionCard(PlayerNo playerNo, SlotEnum? slotEnum, int cardId, bool isResuable, bool isShowCenter = true, bool isShowBattleLog = true)
        {
            PlayerNo = playerNo;
            SlotEnum = slotEnum;
            CardId = cardId;
            IsResuable = isResuable;
            IsShowCenter = isShowCenter;
            IsShowBattleLog = isShowBattleLog;
        }

        /// <summary>
        /// Zone the card is taken from. UseActionCardFromLibrary overrides this to use the library
        /// instead of the hand.
        /// </summary>
        protected virtual CardZone SourceZone(Player player)
        {
            return player.GetHand();
        }

        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(PlayerNo);
            // A reusable card is never removed because the && stops before RemoveCard. A
            // non-reusable card goes to the used zone only if it was actually in the source zone.
            if (!IsResuable && SourceZone(player).RemoveCard(CardId))
            {
                CardZoneRule.PutToUsedZone(duel, player, CardId);
            }

            // LastUsedEventCardInfo keeps this instance, while the queue receives info.Clone()
            // rather than the same object.
            var info = new UsedEventCardInfo(PlayerNo, CardId, SlotEnum);
            duel.LastUsedEventCardInfo = info;
            duel.UsedEventCardInfos.Enqueue((UsedEventCardInfo)info.Clone());
            // The flag and the record are updated even for a reusable card that stayed in the
            // hand.
            player.SetFlag(PlayerFlag.ActionCardUsed, -1);
            player.Records.Add(ObjectiveType.UseCardType, 1);
        }
    }

    public class UseActionCardFromLibrary : UseActionCard
    {
        public UseActionCardFromLibrary(PlayerNo playerNo, SlotEnum? slotEnum, int cardId, bool isResuable, bool isShowCenter = true, bool isShowBattleLog = true)
            : base(playerNo, slotEnum, cardId, isResuable, isShowCenter, isShowBattleLog)
        {
        }

        protected override CardZone SourceZone(Player player)
        {
            return player.GetLibrary();
        }
    }

    public class RecoverHandWhenUseCardActionFail : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int CardId;

        public RecoverHandWhenUseCardActionFail(PlayerNo playerNo, int cardId)
        {
            PlayerNo = playerNo;
            CardId = cardId;
        }
    }

    /// <summary>
    /// Where a card goes when it leaves play: tokens and disposable cards leave the duel, every
    /// other card goes to its owner's used zone.
    /// </summary>
    public static class CardZoneRule
    {
        /// <summary>
        /// The player argument is not read. Where the card goes is decided from the card itself.
        /// </summary>
        public static void PutToUsedZone(Duel duel, Player player, int cardId)
        {
            var card = duel.FindCardDesc(cardId);
            // A missing card, a token or a disposable card is put nowhere, so it leaves the duel's
            // zones.
            if (card == null || card.IsToken || card.IsDisposable)
            {
                return;
            }
            // The card goes to the used zone of card.Owner, not of the player passed in. A card
            // owned by Player2 that leaves Player1's hand lands in Player2's used zone.
            var owner = duel.GetPlayer(card.Owner);
            // The HasCard check keeps an id from appearing twice in the used zone.
            if (!owner.GetUsedZone().HasCard(cardId))
            {
                owner.GetUsedZone().AddCard(cardId);
            }
        }
    }
}
