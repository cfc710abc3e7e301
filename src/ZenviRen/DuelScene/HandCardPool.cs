/*
 * Pools CardView objects under keys of the form "cardName/usage", so each key holds at most one
 * idle view. Initialize builds an off-screen world-space canvas root and loads the hand and detail
 * templates; their rotation and scale are used to reset each spawned card. Preload fills the pool
 * with one view per usage for each card, unless memory-save mode (low graphics quality) is on.
 * SpawnCard takes a pooled view or creates one, then resets and activates it. DespawnCard parks
 * the view under the root and deactivates it, or destroys it in memory-save mode. PreloadEnd hides
 * the root once preloading is done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvtaRel.Data;
using ZenviRen.Data;
using Melvezo;
using static ZenviRen.Data.DB;
using ZenviRen.UI;
using Sirenix.Utilities;
using UnityEngine.Rendering;
using IxmeZa;

namespace ZenviRen.DuelScene {
    internal partial class HandCardPool {
        static readonly string CARD_HAND_RT_PREFAB = "Prefabs/UI/Card/CARD_Hand_RT";
        static readonly string CARD_HAND_PREFAB = "Prefabs/UI/Card/CARD_Hand";
        static readonly string CARD_DETAIL_PREFAB = "Prefabs/UI/Card/CARD_Detail";

        /// <summary>
        /// Keyed by "cardName/usage", for example "Foo/Hand". Each key holds one inactive view,
        /// parented under poolRoot.
        /// </summary>
        Dictionary<string, CardView> pooledCards; // dictionary for managing all pooled Cards

        /// <summary>
        /// Chooses the RT hand prefab or the plain hand prefab. The plain path also adds and
        /// removes a "temporary" child on each spawn and despawn.
        /// </summary>
        bool useRT;
        private Transform originalHand;
        private Transform originalDetail;

        /// <summary>
        /// Set from GraphicsConfig.BelowNormalQuality in Initialize. When true, Preload does
        /// nothing and DespawnCard destroys views instead of pooling them.
        /// </summary>
        private bool isMemorySave;

        public HandCardPool(bool useRT = true) {
            this.useRT = useRT;
            Initialize();
        }

        public void EmptyPool() {
            // 이미 생성되어 있는 카드를 모두 제거한다.
            poolRoot.transform.ClearChildren();
            // The dictionary is replaced after the children are cleared, so no entry refers to a
            // view that was just removed.
            pooledCards = new Dictionary<string, CardView>();
        }

        public void Preload(List<KeyValuePair<string, int>> cards) {
            // 성능을 위한 미리 생성 기능이 비활성화 된경우 실행하지 않는다.
            if (isMemorySave) return;
            
            foreach (var card in cards) {
                // Each pair is a card name and its level; the level is passed to CreateCardView.
                var cardData = CardDataRepository.GetCardData(card.Key);
                // Builds one view for every CardUsage value. Any value other than Hand, Dummy or
                // Detail reaches the default branch of CreateCardView and throws.
                foreach (MyPlayerHandModule.CardUsage usage in Enum.GetValues(typeof(MyPlayerHandModule.CardUsage))) {
                    CardView cardView;
                    string prefabName = string.Format("{0}/{1}", card.Key, usage.ToString());
                    cardView = CreateCardView(card.Key, card.Value, cardData, usage, poolRoot.transform);
                    cardView.name = prefabName;

                    pooledCards[prefabName] = cardView;
                }
            }
        }

        public CardView SpawnCard(string cardName, int level, CardData cardData, MyPlayerHandModule.CardUsage usage, Transform holder) {
            string prefabName = string.Format("{0}/{1}", cardName, usage.ToString());

            CardView spawnedCard;
            // The view is taken out of the dictionary, so the same instance cannot be handed out
            // twice while it is in use.
            if (pooledCards.TryGetValue(prefabName, out spawnedCard)) {
                pooledCards.Remove(prefabName);
                spawnedCard.transform.SetParent(holder);
            } else {
                // 증강카드가 풀에 없으면 신규로 생성 및 설정
                spawnedCard = CreateCardView(cardName, level, cardData, usage, holder);
            }

            // The view is renamed to its key so callers can pass obj.name back to DespawnCard.
            spawnedCard.name = prefabName;
            spawnedCard.transform.localPosition = Vector3.zero;
            // Rotation and scale come from the template for this usage. A pooled view may have
            // been moved or scaled while it was in use.
            spawnedCard.transform.localRotation = GetOriginalRotation(usage);
            spawnedCard.transform.localScale = GetOriginalScale(usage);

            spawnedCard.gameObject.SetActive(true);
            spawnedCard.EnableAutoFlip();
            
            // Dummy views are shown face down, and Detail views share their prefab.
            if (usage == MyPlayerHandModule.CardUsage.Dummy) {
                spawnedCard.IsBackSide = true;
            }

            // A child named "HitBox" must exist. It is switched on with every spawn.
            var hitbox = spawnedCard.transform.FindChildByName("HitBox").gameObject;
            hitbox.SetActive(true);

            // The "temporary" child made here is looked up and destroyed in DespawnCard, so the
            // two paths have to stay paired.
            if (!useRT) {
                var tempImage = new GameObject("temporary");
                tempImage.transform.SetParent(spawnedCard.transform, false);
            }

            return spawnedCard;
        }

        public void PreloadEnd() {
            // Hides the whole pool root after preloading; the pooled views stay inactive beneath
            // it.
            if (poolRoot != null) poolRoot.SetActive(false);
        }

        /// <summary>
        /// objName is used as the pool key. It should be the "cardName/usage" name that SpawnCard
        /// gave the view.
        /// </summary>
        public void DespawnCard(string objName, CardView obj) {
            if (isMemorySave) {
                // Destroy가 아닌 SetActive(false)를 할 시에 GIS 리소스가 회수 되지 않아 증가함.
                // 그래서 특정 사양 장비일 경우 그냥 Destroy를 시켜줘야함..
                UnityEngine.Object.Destroy(obj.gameObject);
                return;
            }

            string prefabName = objName;
            obj.transform.SetParent(poolRoot.transform);


            //같은 카드가 생성되서 기존의 것을 Destroy 처리합니다.
            if (pooledCards.ContainsKey(prefabName) && pooledCards[prefabName] != obj) {
                UnityEngine.Object.Destroy(pooledCards[prefabName].gameObject);
            }

            // Auto-flip is turned off while the view sits idle, and SpawnCard turns it back on.
            obj.DisableAutoFlip();

            if (!useRT) {
                var tempImage = obj.gameObject.FindChild("temporary");
                tempImage.DestroySelf();
            }

            pooledCards[prefabName] = obj;
            obj.gameObject.SetActive(false);
        }

        void Initialize() {
            poolRoot = new GameObject("CardPoolRoot");
            // The root sits far off to the side at x = 10000, so preloaded cards do not show in
            // the scene.
            poolRoot.transform.localPosition = new Vector3(10000f, 0, 0);
            var pollCanvas = poolRoot.GetOrAddComponent<Canvas>();
            // A world-space canvas gives UI card views a place to exist under the root, rendered
            // with the camera at "Root/GameCamera".
            pollCanvas.renderMode = UnityEngine.RenderMode.WorldSpace;
            pollCanvas.worldCamera = GameObjectEx.Find<Camera>("Root/GameCamera");
            poolRoot.SetActive(true);

            pooledCards = new Dictionary<string, CardView>();

            if (useRT) {
                originalHand = BundleResources.Load<Transform>(CARD_HAND_RT_PREFAB);
            }
            else {
                originalHand = BundleResources.Load<Transform>(CARD_HAND_PREFAB);
                // Snap 하지 않기 위함.
                originalHand.localPosition = Vector3.zero;
            }

            originalDetail = BundleResources.Load<Transform>(CARD_DETAIL_PREFAB);
            // This must be set before Preload or DespawnCard run, because both read it.
            isMemorySave = GraphicsConfig.BelowNormalQuality;
        }

        CardView CreateCardView(string cardName, int level, CardData cardData, MyPlayerHandModule.CardUsage usage, Transform holder) {
            // Hand uses the hand prefab. Dummy and Detail both use the detail prefab, and the two
            // switches below follow the same mapping.
            switch (usage) {
                case MyPlayerHandModule.CardUsage.Hand:
                    return CreateHandCardView(cardName, level, cardData, holder);
                case MyPlayerHandModule.CardUsage.Dummy:
                case MyPlayerHandModule.CardUsage.Detail:
                    return CreateDetailCardView(cardName, level, cardData, holder);
                default:
                    throw new ArgumentOutOfRangeException("usage", usage, null);
            }
        }

        CardView CreateHandCardView(string cardName, int level, CardData cardData, Transform holder) {
            var prefab = useRT ? CARD_HAND_RT_PREFAB : CARD_HAND_PREFAB;
            CardView spawnCard = UnityEngine.Object.Instantiate(BundleResources.Load<GameObject>(prefab), holder).GetComponent<CardView>();
            spawnCard.SetActive(true);
            spawnCard.transform.localPosition = Vector3.zero;

            //CanvasGroup 추가
            spawnCard.gameObject.GetOrAddComponent<CanvasGroup>();

            var hit = spawnCard.transform.FindChildByName("HitBox").gameObject;
            // The HitBox and the BackSide both get a HandCardAssistant with the event name
            // "CardSprite", so the front and the back report under the same name.
            hit.GetOrAddComponent<HandCardAssistant>().SetEventName("CardSprite");

            var back = spawnCard.transform.FindChildByName("BackSide").gameObject;
            back.GetOrAddComponent<HandCardAssistant>().SetEventName("CardSprite");

            // The ability tag is enabled only on views that are CardViewImage.
            if (spawnCard is CardViewImage cardImage) {
                cardImage.SetActiveAbilityTag(true);
            }

            spawnCard.Set(cardData, level, 0);

            return spawnCard;
        }

        CardView CreateDetailCardView(string cardName, int level, CardData cardData, Transform holder) {
            CardView spawnCard = UnityEngine.Object.Instantiate(BundleResources.Load<GameObject>(CARD_DETAIL_PREFAB), holder).GetComponent<CardView>();
            spawnCard.gameObject.SetActive(true);
            spawnCard.Set(cardData, level, 0);

            return spawnCard;
        }

        Quaternion GetOriginalRotation(MyPlayerHandModule.CardUsage usage) {
            switch (usage) {
                case MyPlayerHandModule.CardUsage.Hand:
                    return originalHand.localRotation;
                case MyPlayerHandModule.CardUsage.Dummy:
                case MyPlayerHandModule.CardUsage.Detail:
                    return originalDetail.localRotation;
                default:
                    throw new ArgumentOutOfRangeException("usage", usage, null);
            }
        }

        Vector3 GetOriginalScale(MyPlayerHandModule.CardUsage usage) {
            switch (usage) {
                case MyPlayerHandModule.CardUsage.Hand:
                    return originalHand.localScale;
                case MyPlayerHandModule.CardUsage.Dummy:
                case MyPlayerHandModule.CardUsage.Detail:
                    return originalDetail.localScale;
                default:
                    throw new ArgumentOutOfRangeException("usage", usage, null);
            }
        }
    }
}
