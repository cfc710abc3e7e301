using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using UnityEngine;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;

namespace ZenviRen.UI.Shop
{
    /// <summary>
    /// A way of showing the cards of an opened random box on the box's screen (Root): the cards
    /// come as items on a ring of CARD_RING_COUNT slots, the player opens them by tapping and
    /// moves on by tapping or swiping. OnComplete ends the presentation. While InputLockCount is
    /// above zero the screen takes no input.
    /// </summary>
    public abstract class RandomBoxPresentationBase
    {
        protected const int CARD_RING_COUNT = 5;

        const string ITEM_PREFAB_PATH = "Prefabs/Cutscene/RandomBox/RandomBoxItem";
        const string OPEN_EFFECT_PREFAB_PATH = "Prefabs/Cutscene/RandomBox/Fx_RandomBox_CardOpen_";
        const string SWIPE_EFFECT_PREFAB_PATH = "Prefabs/Cutscene/RandomBox/Fx_RandomBox_BackSwipe";

        public RandomBoxComponent Root { get; private set; }
        public RandomBoxPresentationData Data { get; private set; }
        public Action OnComplete { get; set; }
        public int InputLockCount { get; protected set; }

        /// <summary>
        /// Every tween of the presentation, killed when it is cleared.
        /// </summary>
        protected List<Tween> TweenKeeper { get; private set; }

        /// <summary>
        /// Where the drag began and is now, and how far it went (x towards the left, y upwards).
        /// </summary>
        public Vector2 StartPosition { get; set; }
        protected Vector2 EndPosition { get; set; }
        protected float MoveXDistance { get; set; }
        protected float MoveYDistance { get; set; }

        protected int currentCardCount;
        protected int totalCardCount;
        protected List<CardData> notCreatedCardDataList = new List<CardData>();
        protected RandomBoxItemController currentCard;
        protected RandomBoxItemController nextCard;

        protected RandomBoxPresentationBase(RandomBoxComponent root, RandomBoxPresentationData data)
        {
            Root = root;
            Data = data;
            TweenKeeper = new List<Tween>();
        }

        public abstract void Initialize(List<string> cardList);
        public abstract void Clear();
        public abstract RandomBoxItemController GetCurrentItem();
        public abstract void PlayAppear();
        public abstract void OnSkip();
        public abstract bool IsClickable();
        public abstract void OnClickScreen();
        public abstract void OnDown();
        public abstract void OnDrag(Vector2 origin, Vector2 delta);
        public abstract void OnDragRelease();

        protected List<CardData> GetCardDatas(List<string> cardList)
        {
            return cardList.Select(x => CardDataRepository.GetCardData(x)).ToList();
        }

        /// <summary>
        /// A card item, from the pool, below the screen's card anchor.
        /// </summary>
        protected RandomBoxItemController CreateItem(CardData cardData)
        {
            var item = EffectPrefabPool.Spawn(ITEM_PREFAB_PATH, Root.CardAnchor).GetOrAddComponent<RandomBoxItemController>();
            item.Initialize(cardData, Data, Data.ShardType, Root.GetComponent<RandomBoxMainPresentation>());
            return item;
        }

        /// <summary>
        /// Locks are counted: each lock needs its own unlock.
        /// </summary>
        protected void SetInputLock(bool isLock)
        {
            InputLockCount = Math.Max(0, InputLockCount + (isLock ? 1 : -1));
        }

        protected void HideUpgradeIndicators()
        {
            Root.UpgradeStatus.SetActive(false);
            Root.UpgradeButton.SetActive(false);
            Root.GoldPriceText.SetActive(false);
            Root.ParticlePriceText.SetActive(false);
            Root.ParticlePriceIconSelector.SetActive(false);
        }

        protected void SetShareButtonActive(bool active)
        {
            Root.ShareButton.SetActive(active);
        }

        /// <summary>
        /// The drag distance as an angle on the ring: DragDistancePerCard turns it by one slot.
        /// </summary>
        protected float DistanceToAngle(float distance)
        {
            return Mathf.PI * 2 / CARD_RING_COUNT * distance / Data.DragDistancePerCard;
        }

        /// <summary>
        /// The swipe's trail behind the cards, turned to the swipe's side.
        /// </summary>
        protected void PlayBackgroundEffect(int sign)
        {
            var effect = EffectTool.PlayOnce(SWIPE_EFFECT_PREFAB_PATH, Root.BackgroundEffectAnchor);
            if (effect != null)
            {
                effect.transform.localScale = effect.transform.localScale.OverrideX(sign);
            }
        }

        /// <summary>
        /// Starts the item's looping animations at a random point, so cards don't move in step.
        /// </summary>
        protected void ShuffleAnimationElaspedTime(RandomBoxItemController item)
        {
            foreach (var animator in item.GetComponentsInChildren<HolderableAnimator>())
            {
                animator.JumpTime(UnityEngine.Random.Range(0f, animator.Duration));
            }
        }

        /// <summary>
        /// Opens the item's card; its timeline is returned for the caller to follow.
        /// </summary>
        protected PlayableDirectorHelper PlayCardOpen(RandomBoxItemController item)
        {
            item.PlayOpenSequence();
            item.SetCardVisible(true);
            item.PlayAura();
            return item.Helper;
        }

        protected GameObject PlayCardOpenEffect(CardRarity rarity)
        {
            return EffectTool.PlayOnce(OPEN_EFFECT_PREFAB_PATH + rarity, Root.CardAnchor);
        }

        /// <summary>
        /// Stops what is running and unlocks the screen.
        /// </summary>
        protected void PreClear()
        {
            foreach (var tween in TweenKeeper)
            {
                tween.Kill(false);
            }
            TweenKeeper.Clear();
            InputLockCount = 0;
        }

        /// <summary>
        /// The item goes back to the pool.
        /// </summary>
        protected void ClearCardAnchor(RandomBoxItemController item)
        {
            if (item == null)
            {
                return;
            }
            item.KillTweens();
            EffectPrefabPool.Despawn(item, true);
        }

        protected void PostClear()
        {
            currentCard = null;
            nextCard = null;
            notCreatedCardDataList.Clear();
            Root.CardCountText.SetActive(false);
            HideUpgradeIndicators();
            SetShareButtonActive(false);
        }
    }
}
