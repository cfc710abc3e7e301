using ZenviRen.Presentation;
using ZenviRen.Sound;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.UI.Shop
{
    /// <summary>
    /// Shows the pack one card at a time: only the front card exists, plus the incoming card while
    /// a move runs.
    /// </summary>
    class RandomBoxPresentationTypeB : RandomBoxPresentationBase
    {
        public RandomBoxPresentationTypeB(RandomBoxComponent root, RandomBoxPresentationData data) : base(root, data)
        {
        }

        /// <summary>
        /// create all cards.
        /// </summary>
        public override void Initialize(List<string> cardList)
        {
            // One-based: this is the number shown before the slash in the counter.
            currentCardCount = 1;   //current card count
            totalCardCount = cardList.Count; //total card count
            // Must come after totalCardCount is set, since SetCardCount reads it.
            SetCardCount(currentCardCount); //first index
            //all card.

            notCreatedCardDataList = GetCardDatas(cardList);

            // when one card, no display card count.
            if (cardList.Count != 1)
            {
                Root.CardCountText.SetActive(true);
            }

            //create front card.
            CardData cardData = GetNextCardData();
            // GetNextCardData removes the head, so from here the list holds only cards not yet
            // spawned; an empty cardList throws at this call.
            currentCard = CreateItem(cardData);
            InputLockCount = 0;

            HideUpgradeIndicators();
            SetShareButtonActive(false);
        }

      

        /// <summary>
        /// Terminate present.
        /// </summary>
        public override void Clear()
        {
            PreClear();

            ClearCardAnchor(currentCard);
            ClearCardAnchor(nextCard);

            PostClear();
        }
        /// <summary>
        /// return to current card.
        /// </summary>
        /// <returns></returns>
        public override RandomBoxItemController GetCurrentItem()
        {
            return currentCard;
        }
        /// <summary>
        /// first card appear from bottom.
        /// </summary>
        public override void PlayAppear()
        {
            var current = currentCard;
            // Slot 0 with front 0 means angle 0, which CalculatePosition maps to (0, 0, 0), the
            // front of the ring; 5 slots give 2π/5 rad per slot.
            Vector3 localPosition = current.InitializePosition(0, 0, 5);

            var tweenMove = current.transform.DOLocalMove(localPosition, Data.CardMoveDuration)
                .OnComplete(() =>
                {
                    // The loop music starts only once the first card has arrived.
                    SoundModule.PlayPlaylistWithFadeOverride(Playlist.RandomBoxLoop, 7);
                });
            // Sorting order 5 keeps the front card on top; an incoming card gets it only when its
            // move ends.
            current.Canvas.sortingOrder = 5;
            SetInputLock(false);

            TweenKeeper.Add(tweenMove);
        }

      
        /// <summary>
        /// reset ui for skip.
        /// </summary>
        public override void OnSkip()
        {
            Root.CardCountText.SetActive(false);
        }

        /// <summary>
        /// can click screen
        /// </summary>
        /// <returns>true or false</returns>
        public override bool IsClickable()
        {
            return currentCard != null;
        }

        /// <summary>
        /// click screen, next card or open card.
        /// </summary>
        public override void OnClickScreen()
        {
            // Undo the pressed z offset from OnDown before acting on the tap.
            currentCard.SetPushed(false);

            // if card is closed, open card.
            if (currentCard.IsOpen == false)
            {
                // The first tap only opens a closed card, at double speed; advancing takes another
                // tap.
                OpenCardFast(2f);
            }
            // if no remained card, call finish function.
            else if (notCreatedCardDataList.Count == 0)
            {
                // After the last card has been opened, a tap ends the presentation.
                if (OnComplete != null)
                {
                    OnComplete();
                }
            }
            // move to next cards.
            else
            {
                MoveToNextNotCreatedList();
            }
        }

        /// <summary>
        /// card pushed
        /// </summary>
        public override void OnDown()
        {
            currentCard.SetPushed(true);
        }

        /// <summary>
        /// Card Drag Action.
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="delta"></param>
        public override void OnDrag(Vector2 origin, Vector2 delta)
        {
            //current position
            EndPosition = origin + delta;
            //calculate delta x
            MoveXDistance = StartPosition.x - EndPosition.x;

            var deltaY = StartPosition.y - EndPosition.y;
            // The card follows vertical drag at a third of the distance, upward when the finger
            // moves up; e.g. a 90 px upward drag sets y to 30.
            MoveYDistance = -deltaY / 3f;
            //to angle
            float deltaTheta = DistanceToAngle(MoveXDistance) / 2f;

            // While dragging, the card turns by half the angle that release will apply; its ring
            // height is replaced by the drag height below.
            Vector3 tpos = currentCard.CalculatePosition(currentCard.CurrentAngle - deltaTheta, true);  //y correction
            tpos = tpos.OverrideY(MoveYDistance);

            //set r.
            currentCard.gameObject.transform.localPosition = tpos;
        }

        /// <summary>
        /// card drag end.
        /// </summary>
        public override void OnDragRelease()
        {
            //to angle
            float deltaTheta = DistanceToAngle(MoveXDistance);
            // The CurrentAngle setter also moves the card at once, in local position.
            currentCard.CurrentAngle = currentCard.CurrentAngle - deltaTheta;  //angle update

            // A sign of 1 means the finger moved left (start x greater than end x); a zero
            // distance gives NaN, which compares false and so counts as -1.
            int sign = MoveXDistance / Mathf.Abs(MoveXDistance) > 0f ? 1 : -1; //equal 0, negative;

            // A swipe counts only past a quarter of the screen width, e.g. over 270 px on a 1080
            // px wide screen.
            bool spreadOutSwipe = Mathf.Abs(MoveXDistance) > (Screen.width / 4f);

            // Advancing needs an opened card, a card left to spawn, a leftward swipe and no
            // running move; anything else springs back.
            if (currentCard.IsOpen && spreadOutSwipe == true && notCreatedCardDataList.Count != 0 && sign == 1 && InputLockCount < 1)
            {
                MoveToNextNotCreatedList();
                PlayBackgroundEffect(sign);
            }
            else
            {
                MoveCurrentCardToOrigin();
            }
        }

        /// <summary>
        /// when darg release.( spread to clicked )
        /// </summary>
        void MoveCurrentCardToOrigin()
        {
            SetInputLock(true);
            // A move of 0 returns to the current slot, starting from the dragged height.
            currentCard.Rotate(0, true, MoveYDistance);

            // Input stays locked for the move plus 0.1 s, so no tap can start during the return
            // tween.
            Sequence seq = IxmeZa.DOVirtualEx.DelayedCallFix(Data.CardMoveDuration + 0.1f, () =>
            {
                SetInputLock(false);
            });
            TweenKeeper.Add(seq);

            SoundModule.PlaySoundGroup("UI_Deck_Cardslot_RollOver");
        }

        /// <summary>
        /// drag release && drag end 공용사용으로 삼음.
        /// </summary>
        /// <returns></returns>
        CardData GetNextCardData()
        {
            // Takes and removes the head of the list; an empty list throws
            // ArgumentOutOfRangeException.
            CardData cardData = notCreatedCardDataList[0];
            notCreatedCardDataList.RemoveAt(0);
            return cardData;
        }

        /// <summary>
        /// count text update.
        /// </summary>
        /// <param name="opened"></param>
        void SetCardCount(int opened)
        {
            Root.SetCardCountText(opened, totalCardCount);
        }


        /// <summary>
        /// 다음 카드로 넘어가는 함수, 드래그 끝나면 그 위치로 이동한다.
        /// </summary>
        void MoveToNextNotCreatedList()
        {
            SetInputLock(true);

            HideUpgradeIndicators();
            SetShareButtonActive(false);

            CardData cardData = GetNextCardData();

            // The new card must exist before positions are set, as the lines below place it.
            nextCard = CreateItem(cardData);  //일단 array 제일 첫번째(vertical 이면 가장 아래) 위치로.

            ShuffleAnimationElaspedTime(nextCard);

            currentCard.InitializePosition(0, 0, 5);
            // Current sits at angle 0 and next at 2π/5; a move of 1 brings them to -2π/5 and 0, so
            // next becomes the front card.
            nextCard.InitializePosition(1, 0, 5);

            //이동.
            currentCard.Rotate(1, true);
            nextCard.Rotate(1, true);

            // The swap waits for the move plus 0.1 s; until then currentCard is still the outgoing
            // card and input stays locked.
            Sequence seq = IxmeZa.DOVirtualEx.DelayedCallFix(Data.CardMoveDuration + 0.1f, () =>
            {
                SetInputLock(false);

                // Brought to front only on arrival, so it does not draw over the outgoing card
                // during the move.
                nextCard.Canvas.sortingOrder = 5;

                currentCard.Clear();
                EffectPrefabPool.Despawn(currentCard, true);
                // The outgoing card has gone back to the pool; nextCard is null again between
                // moves.
                currentCard = nextCard;
                nextCard = null;
            });
            TweenKeeper.Add(seq);

            SoundModule.PlaySoundGroup("UI_Deck_Cardslot_RollOver");

            // The counter advances at the start of the move, not when it finishes.
            SetCardCount(++currentCardCount);
        }

        /// <summary>
        /// skip this card.
        /// </summary>
        void OpenCardFast(float timeScale)
        {
            SetInputLock(true);

            // Marked open before the timeline runs, so drag release and taps treat it as opened
            // from now on.
            currentCard.IsOpen = true;

            PlayableDirectorHelper timeline = PlayCardOpen(currentCard);
            // A time scale of 2 plays the open timeline twice as fast; it is put back to 1 when it
            // completes.
            timeline.SetTimeScale(timeScale);
            timeline.SetOnComplete(() =>
            {
                //last card and all creaded.
                SetInputLock(false);

                // On the last card, exit replaces open-all and the counter hides.
                if (notCreatedCardDataList.Count == 0)
                {
                    Root.ExitButton.SetActive(true);
                    Root.OpenAllButton.SetActive(false);
                    Root.CardCountText.SetActive(false);
                }
                timeline.SetTimeScale(1.0f);
            });

            var effectObj = PlayCardOpenEffect(currentCard.CardData.rarity);
            var controller = effectObj.GetComponent<EffectController>();
            // The effect runs at the same speed as the timeline.
            controller.SetTimeScale(timeScale);
        }
    }
}
