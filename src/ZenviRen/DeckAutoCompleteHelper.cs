/*
 * Auto-fills the empty slots of a deck from a binder of cards. ChoiceCardList must run first: it
 * stores the binder and deck lists, builds an ordered candidate list and moves the chosen cards'
 * binder indexes into a recommendation queue in fixed slots. The slots are three cost-0
 * characters, three event cards unless the deck is roulette, then characters of cost 1, 1, 2 and
 * 3. MakeDeck then fills each null deck slot from that queue and, once the queue is empty, from
 * the remaining candidates.
 */
using ZenviRen.DeckEditor;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using System.Collections.Generic;
using System.Linq;

namespace ZenviRen
{
    public class DeckAutoCompleteHelper
    {
        public DeckAutoCompleteHelper()
        {
            
        }

        /// <summary>
        /// These lists are the caller's own: MakeDeck writes into deckList and sets IsInDeck on
        /// binderList entries, so the caller sees those changes.
        /// </summary>
        List<CardElement> binderList;
        List<CardElement> deckList;
        List<CardElement> candidatedList = new List<CardElement>();
        Queue<int> recommendedQueue = new Queue<int>();

        public void MakeDeck()
        {
            int emptyIndex = deckList.FindIndex(card => card == null);

            // The loop ends only when no null slot remains, and each pass fills at most one slot.
            while(emptyIndex != -1)
            {
                if(recommendedQueue.Count > 0)
                {
                    var elem = recommendedQueue.Dequeue();
                    var binderCard = binderList[elem];
                    // A queued card that is already in the deck is used up without filling the
                    // slot, so the same slot is tried again with the next pick.
                    if (!binderCard.IsInDeck)
                    {
                        binderCard.IsInDeck = true;
                        deckList[emptyIndex] = binderCard;
                    }
                }
                else 
                {
                    var vanillaCard = candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 0);
                    if (vanillaCard != null)
                    {
                        // Index is used as the card's position in binderList.
                        var binderCard = binderList[vanillaCard.Index];
                        if (!binderCard.IsInDeck)
                        {
                            binderCard.IsInDeck = true;
                            deckList[emptyIndex] = binderCard;
                        }

                        candidatedList.Remove(vanillaCard);
                    }
                    else
                    {
                        var random = candidatedList.First(x => x.CardData.cardType.IsCharacterCard());
                        var binderCard = binderList[random.Index];
                        if (!binderCard.IsInDeck)
                        {
                            binderCard.IsInDeck = true;
                            deckList[emptyIndex] = binderCard;
                        }

                        candidatedList.Remove(random);
                    }
                }

                emptyIndex = deckList.FindIndex(card => card == null);
            }
        }

        public void ChoiceCardList(List<CardElement> binder, List<CardElement> deck, DeckType deckType)
        {
            binderList = binder;
            deckList = deck;

            foreach (var card in binderList)
            {
                card.IsRecommend = false;
            }

            candidatedList.Clear();
            recommendedQueue.Clear();

            // Candidate order decides every pick. Cards already in the deck come first, then
            // unused cost-0 characters ranked by hp plus atk, highest first (hp 3 and atk 2 gives
            // 5 and beats 4). After those come all other unused binder cards by rarity, highest
            // first, with ties shuffled.
            candidatedList.AddRange(deckList.Where(card => card != null));

            List<CardElement> veterans = binderList.Where(x=>!x.IsInDeck && x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 0).OrderByDescending(x=>x.CardData.hp + x.CardData.atk).ToList();
            candidatedList.AddRange(veterans);

            var etc = binderList.Except(veterans);
            candidatedList.AddRange(etc.Where(x=>!x.IsInDeck).OrderByDescending(x=>x.CardData.rarity).ThenBy(x=>RandomEx.Random.Next()));

            // Roulette decks skip the event-card picks, so at most seven cards are queued instead
            // of ten.
            switch (deckType)
            {
                case DeckType.Laboratory_Roulette:
                    CheckVanilla();
                    CheckCharacter();
                    break;
                default:
                    CheckVanilla();
                    CheckAction();
                    CheckCharacter();
                    break;
            }
        }

        /// <summary>
        /// A null here means a selector found nothing, and that slot is skipped. A chosen card is
        /// removed from the candidates so later selectors cannot pick it twice.
        /// </summary>
        void CheckCardElement(CardElement cardElem)
        {
            if (cardElem != null)
            {
                cardElem.IsRecommend = true;
                candidatedList.Remove(cardElem);
                recommendedQueue.Enqueue(cardElem.Index);
            }
        }

        void CheckVanilla()
        {
            var selectedCard = candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 0);
            CheckCardElement(selectedCard);

            selectedCard = candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 0);
            CheckCardElement(selectedCard);

            selectedCard = candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 0);
            CheckCardElement(selectedCard);
        }

        void CheckAction()
        {
            // Tagged event cards are tried first, then any event card; each search sees only what
            // earlier picks left.
            var selectedCard = candidatedList.FirstOrDefault(x => x.CardData.cardType == CardType.EventCard
                && x.CardData.AbilityTag == AbilityTag.AttackOnEntered);
            CheckCardElement(selectedCard);

            selectedCard = candidatedList.FirstOrDefault(x => x.CardData.cardType == CardType.EventCard
                && x.CardData.AbilityTag == AbilityTag.MultiAttackOnEntered);
            CheckCardElement(selectedCard);

            selectedCard = candidatedList.FirstOrDefault(x => x.CardData.cardType == CardType.EventCard);
            CheckCardElement(selectedCard);
        }

        void CheckCharacter()
        {
            var selectedCard = candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 1);
            CheckCardElement(selectedCard);

            selectedCard = candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 1);
            CheckCardElement(selectedCard);

            selectedCard = candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 2);
            CheckCardElement(selectedCard);

            selectedCard = candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 3);
            CheckCardElement(selectedCard);
        }
    }
}
