/*
 * Presents the local player's hand of cards. DrawCard requests are queued and played one per
 * Update, spaced by a configured delay. Each hand card is built from pooled card views (a hand
 * view, a detail view and a dummy) and animated from the library into a slot; in observe mode a
 * face-down card goes straight to the hand. Slots are derived from each holder's sibling index
 * under this transform, so the `cards` list and the child order together define the layout.
 * Message handlers hide or show the hand, rearrange it, swap cards while dragging, and remove,
 * discard or flash cards. Points of removed cards are kept in `releasedPositionCache` so effects
 * can still be placed after the card is gone.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using System;
using System.Collections.Generic;

using ZenviRen.UI;
using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using static MVUIInputModule;
using ZenviRen.Localization;
using ZenviRen.CommonTools;
using ZenviRen.Sound;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Duel;
using IxmeZa;

using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    partial class MyPlayerHandBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Built lazily on first use and reused afterwards. It is parented next to the
        /// "OpponentDetailCardShow" object and placed right after it in sibling order, so dummy
        /// cards of draw animations render in that layer, just after that object, rather than
        /// inside the hand.
        /// </summary>
        private RectTransform HandDrawRoot
        {
            get
            {
                if (handDrawRoot == null)
                {
                    GameObject obj = new GameObject("HandDrawRoot", typeof(RectTransform));
                    DuelSceneMainModule scene = GameSystem.FindModule<DuelSceneMainModule>();
                    Transform detailRoot = scene.FrontLayersTransform.FindChildByName("OpponentDetailCardShow");

                    handDrawRoot = obj.GetComponent<RectTransform>();
                    // The parent must be set before the sibling index, because the index is
                    // relative to the new parent.
                    handDrawRoot.SetParent(detailRoot.parent);
                    handDrawRoot.SetSiblingIndex(detailRoot.GetSiblingIndex() + 1);

                    // The hand's local pose is copied only once, at creation, so later moves of
                    // the hand (such as the hide and show tweens) are not mirrored here.
                    RectTransform rectTr = gameObject.GetComponent<RectTransform>();
                    handDrawRoot.localPosition = rectTr.localPosition;
                    handDrawRoot.localRotation = rectTr.localRotation;
                    handDrawRoot.localScale = rectTr.localScale;
                }
                return handDrawRoot;
            }
        }
        /// <summary>
        /// Counts every direct child of this transform, not just the entries of `cards`, so holders
        /// still drawing and detail cards parented here by ShowCenterCardFromHand also shift the
        /// computed slots.
        /// </summary>
        private int Count => transform.childCount;

        /// <summary>
        /// Runs from 0 up to GlowTime and wraps around, and IsAtBackCycle flips on each wrap, so
        /// every reader sees one shared glow phase.
        /// </summary>
        public float CurrentGlowTime { get; private set; }
        public bool IsAtBackCycle { get; private set; }

        public bool IsHide => isHide;

        private MyPlayerHandModule Module => module ?? (module = GameSystem.FindModule<MyPlayerHandModule>());

        void Awake()
        {
            GameSystem.RegisterObject(this);

            cards = new List<HandCardBehaviour>();

            CurrentGlowTime = 0;
            IsAtBackCycle = false;

            drawDelay = 0;
            drawCardQueue = new Queue<DrawParameter>();

            releasedPositionCache = new Dictionary<int, Vector2>();
        }

        void OnDestroy()
        {
            GameSystem.UnregisterObject(this);
        }

        void Update()
        {
            // Nothing advances until the data repository is loaded, and that includes the draw
            // queue.
            if (!DB.IsInitialized)
                return;

            CurrentGlowTime += Time.deltaTime;
            // The wrap happens only once the ratio exceeds 1. Example: with GlowTime 2, a time of
            // 1.9 plus a delta of 0.2 gives 2.1; 2.1 % 2 = 0.1, and IsAtBackCycle flips.
            if (CurrentGlowTime / DB.PresentationDataRepository.Data.PlayerHand.GlowTime > 1)
            {
                CurrentGlowTime %= DB.PresentationDataRepository.Data.PlayerHand.GlowTime;
                IsAtBackCycle = !IsAtBackCycle;
            }

            // A delay is set only when more draws remain after a dequeue. A draw enqueued while
            // the hand is idle therefore plays on the next frame, and later ones follow one per
            // AddMyHandCardDuration.
            if (drawDelay > 0)
            {
                drawDelay -= Time.deltaTime;
            }
            else if (drawCardQueue.Count > 0)
            {
                var param = drawCardQueue.Dequeue();

                // The face-down path is taken only when observing, the card is not visible, and
                // the observer is not allowed to see the hand.
                if (this.Module.IsObserveMode && !param.CardDesc.IsVisible && !Module.IsObserveModeShowHand)
                {
                    DrawCardObserve(param.CardDesc, param.LibraryCount, param.Index, param.AddedCard, param.Sound);
                }
                else
                {
                    DrawCardInternal(param.CardDesc, param.LibraryCount, param.Index, param.AddedCard, param.Sound);
                }

                if (drawCardQueue.Count > 0)
                {
                    drawDelay = DB.PresentationDataRepository.Data.PlayerHand.AddMyHandCardDuration;
                }
            }
        }

        /// <summary>
        /// Must run before any draw or put, because CreateHandCard refuses to build cards without
        /// `cardPool`. One looping "ready" particle effect is created here and handed to every
        /// HandCardBehaviour built later.
        /// </summary>
        public void Initialize(HandCardPool pool, bool isPvp)
        {
            cardPool = pool;
            isWatchVisualized = isPvp;

            Transform layer = GameObjectEx.Find<Transform>("Root/MyPlayerHandLayer");

            cardInReadyEffect = EffectPrefabPool.Instantiate("Prefabs/FX/Fx_Handcard_loop", layer).GetComponent<ParticleSystem>();
            cardInReadyCanvasGroup = cardInReadyEffect.GetOrAddComponent<CanvasGroup>();
            cardInReadyEffect.gameObject.SetActive(false);

            handler = GetComponent<DetailCardDragHandler>();
            handler.Initialize();
        }

        /// <summary>
        /// Only enqueues the request; Update performs the animation later. The cached released
        /// point for this card id is dropped so GetReleasedPoint cannot return a stale value once
        /// the card is back in the hand. UseCard and RemoveCard call Dictionary.Add, which throws
        /// on an existing key, so this removal also matters for them.
        /// </summary>
        public void DrawCard(CardDesc cardDesc, int libraryCount, int index, HandCard addedCard
            , DrawSound sound = DrawSound.Single)
        {
            var param = new DrawParameter
            {
                CardDesc = cardDesc,
                LibraryCount = libraryCount,
                Index = index,
                AddedCard = addedCard,
                Sound = sound
            };

            drawCardQueue.Enqueue(param);
            releasedPositionCache.Remove(cardDesc.CardId);
        }

        /// <summary>
        /// Places a card without the draw queue or the library animation. CreateHandCard appends
        /// the holder as the last child, so its sibling index gives the right-most slot.
        /// </summary>
        public void PutCard(CardDesc cardDesc, HandCard handCard, bool showAnimation = true)
        {
            CardData cardData = DB.CardDataRepository.GetCardData(cardDesc.Name);
            releasedPositionCache.Remove(cardDesc.CardId);

            GameObject obj = CreateHandCard(cardDesc, cardData, handCard);
            var view = obj.GetComponentInChildren<CardView>();
            var behaviour = obj.GetComponent<HandCardBehaviour>();
            cards.Add(behaviour);

            float scale = DB.PresentationDataRepository.Data.PlayerHand.CardScale;
            var pos = CalculatePosition(obj.transform.GetSiblingIndex());
            if (showAnimation)
            {
                // With animation, the card starts a quarter of the screen height below its slot
                // and tweens up over NoLibraryDuration.
                obj.transform.localPosition = pos - new Vector3(0, Screen.height / 4f, 0);
            }
            else
            {
                obj.transform.localPosition = pos;
            }
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = new Vector3(scale, scale, 1);

            var handCardEffectFlag = new AskFlag { DuelFlag = DuelFlag.UseHandCardEffect };
            // When the queried duel flag is set, the card's info is hidden and a mask effect is
            // spawned under the view's "temporary" child.
            if (handCardEffectFlag.Query() && handCardEffectFlag.HasFlag)
            {
                view.SetVisibleCardInfo(false);
                var eff = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Handcard_Mask_001", view.gameObject.FindChild("temporary").transform);
                eff.transform.localPosition = Vector3.zero;
                eff.transform.localRotation = Quaternion.identity;
                eff.transform.localScale = Vector3.one;
            }

            // Every other card slides to its new slot; the new card is excluded because it is
            // placed or tweened on its own.
            RearrangeAll(behaviour);

            if (showAnimation)
            {
                Sequence seq = DOTween.Sequence();
                var lf = obj.transform.DOLocalMove(pos, DB.PresentationDataRepository.Data.PlayerHand.NoLibraryDuration)
                    .SetEase(DB.PresentationDataRepository.Data.PlayerHand.NoLibraryEase);
                seq.Join(lf);
                // SetNeutral runs only after the card reaches its slot, or at once when there is
                // no animation.
                seq.OnComplete(() => { behaviour.SetNeutral(); });
                Holder.Add(seq);
                seq.Play();
            }
            else
            {
                behaviour.SetNeutral();
            }
        }

        /// <summary>
        /// Swaps the hand card for a detail card at the same world position, turned 180 degrees on
        /// Y and scaled to match the hand. It destroys the hand card's object and removes the
        /// detail card's HitBox assistant, so the shown card takes no input.
        /// HandSequence.HandToCenter then animates it.
        /// </summary>
        public void ShowCenterCardFromHand(CardDesc cardDesc)
        {
            var card = GetCard(cardDesc.CardId);
            CardData cardData = DB.CardDataRepository.GetCardData(cardDesc);
            var showCard = CreateDetailCard(cardDesc, cardData, this.transform);

            var showTr = showCard.transform;

            showTr.localScale = Vector3.one * PresentationTimingConstants.FitDetailToHandScale;
            showTr.position = card.transform.position;
            showTr.localRotation = Quaternion.identity;
            showTr.Rotate(0, -180, 0);

            GameObject.Destroy(card.gameObject);

            MVUIAssistant assistant = showCard.transform.FindChildByPath<MVUIAssistant>("HitBox");
            GameObject.Destroy(assistant);

            Sequence seqA = HandSequence.HandToCenter(showTr);
            Holder.Add(seqA);
        }

        /// <summary>
        /// Builds the same objects as a draw (holder, detail view, loop effect, dummy) but never
        /// adds the card to `cards`, so the hand layout is not affected. onInit is called twice:
        /// first with the holder, then with the dummy. After LibraryToCenter the sequence waits
        /// `removeDelay`, or 1 second when it is null. It then invokes onComplete and destroys both
        /// objects, and when isRemove is set it plays a destroy effect on the front layer canvas.
        /// </summary>
        public void ShowCenterCardFromLibrary(CardDesc cardDesc, Action<GameObject> onInit, Action onComplete, bool isRemove, float? removeDelay)
        {
            var cardData = DB.CardDataRepository.GetCardData(cardDesc.Name);

            GameObject holder = CreateHandCard(cardDesc, cardData, new HandCard(cardDesc));
            holder.SetActive(false);
            var card = CreateDetailCard(cardDesc, cardData, holder.transform);
            card.transform.localScale = Vector3.one * PresentationTimingConstants.FitDetailToHandScale;
            card.SetActive(false);

            var effectObj = EffectTool.PlayLoop("Prefabs/FX/Fx_Handcard", holder.transform);
            effectObj.transform.localPosition = Vector3.zero;
            effectObj.transform.localRotation = Quaternion.identity;
            effectObj.transform.localScale = Vector3.one;
            effectObj.SetActive(false);

            onInit?.Invoke(holder);

            var dummy = new GameObject("Dummy: " + cardDesc.Name, typeof(RectTransform));
            dummy.transform.SetParent(HandDrawRoot);
            dummy.transform.SetAsFirstSibling();
            var dummyCardView = CreateDummyCard(cardDesc, cardData, dummy.transform);
            dummy.SetActive(false);
            onInit?.Invoke(dummy);

            // handCard, detailCard, dummyCard
            List<MVUIAssistant> uiAssistants = new List<MVUIAssistant>(new[]
                {
                    holder.transform.FindChildByPath<MVUIAssistant>("HitBox"),
                    card.transform.FindChildByPath<MVUIAssistant>("HitBox"),
                    dummyCardView.transform.FindChildByPath<MVUIAssistant>("HitBox")
                });
            // These hit boxes are never enabled again here, because the objects are destroyed at
            // the end of the sequence.
            foreach (var asst in uiAssistants)
            {
                asst.enabled = false;
            }

            Sequence seqA = HandSequence.LibraryToCenter(holder.transform, dummy.transform, this.transform);

            seqA.AppendIntervalFix(removeDelay ?? 1);
            seqA.AppendCallbackFix(() =>
            {
                onComplete?.Invoke();

                GameObject.Destroy(dummy);
                GameObject.Destroy(holder);
                if (isRemove)
                {
                    var eff = DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_CardDestroy", frontLayersCanvas.transform).GetOrAddComponent<RectTransform>();
                    eff.anchoredPosition = new Vector2(0, 91);
                    eff.localScale = Vector3.one * 3;
                }
            });

            // Moves the holder to the end of the hand's children; it still counts as a child until
            // it is destroyed.
            holder.transform.SetAsLastSibling();
            Holder.Add(seqA);
        }

        /// <summary>
        /// Returns false when no card in the hand has this id.
        /// </summary>
        public bool IsAboveHand(int cardId)
        {
            var card = cards.FirstOrDefault(item => item.CardId == cardId);
            return card != null ? card.IsAboveHand : false;
        }

        /// <summary>
        /// Linear search over `cards`; returns null when the id is absent, so callers must check
        /// for null.
        /// </summary>
        public HandCardBehaviour GetCard(int cardId)
        {
            foreach (var card in cards)
            {
                if (card.CardId == cardId)
                {
                    return card;
                }
            }

            return null;
        }

        public GameObject GetCardObject(int cardId)
        {
            var card = GetCard(cardId);
            return card?.gameObject;
        }

        /// <summary>
        /// The optional count lets a caller ask for a slot in a hand size that the child count does
        /// not yet reflect. The local slot is converted to world space through this transform.
        /// </summary>
        public Vector3 GetHandCardPosition(int index, int? overrideHandCount = null)
        {
            var local = CalculatePosition(index, overrideHandCount);
            return transform.TransformPoint(local);
        }

        /// <summary>
        /// Normal draw pipeline. The card goes to the centre of the screen (seqA), is held for
        /// HoldDuration, then the detail view appears and the other cards make room while seqB
        /// moves the card to its slot. Part way through, the detail view is swapped for the hand
        /// view with an effect. The card is added to `cards` at once, so id lookups find it while
        /// it is drawing, but all hit boxes and the collider stay off until the whole sequence
        /// completes.
        /// </summary>
        private void DrawCardInternal(CardDesc cardDesc, int libraryCount, int index, HandCard addedCard
            , DrawSound sound = DrawSound.Single)
        {
            CardData cardData = DB.CardDataRepository.GetCardData(cardDesc.Name);

            GameObject holder = CreateHandCard(cardDesc, cardData, addedCard);
            CardView handView = holder.GetComponentInChildren<CardView>();
            HandCardBehaviour behaviour = holder.GetComponent<HandCardBehaviour>();
            holder.SetActive(false);

            CardView detailView = CreateDetailCard(cardDesc, cardData, holder.transform);
            detailView.transform.localScale = Vector3.one * PresentationTimingConstants.FitDetailToHandScale;
            detailView.SetActive(false);

            GameObject effectObj = EffectTool.PlayLoop("Prefabs/FX/Fx_Handcard", holder.transform);
            effectObj.transform.localPosition = Vector3.zero;
            effectObj.transform.localRotation = Quaternion.identity;
            effectObj.transform.localScale = Vector3.one;
            effectObj.SetActive(false);

            var dummy = new GameObject("Dummy: " + cardDesc.Name, typeof(RectTransform));
            dummy.transform.SetParent(HandDrawRoot);
            dummy.transform.SetAsFirstSibling();
            var dummyCardView = CreateDummyCard(cardDesc, cardData, dummy.transform);
            dummy.SetActive(false);

            behaviour.RelatedDummy = dummy;

            // This local value shadows the `drawDelay` field. It is the hold time at the centre,
            // not the spacing between queued draws.
            float drawDelay = DB.PresentationDataRepository.Data.PlayerHand.HoldDuration;

            var seq = DOTween.Sequence();
            List<MVUIAssistant> uiAssistants = new List<MVUIAssistant>(new[]
                {
                    holder.transform.FindChildByPath<MVUIAssistant>("HitBox"),
                    detailView.transform.FindChildByPath<MVUIAssistant>("HitBox"),
                    dummyCardView.transform.FindChildByPath<MVUIAssistant>("HitBox")
                });
            foreach (var asst in uiAssistants)
            {
                asst.enabled = false;
            }

            cards.Add(behaviour);

            Sequence seqA = HandSequence.LibraryToCenter(holder.transform, dummy.transform, this.transform);

            // The holder becomes the last child before its target slot is computed, so seqB aims
            // at the right-most slot.
            holder.transform.SetAsLastSibling();

            Sequence seqB = HandSequence.CenterToMyHand(holder.transform, dummy.transform
                , CalculatePosition(holder.transform.GetSiblingIndex()));

            seqB.OnComplete(() =>
            {
                cardPool.DespawnCard(dummyCardView.gameObject.name, dummyCardView);
                GameObject.Destroy(dummy.gameObject);
            });

            seq.Append(seqA);
            seq.AppendIntervalFix(drawDelay);
            seq.AppendCallbackFix(() =>
            {
                detailView.SetActive(true);
                // The other cards are laid out as if the hand held index+1 cards, whatever the
                // current child count is. Example: for index 4 the count is 5, so the card at
                // sibling 0 gets mul -2.
                RearrangeAll(behaviour, index + 1);
            });
            // Join places seqB at the same time position as the preceding callback, so the move to
            // the hand starts right after the hold, together with the rearrangement.
            seq.Join(seqB);

            bool changeDone = false;
            seq.OnUpdate(() =>
            {
                // ElapsedPercentage(true) measures progress over the whole sequence, and
                // `changeDone` makes the swap run only once. Example: with a timing of 0.6, the
                // swap fires on the first frame past 60%.
                if (seq.ElapsedPercentage(true) > DB.PresentationDataRepository.Data.PlayerHand.ChangeToHandCardTiming
                    && !changeDone)
                {
                    GameObject detailObj = detailView.gameObject;

                    changeDone = true;
                    HandSequence.ChangingEffect(detailObj, handView.gameObject, effectObj, delegate
                    {
                        // A Unity object that has been destroyed compares equal to null, so the
                        // despawn is skipped if the detail view is already gone.
                        if (detailObj != null)
                        {
                            cardPool.DespawnCard(detailView.gameObject.name, detailView);
                        }
                        EffectTool.Destroy(effectObj);
                    }).Play();
                }
            });

            // Module is resolved now, and the callback uses null-conditional calls, so completion
            // does nothing to the module if none was found.
            var playerHand = Module;
            seq.OnComplete(() =>
            {
                foreach (var asst in uiAssistants)
                {
                    asst.enabled = true;
                }
                behaviour.Collider.enabled = true;

                behaviour.SetNeutral();
                playerHand?.UpdateDisable();
                playerHand?.UpdateSynergy();
            });

            seq.Play();
            Holder.Add(seq);
        }

        /// <summary>
        /// Face-down draw for observers. There is no detail view and no change effect: the holder
        /// is marked flipped and LibraryToHand moves it straight from the library to its slot.
        /// Afterwards it is finished the same way as DrawCardInternal.
        /// </summary>
        private void DrawCardObserve(CardDesc cardDesc, int libraryCount, int index, HandCard addedCard
            , DrawSound sound = DrawSound.Single)
        {
            CardData cardData = DB.CardDataRepository.GetCardData(cardDesc.Name);

            GameObject holder = CreateHandCard(cardDesc, cardData, addedCard);
            HandCardBehaviour behaviour = holder.GetComponent<HandCardBehaviour>();
            holder.SetActive(false);

            var dummy = new GameObject("Dummy: " + cardDesc.Name, typeof(RectTransform));
            dummy.transform.SetParent(HandDrawRoot);
            dummy.transform.SetAsFirstSibling();
            var dummyCardView = CreateDummyCard(cardDesc, cardData, dummy.transform);
            dummy.SetActive(false);

            behaviour.RelatedDummy = dummy;
            behaviour.isFlipped = true;

            var seq = DOTween.Sequence();
            List<MVUIAssistant> uiAssistants = new List<MVUIAssistant>(new[]
                {
                    holder.transform.FindChildByPath<MVUIAssistant>("HitBox"),
                    dummyCardView.transform.FindChildByPath<MVUIAssistant>("HitBox")
                });
            foreach (var asst in uiAssistants)
            {
                asst.enabled = false;
            }

            cards.Add(behaviour);

            Sequence seqA = HandSequence.LibraryToHand(holder.transform, dummy.transform
                , this.transform
                , CalculatePosition(holder.transform.GetSiblingIndex()));

            holder.transform.SetAsLastSibling();

            seqA.OnComplete(() =>
            {
                cardPool.DespawnCard(dummyCardView.gameObject.name, dummyCardView);
                GameObject.Destroy(dummy.gameObject);
            });

            // The other cards start making room at time zero, in parallel with the card's flight,
            // using index+1 as the hand size.
            seq.AppendCallbackFix(() => RearrangeAll(behaviour, index + 1));
            seq.Join(seqA);

            var playerHand = Module;
            seq.OnComplete(() =>
            {
                foreach (var asst in uiAssistants)
                {
                    asst.enabled = true;
                }
                behaviour.Collider.enabled = true;

                behaviour.SetNeutral();
                playerHand?.UpdateDisable();
                playerHand?.UpdateSynergy();
            });

            seq.Play();
            Holder.Add(seq);
        }

        /// <summary>
        /// Builds an empty RectTransform holder named "CardSprite: &lt;name&gt;" as the last child
        /// of the hand. The holder gets a disabled BoxCollider (the draw sequences enable it on
        /// completion), a pooled hand-usage card view and a HandCardBehaviour. It returns null
        /// after logging when any argument is null or the pool is missing.
        /// </summary>
        private GameObject CreateHandCard(CardDesc cardDesc, CardData cardData, HandCard card)
        {
            if (cardDesc == null || cardData == null || card == null)
            {
                Trace.Error("입력 인자가 null입니다: " + (cardDesc == null) + " " + (cardData == null) + " " + (card == null));
                return null;
            }
            if (cardPool == null)
            {
                Trace.Error("카드풀이 없습니다");
                return null;
            }

            var obj = new GameObject("CardSprite: " + cardDesc.Name, typeof(RectTransform));
            var collider = obj.AddComponent<BoxCollider>();
            collider.size = new Vector3(130, 230, 1);
            collider.enabled = false;

            obj.transform.SetParent(transform);

            CardView view = cardPool.SpawnCard(cardDesc.Name, cardDesc.Level, cardData,
                MyPlayerHandModule.CardUsage.Hand, obj.transform);

            // The visibility marker is set only in PvP or when the observer is shown the hand;
            // otherwise the view keeps whatever the pool gave it.
            if ( isWatchVisualized || Module.IsObserveModeShowHand )
            {
                view.VisibleWatchMarker = cardDesc.IsVisible;
            }

            HandCardBehaviour behaviour = obj.AddComponent<HandCardBehaviour>();
            behaviour.Initialize(card, cardInReadyEffect, cardInReadyCanvasGroup);

            return obj;
        }

        /// <summary>
        /// Detail and dummy views come from the same pool as hand views, distinguished only by the
        /// usage value.
        /// </summary>
        private CardView CreateDetailCard(CardDesc cardDesc, CardData cardData, Transform holder)
        {
            return cardPool.SpawnCard(cardDesc.Name, cardDesc.Level, cardData,
                MyPlayerHandModule.CardUsage.Detail, holder);
        }

        private CardView CreateDummyCard(CardDesc cardDesc, CardData cardData, Transform holder)
        {
            return cardPool.SpawnCard(cardDesc.Name, cardDesc.Level, cardData,
                MyPlayerHandModule.CardUsage.Dummy, holder);
        }

        /// <summary>
        /// Cards are spread symmetrically around CenterPosition along a unit direction tilted by
        /// CardAngle degrees, CardGap apart. Example: CardAngle 0, gap 100, count 4 gives mul
        /// values -1.5, -0.5, 0.5 and 1.5, that is x offsets of -150, -50, 50 and 150.
        /// </summary>
        private Vector3 CalculatePosition(int index, int? overrideHandCount = null)
        {
            int count = overrideHandCount ?? Count;

            Vector3 dir = new Vector3(1, Mathf.Tan(DB.PresentationDataRepository.Data.PlayerHand.CardAngle * Mathf.Deg2Rad), 0);
            dir.Normalize();
            // index    0   1   2
            // count-1  2   2   2
            float mul = index - (count - 1) / 2f; // count: 1    0    0    0 / 2    0 -0.5 / 0 0.5 / 3   -1   0 1 
            return DB.PresentationDataRepository.Data.PlayerHand.CenterPosition + (DB.PresentationDataRepository.Data.PlayerHand.CardGap * dir * mul);
        }

        /// <summary>
        /// The slot comes from the card's current sibling index, so any reordering (such as a swap
        /// in Collide) must happen before this is called.
        /// </summary>
        private Tween Rearrange(HandCardBehaviour target, int? overrideHandCount = null)
        {
            Vector3 position = CalculatePosition(target.transform.GetSiblingIndex(), overrideHandCount);
            Tweener rearranged = target.transform.DOLocalMove(position, DB.PresentationDataRepository.Data.PlayerHand.OtherCardsMoveDuration)
                .SetEase(DB.PresentationDataRepository.Data.PlayerHand.OtherCardsMoveEase);

            return rearranged;
        }

        /// <summary>
        /// All tweens are joined, so every card starts moving at once. Cards being drawn or dragged
        /// are skipped because their own animation or the pointer controls them.
        /// </summary>
        private void RearrangeAll(HandCardBehaviour exception = null, int? overrideHandCount = null)
        {
            Sequence seq = DOTween.Sequence();
            foreach (var card in cards)
            {
                if (card == exception)
                    continue;
                // except confirm
                if (card.IsDrawing())
                    continue;
                // drag
                if (card.IsDragging())
                    continue;

                Tween rearranged = Rearrange(card, overrideHandCount);
                seq.Join(rearranged);
            }

            Holder.Add(seq);
        }

        private void Discard(HandCardBehaviour target)
        {
            // Card swaps are blocked while this flag is set. It is cleared when the copy reaches
            // the library, or when there is no library card to copy.
            isDiscardingSomething = true;

            // The library card is captured now. If the library is empty at this moment, the card
            // simply falls and is destroyed, with no flight back to the library.
            Library lib = GameSystem.FindModule<BattlefieldModule>().MyLibrary;
            Transform libraryCard = lib.GetLibraryCount() > 0 ? lib.GetBottomTransform() : null;

            PlayerHandPresentationData handData = DB.PresentationDataRepository.Data.PlayerHand;

            float botMoveY = handData.LocalMoveY;
            float botMoveTime = handData.LocalMoveDuration;
            Ease botEase = handData.LocalMoveEase;

            // 라이브러리 카드를 이미지 소스로 사용
            float moveDur = handData.ToLibraryMoveDuration;
            float rotateDur = handData.ToLibraryRotateDuration;
            Ease moveEase = handData.ToLibraryMoveEase;
            Ease rotEase = handData.ToLibraryRotateEase;
            Ease scaleEase = handData.ToLibraryScaleEase;

            // The card turns to its back in 0.15 seconds while it falls, so the library copy made
            // later starts from a matching face-down pose.
            Tweener rot = target.transform.DOLocalRotate(new Vector3(0, 180, 0), 0.15f);
            Holder.Add(rot);

            target.SetDiscard();
            // Taken out of `cards` and moved under `removeRoot` at once, so later rearrangements
            // and sibling-based slots ignore it.
            cards.Remove(target);
            target.transform.SetParent(removeRoot);

            // A relative drop by LocalMoveY; the library leg starts only when this tween finishes.
            Tweener fall = target.transform.DOLocalMoveY(botMoveY, botMoveTime).SetRelative().SetEase(botEase);

            fall.OnComplete(() =>
            {
                if (libraryCard == null)
                {
                    isDiscardingSomething = false;
                    cardPool.DespawnCard(target.CardView.gameObject.name, target.CardView);
                    GameObject.Destroy(target.gameObject);
                    return;
                }

                // The copy starts from the fallen card's world pose and is turned 180 degrees on
                // Y, then it is parented under the library card as its first child.
                Transform instanceCardTr = Transform.Instantiate(libraryCard, target.transform.parent);
                instanceCardTr.position = target.transform.position;
                instanceCardTr.rotation = target.transform.rotation;
                instanceCardTr.Rotate(0, 180, 0);
                instanceCardTr.localScale = target.transform.localScale * 100;
                instanceCardTr.SetParent(libraryCard.transform);
                instanceCardTr.SetAsFirstSibling();

                // 비주얼 카드를 즉시 회수
                cardPool.DespawnCard(target.CardView.gameObject.name, target.CardView);
                // 조작 카드를 파괴
                GameObject.Destroy(target);

                Sequence seq = DOTween.Sequence();

                // Position, rotation and scale are tweened together toward the library card; the
                // discard flag is cleared and the copy destroyed when all three finish.
                seq.Join(instanceCardTr.DOMove(libraryCard.position, moveDur).SetEase(moveEase));
                seq.Join(instanceCardTr.DORotate(libraryCard.rotation.eulerAngles, rotateDur).SetEase(rotEase));
                seq.Join(instanceCardTr.DOScale(libraryCard.localScale, moveDur).SetEase(scaleEase));
                seq.OnComplete(() =>
                {
                    isDiscardingSomething = false;
                    GameObject.Destroy(instanceCardTr.gameObject);
                });
                Holder.Add(seq);
            });
            Holder.Add(fall);

            var discardSoundFlag = new AskFlag { DuelFlag = DuelFlag.DisableDiscardSound };
            // The throw sound plays only when the query succeeds and the DisableDiscardSound flag
            // is absent.
            if (discardSoundFlag.Query() && !discardSoundFlag.HasFlag)
                SoundModule.PlaySoundGroup("Bf_Card_Throw");
        }

        /// <summary>
        /// Swaps the dragged card with any other hand card under the pointer. It does nothing while
        /// a discard is running, when the flag query fails, or when card swapping is disabled.
        /// </summary>
        private void Collide(HandCardBehaviour holder)
        {
            var cardSwapFlag = new AskFlag { DuelFlag = DuelFlag.DisableCardSwap };
            if (isDiscardingSomething == true || !cardSwapFlag.Query() || cardSwapFlag.HasFlag)
                return;

            Ray ray = gameCamera.ScreenPointToRay(Input.mousePosition);
            // The ray is cast from the mouse position through the game camera, out to 100 units,
            // and every hit is examined.
            RaycastHit[] hits = Physics.RaycastAll(ray, 100);

            foreach (RaycastHit hit in hits)
            {
                // swap position with found entity
                HandCardBehaviour foundHolder = hit.transform.GetComponent<HandCardBehaviour>();
                // Hits without a HandCardBehaviour, and the dragged card itself, are ignored.
                if (foundHolder == null || holder.CardId == foundHolder.CardId)
                    continue;

                BoxCollider animated = foundHolder.Collider;
                // The hit card's collider stays off for 70% of the move duration, so it is not hit
                // again and swapped back while it slides to its new slot.
                animated.enabled = false;

                int foundIndex = foundHolder.transform.GetSiblingIndex();
                // Example: dragging the card at index 1 over the one at index 3 moves the dragged
                // card to index 3 and shifts the cards at 2 and 3 down by one; RearrangeAll then
                // slides everyone except the dragged card.
                holder.transform.SetSiblingIndex(foundIndex);

                RearrangeAll(holder);

                float dur = DB.PresentationDataRepository.Data.PlayerHand.OtherCardsMoveDuration;
                Holder.Add(DOVirtualEx.DelayedCallFix(dur * 0.7f, () =>
                {
                    animated.enabled = true;
                }));
            }
        }

        /// <summary>
        /// Uses the live card's current point while the card exists. After UseCard or RemoveCard it
        /// falls back to the cached point, and to the zero vector when nothing is cached.
        /// </summary>
        public Vector2 GetReleasedPoint(int cardId)
        {
            var card = GetCard(cardId);
            return card != null ? card.CurrentPoint
                : releasedPositionCache.GetOrDefault(cardId, Vector2.zero);
        }

        [Handler]
        private void OnHandle(HideMyHand msg)
        {
            // The guard keeps repeated hide messages from stacking relative offsets.
            if (isHide)
                return;
            isHide = true;

            Tweener tr = transform.DOLocalMoveY(-500f, PresentationTimingConstants.HudAppearDuration).SetRelative().SetEase(Ease.OutBack);
            Holder.Add(tr);
        }


        [Handler]
        private void OnHandle(ShowMyHand msg)
        {
            if (!isHide)
                return;
            isHide = false;

            // The inverse relative move of the hide, so a hide followed by a show returns the hand
            // to where it started.
            Tweener tr = transform.DOLocalMoveY(500f, PresentationTimingConstants.HudAppearDuration).SetRelative().SetEase(Ease.OutBack);
            Holder.Add(tr);
        }

        /// <summary>
        /// Rearranges every card, with no exception, from their current sibling order.
        /// </summary>
        [Handler]
        private void OnHandle(RearrangeCards msg)
        {
            // 의도: UI로직에서 핸드 개수가 바뀌었을 상황에 강제로 다시 프레젠테이션에 통보. 원래는 프레젠테이션에서 알아서 처리하는건데 UI로직에서 다른 연출중이라서 이벤트 침범이 걱정됨.
            RearrangeAll();
        }

        [Handler]
        private void OnHandle(ReleaseCard msg)
        {
            // This assumes the card exists; the lookup result is used without a null check.
            GameObject obj = GetCardObject(msg.CardId);

            Vector3 outPos = CalculatePosition(obj.transform.GetSiblingIndex());
            Vector3 inPos = obj.transform.localPosition;

            // `opposite` points from the card's slot toward its current position, so the card is
            // placed 300 units from its slot on the side where it already was. If the card sits
            // exactly on its slot, the direction is zero and it stays there.
            Vector3 dir = outPos - inPos;
            Vector3 opposite = -dir.normalized;

            obj.transform.localPosition = outPos + opposite * 300;
        }

        [Handler]
        private void OnHandle(UseCard msg)
        {
            // Unknown ids are ignored. Otherwise the point is cached for later effects, the card
            // leaves `cards` and its view returns to the pool before the rest of the hand closes
            // the gap.
            var card = GetCard(msg.CardID);
            if (card == null)
                return;
            releasedPositionCache.Add(card.CardId, card.CurrentPoint);
            cards.Remove(card);
            card.transform.SetParent(removeRoot);

            cardPool.DespawnCard(card.CardView.gameObject.name, card.CardView);
            GameObject.Destroy(card.gameObject);

            RearrangeAll();
        }

        [Handler]
        private void OnHandle(RemoveCard msg)
        {
            // A card still being drawn is recovered and always removed without the discard
            // animation.
            var card = GetCard(msg.CardID);
            cards.Remove(card);
            if (card == null)
                return;
            releasedPositionCache.Add(card.CardId, card.CurrentPoint);
            if (card.IsDrawing())
            {
                card.RemoveFailureRecover();
                msg.IsDiscard = false;
            }

            // Deactivating every RaycastTarget stops the card from taking input while it is being
            // removed.
            var col = card.GetComponentsInChildren<RaycastTarget>();
            foreach (var ra in col)
            {
                ra.gameObject.SetActive(false);
            }

            // The discard path animates the card back to the library; the other path despawns it
            // at once and closes the gap in the hand.
            if (msg.IsDiscard)
            {
                Discard(card);
            }
            else
            {
                card.transform.SetParent(removeRoot);

                cardPool.DespawnCard(card.CardView.gameObject.name, card.CardView);
                GameObject.Destroy(card.gameObject);

                RearrangeAll();
            }
        }

        [Handler("CardSprite")]
        private void OnHandle(MVUIDrag msg)
        {
            // Drags are ignored in observe mode. Otherwise the drag event is resolved to its
            // HandCardBehaviour for a possible swap.
            if (Module.IsObserveMode)
                return;
            Collide(msg.GameObject.GetComponentInParent<HandCardBehaviour>());
        }

        [Handler]
        private void OnHandle(ChangeLanguageMessage msg)
        {
        }

        [Handler]
        private void OnHandle(PlayDisappearCard msg)
        {
            // Skipped while the hand is hidden.
            if (isHide)
                return;
            PlayableDirectorHelper comp;
            var cardObj = GetCardObject(msg.CardId);
            if (cardObj != null)
            {
                // The card fades out in 0.1 seconds, and the destroy effect is placed as the next
                // sibling, so it draws over the card. The hand is rearranged when the effect
                // completes.
                cardObj.GetComponentInChildren<CanvasGroup>().DOFade(0, 0.1f);
                comp = DirectorTool.PlayOnce("Prefabs/FX001/Fx_Duel_CardDestroy_TypeC_Size", this.transform);
                comp.transform.SetSiblingIndex(cardObj.transform.GetSiblingIndex() + 1);
                comp.AddOnComplete(() => RearrangeAll());
            }
            else
            {
                // When the card no longer exists, the effect plays under `removeRoot`, at the
                // cached released point.
                comp = DirectorTool.PlayOnce("Prefabs/FX001/Fx_Duel_CardDestroy_TypeC_Size", removeRoot);
            }
            var rectTr = comp.GetOrAddComponent<RectTransform>();
            rectTr.anchoredPosition = GetReleasedPoint(msg.CardId);
            // The effect is sized a little above the scale of a selected card: 1.05 times
            // SelectCardScale.
            rectTr.localScale = Vector3.one * 1.05f * DB.PresentationDataRepository.Data.PlayerHand.SelectCardScale;

        }

        [Handler]
        private void OnHandle(PlayReusableCard msg)
        {
            // Skipped while the hand is hidden. The presentation is placed under `removeRoot`,
            // with the same position and scale rule as the disappear effect.
            if (isHide)
                return;
            new PlayReuseableCardPresentation
            {
                TargetTransform = removeRoot,
                InitAction = (eff) =>
                {
                    var rectTr = eff.GetOrAddComponent<RectTransform>();
                    rectTr.anchoredPosition = GetReleasedPoint(msg.CardId);
                    rectTr.localScale = Vector3.one * 1.05f * DB.PresentationDataRepository.Data.PlayerHand.SelectCardScale;
                }
            }.Dispatch();

        }
    }
}
