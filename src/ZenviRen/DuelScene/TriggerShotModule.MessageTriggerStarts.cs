/*
 * Start-stage handlers for a set of duel trigger messages. Each method carries a MessageTrigger
 * attribute that ties it to one message type at TriggerOrder.Start, and each casts
 * this.CurrentMessage to that type. Prefabs are looked up by string key in Trigger.TriggerPrefab,
 * and float and ease settings by key in the trigger's ParameterContainer. The handlers then spawn
 * effects at slots, drive DOTween tweens and sequences, load card-specific assets through
 * AssetLoader coroutines, or register condition callbacks with DynamicHandler. Several message
 * types have more than one handler, each playing one part of the same moment, such as the effect,
 * a shake or the damage.
 */
namespace ZenviRen.DuelScene {
    using UnityScene;
    using System.Collections.Generic;
    using UnityEngine;
    using ClientCommon;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using System.Collections;
    using DG.Tweening;
    using ZenviRen.UI;
    using Presentation;
    using ZenviRen.Data;
    using System;
    using System.Linq;
    using Melvezo;
    using EvtaRel.Data;
    using ZenviRen.CommonTools;
    using IxmeZa;
    using ZenviRen.AssetBundle;
    using Newtonsoft.Json;

    internal partial class TriggerShotModule : TriggerShotModuleBase {
        #region Message Trigger Start

        /// <summary>
        /// Plays "SilenceFront" on each occupied target slot, but only if DynamicHandler has not
        /// yet registered msg.ConditionID for that card's CardId. It then registers the condition
        /// with a callback that starts the effect's director. A card that already holds the
        /// condition gets no second effect.
        /// </summary>
        [MessageTrigger(MessageType.SilenceCharacterTriggerMessage, TriggerOrder.Start)]
        void SilenceCharacterTriggerMessage_Start() {
            SilenceCharacterTriggerMessage msg = this.CurrentMessage as SilenceCharacterTriggerMessage;
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = this.Trigger.ParameterContainer.GetFloatContainerData();
            foreach (Slot ts in msg.Targets) {
                Character target = ts.Character;
                // Empty slots are skipped because the condition is keyed by the character's card.
                if (target == null) {
                    continue;
                }
                if (!DynamicHandler.IsRegisteredCharacterCondition(msg.ConditionID, target.Card.CardId)) {
                    GameObject effect = PlayPrefab(ts, prefab["SilenceFront"]);
                    PlayableDirectorHelper helper = effect.GetComponent<PlayableDirectorHelper>();
                    // The helper is fetched at spawn time and null-checked inside the callback,
                    // because the spawned prefab may have no PlayableDirectorHelper. Play is
                    // called here only from this callback, so when the director starts depends on
                    // when DynamicHandler runs it.
                    DynamicHandler.SetCharacterCondition(msg.ConditionID, target.Card.CardId, () => {
                        if (helper != null) {
                            helper.Play();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Second handler for the silence message. It shakes every character returned by
        /// GetCharacterFromTargetSlots. ShakeVibrato is truncated by the int cast, so a value of
        /// 10.7 becomes 10.
        /// </summary>
        [MessageTrigger(MessageType.SilenceCharacterTriggerMessage, TriggerOrder.Start)]
        void SilenceCharacterTriggerMessage_Start_ShakeCharacters() {
            SilenceCharacterTriggerMessage msg = this.CurrentMessage as SilenceCharacterTriggerMessage;
            var timing = this.Trigger.ParameterContainer.GetFloatContainerData();
            IEnumerable<Character> characters = GetCharacterFromTargetSlots(msg.Targets);
            foreach (var chr in characters) {
                chr.Figure.RequestShake(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"]);
            }
        }        

        /// <summary>
        /// Plays "SquirrelStart" at the caster's PivotBody1 position straight away. Once the card's
        /// "Squirrel" asset is available, it spawns a squirrel at that pivot, moves it along
        /// Root.forward and returns it to the effect pool.
        /// </summary>
        [MessageTrigger(MessageType.SquirrelGirlSummonSquirrelsTriggerMessage, TriggerOrder.Start)]
        void SquirrelGirlSummonSquirrelsTriggerMessage_Start() {
            SquirrelGirlSummonSquirrelsTriggerMessage msg = this.CurrentMessage as SquirrelGirlSummonSquirrelsTriggerMessage;
            var prefab = msg.Trigger.TriggerPrefab;
            // Because SetRelative is applied below, DOMove treats this as a displacement. With
            // Root.forward at (0,0,1), a squirrel spawned at (0,1,0) ends at (0,1,0.5).
            var refVector = this.Root.forward * 0.5f;
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();
            var easing = msg.Trigger.ParameterContainer.GetEaseContainerData();
            var Card = msg.Trigger.Character.Card;
            string currentPivotName = "PivotBody1";

            // startPos is captured once here, while InvokeFunc reads the pivot again when the
            // asset arrives. If the pivot moves during loading, the start effect and the squirrel
            // can appear at different points.
            Vector3 startPos = this.GetPivotPositionAt(msg.From.Character, prefab[currentPivotName]);
            Action squirrelStartPlayEffect = () => {
                GameObject eff = PlayPrefab(msg.From, prefab["SquirrelStart"]);
                eff.transform.position = startPos;
            };

            var currentASBID = msg.From.Character.Card.CollectionAssetBundleId;
            // The load coroutine receives the asset key (card name, "Squirrel", bundle id), a
            // function that produces the asset and a callback that consumes it.
            Func<GameObject> GenerateAssetFunc = () => { return AssetBundleManager.LoadSpecificCardAsset<GameObject>(Card.Name, "Squirrel", currentASBID); };
            Action<GameObject> InvokeFunc = (squirrelPrefab) => {
                    Vector3 squirrelPos = this.GetPivotPositionAt(msg.From.Character, prefab[currentPivotName]);
                    GameObject squirrel = PlayPrefab(msg.From, squirrelPrefab);
                    squirrel.transform.position = squirrelPos;
                    // Scale is forced to one and the squirrel is parented to the caster after it
                    // is placed at the pivot.
                    squirrel.transform.localScale = Vector3.one;
                    squirrel.transform.SetParent(msg.From.Character.transform);
                    // Self-destruction is turned off so that the squirrel's lifetime is controlled
                    // by the move tween's OnComplete, which despawns it into the pool.
                    squirrel.GetComponent<EffectController>().SelfDestroyAfterComplete = false;
                    // Trails are cleared after the position jump, so the TrailRenderer does not
                    // draw a streak from the instance's previous location to the pivot.
                    foreach (TrailRenderer traile in squirrel.GetComponentsInChildren<TrailRenderer>()) {
                        traile.Clear();
                    }

                    //開始移動
                    {
                        // The move lasts SquirrelMoveDuration and uses SquirrelMoveEasing. Despawn
                        // happens only when the tween completes.
                        Tweener tw = squirrel.transform.DOMove(refVector, timing["SquirrelMoveDuration"]);
                        tw.SetEase(easing["SquirrelMoveEasing"]);
                        tw.SetRelative();
                        tw.OnComplete(() => {
                            EffectPrefabPool.Despawn(squirrel);
                        });
                    }
                };

            //開始撥放
            StartCoroutine(AssetLoader.LoadAsset<GameObject>(Card.Name, "Squirrel", currentASBID, GenerateAssetFunc, InvokeFunc));
            // The start effect is invoked right after the load coroutine is started, not from
            // InvokeFunc, so it does not wait for the squirrel asset.
            squirrelStartPlayEffect.Invoke();
        }

        /// <summary>
        /// Spawns a pooled WebLine with its head and tail both 0.55 above the caster's figure.
        /// FireHead extends the head to the target over ShootDuration. When the effect helper
        /// reports an interval, FireTail pulls the tail to the target over TailShootDuration.
        /// onComplete sends the line back to the pool.
        /// </summary>
        [MessageTrigger(MessageType.SpiderManWebShootTriggerMessage, TriggerOrder.Start)]
        void SpiderManWebShootTriggerMessage_Start() {
            SpiderManWebShootTriggerMessage msg = this.CurrentMessage as SpiderManWebShootTriggerMessage;
            var effectPrefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();
            var easing = msg.Trigger.ParameterContainer.GetEaseContainerData();
            var webLine = EffectPrefabPool.Spawn(effectPrefab["WebLine"]);
            var headPos = msg.From.Character.FigureTransform.position + new Vector3(0f, 0.55f, 0f);
            var tailPos = msg.From.Character.FigureTransform.position + new Vector3(0f, 0.55f, 0f);
            webLine.Spawn(headPos, tailPos);
            // Both callbacks ignore their game object argument. The line is despawned through
            // webLine.gameObject.
            webLine.effectHelper.onComplete = (godObject) => { EffectPrefabPool.Despawn(webLine.gameObject); };
            webLine.FireHead(msg.TargetTransform.position, timing["ShootDuration"], easing["ShootEasing"]);
            webLine.effectHelper.onInterval = (godObject, waitTime) => {
                // The target position is read again here rather than captured, so if
                // TargetTransform moves between the head and tail shots, the tail follows its new
                // position.
                webLine.FireTail(msg.TargetTransform.position, timing["TailShootDuration"], easing["TailShootEasing"]);
            };
        }

        /// <summary>
        /// 天蓋之力
        /// </summary>
        [MessageTrigger(MessageType.TacticalRetrievalTriggerMessage_Remake, TriggerOrder.Start)]
        void TacticalRetrievalTriggerMessage_Remake_Start_SpawnDroneAsync() {
            // Loads the SHIELDTrainingDrone asset named by the "Drone" prefab entry's AssetName
            // from the trigger character's collection bundle. When loaded, it plays the asset at
            // msg.From and textures it with the drone card's "character" sprite.
            TacticalRetrievalTriggerMessage_Remake msg = this.CurrentMessage as TacticalRetrievalTriggerMessage_Remake;
            var prefab = msg.Trigger.TriggerPrefab;
            var offset = new Vector3(0, 0, 1f);
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();
            var easing = msg.Trigger.ParameterContainer.GetEaseContainerData();

            Action<GameObject> playDroneParticle = (eff) => {
                var main = eff.GetComponent<MainTextureTargetContainer>();
                // Only effects that carry a MainTextureTargetContainer get the sprite; others play
                // untextured.
                if (main != null) {
                    main.Apply(AssetBundleManager.LoadCardAsset<Sprite>("SHIELDTrainingDrone", "character"));
                }
            };

            var prefabName = prefab["Drone"].AssetName;
            var bundleId = msg.Trigger.Character.Card.CollectionAssetBundleId;
            Func<GameObject> GenerateAssetFunc = () => { return AssetBundleManager.LoadSpecificCardAsset<GameObject>("SHIELDTrainingDrone", "Drone", bundleId); };
            Action<GameObject> InvokeFunc = (asset) => {
                var eff = this.PlayPrefab(msg.From, asset);
                playDroneParticle(eff);
            };
            // The effect is not spawned in this call; InvokeFunc runs when AssetLoader hands over
            // the loaded asset.
            StartCoroutine(AssetLoader.LoadAsset<GameObject>("SHIELDTrainingDrone", prefabName, bundleId, GenerateAssetFunc, InvokeFunc));
        }

        /// <summary>
        /// 天蓋之力
        /// 移動海扶給主角並打碎身邊的色塊
        /// </summary>
        [MessageTrigger(MessageType.TacticalRetrievalTriggerMessage_Remake, TriggerOrder.Start)]
        void TacticalRetrievalTriggerMessage_Remake_Start_MoveResourceToOwnerAndBreakBoxes() {
            // Sends the resource counts in msg.SetPlayerResourceCount to that player's board,
            // starting from the From slot's position. In the same call it plays "Break" on that
            // slot.
            TacticalRetrievalTriggerMessage_Remake msg = this.CurrentMessage as TacticalRetrievalTriggerMessage_Remake;
            this.FireResourceToBoard(msg.SetPlayerResourceCount, msg.SetPlayerResourceCount.PlayerNo, msg.From.transform.position);
            this.PlayPrefab(msg.From, msg.Trigger.TriggerPrefab["Break"]);
        }

        /// <summary>
        /// 天蓋之力
        /// 變換盤面色塊
        /// </summary>
        [MessageTrigger(MessageType.TacticalRetrievalTriggerMessage_Remake, TriggerOrder.Start)]
        void TacticalRetrievalTriggerMessage_Remake_Start_ChangeBoxesAsync() {
            // Drops a "Box" effect onto each occupied target, one every EachBoxDelay seconds. Each
            // box falls over BoxMoveDuration with BoxMoveEasing, and "Dust" plays where it lands.
            // A final callback then starts every collected director together.
            TacticalRetrievalTriggerMessage_Remake msg = this.CurrentMessage as TacticalRetrievalTriggerMessage_Remake;
            var prefab = msg.Trigger.TriggerPrefab;
            var offset = new Vector3(0, 10f, 0);
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();
            var easing = msg.Trigger.ParameterContainer.GetEaseContainerData();
            // The list is filled only as the sequence's callbacks run, so it is read in the last
            // callback rather than right after the loop.
            var helperList = new List<Presentation.PlayableDirectorHelper>();

            var seq = DOTween.Sequence();
            foreach(var slotPair in msg.Targets) {
                if (slotPair.Character == null) {
                    continue;
                }
                // Each closure gets its own copy of the slot, so every box callback spawns at its
                // own target.
                var slot = slotPair;
                IxmeZa.DOTweenEx.AppendCallbackFix(seq, () => {
                    GameObject eff = this.PlayPrefab(slot, prefab["Box"]);

                    Vector3 originPos = eff.transform.position;
                    // The box ends at its spawn point, but its start height is forced to world Y
                    // 10 first. A box spawned at Y 0.2 therefore drops from Y 10 to Y 0.2.
                    eff.transform.position = originPos;
                    // AddIfNotNull leaves boxes without a PlayableDirectorHelper out of the final
                    // Play pass.
                    helperList.AddIfNotNull(eff.GetComponent<Presentation.PlayableDirectorHelper>());
                    eff.transform.position = eff.transform.position.OverrideY(10f);
                    Tweener tw = eff.transform.DOMove(originPos, timing["BoxMoveDuration"]);
                    tw.SetEase(easing["BoxMoveEasing"]);

                    // A separate sequence per box lets the dust callback wait for that box's fall
                    // while the outer sequence moves on after EachBoxDelay. With a delay of 0.1
                    // and a fall of 0.5, box 2 appears at 0.1 while box 1 is still falling, and
                    // box 1's dust appears at 0.5.
                    Sequence effSeq = DOTween.Sequence();
                    effSeq.Append(tw);
                    DOTweenEx.AppendCallbackFix(effSeq, () => {
                        GameObject dustEff = this.PlayPrefab(slot, prefab["Dust"]);
                        dustEff.transform.position = originPos;
                    });
                });
                // An interval follows every box, the last one included. With three boxes and
                // EachBoxDelay 0.2, the boxes spawn at 0, 0.2 and 0.4, and the final callback
                // fires at 0.6. If BoxMoveDuration is longer than that, the directors start before
                // the last box has landed.
                DOTweenEx.AppendIntervalFix(seq, timing["EachBoxDelay"]);
            }

            IxmeZa.DOTweenEx.AppendCallbackFix(seq, () => {
                foreach (var p in helperList) {
                    // Directors are played in spawn order, and each is switched with
                    // SetActiveTimelineObject(false) before Play.
                    p.SetActiveTimelineObject(false);
                    p.Play();
                }
            });
        }

        /// <summary>
        /// 天蓋之力
        /// 持續種族效果色塊
        /// </summary>
        [MessageTrigger(MessageType.TacticalRetrievalTriggerMessage_Remake, TriggerOrder.Start)]
        void TacticalRetrievalTriggerMessage_Remake_Start_ShootRacialProjectilesToBoxesAsync() {
            // Plays "Speedline" on each occupied target, staggered by the same EachBoxDelay key
            // and skipping the same empty slots as the box handler. The nth speedline therefore
            // falls at the same offset from its sequence start as the nth box. The effect is
            // shifted by (0,0.5,-3): spawned at (1,0,2), it ends at (1,0.5,-1).
            TacticalRetrievalTriggerMessage_Remake msg = this.CurrentMessage as TacticalRetrievalTriggerMessage_Remake;
            var prefab = msg.Trigger.TriggerPrefab;
            var offset = new Vector3(0f, 0.5f, -3f);
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();
            var easing = msg.Trigger.ParameterContainer.GetEaseContainerData();

            var seq = DOTween.Sequence();
            foreach (var slotPair in msg.Targets) {
                if (slotPair.Character == null) {
                    continue;
                }
                var slot = slotPair;
                IxmeZa.DOTweenEx.AppendCallbackFix(seq, () => {
                    var eff = PlayPrefab(slot, prefab["Speedline"]);
                    eff.transform.position = eff.transform.position + offset;
                });
                DOTweenEx.AppendIntervalFix(seq, timing["EachBoxDelay"]);
            }
        }

        [MessageTrigger(MessageType.HulkMeleeAttackStartTriggerMessage, TriggerOrder.Start)]
        void HulkMeleeAttackStartTriggerMessage_Start_Effect() {
            // Requires at least one target, since only Targets[0] is read. Stops the Hulk's idle
            // animation, plays "Start" on his billboard and shakes his figure. It then plays a
            // "Speedline" on his transform, which EffectRotationHelper, when present, turns to
            // point from msg.From's position toward the target.
            HulkMeleeAttackStartTriggerMessage msg = this.CurrentMessage as HulkMeleeAttackStartTriggerMessage;
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();
            var target = msg.Targets[0];
            var hulk = msg.Trigger.Character;
            // Idle is stopped before the shake, so the idle animation and the shake do not both
            // move the figure.
            hulk.Figure.StopIdleAnimation();
            EffectTool.PlayOnce(prefab["Start"].Prefab, hulk.BillboardTransform, true);
            hulk.FigureTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"]);
            var actionEff = EffectTool.PlayOnce(prefab["Speedline"].Prefab, hulk.transform, true);
            var targetPos = target.transform.position;
            var currentPos = msg.From.transform.position;
            var rotateHelper = actionEff.GetComponent<EffectRotationHelper>();
            if (rotateHelper != null) {
                rotateHelper.Process(currentPos, targetPos);
            }
        }

        [MessageTrigger(MessageType.CalamitousPortalDisappearTriggerMessage, TriggerOrder.Start)]
        void CalamitousPortalDisappearTriggerMessage_Start_Effect() {
            // Plays "Slot" and "SlotFront" on every target, empty or not. For occupied targets it
            // then makes the figure vanish over ScaleDownDuration: the portal material's _Slide
            // goes from 1.1 to -0.1 while the figure scales to zero and sinks.
            CalamitousPortalDisappearTriggerMessage msg = this.CurrentMessage as CalamitousPortalDisappearTriggerMessage;
            var prefabs = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();
            // Loaded once before the loop and assigned to every target image.
            var mat = UnityEngine.Resources.Load<Material>("Material/UI_Portal_Cross");

            foreach (Slot ts in msg.Targets) {
                this.PlayPrefab(ts, prefabs["Slot"]);
                this.PlayPrefab(ts, prefabs["SlotFront"]);
            }

            foreach (Slot ts in msg.Targets) {
                Character target = ts.Character;
                if (ts.Character != null) {
                    Image img = ts.Character.FigureImageTransform.GetComponent<Image>();
                    img.material = mat;
                    // _Slide is set to 1.1 before the tween, so each target's tween starts from
                    // the same value.
                    img.material.SetFloat("_Slide", 1.1f);
                    img.material.DOFloat(-0.1f, "_Slide", timing["ScaleDownDuration"]);

                    this.PlayPrefab(ts, prefabs["Particle"]);
                    target.Figure.StopIdleAnimation();
                    target.FigureTransform.DOScale(UnityEngine.Vector3.zero, timing["ScaleDownDuration"]);
                    // DOMoveY targets an absolute world Y of -0.35, not an offset, so every figure
                    // ends at the same height.
                    target.FigureTransform.DOMoveY(-0.35f, timing["ScaleDownDuration"]);
                }
            }
        }

        [MessageTrigger(MessageType.CalamitousPortalAppearEachTriggerMessage, TriggerOrder.Start)]
        void CalamitousPortalAppearEachTriggerMessage_Start_Effect() {
            // Brings one character back out of a portal. It tweens _Slide on the target's figure
            // material to 1.1 and plays "ParticleUp" and "Up". Over ScaleUpDuration it scales the
            // figure to the scale read at handler start and, in parallel, moves its anchored
            // position to (0, 0.15). When both finish, it puts back the material read at start and
            // restarts idle.
            CalamitousPortalAppearEachTriggerMessage msg = this.CurrentMessage as CalamitousPortalAppearEachTriggerMessage;
            var prefabs = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();
            var character = msg.Character;
            var originScale = character.FigureTransform.localScale;
            Image img = msg.Target.Character.FigureImageTransform.GetComponent<Image>();
            var defaultMaterial = img.material;
            
            img.material.DOFloat(1.1f, "_Slide", timing["ScaleUpDuration"]);
            this.PlayPrefab(msg.Target, prefabs["ParticleUp"]);
            this.PlayPrefab(msg.Target, prefabs["Up"]);            

            Sequence seq = DOTween.Sequence();            
            seq.Append(character.FigureTransform.DOScale(originScale, timing["ScaleUpDuration"]));
            // Join runs the anchored move in parallel with the scale tween, so the callback
            // appended next waits for whichever of the two ends last.
            seq.Join(character.FigureTransform.GetComponent<RectTransform>().DOAnchoredMove(new Vector3(0f, 0.15f), timing["ScaleUpDuration"]));
            seq.AppendCallbackFix(() => {
                img.material = defaultMaterial;
                character.Figure.StartIdleAnimation();
            });
        }

        [MessageTrigger(MessageType.PhalanxVirusTriggerMessage_Remake, TriggerOrder.Start)]
        void PhalanxVirusTriggerMessage_Remake_Start_RoomEffect() {
            // Plays "Start" on every target slot, with no check for an empty slot.
            PhalanxVirusTriggerMessage_Remake msg = this.CurrentMessage as PhalanxVirusTriggerMessage_Remake;
            var prefab = msg.Trigger.TriggerPrefab;

            foreach (Slot ss in msg.Targets) {
                this.PlayPrefab(ss, prefab["Start"]);
            }
        }

        [MessageTrigger(MessageType.PhalanxVirusTriggerMessage_Remake, TriggerOrder.Start)]
        void PhalanxVirusTriggerMessage_Remake_Start_VirusParticle() {
            // Passes each slot's Character, as it is, to PlayDamaged together with the trigger's
            // HitData.
            PhalanxVirusTriggerMessage_Remake msg = this.CurrentMessage as PhalanxVirusTriggerMessage_Remake;
            var prefab = msg.Trigger.TriggerPrefab;
            
            foreach (Slot ss in msg.Targets) {
                this.PlayDamaged(ss.Character, msg.Trigger.HitData);
            }
        }

        [MessageTrigger(MessageType.BruceBannerTransformTriggerMessage, TriggerOrder.Start)]
        void BruceBannerTransformTriggerMessage_Start_Projectile() {
            // Fires a screen projectile from the owner's battlefield ResourcesIcon to the
            // transforming character's center.
            BruceBannerTransformTriggerMessage msg = this.CurrentMessage as BruceBannerTransformTriggerMessage;
            var prefab = msg.Trigger.TriggerPrefab;
            var fromCharacter = msg.From.Slot.Character;
            
            var bf = GetBattlefieldBoard(msg.From.PlayerNo);
            FireScreenProjectile(bf.ResourcesIcon.position, fromCharacter.CharacterCenterTransform.position);
        }

        [MessageTrigger(MessageType.BruceBannerTransformTriggerMessage, TriggerOrder.Start)]
        void BruceBannerTransformTriggerMessage_Start_Change() {
            // Removes the groggy badge if it is present, then plays "Start" on the character. The
            // effect's OriginImageSet and TargetImageSet are filled with the origin and target
            // billboards from the character's collection bundle. The figure and glow sprites
            // switch to the target only when the effect's timeline fires the "ImageOn" action.
            BruceBannerTransformTriggerMessage msg = this.CurrentMessage as BruceBannerTransformTriggerMessage;
            var prefab = msg.Trigger.TriggerPrefab;
            var fromCharacter = msg.From.Slot.Character;
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();

            // The lookup uses the exact instance name, and Unity gives instantiated objects a
            // "(Clone)" suffix.
            var badgeAnimation = fromCharacter.CharacterTransform.FindChildByName("Fx_Duel_Groggy_TypeA(Clone)");
            if (badgeAnimation != null) {
                DirectorTool.Destroy(badgeAnimation.gameObject);
            }
            var eff = PlayPrefab(fromCharacter, prefab["Start"]);
            Image image = fromCharacter.FigureImageTransform.GetComponent<Image>();
            Image glow = fromCharacter.BillboardTransform.FindChildByName<Image>("Glow");
            var originImageSet = eff.FindChildByName("OriginImageSet").GetComponent<MainTextureTargetContainer>();
            var targetImageSet = eff.FindChildByName("TargetImageSet").GetComponent<MainTextureTargetContainer>();
            var bundleId = fromCharacter.Card.CollectionAssetBundleId;
            var originSprite = AssetBundleManager.LoadSpecificCardAsset<Sprite>(msg.OriginName, "billboard", bundleId);
            originImageSet.Apply(originSprite);
            var targetSprite = AssetBundleManager.LoadSpecificCardAsset<Sprite>(msg.TargetName, "billboard", bundleId);
            
            targetImageSet.Apply(targetSprite);

            var helper = eff.GetComponent<PlayableDirectorHelper>();
            // "ImageOff" is registered as an empty action.
            helper.ActionPool["ImageOff"] = (duration) => {
            };
            helper.ActionPool["ImageOn"] = (duration) => {
                image.sprite = targetSprite;
                glow.sprite = targetSprite;
            };
        }

        [MessageTrigger(MessageType.BruceBannerTransformTriggerMessage, TriggerOrder.Start)]
        void BruceBannerTransformTriggerMessage_Start_Shake_First() {
            // Shakes the figure image using the FirstShake* parameters. The handler below uses the
            // plain Shake* keys on the same transform.
            BruceBannerTransformTriggerMessage msg = this.CurrentMessage as BruceBannerTransformTriggerMessage;
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();
            var fromCharacter = msg.From.Slot.Character;
            fromCharacter.FigureImageTransform.DOShakePosition(timing["FirstShakeDuration"],
                timing["FirstShakeStrength"],
                 (int)timing["FirstShakeVibrato"]);
        }

        [MessageTrigger(MessageType.BruceBannerTransformTriggerMessage, TriggerOrder.Start)]
        void BruceBannerTransformTriggerMessage_Start_Shake() {
            // Same shake as the handler above, driven by ShakeDuration, ShakeStrength and
            // ShakeVibrato.
            BruceBannerTransformTriggerMessage msg = this.CurrentMessage as BruceBannerTransformTriggerMessage;
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();
            var fromCharacter = msg.From.Slot.Character;
            fromCharacter.FigureImageTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"]);            
        }

        [MessageTrigger(MessageType.SurturLeaderSkillMessage, TriggerOrder.Start)]
        void SurturLeaderSkillMessage_Start() {
            // Plays "FlameEffect" at each target slot, then moves it under Root and runs its
            // director at the TimeScale parameter.
            SurturLeaderSkillMessage msg = this.CurrentMessage as SurturLeaderSkillMessage;
            var prefabs = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();

            foreach (var targetSlot in msg.Targets) {
                var eff = DirectorTool.PlayOnce(prefabs["FlameEffect"].Prefab, targetSlot.transform, null, null, true);
                // Scale is set to one while the effect is still under the slot. SetParent keeps
                // world position, rotation and scale, so the effect keeps its slot-relative size
                // after it moves to Root.
                eff.transform.localScale = Vector3.one;
                eff.transform.SetParent(Root);
                eff.SetActiveTimelineObject(false);
                eff.SetTimeScale(timing["TimeScale"]);
            }
        }

        [MessageTrigger(MessageType.SurturLeaderSkillMessage, TriggerOrder.Start)]
        void SurturLeaderSkillMessage_Start_Damage() {
            // Damages the characters of msg.HitTarget, not msg.Targets, and shows the "Hit" prefab
            // on each one.
            SurturLeaderSkillMessage msg = this.CurrentMessage as SurturLeaderSkillMessage;
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();
            var prefabs = msg.Trigger.TriggerPrefab;
            IEnumerable<Character> hitTargets = GetCharacterFromTargetSlots(msg.HitTarget);
            foreach (var trgt in hitTargets) {
                PlayDamaged(trgt, msg.Trigger.HitData, prefabs["Hit"]);
            }
        }

        [MessageTrigger(MessageType.WinterSoldierBoomTriggerMessage_Remake, TriggerOrder.Start)]
        void WinterSoldierBoomTriggerMessage_Remake_Start() {
            // Shuffles the targets, then fires one projectile per target, EachTargetDelay apart.
            // When each projectile arrives, it plays a "Hit" decal on the slot and damages that
            // slot's character.
            WinterSoldierBoomTriggerMessage_Remake msg = this.CurrentMessage as WinterSoldierBoomTriggerMessage_Remake;
            var prefabs = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();

            // The shuffle makes the firing order random from run to run.
            msg.Targets.Shuffle();
            var seq = DOTween.Sequence();
            foreach (var targetSlot in msg.Targets) {
                // The start point is read during the loop, not when the callback runs, so every
                // projectile leaves from where the caster was when the handler ran.
                var fromPos = msg.From.Character.CharacterCenterTransform.position;
                var toPos = targetSlot.transform.position;
                var slot = targetSlot;
                IxmeZa.DOTweenEx.AppendCallbackFix(seq, () => {
                    BaseProjectile proj = ProjectileFactory.CreateProjectile(msg.Trigger.ProjectileData);
                    proj.Fire(fromPos, toPos, () => {
                        var decal = PlayPrefab(slot, prefabs["Hit"]);
                        // The decal's local rotation is zeroed and its local Y set to 0, so it
                        // lies flat at the slot's own height.
                        decal.transform.localEulerAngles = Vector3.zero;
                        decal.transform.localPosition = decal.transform.localPosition.OverrideY(0f);
                        PlayDamaged(slot.Character, msg.Trigger.HitData);
                    });
                });
                DOTweenEx.AppendIntervalFix(seq, timing["EachTargetDelay"]);
            }
        }

        [MessageTrigger(MessageType.YmirLeaderSkillMessage, TriggerOrder.Start)]
        void YmirLeaderSkillMessage_Start_Effect() {
            // Plays "YmirLeaderSkillEffect" on every target slot.
            YmirLeaderSkillMessage msg = this.CurrentMessage as YmirLeaderSkillMessage;
            var prefab = msg.Trigger.TriggerPrefab;

            foreach (var targetSlot in msg.Targets) {
                var eff = this.PlayPrefab(targetSlot, prefab["YmirLeaderSkillEffect"]);
            }
        }

        [MessageTrigger(MessageType.YmirLeaderSkillMessage, TriggerOrder.Start)]
        void YmirLeaderSkillMessage_Start_Freeze() {
            // For each occupied target, plays "IceBillboard" textured with that card's billboard
            // and registers the condition with a callback that plays the ice director. Unlike the
            // silence handler, it does not check whether the condition is already registered.
            YmirLeaderSkillMessage msg = this.CurrentMessage as YmirLeaderSkillMessage;
            var prefab = msg.Trigger.TriggerPrefab;
            
            foreach (var targetSlot in msg.Targets) {
                var target = targetSlot.Character;
                if (target == null) {
                    continue;
                }

                var targetCard = target.Card;

                // The lambda captures this iteration's slot and card, and it is invoked at once
                // below.
                Action spawnEff = () => {
                    var eff = PlayPrefab(targetSlot, prefab["IceBillboard"]);
                    var main = eff.GetComponent<MainTextureTargetContainer>();
                    main.Apply(AssetBundleManager.LoadCardAsset<Sprite>(targetCard.Name, "billboard"));
                    DynamicHandler.SetCharacterCondition(msg.ConditionID, targetCard.CardId, () => {
                        var helper = eff.GetComponent<PlayableDirectorHelper>();
                        if (helper != null) {
                            helper.Play();
                        }
                    });
                };
                spawnEff();
            }
        }

        [MessageTrigger(MessageType.VisionMoveTriggerMessage, TriggerOrder.Start)]
        void VisionMoveTriggerMessage_Start() {
            // Plays "TargetScan" twice. At InterSlot it is textured with that slot's own
            // character. At TargetSlot it is textured with the moving card. It then fades the
            // moving figure out and back in.
            VisionMoveTriggerMessage msg = this.CurrentMessage as VisionMoveTriggerMessage;
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();
            var mat = UnityEngine.Resources.Load<Material>("Material/UI_TimeShift_Scanline");
            var fromImage = msg.From.FigureImageTransform.GetComponent<Image>();

            {
                var eff = this.PlayPrefab(msg.InterSlot, prefab["TargetScan"]);
                var main = eff.GetComponent<MainTextureTargetContainer>();
                if (main != null) {
                    main.Apply(AssetBundleManager.LoadCardAsset<Sprite>(msg.InterSlot.Character.Card.Name, "billboard"));
                }
            }
            {
                var eff = this.PlayPrefab(msg.TargetSlot, prefab["TargetScan"]);
                var main = eff.GetComponent<MainTextureTargetContainer>();
                if (main != null) {
                    main.Apply(AssetBundleManager.LoadCardAsset<Sprite>(msg.From.Card.Name, "billboard"));
                }
            }
            
            // The fade to full opacity starts when the fade to zero ends. The scanline material is
            // assigned only when the fade to full opacity completes.
            fromImage.DOFade(0f, timing["ToZeroDuration"]).SetEase(Ease.Linear);
            // With ToZeroDuration 0.3 and ToOneDuration 0.5, the figure is fully transparent at
            // 0.3, opaque again at 0.8, and the scanline material is applied at 0.8.
            fromImage.DOFade(1f, timing["ToOneDuration"]).SetEase(Ease.Linear).SetDelay(timing["ToZeroDuration"]).OnComplete(() => {
                fromImage.material = mat;
            });                
        }

        [MessageTrigger(MessageType.VisionMoveTriggerMessage, TriggerOrder.Start)]
        void VisionMoveTriggerMessage_Start_Shake() {
            // Shakes the moving figure's image transform using the Shake* parameters.
            VisionMoveTriggerMessage msg = this.CurrentMessage as VisionMoveTriggerMessage;
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();
            var fromImage = msg.From.FigureImageTransform.GetComponent<Image>();

            fromImage.transform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"]);
        }

        [MessageTrigger(MessageType.DormammuSilenceTargetsTriggerMessage, TriggerOrder.Start)]
        void DormammuSilenceTargetsTriggerMessage_Start_Start() {
            // Plays "Start" once at the caster's slot.
            DormammuSilenceTargetsTriggerMessage msg = this.CurrentMessage as DormammuSilenceTargetsTriggerMessage;
            var prefabs = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();
            
            var eff = this.PlayPrefab(msg.From, prefabs["Start"]);
        }

        [MessageTrigger(MessageType.DormammuSilenceTargetsTriggerMessage, TriggerOrder.Start)]
        void DormammuSilenceTargetsTriggerMessage_Start_Targets() {
            // Plays "Slot" on every target slot.
            DormammuSilenceTargetsTriggerMessage msg = this.CurrentMessage as DormammuSilenceTargetsTriggerMessage;
            var prefabs = msg.Trigger.TriggerPrefab;
            
            foreach (var targetSlot in msg.Targets) {
                var eff = this.PlayPrefab(targetSlot, prefabs["Slot"]);
            }
        }

        [MessageTrigger(MessageType.DormammuSilenceTargetsTriggerMessage, TriggerOrder.Start)]
        void DormammuSilenceTargetsTriggerMessage_Start_Slot() {
            // Spawns "SlotBack" on each target at once, but holds off its director until the gap
            // between the portal appear and disappear times has passed. With PortalAppearStartTime
            // 0.2 and PortalDisappearStartTime 1.0, the directors start 0.8 after the handler
            // runs.
            DormammuSilenceTargetsTriggerMessage msg = this.CurrentMessage as DormammuSilenceTargetsTriggerMessage;
            var prefabs = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();
            
            var seq = DOTween.Sequence();
            seq.AppendIntervalFix(timing["PortalDisappearStartTime"] - timing["PortalAppearStartTime"]);
            foreach (var targetSlot in msg.Targets) {
                var eff = this.PlayPrefab(targetSlot, prefabs["SlotBack"]);
                // Moves the effect to the start of its parent's children. Under a UI canvas, this
                // draws it beneath its siblings.
                eff.transform.SetAsFirstSibling();
                // The callbacks are appended back to back with no interval, so all SlotBack
                // directors start in the same sequence step.
                seq.AppendCallbackFix(() => {
                    var helper = eff.GetComponent<PlayableDirectorHelper>();
                    if (helper != null) {
                        helper.SetActiveTimelineObject(false);
                        helper.Play();
                    }
                });
            }
        }

        [MessageTrigger(MessageType.FlamesOfTheFaltineTriggerMessage_Remake, TriggerOrder.Start)]
        void FlamesOfTheFaltineTriggerMessage_Remake_Start() {
            // Plays "Slot" on every target slot.
            FlamesOfTheFaltineTriggerMessage_Remake msg = this.CurrentMessage as FlamesOfTheFaltineTriggerMessage_Remake;
            var prefab = msg.Trigger.TriggerPrefab;
            foreach(var s in msg.Targets) {
                this.PlayPrefab(s, prefab["Slot"]);
            }
        }

        [MessageTrigger(MessageType.FlamesOfTheFaltineTriggerMessage_Remake, TriggerOrder.Start)]
        void FlamesOfTheFaltineTriggerMessage_Remake_Hit() {
            // Damages each target's character with the trigger's HitData.
            FlamesOfTheFaltineTriggerMessage_Remake msg = this.CurrentMessage as FlamesOfTheFaltineTriggerMessage_Remake;

            foreach (var s in msg.Targets) {
                this.PlayDamaged(s.Character, msg.Trigger.HitData);
            }
        }

        [MessageTrigger(MessageType.ShadowStrikeTriggerMessage, TriggerOrder.Start)]
        void ShadowStrikeTriggerMessage_Start() {
            // For each occupied target, plays "Start" at the card holder's transform. Three
            // occupied targets therefore give three copies at the same place.
            ShadowStrikeTriggerMessage msg = this.CurrentMessage as ShadowStrikeTriggerMessage;
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.ParameterContainer.GetFloatContainerData();

            foreach (var targetSlot in msg.Targets) {
                if (targetSlot.Character == null) {
                    continue;
                }
                
                EffectTool.PlayOnce(prefab["Start"].Prefab, msg.CardHolder.transform, true);                
            }
        }

        #endregion
    }

}
