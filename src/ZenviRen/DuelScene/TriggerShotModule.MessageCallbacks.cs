/*
 * Turns skill-trigger messages from the duel into on-screen presentations. Each handler casts the
 * incoming MessageHandle to its concrete message type and reads the effect's Prefab, Timing and
 * Easing tables from Trigger.Effect.EffectCollect by string key. It then spawns effects through
 * PlayPrefab, EffectTool or DirectorTool. Handlers that need pacing build a DOTween sequence of
 * callbacks and intervals through the DOTweenEx helpers, so their steps run in the order appended;
 * the other handlers start everything at once. Damage display goes through PlayDamaged, and one
 * handler re-dispatches a BuffTriggerMessage so the buff presentation also runs for its targets.
 */
using System;
using ZenviRen.Presentation;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ZenviRen.AssetBundle;

namespace ZenviRen.DuelScene {
    /// <summary>
    /// 发动技能演出
    /// </summary>
    partial class TriggerShotModule : TriggerShotModuleBase {
        #region callback

        /// <summary>
        /// Plays the shadow strike on one card holder in four appended steps. First the card
        /// darkens and a mask fades in, then the attack effect plays, then the holder shakes, and
        /// last a director plays the destroy effect on the front canvas.
        /// </summary>
        void CallbackShadowStrikeTriggerMessage(MessageHandle msg) {
            // The cast throws if the handler is registered for a different message type, so each
            // callback must only receive its own message.
            ShadowStrikeTriggerMessage message = (ShadowStrikeTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;
            var timing = message.Trigger.Effect.EffectCollect.Timing;

            var sequence = DOTween.Sequence();

            // Every Image and Text under the card holder tweens toward the parsed color over
            // ColorFadeDuration. If the color string fails to parse, this recolouring is skipped,
            // but the mask below still plays.
            IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                Color fadeColor;
                if (ColorUtility.TryParseHtmlString("#262121FF", out fadeColor)) {
                    foreach (var image in message.CardHolder.GetComponentsInChildren<Image>()) {
                        image.DOColor(fadeColor, timing["ColorFadeDuration"]);
                    }
                    foreach (var text in message.CardHolder.GetComponentsInChildren<Text>()) {
                        text.DOColor(fadeColor, timing["ColorFadeDuration"]);
                    }
                }

                var lightEffectGroup = message.CardHolder.transform.FindChildByName("LightEffectGroup");
                var mask = EffectTool.PlayOnce(prefab["BGMask"].Prefab, lightEffectGroup, true);
                var maskImage = mask.GetComponent<Image>();
                // Alpha is snapped to zero in 0.001 seconds first, so the fade-in always starts
                // from transparent whatever alpha the prefab carries, and then rises to the fixed
                // target alpha over the same ColorFadeDuration as the recolouring.
                maskImage.DOFade(0.0f, 0.001f).OnComplete(() => {
                    maskImage.DOFade(0.8392157f, timing["ColorFadeDuration"]);
                });
            });

            IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                EffectTool.PlayOnce(prefab["Attack"].Prefab, message.CardHolder.transform, true);
            });

            // The shake runs in its own sequence, so the outer sequence does not wait for it. A
            // holder without a RectTransform skips the shake entirely.
            IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                var shakeSequence = DOTween.Sequence();
                var rectTransform = message.CardHolder.GetComponent<RectTransform>();
                if (rectTransform == null)
                    return;

                // ShakeTimes is truncated by the int cast, so 2.9 gives two rounds. Each round is
                // one shake plus one interval, so with ShakeDuration 0.1 and ShakeInterval 0.05
                // two rounds last 0.3 seconds.
                for (int i = 0; i < (int)timing["ShakeTimes"]; i++) {
                    shakeSequence.Append(rectTransform.DOShakeAnchorPos(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"]));
                    IxmeZa.DOTweenEx.AppendIntervalFix(shakeSequence, timing["ShakeInterval"]);
                }
            });

            IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                // GetOrAddComponent guarantees a RectTransform, so the fixed anchored offset and
                // the threefold scale can be applied even if the director prefab has a plain
                // Transform.
                var director = DirectorTool.PlayOnce(prefab["Destroy"].Prefab, FrontLayerCanvas.transform, null, null, true);
                var directorRectTransform = director.GetOrAddComponent<RectTransform>();
                directorRectTransform.anchoredPosition = new Vector2(0.0f, 91.0f);
                directorRectTransform.localScale = Vector3.one * 3.0f;
            });
        }

        /// <summary>
        /// Undoes the taunt: it re-shows the caster's figure and gauge, and it restores the
        /// leader's own image and texture. After the loop it shows the damage on the caster.
        /// </summary>
        void CallbackOdinBattleLineTauntResolveTriggerMessage(MessageHandle msg) {
            OdinBattleLineTauntResolveTriggerMessage message = (OdinBattleLineTauntResolveTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;
            // Card name and character are read once when the message arrives, and the closures
            // below use these captured values when they run.
            var cardName = message.From.Character.Card.Name;
            var timing = message.Trigger.Effect.EffectCollect.Timing;
            var easing = message.Trigger.Effect.EffectCollect.Easing;
            var character = message.From.Character;

            var sequence = DOTween.Sequence();

            // The Start effect plays, then the sequence waits AppearDelay before the first noise
            // round.
            float waitTime = timing["AppearDelay"];

            IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                PlayPrefab(message.From, prefab["Start"]);
            });
            IxmeZa.DOTweenEx.AppendIntervalFix(sequence, waitTime);

            // The same block of steps is appended nine times, and the loop index is never used, so
            // every round is identical. Each round waits 0.25 plus 0.75 seconds, so the rounds add
            // nine seconds after AppearDelay before the damage step.
            for (int i = 0; i < 9; i++) {
                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                    var obj = PlayPrefab(message.From, prefab["NoiseCharacter"]);
                    var mainTexturecontainer = obj.GetComponent<MainTextureTargetContainer>();
                    if (mainTexturecontainer != null) {
                        // The noise effect gets the caster's billboard sprite, and only when the
                        // spawned object carries a MainTextureTargetContainer.
                        mainTexturecontainer.Apply(AssetBundleManager.LoadCardAsset<Sprite>(cardName, "billboard"));
                    }
                    PlayPrefab(message.From, prefab["Dust"]);
                });
                IxmeZa.DOTweenEx.AppendIntervalFix(sequence, 0.25f);

                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                    // The resolve handler turns the figure and gauge back on, and the taunt
                    // handler below turns them off.
                    ComponentExtMethod.SetActive(character.FigureImageTransform, true);
                    ComponentExtMethod.SetActive(character.GaugeTransform, true);
                });

                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                    // The leader image is re-initialized from the leader's own Name, which
                    // reverses the taunt handler setting it from the caster's card name.
                    message.LeaderTarget.InitializeImage(message.LeaderTarget.Name);
                });
                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                    var obj = PlayPrefab(message.LeaderTarget, prefab["NoiseLeader"]);
                    var mainTexturecontainer = obj.GetComponent<MainTextureTargetContainer>();
                    if (mainTexturecontainer != null) {
                        mainTexturecontainer.Apply(AssetBundleManager.LoadCardAsset<Sprite>(message.LeaderTarget.Name, "character"));
                    }
                });
                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                    // The leader slides outward by 1.7 units, to the right for an opponent and to
                    // the left otherwise. It then returns to the zero anchored position, so it
                    // must start at zero to end where it began.
                    var direction = message.LeaderTarget.IsOpponent ? new Vector3(1.7f, 0.0f, 0.0f) : new Vector3(-1.7f, 0.0f, 0.0f);

                    var leaderImage = message.LeaderTarget.FigureImage;
                    var leaderRectTransform = leaderImage.GetComponent<RectTransform>();

                    Tweener ImageOutTween = leaderRectTransform.DOAnchoredMove(direction, timing["LeaderOutDuration"]).SetEase(easing["LeaderOutEasing"]);
                    Tweener ImageInTween = leaderRectTransform.DOAnchoredMove(new Vector3(0.0f, 0.0f, 0.0f), timing["LeaderInDuration"]).SetEase(easing["LeaderInEasing"]);

                    // Putting both tweens into a local sequence makes the return wait for the
                    // slide-out. This sequence is separate from the outer one, so the outer
                    // sequence does not wait for it.
                    var tween = DOTween.Sequence();
                    tween.Append(ImageOutTween);
                    tween.Append(ImageInTween);

                });

                IxmeZa.DOTweenEx.AppendIntervalFix(sequence, 0.75f);
            }
            IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                // Damage is shown on the caster's own character once, after all nine rounds.
                PlayDamaged(character, message.Trigger.HitData);
            });
        }

        /// <summary>
        /// Applies the taunt: it hides the caster's figure and gauge and redraws the targeted
        /// leader with the caster's card image. The pacing is the same as the resolve handler
        /// above, but there is no damage step at the end.
        /// </summary>
        void CallbackOdinBattleLineTauntTriggerMessage(MessageHandle msg) {
            OdinBattleLineTauntTriggerMessage message = (OdinBattleLineTauntTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;
            var cardName = message.From.Character.Card.Name;
            var timing = message.Trigger.Effect.EffectCollect.Timing;
            var easing = message.Trigger.Effect.EffectCollect.Easing;
            var character = message.From.Character;

            var sequence = DOTween.Sequence();

            float waitTime = timing["AppearDelay"];

            IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                PlayPrefab(message.From, prefab["Start"]);
            });
            IxmeZa.DOTweenEx.AppendIntervalFix(sequence, waitTime);

            // The nine rounds are identical, and each round takes 0.25 plus 0.75 seconds of
            // appended interval.
            for (int i = 0; i < 9; i++) {
                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                    var obj = PlayPrefab(message.From, prefab["NoiseCharacter"]);
                    var mainTexturecontainer = obj.GetComponent<MainTextureTargetContainer>();
                    if (mainTexturecontainer != null) {
                        mainTexturecontainer.Apply(AssetBundleManager.LoadCardAsset<Sprite>(cardName, "billboard"));
                    }
                    PlayPrefab(message.From, prefab["Dust"]);
                });
                IxmeZa.DOTweenEx.AppendIntervalFix(sequence, 0.25f);

                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                    ComponentExtMethod.SetActive(character.FigureImageTransform, false);
                    ComponentExtMethod.SetActive(character.GaugeTransform, false);
                });

                // Here the leader slide is queued before the image swap. In the resolve handler
                // the swap comes first.
                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                    var direction = message.LeaderTarget.IsOpponent ? new Vector3(1.7f, 0.0f, 0.0f) : new Vector3(-1.7f, 0.0f, 0.0f);

                    var leaderImage = message.LeaderTarget.FigureImage;
                    var leaderRectTransform = leaderImage.GetComponent<RectTransform>();

                    Tweener ImageOutTween = leaderRectTransform.DOAnchoredMove(direction, timing["LeaderOutDuration"]).SetEase(easing["LeaderOutEasing"]);
                    Tweener ImageInTween = leaderRectTransform.DOAnchoredMove(new Vector3(0.0f, 0.0f, 0.0f), timing["LeaderInDuration"]).SetEase(easing["LeaderInEasing"]);

                    var tween = DOTween.Sequence();
                    tween.Append(ImageOutTween);
                    tween.Append(ImageInTween);

                });
                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                    // The leader is initialized with the caster's card name rather than its own,
                    // which the resolve handler later reverts.
                    message.LeaderTarget.InitializeImage(cardName);
                });
                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                    var obj = PlayPrefab(message.LeaderTarget, prefab["NoiseLeader"]);
                    var mainTexturecontainer = obj.GetComponent<MainTextureTargetContainer>();
                    if (mainTexturecontainer != null) {
                        // The leader noise effect takes the caster's character art, not the
                        // leader's.
                        mainTexturecontainer.Apply(AssetBundleManager.LoadCardAsset<Sprite>(cardName, "character"));
                    }
                });

                IxmeZa.DOTweenEx.AppendIntervalFix(sequence, 0.75f);

            }
        }

        /// <summary>
        /// Plays Start on the leader, then for each target the thunder effect and its damage
        /// together in one pass. With no targets, only Start plays.
        /// </summary>
        void CallbackThorLeaderSkillTriggerMessage(MessageHandle msg) {
            ThorLeaderSkillTriggerMessage message = (ThorLeaderSkillTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;

            PlayPrefab(message.Leader, prefab["Start"]);

            foreach (var targetSlot in message.Targets) {
                PlayPrefab(targetSlot, prefab["Thunder"]);
                PlayDamaged(targetSlot.Character, message.Trigger.HitData);
            }
        }

        /// <summary>
        /// Uses two passes, so every target's Attack effect is started before any target's damage
        /// is shown, unlike the single-pass Thor handler.
        /// </summary>
        void CallbackThanosLeaderSkillTriggerMessage(MessageHandle msg) {
            ThanosLeaderSkillTriggerMessage message = (ThanosLeaderSkillTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;

            PlayPrefab(message.Leader, prefab["Start"]);

            foreach (var targetSlot in message.Targets) {
                PlayPrefab(targetSlot, prefab["Attack"]);
            }
            foreach (var targetSlot in message.Targets) {
                PlayDamaged(targetSlot.Character, message.Trigger.HitData);
            }
        }



        // 蜘蛛侠发射蜘蛛网
        void CallbackSpiderManLeaderSkillTriggerMessage(MessageHandle msg) {
            // Animates a web shot from the pivot to the player's leader image, pulls it back, and
            // then sends the gained resource to the board from the hand pivot.
            SpiderManLeaderSkillTriggerMessage message = (SpiderManLeaderSkillTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;
            var timing = message.Trigger.Effect.EffectCollect.Timing;
            var easing = message.Trigger.Effect.EffectCollect.Easing;
            // Target and hand positions are sampled now, when the message arrives, so later
            // movement of those transforms does not change where the web goes or where the
            // resource starts.
            var movePivot = LeaderMovePivot;
            var targetPos = message.MyLeader.MainImageTransform.position;
            var handPos = HandPositionPivot.position;
            // Dust and WebHit are looked up once under the web object and switched on later, at
            // impact.
            var dust = web.transform.FindChildByName("Dust");
            var webHit = web.transform.FindChildByName("WebHit");

            var sequence = DOTween.Sequence();

            IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                web.SetActive(true);
                // The web is activated before the pivot starts moving toward the leader image with
                // the configured duration and easing.
                Tweener webShootTween = movePivot.DOMove(targetPos, timing["WebShootDuration"]).SetEase(easing["WebShootEasing"]);
            });

            IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                webScreen.SetActive(true);
            });

            IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                // On impact the web screen is returned to the effect pool and the dust and hit
                // children are shown.
                EffectPrefabPool.Despawn(webScreen);

                dust.SetActive(true);
                webHit.SetActive(true);

                // The pivot returns to its local origin, and the web object is returned to the
                // pool only once that return tween completes.
                Tweener webReturnTween = movePivot.DOLocalMove(Vector3.zero, timing["WebReturnDuration"]).SetEase(easing["WebReturnEasing"]);
                webReturnTween.OnComplete(()=> {
                    EffectPrefabPool.Despawn(web);
                });

                var obj = PlayPrefab(message.MyLeader, prefab["End"]);
                // The End effect is spawned through the leader and then moved to the hand position
                // captured at the start.
                obj.transform.position = handPos;
            });

            IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                // Resource placement comes last, starting from the same hand position and using
                // the leader's player number.
                FireResourceToBoard(message.SetResource, message.MyLeader.PlayerNo, handPos);
            });
        }

        /// <summary>
        /// Plays Start on the leader, then a hit effect and the damage for each target in one pass.
        /// </summary>
        void CallbackBlackPantherLeaderSkillTriggerMessage(MessageHandle msg) {
            BlackPantherLeaderSkillTriggerMessage message = (BlackPantherLeaderSkillTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;

            PlayPrefab(message.Leader, prefab["Start"]);

            foreach (var targetSlot in message.Targets) {
                PlayPrefab(targetSlot, prefab["Hit"]);
                PlayDamaged(targetSlot.Character, message.Trigger.HitData);
            }
        }

        /// <summary>
        /// For each target slot, plays a resource effect and fills its Current and Next textures
        /// from the slot's own ResourcesImage children, chosen by the slot's shard count.
        /// </summary>
        void CallbackIronManLeaderSkillTriggerMessage(MessageHandle msg) {
            IronManLeaderSkillTriggerMessage message = (IronManLeaderSkillTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;

            foreach (var targetSlot in message.Targets) {
                var obj = PlayPrefab(targetSlot, prefab["Resource"]);

                // Either container may be missing, and each one is filled independently only when
                // it is found.
                var currentTexturecontainer = obj.FindChildByName<MainTextureTargetContainer>("Current");
                var nextTexturecontainer = obj.FindChildByName<MainTextureTargetContainer>("Next");

                int resourceCount = targetSlot.ShardCount;  //目前幾個水晶

                if (currentTexturecontainer != null) {
                    // The sprite is taken from the child named ResourcesImage plus the current
                    // count, so a count of 2 reads ResourcesImage2. A missing image leaves the
                    // container unchanged.
                    var image = targetSlot.transform.FindChildByName<Image>("ResourcesImage" + resourceCount);
                    if (image != null)
                        currentTexturecontainer.Apply(image.sprite);
                }

                // Next is one above the current count but is capped at three. A count of 2 shows
                // ResourcesImage3 as next, while a count of 3 gives 4, which reverts to 3, so
                // current and next match.
                var count = resourceCount + 1;
                if (count > 3)
                    count = resourceCount;

                if (nextTexturecontainer != null) {
                    var image = targetSlot.transform.FindChildByName<Image>("ResourcesImage" + count);
                    if (image != null)
                        nextTexturecontainer.Apply(image.sprite);
                }
                
            }


        }

        /// <summary>
        /// Spawns the Card prefab under the message's target transform and, if the message supplies
        /// one, runs InitAction on the spawned object so the sender can configure it.
        /// </summary>
        void CallbackPlayReuseableCardPresentation(MessageHandle msg) {
            PlayReuseableCardPresentation pMsg = (PlayReuseableCardPresentation)msg;

            var prefab = pMsg.Trigger.Effect.EffectCollect.Prefab;

            var obj = EffectTool.PlayOnce(prefab["Card"].Prefab, pMsg.TargetTransform, true);
            if (pMsg.InitAction != null)
                pMsg.InitAction(obj);
        }

        void CallbackEbonyMawSlienceTriggerMessage(MessageHandle msg) {
            EbonyMawSlienceTriggerMessage message = (EbonyMawSlienceTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;

            // The pivot position is resolved from the caster's character and the Pivot entry, and
            // the Start effect is then moved there after spawning.
            var pivotTarnsform = GetPivotPositionAt(message.From.Character, prefab["Pivot"]);

            var obj = PlayPrefab(message.From, prefab["Start"]);
            obj.transform.position = pivotTarnsform;

            // Every target receives a Debuff effect, and no damage is shown here.
            foreach (var targetSlot in message.Targets) {
                PlayPrefab(targetSlot, prefab["Debuff"]);
            }
        }

        /// <summary>
        /// Plays the caster's effects and shake at once, then hits the targets one after another,
        /// separated by HitDelay.
        /// </summary>
        void CallbackCorvusTriggerMessage(MessageHandle msg) {
            CorvusTriggerMessage message = (CorvusTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;
            var timing = message.Trigger.Effect.EffectCollect.Timing;
            var fromCharater = message.From.Character;

            var obj = PlayPrefab(message.From, prefab["Start"]);
            // The Start effect is textured with the caster's billboard image through the static
            // Apply helper.
            MainTextureTargetContainer.Apply(obj, message.From.Character, "billboard");

            PlayPrefab(message.From, prefab["Start2"]);

            // Vibrato is rounded here, so 10.6 becomes 11, whereas the other handlers truncate it
            // with an int cast.
            fromCharater.transform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], Mathf.RoundToInt(timing["ShakeVibrato"]));

            PlayPrefab(message.From, prefab["Swipe"]);

            var sequence = DOTween.Sequence();

            foreach (var targetSlot in message.Targets) {
                // Slot and character are copied into locals so each appended callback hits its own
                // target.
                var slot = targetSlot;
                var character = targetSlot.Character;

                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                    PlayPrefab(slot, prefab["Hit"]);
                    PlayDamaged(character, message.Trigger.HitData);
                });
                // An interval follows every hit, including the last one, so the sequence ends
                // HitDelay after the final target is hit.
                IxmeZa.DOTweenEx.AppendIntervalFix(sequence, timing["HitDelay"]);
            }
        }

        /// <summary>
        /// Plays a hit effect and shows damage on each target immediately, without any sequence.
        /// </summary>
        void CallbackAntManCompressTriggerMessage(MessageHandle msg) {
            AntManCompressTriggerMessage message = (AntManCompressTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;
            foreach (var targetSlot in message.Targets)
            {
                var slot = targetSlot;
                var character = targetSlot.Character;
                PlayPrefab(targetSlot, prefab["Hit"]);
                PlayDamaged(character, message.Trigger.HitData);
            }
        }

        /// <summary>
        /// Shakes the caster's figure, layers front, back and slot effects on the caster, and then
        /// fires PieceCount projectiles between each target and the caster before showing damage.
        /// </summary>
        void CallbackCarnageDrainHpsTriggerMessage(MessageHandle msg) {
            CarnageDrainHpsTriggerMessage message = (CarnageDrainHpsTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;
            var timing = message.Trigger.Effect.EffectCollect.Timing;
            var character = message.From.Character;

            var sequence = DOTween.Sequence();

            IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                character.FigureImageTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"]);
            });

            IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                var obj = PlayPrefab(message.From, prefab["Front"]);
                var mainTexturecontainer = obj.GetComponent<MainTextureTargetContainer>();
                if (mainTexturecontainer != null)
                    mainTexturecontainer.Apply(AssetBundleManager.LoadCardAsset<Sprite>(character.Card.Name, "billboard"));

                var backGround = PlayPrefab(message.From, prefab["Back"]);
                // Moving the Back effect to the first sibling draws it before, and therefore
                // behind, the other children of its parent under Unity UI ordering.
                backGround.transform.SetAsFirstSibling();

                var slotHit = PlayPrefab(message.From, prefab["Slot"]);
            });

            IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                foreach (var targetSlot in message.Targets) {
                    var targetCharacter = targetSlot.Character;
                    // Slots without a character are skipped entirely, so they get no projectiles
                    // and no damage.
                    if (targetCharacter == null)
                        continue;
                    var target = targetSlot.Character.CharacterCenterTransform;

                    // PieceCount is truncated to int, so 3.7 fires three projectiles for each
                    // target, each created from the trigger's ProjectileData.
                    for (int i = 0; i < (int)timing["PieceCount"]; i++) {
                        var projectile = ProjectileFactory.CreateProjectile(message.Trigger.ProjectileData);
                        projectile.Fire(target.position, character.CharacterCenterTransform.position);
                    }

                    // Damage for a target is shown right after its projectiles are fired, not when
                    // they arrive.
                    PlayDamaged(targetCharacter, message.Trigger.HitData);
                }
            });
        }

        /// <summary>
        /// Spawns a fixed bomb effect at the source and then shows damage on every leader target.
        /// </summary>
        void CallbackDailyStageDroneSuicideBombingTriggerMessage(MessageHandle msg) {
            DailyStageDroneSuicideBombingTriggerMessage message = (DailyStageDroneSuicideBombingTriggerMessage)msg;

            var sequence = DOTween.Sequence();

            IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                var effect = ZenviRen.CommonTools.EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_HydraBomb", message.From.transform, true);
                // The scale is reset to one before the effect is reparented to Root. SetParent
                // keeps the world position by default, so the effect stays where it spawned but is
                // no longer under the source.
                effect.transform.localScale = Vector3.one;
                effect.transform.SetParent(this.Root);
            });
            IxmeZa.DOTweenEx.AppendCallbackFix(sequence, () => {
                foreach (var leaderTarget in message.LeaderTargets) {
                    // Each leader target's PlayDamaged is called with String.Empty as its
                    // argument.
                    leaderTarget.PlayDamaged(String.Empty);
                }
            });
        }

        /// <summary>
        /// Plays the Tag effect once on the first target and a Buff effect on every target. An
        /// empty target list plays nothing.
        /// </summary>
        void CallbackBuffTriggerMessage(MessageHandle msg) {
            BuffTriggerMessage message = (BuffTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;

            if (message.Targets.Count > 0) {
                PlayPrefab(message.Targets[0], prefab["Tag"]);

                foreach (var targetSlot in message.Targets) {
                    PlayPrefab(targetSlot, prefab["Buff"]);
                }
            }
        }

        // ====================================================================

        void CallbackManApeTriggerMessage(MessageHandle msg) {
            // Plays Start on the single target and passes the Hit prefab into the PlayDamaged
            // overload, so the hit effect comes from that call.
            ManApeTriggerMessage message = (ManApeTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;

            PlayPrefab(message.Target, prefab["Start"]);
            PlayDamaged(message.Target.Character, message.HitData, prefab["Hit"]);
        }

        /// <summary>
        /// Spawns a Copy effect on the source and on each target, each textured with that slot's
        /// own billboard, and then passes the same targets and trigger on as a buff message.
        /// </summary>
        void CallbackUltronSummonBotOnHitTriggerMessage(MessageHandle msg) {
            UltronSummonBotOnHitTriggerMessage message = (UltronSummonBotOnHitTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;

            var obj = PlayPrefab(message.From, prefab["Copy"]);
            var mainTexturecontainer = obj.GetComponent<MainTextureTargetContainer>();
            if (mainTexturecontainer != null)
                mainTexturecontainer.Apply(AssetBundleManager.LoadCardAsset<Sprite>(message.From.Character.Card.Name, "billboard"));

            foreach (var target in message.Targets) {
                var coppy = PlayPrefab(target, prefab["Copy"]);
                var copytexturecontainer = coppy.GetComponent<MainTextureTargetContainer>();
                if (copytexturecontainer != null)
                    copytexturecontainer.Apply(AssetBundleManager.LoadCardAsset<Sprite>(target.Character.Card.Name, "billboard"));
            }

            // The new message shares the Targets collection and Trigger of this message, so
            // BuffTriggerMessage handling uses the same Tag and Buff prefab keys from this
            // trigger's EffectCollect.
            BuffTriggerMessage triggerMessage = new BuffTriggerMessage();
            triggerMessage.Targets = message.Targets;
            triggerMessage.Trigger = message.Trigger;
            triggerMessage.Dispatch();
        }

        void CallbackAgamottoSummonTokenTriggerMessage(MessageHandle msg) {
            AgamottoSummonTokenTriggerMessage message = (AgamottoSummonTokenTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;
            var timing = message.Trigger.Effect.EffectCollect.Timing;
            var easing = message.Trigger.Effect.EffectCollect.Easing;

            // For each target a Start effect is spawned at the source and moved across the XZ
            // plane to the slot's position over MoveDuration. The Y value is left alone.
            foreach (var slot in message.Targets) {
                var targetPos = slot.transform.position;

                //effect
                var go = PlayPrefab(message.From, prefab["Start"]);
                var tween = go.transform.DOMoveXZ(new Vector2(targetPos.x, targetPos.z), timing["MoveDuration"]);
                tween.SetEase(easing["MoveEasing"]);
            }

            // Glow and character activation run immediately in the same call, not when the moving
            // effects arrive. Empty slots only get the glow.
            foreach (var slot in message.Targets) {
                PlayPrefab(slot, prefab["Glow"]);
                if (slot.Character != null)
                    slot.Character.transform.SetActive(true);
            }
            // The Debuff effect plays once on the source after all targets are handled.
            PlayPrefab(message.From, prefab["Debuff"]);
        }

        /// <summary>
        /// Sends an effect from the source to each target, then plays a glow and a debuff-recover
        /// effect on every target in two separate passes.
        /// </summary>
        void CallbackAgamottoCloneCombineTriggerMessage(MessageHandle msg) {
            AgamottoCloneCombineTriggerMessage message = (AgamottoCloneCombineTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;
            var timing = message.Trigger.Effect.EffectCollect.Timing;
            var easing = message.Trigger.Effect.EffectCollect.Easing;

            foreach (var slot in message.Targets) {
                var targetPos = slot.transform.position;

                //effect
                var go = PlayPrefab(message.From, prefab["Start"]);
                // The effect is reparented under the target character's figure before it moves, so
                // every target slot must hold a character here.
                go.transform.SetParent(slot.Character.FigureImageTransform);

                var tween = go.transform.DOMoveXZ(new Vector2(targetPos.x, targetPos.z), timing["MoveDuration"]);
                tween.SetEase(easing["MoveEasing"]);
            }
            foreach (var slot in message.Targets) {
                PlayPrefab(slot, prefab["Glow"]);
            }
            foreach (var slot in message.Targets) {
                PlayPrefab(slot, prefab["DebuffRecover"]);
            }
        }

        void CallbackLeaderCommonEffectTriggerMessage(MessageHandle msg) {
            LeaderCommonEffectTriggerMessage message = (LeaderCommonEffectTriggerMessage)msg;
            var prefab = message.Trigger.Effect.EffectCollect.Prefab;
            var originPrefab = message.Trigger.OriginEffect.EffectCollect.Prefab;
            var originTiming = message.Trigger.OriginEffect.EffectCollect.Timing;

            // The LeaderCommonEffect prefab comes from the current effect if it defines one, and
            // otherwise from the origin effect.
            var leaderShakeObj = PlayPrefab(message.Leader, (prefab.ContainsKey("LeaderCommonEffect")) ? prefab["LeaderCommonEffect"] : originPrefab["LeaderCommonEffect"]);

            //이상 비율로 인해 얼굴이 나오지 않은부분을 멀티Texture에서 리더 스프라이트를 새로 입혀주는 부분으로 참고하여 적용시킴
            var haveChangeSkinContainer = leaderShakeObj.GetComponent<MainTextureTargetContainer>();

            // Only prefabs with a MainTextureTargetContainer are reskinned: the leader's current
            // sprite is applied and each UI particle is resized.
            if(haveChangeSkinContainer != null) {
                var leaderImage = message.Leader.FigureImage;
                haveChangeSkinContainer.Apply(leaderImage.sprite);

                foreach (var ups in haveChangeSkinContainer.UiParticleTargets) {
                    var main = ups.ParticleSystem.main;
                    // Enabling startSize3D makes the particles use separate X, Y and Z sizes, so
                    // each particle can match the leader image's rect, for example 300 by 500 with
                    // a depth of 1.
                    main.startSize3D = true;

                    //원본에선 FigureImageTransform이 루트 RectTransform
                    //이벤트연출용에선 FigureImage가 루트 RectTransform 위치만 변경됨
                    var leaderRect = leaderImage.rectTransform.rect;

                    main.startSizeX = new ParticleSystem.MinMaxCurve(leaderRect.width);
                    main.startSizeY = new ParticleSystem.MinMaxCurve(leaderImage.rectTransform.rect.height);
                    main.startSizeZ = new ParticleSystem.MinMaxCurve(1);
                }
            }

            // The shake always reads its duration, strength and vibrato from the origin effect's
            // timing, even when the prefab came from the current effect, and the vibrato is
            // truncated to int.
            message.Leader.FigureImage.transform.DOShakePosition(originTiming["LeaderShakeDuration"], originTiming["LeaderShakeStrength"], (int)originTiming["LeaderShakeVibrato"]);
        }
        #endregion
    }
}
