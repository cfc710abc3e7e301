/*
 * Drives one player's side of the duel HUD: the leader and player name labels, the life gauge, the
 * resource counter, and the slide-in and slide-out of those panels. It also plays the
 * resource-gathering projectiles, effects and leader voice lines. Awake caches child widgets and
 * registers the instance for messages, and Init must then set the player, leader card and counters
 * before any show, hide or resource work. Each [Handler] ignores messages meant for the other
 * player by comparing against playerNo. Show and hide tweens are kept in ActiveTweenPool, keyed by
 * the target transform's hash, and resource sequences are keyed by this component's hash, so a new
 * move finishes or queues behind the pending one.
 */
using System;
using System.Collections.Generic;
using ZenviRen.CommonTools;
using ZenviRen.Cutscene;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using static ZenviRen.DuelScene.Leader;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using Melvezo;
using EvtaRel;
using EvtaRel.Data;
using DG.Tweening;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace ZenviRen.UI
{
    public partial class BattlefieldBoard : MonoBehaviour
    {
        /// <summary>
        /// Transform that resource projectiles fly toward and on which the resource glow and the
        /// gain or spend effects play.
        /// </summary>
        public Transform ResourcesIcon
        {
            get { return resourcesIcon; }
        }

        /// <summary>
        /// Displayed resource count; it changes only when a ChangeResourcePresentation callback
        /// runs, so it lags behind incoming messages while a resource sequence is pending.
        /// </summary>
        public int CurrentResources
        {
            get { return currentResources; }
        }

        private void Awake()
        {
            // Widgets are found by child name and used later without null checks, so renaming
            // these children in the prefab breaks Init and the handlers.
            heroNameText = transform.FindChildByName<Text>("CharacterNameText");
            playerNameText = transform.FindChildByName<Text>("PlayerNameText");
            lifeGauge = transform.FindChildByName<BattlefieldLifeGauge>("LifeGauge");
            resource = transform.FindChildByName("Resource");
            maxResourceText = resource.transform.FindChildByName<Text>("ResourceText2");
            resourceText = resource.transform.FindChildByName<Text>("ResourceText");
            rectTransform = GetComponent<RectTransform>();
            
            // Registration happens here in Awake, so the [Handler] methods below start receiving
            // dispatched messages from this point on.
            Presentation.Handlers.Add(this, null);
        }

        [Handler]
        void OnChangeLanguage(ChangeLanguageMessage changeLang)
        {
            // When the leader card is a player-character leader and a player name is known, the
            // hero label shows that player name and the separate player-name label is hidden;
            // otherwise the alias key is translated again in the new language.
            if (LeaderDataRepository.IsPlayerCharacterName(leaderCard.name) && !playerName.IsNullOrEmpty())
            {
                heroNameText.CheckDefaultFont().text = playerName;
                playerNameText.SetActive(false);
            }
            else
            {
                heroNameText.CheckDefaultFont().text = LocalizationDataRepository.TranslateText(leaderCard.currentAliasKey);
            }
        }


        /// <summary>
        /// Call after Awake and before any show, hide or resource handler. isOpponent picks the
        /// back or front effect prefabs and flips the slide direction, and enableEffect arms
        /// isFirstShard so the next voice line is the FirstShard speech.
        /// </summary>
        public void Init(PlayerNo playerNo, string playerName, CardData leaderCard, int life, int maxResourceCount, int resourceCount, bool enableEffect = false, bool isOpponent = false)
        {
            this.playerNo = playerNo;
            this.isOpponent = isOpponent;
            this.leaderCard = leaderCard;
            this.playerName = playerName;
            // An empty player name hides its label rather than showing blank text.
            if (playerName.IsNullOrEmpty())
            {
                playerNameText.SetActive(false);
            }
            else
            {
                playerNameText.CheckDefaultFont().text = playerName;
            }
            // Same naming rule as OnChangeLanguage; keep the two branches in sync or a language
            // change will rename the leader differently.
            if (LeaderDataRepository.IsPlayerCharacterName(leaderCard.name) && !playerName.IsNullOrEmpty())
            {
                heroNameText.CheckDefaultFont().text = playerName;
                playerNameText.SetActive(false);
            }
            else
            {
                heroNameText.CheckDefaultFont().text = LocalizationDataRepository.TranslateText(leaderCard.currentAliasKey);
            }
            resourceText.CheckDefaultFont().text = resourceCount.ToString();
            // The maximum is drawn with a leading slash beside the current count, e.g. 10 becomes
            // "/10".
            maxResourceText.CheckDefaultFont().text = string.Format("/{0}", maxResourceCount);
            lifeGauge.Init(life);
            if (resourcesIcon == null)
            {
                Debug.Log("null" + playerNo);
            }
            
            // These paths are chosen once here and read later by ChangeResourcePresentation when
            // the counter goes down or up.
            resourcesDecreaseEffectPath = isOpponent ? "Prefabs/FX/Fx_Duel_UIResource_Back_Use" : "Prefabs/FX/Fx_Duel_UIResource_Front_Use";
            resourcesIncreaseEffectPath = isOpponent ? "Prefabs/FX/Fx_Duel_UIResource_Back_In" : "Prefabs/FX/Fx_Duel_UIResource_Front_In";
            EffectTool.PlayLoop(isOpponent ? "Prefabs/FX/Fx_Duel_UIResource_Glow_Back" : "Prefabs/FX/Fx_Duel_UIResource_Glow_Front", resourcesIcon);

            // The trail is spawned under this board and moved before the life gauge in sibling
            // order, so it draws behind the gauge. The player's trail sits 150 units up and the
            // opponent's sits 160 units down.
            GameObject trailEffect = null;
            if (!isOpponent)
            {
                trailEffect = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Duel_UI_TrailBlue", this.transform);
                
                trailEffect.transform.SetSiblingIndex(lifeGauge.transform.GetSiblingIndex() - 1);
                trailEffect.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 150);
                // Speed particles inside the trail stay inactive until SetTurnEffect(true).
                turnEffect = trailEffect.FindChildByName<ParticleSystem>("Fx_Duel_UI_TrailBlue_Speed");
                turnEffect.gameObject.SetActive(false);
            }
            else
            {
                trailEffect = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Duel_UI_TrailRed", this.transform);
                
                trailEffect.transform.SetSiblingIndex(lifeGauge.transform.GetSiblingIndex() - 1);
                trailEffect.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -160);
                turnEffect = trailEffect.FindChildByName<ParticleSystem>("Fx_Duel_UI_TrailRed_Speed");
                turnEffect.gameObject.SetActive(false);
            }
            
            // OnScreen projectile settings: Duration delays the counter update after projectiles
            // fire, and the "Count" entry sets how many pieces fly per resource.
            ProjectileData projectileData = PresentationDataRepository.Data.ProjectileData;
            resourceProjectileData = projectileData.GetData(ProjectileType.OnScreen);

            // These seed the values that SetResource and PlayResourcesVoice compare incoming
            // counts against.
            currentResources = resourceCount;
            currentMaxResource = maxResourceCount;
            isFirstShard = enableEffect;
        }

        /// <summary>
        ///     트윈이 정상적으로 끝까지 완료된 경우 HUD 를 감춤 이외의 경우에는 호출 X
        /// </summary>
        public void SimpleHide()
        {
            // Slides the whole board 500 units off toward its own screen edge, then hides it
            // through its CanvasGroup alpha.
            InnerHide(rectTransform, 500f, PresentationTimingConstants.HudAppearDuration);
        }

        /// <summary>
        ///     상황에 따라 직접 호출해서 즉시 HUD 를 사라지게 할 떄 사용
        /// </summary>
        public void DirectHide()
        {
            // Same move as SimpleHide but with zero duration, so there is no visible slide time.
            InnerHide(rectTransform, 500f, 0f);
        }

        public void SimpleShow()
        {
            // Starts the board 500 units off screen and slides it back to its resting position.
            InnerShow(rectTransform, 500f, PresentationTimingConstants.HudAppearDuration);
        }

        public void DirectShow()
        {
            InnerShow(rectTransform, 500f, 0f);
        }

        public void HideEffect()
        {
            // Nothing to hide if ShowEffect has never spawned the mask.
            if (effectTransform == null)
            {
                return;
            }

            InnerHide(effectTransform, 250f, PresentationTimingConstants.HudAppearDuration);
        }

        public void ShowEffect()
        {
            if (effectTransform == null)
            {
                // The mask is spawned lazily on the first call and reused afterwards. Its parent
                // is the board's parent, so it is a sibling and not moved by the board's own
                // slides or shakes.
                string prefabPath = "Prefabs/FX/" + (!isOpponent ? "Fx_Duel_Mask_001" : "Fx_Duel_Mask_002");
                GameObject effectHolder = EffectPrefabPool.Spawn(prefabPath,  this.transform.parent);
                effectTransform = effectHolder.GetComponent<RectTransform>();
                effectTransform.anchoredPosition = Vector3.zero;
            }

            // The mask slides only 100 units, against 500 for the panels, before HideEffect uses
            // 250.
            InnerShow(effectTransform, 100f, PresentationTimingConstants.HudAppearDuration);
        }

        public void ShowLifeGauge()
        {
            InnerShow(lifeGauge.GetComponent<RectTransform>(), 500f, PresentationTimingConstants.HudAppearDuration);
        }

        public void HideLifeGauge()
        {
            InnerHide(lifeGauge.GetComponent<RectTransform>(), 500f, PresentationTimingConstants.HudAppearDuration);
        }

        public void ShowResourceHud()
        {
            InnerShow(resource.GetComponent<RectTransform>(), 500f, PresentationTimingConstants.HudAppearDuration);
        }
        
        public void HideResourceHud(bool direct)
        {
            if (direct)
            {
                // direct=true uses zero duration, like DirectHide.
                InnerHide(resource.GetComponent<RectTransform>(), 500f, 0f);
            }
            else
            {
                InnerHide(resource.GetComponent<RectTransform>(), 500f, PresentationTimingConstants.HudAppearDuration);
            }
        }

        public Vector3 GetLifeGaugeCenterPosition()
        {
            RectTransform lifeGaugeRect = lifeGauge.GetComponent<RectTransform>();
            // Converts the rect's local center to world space, so the result stays correct even
            // when the pivot is not centered.
            return lifeGaugeRect.TransformPoint(lifeGaugeRect.rect.center);
        }

        private void InnerShow(RectTransform targetTransform, float distance, float duration)
        {
            // Any running tween on this target is finished first, because the start position below
            // is read from the current anchoredPosition; a half-done slide would otherwise become
            // the new rest position.
            CompleteActivatedTween(targetTransform);

            // One flag covers every target: after any show, further shows on any panel are ignored
            // until some hide clears it.
            if (somethingActive)
            {
                return;
            }

            somethingActive = true;

            // Player panels enter from below (-1) and opponent panels from above (+1). Example for
            // the player, distance 500 at (0,0): the panel jumps to (0,-500), becomes visible,
            // then tweens back to (0,0).
            float reverser = isOpponent ? 1f : -1f;

            var to = new Vector2(0f, reverser * distance);
            Vector2 initPosition = targetTransform.anchoredPosition;
            targetTransform.anchoredPosition += to;
            targetTransform.GetOrAddComponent<CanvasGroup>().alpha = 1f;

            Tweener tweener = targetTransform.DOAnchoredMove(initPosition, duration).SetEase(PresentationTimingConstants.HudAppearEase);

            // Registered by the target's hash so the next show or hide on the same transform can
            // complete it first.
            ActiveTweenPool.Instance.Add(targetTransform.GetHashCode(), tweener);
            Holder.Add(tweener);
        }

        private void InnerHide(RectTransform targetTransform, float distance, float duration)
        {
            CompleteActivatedTween(targetTransform);

            // The flag is cleared for any target, even one different from the panel last shown.
            somethingActive = false;

            float reverser = isOpponent ? 1f : -1f;

            var to = new Vector2(0f, reverser * distance);
            Vector2 initPosition = targetTransform.anchoredPosition;

            // Moves outward from the current position. Example for the opponent, distance 500 from
            // (0,0): it tweens to (0,500).
            Tweener tweener = targetTransform.DOAnchoredMove(initPosition + to, duration).SetEase(PresentationTimingConstants.HudAppearEase);
            tweener.OnComplete(() =>
            {
                // On completion the panel turns invisible and snaps back to its start, so the next
                // InnerShow reads the original rest position.
                targetTransform.GetOrAddComponent<CanvasGroup>().alpha = 0f;
                targetTransform.anchoredPosition = initPosition;
            });

            ActiveTweenPool.Instance.Add(targetTransform.GetHashCode(), tweener);
            Holder.Add(tweener);
        }

        /// <summary>
        ///     TimeScale 이 0이 되면 DoTween.OnComplete 이벤트가 불림. 회차의 끝에서 불리는 것 오류 방지. 레이드에서 발견됨.
        /// </summary>
        private void CompleteActivatedTween(RectTransform targetTransform)
        {
            // Complete jumps the tween to its end and runs its OnComplete, so a pending hide's
            // alpha and position reset apply before the new move starts; the entry is then removed
            // from the pool.
            Tween foundTween = ActiveTweenPool.Instance.FindTween(targetTransform.GetHashCode());
            if (foundTween != null)
            {
                foundTween.Complete();
                ActiveTweenPool.Instance.Kill(targetTransform.GetHashCode());
            }
        }

        public void ChangeNames(bool isOpponent, string leaderName)
        {
            // Looks up the new leader's card by name and shows its translated alias. The
            // player-name label takes the leader name only on the opponent's board.
            CardData card = CardDataRepository.GetCardData(leaderName);
            heroNameText.CheckDefaultFont().text = LocalizationDataRepository.TranslateText(card.currentAliasKey);
            if (isOpponent)
            {
                playerNameText.CheckDefaultFont().text = leaderName;
            }
        }

        public void InitLifeGauge(int hpValue)
        {
            lifeGauge.Init(hpValue);
        }

        public void SetValue(int hpValue, int diff = 0)
        {
            lifeGauge.SetValue(hpValue, diff);
        }

        Tweener shakeTween;
        void Shake()
        {
            // The previous shake is rewound to its start before being killed, so offsets from
            // overlapping shakes do not pile up on the board's position.
            if (shakeTween != null)
            {
                shakeTween.Goto(0, false);
                shakeTween.Kill(false);
            }
            // Shake lasts 0.6 seconds with strength 20 horizontally and 10 vertically and vibrato
            // 20.
            var seq = this.transform.DOShakePosition(0.6f, new Vector3(20, 10, 0), 20);
            shakeTween = seq;
        }
        
        [Handler]
        private void Handler(SetLeaderHpMessage msg)
        {
            if (msg.Player == playerNo)
            {
                lifeGauge.SetValue(msg.Hp, msg.Damage);
                // Only positive damage shakes the board; zero or negative values update the gauge
                // silently.
                if (msg.Damage > 0)
                {
                    this.Shake();
                }
            }
        }

        [Handler]
        private void Handler(SetLeaderHpRecoveryMessage msg)
        {
            if (msg.Player == playerNo)
            {
                lifeGauge.SetValue(msg.Hp, msg.Damage);
            }
        }

        [Handler]
        private void Handler(SetLeaderMaxHpMessage msg)
        {
            if (msg.Player == playerNo)
            {
                // PlayPresentation chooses between a tweened max change that shows the added HP
                // and an instant one.
                if (msg.PlayPresentation)
                {
                    lifeGauge.SetMaxTween(msg.MaxHp, msg.AdditionalHp);
                }
                else
                {
                    lifeGauge.SetMax(msg.MaxHp);
                }
            }
        }
        
        [Handler]
        private void OnHandle(SetLeaderHideHpMessage msg)
        {
            if (msg.Player == playerNo)
            {
                lifeGauge.SetHideHp(msg.Active);
                // Besides updating the gauge, the message is stored on the main module's
                // DuelSceneParameter.
                DuelSceneMainModule fieldModule = GameSystem.FindModule<DuelSceneMainModule>();
                DuelSceneParameter parameter = fieldModule.DuelSceneParameter;
                parameter.SetLeaderHideHpMessage = msg;
            }
        }

        [Handler]
        private void OnHandle(ChangeLeaderMessage msg)
        {
            if (msg.PlayerNo == playerNo)
            {
                ChangeNames(msg.IsOpponent, msg.LeaderName);
            }
        }

        [Handler]
        void Handler(SetLeaderResourceMessage msg)
        {
            // Battle-line attacks gather resources without a voice line.
            bool isMuted = msg.IsBattleLineAttack;
            if (msg.Player != playerNo)
            {
                return;
            }

            // fromSlot is used only in the branch below, where FromSlotEnum is not -1.
            Slot fromSlot = battlefield.GetSlot((SlotEnum)msg.FromSlotEnum);

            var seq = DOTween.Sequence();
            // With a source slot and a positive gain, projectiles and voice start right away,
            // while the counter update waits in the sequence for the projectile flight Duration,
            // so the number changes as pieces arrive.
            if (msg.FromSlotEnum != -1 && msg.ChangeResourceCount > 0)
            {
                GatherResource(fromSlot.transform.position, msg.ResultResourceCount, msg.ChangeResourceCount, isMuted);

                seq.AppendIntervalFix(resourceProjectileData.Duration);
                Tween setResource = SetResource(msg.ResultResourceCount, msg.ChangeResourceCount);
                seq.Append(setResource);
            }
            else
            {
                // Spending, no source slot or a zero change updates the counter without
                // projectiles.
                Tween setResource = SetResource(msg.ResultResourceCount, msg.ChangeResourceCount);
                seq.Append(setResource);
            }

            // On finishing, the pool entry is removed only if it still points to this sequence, so
            // a newer wrapper registered later is not dropped.
            seq.AppendCallbackFix(() =>
            {
                if (ActiveTweenPool.Instance.FindTween(GetHashCode()) == seq)
                {
                    ActiveTweenPool.Instance.Kill(GetHashCode());
                }
            });
            
            // If an earlier resource sequence is still registered, the new one is chained after it
            // in a wrapper that replaces it in the pool, so counter updates play in message order.
            Tween tween = ActiveTweenPool.Instance.FindTween(GetHashCode());
            if (tween != null)
            {
                Sequence wrapperSeq = DOTween.Sequence();
                wrapperSeq.Append(tween);
                wrapperSeq.Append(seq);
                ActiveTweenPool.Instance.Add(GetHashCode(), wrapperSeq);
                wrapperSeq.AppendCallbackFix(()=>{
                    if (ActiveTweenPool.Instance.FindTween(GetHashCode()) == wrapperSeq)
                    {
                        ActiveTweenPool.Instance.Kill(GetHashCode());
                    }
                });
            }
            else
            {
                ActiveTweenPool.Instance.Add(GetHashCode(), seq);
            }
        }

        [Handler]
        void Handler(SetLeaderMaxResourceMessage msg)
        {
            if(msg.Player != playerNo)
            {
                return;
            }

            SetMaxResource(msg.MaxResourceCount);
        }

        // 발사체 프리젠터이션, 갔을때 프리젠테이션.
        /// <summary>
        /// 자원 가져오는 프리젠테이션
        /// </summary>
        /// <param name="resourcePosition">slotEnum이 있는 경우, seek으로 찾는다.</param>
        public void GatherResource(Vector3 resourcePosition, int resultResourceCount, int changeResourceCount, bool isMuted)
        {
            // The voice runs before the counter updates, so PlayResourcesVoice compares against
            // the old currentResources and sees the actual gain.
            if (!isMuted)
            {
                PlayResourcesVoice(resultResourceCount, changeResourceCount);
            }

            FireProjectileToBoard(resourcePosition, changeResourceCount);
        }

        public void FireProjectileToBoard(Vector3 fromPosition, int changeResourceCount)
        {
            // At least one resource's worth of pieces is fired. Example: change 3 with Count 2
            // gives 6 pieces. If Count is 0, the amount is 0 and nothing is fired.
            int resourceCount = Mathf.Max(changeResourceCount, 1);
            int amount = resourceCount * (int)resourceProjectileData.FloatData["Count"];

            // A single piece fires at once with default side and magnitude.
            if (amount == 1)
            {
                FireResourceToBoard(fromPosition, null, null);
                return;
            }
            
            float half = amount / 2f;

            var left = 0;
            var right = 0;
            List<float> sample = new List<float>
            {
                1f,
                0.5f,
                -0.5f,
                -1f,
                1.5f,
                -1.5f,
            };

            // Holds delay steps 0 to amount-1. Each iteration removes one at random, and there are
            // as many iterations as entries, so every piece takes a distinct delay of 0.1 times a
            // step in shuffled order. With 6 pieces the delays are 0.0 to 0.5 seconds.
            List<float> makeSureList = new List<float>();
            for (int j = 0; j < amount; j++)
            {
                makeSureList.Add(j);
            }

            for (int i = 0; i < amount; i++)
            {
                // The index is copied so each delayed callback keeps its own value.
                int index = i;
                float seqTime = UnityEngine.Random.Range(0, 0.4f);

                if(makeSureList.Count > 0)
                {
                    int findIndex = UnityEngine.Random.Range(0, makeSureList.Count);
                    seqTime = 0.1f * makeSureList[findIndex];
                    makeSureList.RemoveAt(findIndex);
                }


                bool isLeftSide = UnityEngine.Random.Range(0, 2) == 0;

                if (left / (double)2 > half)
                {
                    isLeftSide = false;
                }

                if (right/ (double)2 > half)
                {
                    isLeftSide = true;
                }

                if (isLeftSide)
                {
                    left += 1;
                }
                else
                {
                    right += 1;
                }

                DOVirtualEx.DelayedCallFix(seqTime, () =>
                {
                    // The first six pieces take a magnitude from sample by index; later pieces
                    // pass null.
                    float? magnitude = index < sample.Count ? (float?)sample[index] : null;
                    FireResourceToBoard(fromPosition, isLeftSide, magnitude);
                }, false);
            }
        }

        public void FireResourceToBoard(Vector3 fromPosition, bool? isLeft, float? magnitude)
        {
            // The target is read from resourcesIcon when each delayed piece actually fires, so it
            // follows the icon if it moved.
            FireResourceOnScreen(fromPosition, resourcesIcon.position, isLeft, magnitude);
        }

        public void FireResourceOnScreen(Vector3 fromPosition, Vector3 toPosition, bool? isLeft = null, float? magnitude = null)
        {
            string prefabPath = "Prefabs/FX/Fx_Duel_SlotResource_Piece";

            // Every gathered piece uses this slot-resource piece prefab.
            FireOnScreenProjectile(prefabPath, fromPosition, toPosition, isLeft, magnitude);
        }

        public void FireOnScreenProjectile(string prefabPath, Vector3 fromPosition, Vector3 toPosition, bool? isLeft, float? magniture = null)
        {
            // Built through the factory as an OnScreen projectile and fired on frontLayerCanvas.
            var projectile = ProjectileFactory.CreateProjectile(ProjectileType.OnScreen, prefabPath) as OnScreenProjectile;
            projectile.Fire(frontLayerCanvas, fromPosition, toPosition, null, isLeft, magniture);
        }

        public void FireOnScreenProjectile(BaseProjectile projectile, Vector3 fromPosition, Vector3 toPosition, bool? isLeft, float? magniture = null)
        {
            // Projectiles that are not OnScreenProjectile are silently ignored.
            var onScreenProjectile = projectile as OnScreenProjectile;
            if (onScreenProjectile != null)
                onScreenProjectile.Fire(frontLayerCanvas, fromPosition, toPosition, null, isLeft, magniture);
        }

        public Sequence SetResource(int newResourcesCount, int changeResourceCount)
        {
            Sequence seq;
            // Compares the requested count with the displayed one: higher plays the gain effect,
            // and lower plays the spend effect.
            if (currentResources < newResourcesCount)
            {
                seq = ChangeResourcePresentation(newResourcesCount, true);
            }
            else if (currentResources > newResourcesCount)
            {
                seq = ChangeResourcePresentation(newResourcesCount, false);
            }
            else if (currentResources == newResourcesCount && newResourcesCount >= currentMaxResource && changeResourceCount > 0)
            {
                seq = ChangeResourcePresentation(currentResources, true);
            }
            else
            {
                // Any other case returns an empty sequence so callers can always append it.
                seq = DOTween.Sequence();
            }

            return seq;
        }


        private Sequence ChangeResourcePresentation(int resources, bool isIncrease)
        {
            var seq = DOTween.Sequence();

            // The effect and its 0.1-second pause play only while both the board and the resource
            // panel are visible.
            if (IsShowHud() && IsShowResource())
            {
                seq.AppendCallbackFix(() =>
                {
                    string prefabPath = !isIncrease ? resourcesDecreaseEffectPath : resourcesIncreaseEffectPath;
                    EffectTool.PlayOnce(prefabPath, resourcesIcon, true, null);
                });
                seq.AppendIntervalFix(0.1f);
            }

            seq.AppendCallbackFix(() =>
            {
                // The field is assigned inside the callback, so it changes only when the sequence
                // reaches this step.
                currentResources = resources;
                resourceText.CheckDefaultFont().text = resources.ToString();
            });

            return seq;
        }

        public void SetMaxResource(int maxResource)
        {
            maxResourceText.CheckDefaultFont().text = string.Format("/{0}", maxResource);
            currentMaxResource = maxResource;
        }

        public void PlayResourcesVoice(int resources, int changedResources)
        {
            // Difference between the new total and the still-displayed count; for example 5 after
            // 3 gives 2.
            int changedResourceValue = resources - currentResources;

            string leaderName = string.Empty;

            if (battlefield.MyPlayerNo == playerNo)
            {
                //My Leader
                leaderName = battlefield.MyLeader.Name;
            }
            else
            {
                //enemy Leader
                leaderName = battlefield.OpponentLeader.Name;
            }

            // The first voice after Init with enableEffect plays FirstShard once, then falls
            // through to the other rules on later calls.
            if (isFirstShard)
            {
                LeaderNormalSpeech speech = new LeaderNormalSpeech();
                speech.SpeechType = SpeechType.FirstShard;
                speech.Duration = 2.5f;
                speech.BubbleType = SpeechBubbleType.Talk;
                speech.SpeechTarget = battlefield.MyPlayerNo == playerNo ? SpeechTarget.Me : SpeechTarget.You;
                speech.LeaderName = leaderName;
                speech.Dispatch();

                isFirstShard = false;
            }
            else if (resources >= currentMaxResource && changedResources > 0 && changedResourceValue == 0)
            {
                // 맥스
                PlayMaximumResources();
            }
            else
            {
                // A gain of 1 or 2 plays only sometimes. Any other difference, including 0 or
                // negative, always plays ShardObtainC.
                switch (changedResourceValue)
                {
                    case 1:
                    {
                        // Range(0, 101) yields 0 to 100, so values up to 40 speak: 41 of 101
                        // outcomes.
                        int pia = UnityEngine.Random.Range(0, 101);
                        if (pia > 40)
                        {
                            break;
                        }

                        LeaderNormalSpeech speech = new LeaderNormalSpeech();
                        speech.SpeechType = SpeechType.ShardObtainA;
                        speech.Duration = 2.5f;
                        speech.BubbleType = SpeechBubbleType.Talk;
                        speech.SpeechTarget = battlefield.MyPlayerNo == playerNo ? SpeechTarget.Me : SpeechTarget.You;
                        speech.LeaderName = leaderName;
                        speech.Dispatch();
                    }
                        break;

                    case 2:
                    {
                        // Values up to 70 speak: 71 of 101 outcomes.
                        int pib = UnityEngine.Random.Range(0, 101);
                        if (pib > 70)
                        {
                            break;
                        }

                        LeaderNormalSpeech speech = new LeaderNormalSpeech();
                        speech.SpeechType = SpeechType.ShardObtainB;
                        speech.Duration = 2.5f;
                        speech.BubbleType = SpeechBubbleType.Talk;
                        speech.SpeechTarget = battlefield.MyPlayerNo == playerNo ? SpeechTarget.Me : SpeechTarget.You;
                        speech.LeaderName = leaderName;
                        speech.Dispatch();
                    }
                        break;

                    default:
                    {
                        LeaderNormalSpeech speech = new LeaderNormalSpeech();
                        speech.SpeechType = SpeechType.ShardObtainC;
                        speech.Duration = 2.5f;
                        speech.BubbleType = SpeechBubbleType.Talk;
                        speech.SpeechTarget = battlefield.MyPlayerNo == playerNo ? SpeechTarget.Me : SpeechTarget.You;
                        speech.LeaderName = leaderName;
                        speech.Dispatch();
                    }
                        break;
                }
            }
        }

        private void PlayMaximumResources()
        {
            string leaderName = string.Empty;

            // Picks this board's leader name from the battlefield by comparing with the local
            // player number.
            if (battlefield.MyPlayerNo == playerNo)
            {
                leaderName = battlefield.MyLeader.Name;
            }
            else
            {
                leaderName = battlefield.OpponentLeader.Name;
            }

            LeaderNormalSpeech speech = new LeaderNormalSpeech();
            speech.SpeechType = SpeechType.MaximumShards;
            speech.Duration = 2.5f;
            speech.BubbleType = SpeechBubbleType.Talk;
            speech.SpeechTarget = battlefield.MyPlayerNo == playerNo ? SpeechTarget.Me : SpeechTarget.You;
            speech.LeaderName = leaderName;
            speech.Dispatch();
        }

        public bool IsShowHud()
        {
            // A missing CanvasGroup is added with its default alpha of 1, so a board counts as
            // shown until InnerHide sets it to 0.
            return !rectTransform.IsDestroyed() && rectTransform.GetOrAddComponent<CanvasGroup>().alpha > 0;
        }
        
        private bool IsShowResource()
        {
            // Same alpha test for the resource panel alone, without the destroyed check.
            return resource.GetOrAddComponent<CanvasGroup>().alpha > 0;
        }

        public void SetTurnEffect(bool active)
        {
            turnEffect.SetActive(active);
            if (active)
            {
                // Play is called when activating, so the particles start as soon as the effect is
                // turned on.
                turnEffect.Play();
            }
        }
        
        /// <summary>
        /// Odin [Button] attributes expose these wrappers as inspector buttons for triggering the
        /// slides by hand.
        /// </summary>
        [Button]
        void SimpleShowDebug()
        {
            SimpleShow();
        }
        
        [Button]
        void SimpleHideDebug()
        {
            SimpleHide();
        }

        [Button]
        void EffectShowDebug()
        {
            ShowEffect();
        }
        
        [Button]
        void EffectHideDebug()
        {
            HideEffect();
        }
    }
}
