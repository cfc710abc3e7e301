/*
 * Tracks the local player's hand. Hand is a list of HandCard entries that are looked up by card
 * ID. AddCard wraps a CardDesc and appends it, while RemoveCard and GetHandCard act on the first
 * entry whose ID matches. HandCard forwards name, ID and cost to its CardDesc, caches the card
 * type once, and holds UI flags that other code sets.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;
using ZenviRen.AssetBundle;
using static ZenviRen.Data.DB;
using ZenviRen.UI;
using DG.Tweening;
using IxmeZa;
using Newtonsoft.Json;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UiParticles;
using UnityEngine.Rendering;

namespace ZenviRen.DuelScene {
    internal class Hand : List<HandCard> {
        public Hand() {
        }
        //증강카드 데이터를 받아오고 핸드카드 변수에 저장해준다

        public HandCard AddCard(CardDesc cardDesc) {
            HandCard card = new HandCard(cardDesc);
            Add(card);
            return card;
        }

        public bool RemoveCard(int cardID) {
            // Only the first match is removed. If two entries share an ID, the later one stays in
            // the hand.
            var found = this.FirstOrDefault(card => card.CardId == cardID);
            if (found == null) return false;
            Remove(found);
            return true;
        }

        public HandCard GetHandCard(int cardID) {
            // Returns null when no card has this ID.
            return this.FirstOrDefault(card => card.CardId == cardID);
        }

    }

    public class HandCard {

        readonly CardDesc cardDesc;

        public HandCard(CardDesc cardDesc) {
            this.cardDesc = cardDesc;
            // The card type is read once here. Later data changes are not picked up, because the
            // setter is private and nothing else assigns it.
            CardType = CardDataRepository.GetCardData(cardDesc).cardType;
        }
        //증강카드 사용가능했는지 확인
        public bool IsAvailable { get; set; }
        public bool IsMarkedDiscard { get; set; }
        //증강카드 Re-sample했는지 확인
        public bool IsAbleToReplace {
            get {
                // A card can be replaced only while its desc is still available and has not been
                // replaced already.
                return !cardDesc.IsReplaced && cardDesc.IsCardAvailable;
            }
        }

        //카드의 사용 여부
        public bool IsBeingUsed { get; set; }


        public string Name => cardDesc.Name;
        public int CardId => cardDesc.CardId;
        public int CardCost => cardDesc.CardCost;
        public CardType CardType { get; private set; }

        public int GetValidSlotCount(DuelModule module) {
            // Counts the slots the module validates for this card's owner and ID; zero means the
            // card has nowhere to go.
            return module.GetValidatedSlotList(cardDesc.Owner, CardId).Count;
        }

        public CardDesc GetCardDesc() {
            return cardDesc;
        }
    }
}
