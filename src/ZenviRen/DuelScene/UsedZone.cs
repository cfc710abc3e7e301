/*
 * Shows one player's used-card pile in the duel scene as a stack of card objects spaced by offset
 * along local Z. Presentation messages are filtered by the card's owner or by the given player.
 * Depending on the message, the pile adds a fresh card that drops in, flies a hand card into the
 * pile, removes one card, clears every card, or reports its count. cardGOList keeps the holders in
 * stacking order, and a card's index in it decides its Z height. Initialize must run before any
 * message arrives, because it sets the player, creates the list and registers the handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenviRen.Sound;
using System;
using Melvezo;
using EvtaRel;
using EvtaRel.Data;
using DG.Tweening;
using ZenviRen.Data;
using IxmeZa;

namespace ZenviRen.DuelScene
{
    public partial class UsedZone : MonoBehaviour
    {
        /// <summary>
        /// Pairs a pile object with its card ID so that removal by ID can find the object.
        /// </summary>
        private class UsedZoneHolder
        {
            public GameObject Object;
            public int CardID;
        }

        /// <summary>
        /// DuelModule is looked up once and cached.
        /// </summary>
        private DuelModule DuelModule
        {
            get
            {
                if (duelModule == null)
                {
                    duelModule = GameSystem.FindModule<DuelModule>();
                }
                return duelModule;
            }
        }

        /// <summary>
        /// Count counts holders, including a card that Move is still tweening in.
        /// </summary>
        public int Count { get { return cardGOList.Count; } }

        public void Initialize(PlayerNo playerNo)
        {
            player = playerNo;
            cardGOList = new List<UsedZoneHolder>();
            Presentation.Handlers.Add(this);
        }

        #region Handler
        [Handler]
        private void OnHandlePresentation(Presentation.AddCardToUsedZoneMessage msg)
        {
            // Card messages carry only an ID, so the owner is resolved here, and only the zone
            // whose player owns the card acts on it.
            PlayerNo playerNo = DuelModule.Duel.GetCardOwner(msg.CardID);
            if (player != playerNo)
                return;

            AddUsedCard(msg.CardID);
        }

        [Handler]
        private void OnHandlePresentation(Presentation.RemoveUsedZoneCardMessage msg)
        {
            PlayerNo playerNo = DuelModule.Duel.GetCardOwner(msg.CardID);
            if (player != playerNo)
                return;

            RemoveUsedCard(msg.CardID);
        }

        [Handler]
        private void OnHandlePresentation(Presentation.ClearUsedZoneMessage msg)
        {
            if (player != msg.Player)
                return;

            RemoveUsedCards();
        }

        [Handler]
        private bool OnHandlePresentation(Presentation.CountCardInUsedZoneQuery msg)
        {
            // Only the asked player's zone answers. It sets Output to its count and returns true,
            // and any other zone returns false.
            if (player != msg.Player)
                return false;

            msg.Output = Count;
            return true;
        }


        // 패에 있던 카드를 묘지로 이동
        [Handler]
        private void OnHandlePresentation(MoveToUsedZoneMessage msg)
        {
            if(player != msg.PlayerNo)
                return;

            Move(msg.CardObject, msg.TargetIndex, msg.CardID);
        }
        #endregion

        /// <summary>
        /// 뽑은 카드 혹은 파괴된 카드를 실제 카드 더미로 옮긴다.
        /// </summary>
        /// <param name="cardID"></param>
        public void AddUsedCard(int cardID)
        {
            var duel = DuelModule.Duel;
            CardDesc cardDesc = duel.FindCardDesc(cardID);
            // A fresh card object is created from the cardSprite prefab as a child of this zone.
            GameObject instance = Instantiate(cardSprite, this.gameObject.transform);

            CardView cardView = instance.GetComponent<CardView>();

            CardData cardData = DB.CardDataRepository.GetCardData(cardDesc.Name);
            cardView.Set(cardData, cardDesc.Level);

            SoundModule.PlaySoundGroup("Card_Gotolibrary");
            // Drop runs before the holder is added, because it uses cardGOList.Count as the new
            // card's slot: with 3 cards the new one lands at offset*3, and adding first would put
            // it one slot higher.
            Drop(instance);

            UsedZoneHolder holder = new UsedZoneHolder()
            {
                Object = instance,
                CardID = cardID
            };

            cardGOList.Add(holder);
        }


        /// <summary>
        /// 묘지에서 해당 카드를 없앤다.
        /// </summary>
        /// <param name="cardID"></param>
        private void RemoveUsedCard(int cardID)
        {
            // The loop keeps the last match, so with duplicate IDs the most recently added card is
            // removed.
            UsedZoneHolder rem = null;
            foreach (var item in cardGOList)
            {
                if (item.CardID == cardID) rem = item;
            }

            if (rem != null)
            {
                var rem_GO = rem.Object;
                cardGOList.Remove(rem);

                Sequence seq = DOTween.Sequence();

                // removeTweenDuration is split across the remaining cards, so 0.6 with 3 cards
                // left gives 0.2 per tween.
                float duration = removeTweenDuration / cardGOList.Count;

                Destroy(rem_GO);

                // The remaining cards are re-placed at offset*i to close the gap. Removing index 1
                // of 4 moves the former index-2 and index-3 cards to offset*1 and offset*2.
                for (int i = 0; i < cardGOList.Count; i++)
                {
                    var go = cardGOList[i].Object;
                    seq.Join(go.transform.DOLocalMoveZ(offset * i, duration).SetEase(removeEase));
                }

                Presentation.Holder.Add(seq);
            }
        }

        /// <summary>
        /// 묘지에 있는 카드를 전부 없앤다.
        /// </summary>
        public void RemoveUsedCards()
        {
            // The per-round duration is fixed from the count at call time: 0.8 with 4 cards gives
            // 0.2 for every round.
            RemoveRecursive(removeTweenDuration / cardGOList.Count);
        }

        /// <summary>
        /// 묘지로 이동
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="index"></param>
        public void Move(GameObject obj, int index, int cardID)
        {
            // The passed object's own transform is what flies to the pile. Its CardView child is
            // the part that stays in the pile afterwards.
            Transform originParent = obj.transform;
            CardView cardView = obj.GetComponentInChildren<CardView>();
            GameObject cardObj = cardView.gameObject;
            Transform cardTr = cardObj.transform;

            SoundModule.PlaySoundGroup("Card_Gotolibrary");

            // 계산
            Vector3 localPos = new Vector3(0, 0, offset * index);
            Vector3 localScale = new Vector3(scale, scale, scale);

            // 이동 마무리 좌표 계산
            GameObject inst = Instantiate(obj, transform);
            inst.transform.localPosition = localPos;
            inst.transform.localRotation = Quaternion.identity;
            inst.transform.localScale = localScale;
            inst.transform.SetParent(originParent.parent);

            // 이동 조각
            var target_localPosition = inst.transform.localPosition;
            // For a card showing its back, the target rotation adds 180 degrees about Y.
            var target_localRotation = inst.transform.localRotation * (cardView.IsBackSide ? Quaternion.Euler(0f, 180f, 0f) : Quaternion.identity);
            var target_localScale = inst.transform.localScale;
            Destroy(inst);

            // 이동
            Sequence seq = DOTween.Sequence();
            seq.AppendIntervalFix(0);
            seq.AppendCallbackFix(() =>
            {
                cardView.IsGrayscale = false;
                cardView.VisibleGlow = false;
            });
            seq.Join(originParent.DOLocalMoveX(target_localPosition.x, moveTweenDuration.x).SetEase(moveEaseX).SetDelay(moveTweenDelay.x));
            seq.Join(originParent.DOLocalMoveY(target_localPosition.y, moveTweenDuration.y).SetEase(moveEaseY).SetDelay(moveTweenDelay.y));
            seq.Join(originParent.DOLocalMoveZ(target_localPosition.z, moveTweenDuration.z).SetEase(moveEaseZ).SetDelay(moveTweenDelay.z));
            seq.Join(originParent.DOScale(target_localScale, scaleDuration).SetEase(scaleEase).SetDelay(scaleDelay));
            seq.Join(originParent.DOLocalRotate(target_localRotation.eulerAngles, rotationTweenDuration).SetEase(rotationEase).SetDelay(rotationDelay));
            if (cardView.IsBackSide)
            {
                // A back-side card's child also turns by -180 degrees about local Y, added to its
                // current rotation.
                seq.Join(cardTr.DOLocalRotate(new Vector3(0f, -180f, 0f), flipDuration, RotateMode.LocalAxisAdd).SetEase(flipEase).SetDelay(flipDelay));
            }

            // The card view is reparented under this zone at the given sibling index before obj is
            // destroyed, so it survives the Destroy. The hand module then releases its entry.
            seq.OnComplete(() => {
                cardTr.SetParent(transform);
                cardTr.SetSiblingIndex(index);
                GameSystem.FindModule<MyPlayerHandModule>().DespawnCard(cardObj.name, cardView);
                Destroy(obj);
            });
            Presentation.Holder.Add(seq);
            seq.Play();

            // The holder is added right away, before the tween ends, so Count and later Drop slots
            // already include this card.
            UsedZoneHolder holder = new UsedZoneHolder()
            {
                Object = cardObj,
                CardID = cardID
            };

            cardGOList.Add(holder);
        }

        /// <summary>
        /// 묘지에 카드를 떨군다(쌓보카드를 올려두는 용도)
        /// </summary>
        private void Drop(GameObject obj)
        {
            // plus is the Z height of the slot this card takes, one offset per card already in the
            // pile.
            float plus = offset * cardGOList.Count;

            // The card starts flattened on Z at startHeight above its slot, then tweens down to
            // the slot.
            obj.transform.localScale = new Vector3(scale, scale, 0f);
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localPosition = new Vector3(0, 0, startHeight + plus);

            var t = obj.transform.DOLocalMoveZ(0 + plus, dropTweenDuration);
            t.SetEase(dropEase);
            Presentation.Holder.Add(t);
        }

        private void RemoveRecursive(float duration)
        {
            // Recursion ends once the list is empty.
            if (cardGOList.Count <= 0) return;
            // Each round takes the bottom card off and slides the rest down by one offset. When
            // that sequence completes, the removed object is destroyed and the next round starts,
            // so 4 cards disappear one at a time over 4 rounds.
            var remTarget = cardGOList[0];
            cardGOList.RemoveAt(0);

            Sequence seq = DOTween.Sequence();

            foreach (var item in cardGOList)
            {
                var go = item.Object;
                var prevLocalPosZ = go.transform.localPosition.z;
                seq.Join(go.transform.DOLocalMoveZ(prevLocalPosZ - offset, duration).SetEase(removeEase));
            }

            seq.OnComplete(() => {
                Destroy(remTarget.Object);
                RemoveRecursive(duration);
            });

            Presentation.Holder.Add(seq);
        }


    }
}
