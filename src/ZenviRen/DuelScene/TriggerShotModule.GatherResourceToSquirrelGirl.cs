/*
 * Plays the on-screen effects for many card triggers in a duel, one [Handler] OnHandle overload
 * per trigger message type. Each handler reads the message's TriggerTiming, TriggerPrefab and
 * sometimes TriggerEasing tables by string key and splits its effect into stages, each handed to
 * DelayedCall or to a DOTween sequence. Several handlers register follow-up callbacks through
 * DynamicHandler (a one-time message handler, a battle-line attack interrupt, or a character
 * condition), so a later game event can finish an effect started here. The handlers share the
 * module's Root, Blade and FrontUILayer, and all spawn work goes through the helpers PlayPrefab,
 * EffectTool, DirectorTool and ProjectileFactory.
 */
namespace ZenviRen.DuelScene
{
    using System.Collections.Generic;
    using Melvezo;
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;
    using IxmeZa;
    using ZenviRen.CommonTools;
    using Presentation;
    using ZenviRen.Data;
    using ZenviRen.Sound;
    using AssetBundle;
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        // 서치 리뎀션
        // [서치 리뎀션] 코스트 카드 -> 슬롯으로 : Valkryie
        [Handler]
        void OnHandle(GatherResourceFromTargetSlots msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            // The pivot position is computed once, here, and captured by every later stage, so the
            // start effect, the incoming projectiles and the board resource all use the same point
            // even if the character moves before a stage runs.
            var pivotPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);

            var character = msg.From.Character;
            if (character == null) return;

            // Each stage is handed to DelayedCall with its own timing key, so retiming any step
            // means editing the trigger's timing data rather than this method.
            DelayedCall(timing["EffectStartTime"], () =>
            {
                var effect = PlayPrefab(msg.From, prefab["Start"]);
                effect.transform.position = pivotPos;
            });

            DelayedCall(timing["ToHandStartTime"], () =>
            {
                // Fires one projectile per target per changed resource, each flying from the
                // target slot to the pivot; for example 2 targets with ChangeResourceCount 3 give
                // 6 projectiles, and a count of zero fires none.
                for (int i = 0; i < msg.Targets.Count; ++i)
                {
                    for (int j = 0; j < msg.SetPlayerResourceCount.ChangeResourceCount; ++j)
                    {
                        FireScreenProjectile(msg.Targets[i].transform.position, pivotPos);
                    }
                }
            });

            DelayedCall(timing["SecondWhiteStartTime"], () =>
            {
                EffectFactory.WhiteBlink(character);
            });

            DelayedCall(timing["ToBoardStartTime"], () =>
            {
                // The resource is sent to the board of msg.From.PlayerNo, starting from the same
                // pivot the projectiles flew into.
                FireResourceToBoard(msg.SetPlayerResourceCount, msg.From.PlayerNo, pivotPos);
            });
        }

        // 사이온 트리거 : Baron Zemo
        [Handler]
        void OnHandle(BaronZemoBreakSlotTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectExplosionStartTime"], () =>
            {
                foreach (var item in msg.Targets)
                {
                    // The explosion is placed at each target's world position and rotation but
                    // spawned under the module Root rather than under the slot.
                    EffectTool.PlayOnce(prefab["BigBoom"].Prefab, base.Root, item.transform.position, item.transform.rotation);
                }
            });

            DelayedCall(timing["EffectSlotBreakStartTime"], () =>
            {
                foreach (var item in msg.Targets)
                {
                    // Unlike the explosion, the slot-break director is given the target's
                    // transform, so this stage is tied to the slot itself.
                    DirectorTool.PlayOnce(prefab["SlotBreak"].Prefab, item.transform);
                }
            });
        }

        // 나이트 너스 : Night Nurse
        [Handler]
        void OnHandle(NightNurseHealNearbyTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                foreach (var item in msg.Targets)
                {
                    PlayPrefab(item, prefab["Heal"]);
                }
            });
        }

        // 블랙 팬서 도발 : Black Panther
        [Handler]
        void OnHandle(BlackPanterStartReflectionMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;

            // The Reflection effect's PlayableDirectorHelper is captured here so the later attack
            // message can act on this same instance.
            var effect = PlayPrefab(msg.From, prefab["Reflection"]);
            var helper = effect.GetComponent<PlayableDirectorHelper>();

            // Registers a one-time handler for the reflect-attack message: the first delegate is
            // the match test and the second runs on a match, calling Resume on the captured
            // director helper.
            DynamicHandler.SetOneTimeHandler<BlackPantherReflectAttackTriggerMessage>(
                bMsg =>
                {
                    // Accepting every message means the next
                    // BlackPantherReflectAttackTriggerMessage of any content resumes this effect,
                    // whichever target it is about.
                    return true;
                },
                bMsg =>
                {
                    // The effect prefab may have no PlayableDirectorHelper, in which case the
                    // resume step is skipped.
                    if (helper != null)
                    {
                        helper.Resume();
                    }
                });
        }

        [Handler]
        void OnHandle(BlackPantherReflectAttackTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;

            // Every hit target blinks white with the HitBlink* timing values; null entries in
            // TargetCharacters are skipped without stopping the loop.
            DelayedCall(timing["HitBlinkStartTime"], () =>
            {
                for (int i = 0; i < msg.TargetCharacters.Count; ++i)
                {
                    var target = msg.TargetCharacters[i];

                    if (target == null) continue;

                    target.RequestBlink(Color.white,
                                        timing["HitBlinkDuration"],
                                        timing["HitBlinkCount"],
                                        timing["HitBlinkStrength"],
                                        timing["HitBlinkEasing"]);
                }
            });

            // The absorbing character blinks yellow with its own TriggerBlink* values, so its
            // blink can be timed apart from the targets' blinks.
            DelayedCall(timing["TriggerBlinkStartTime"], () =>
            {
                var absorber = msg.From.Character;
                absorber.RequestBlink(Color.yellow,
                                        timing["TriggerBlinkDuration"],
                                        timing["TriggerBlinkCount"],
                                        timing["TriggerBlinkStrength"],
                                        timing["TriggerBlinkEasing"]);
            });

            // The Reflect prefab is played twice for each involved character: once through
            // EffectTool at the slot transform's pose under Root, and once through ColorizeTool at
            // the character center with the prefab's color set. The absorber gets the pair first,
            // then each non-null target.
            DelayedCall(timing["ReflectStartTime"], () =>
            {
                EffectTool.PlayOnce(prefab["Reflect"].Prefab, this.Root,
                                msg.From.transform.position, msg.From.transform.rotation);

                ColorizeTool.PlayOnce(prefab["Reflect"].Prefab,
                    msg.From.Character.CharacterCenterTransform.position,
                    msg.From.Character.CharacterCenterTransform.rotation,
                    prefab["Reflect"].ColorSetName);

                for (int i = 0; i < msg.TargetCharacters.Count; ++i)
                {
                    var target = msg.TargetCharacters[i];

                    if (target == null) continue;

                    EffectTool.PlayOnce(prefab["Reflect"].Prefab, this.Root,
                                    target.transform.position, target.transform.rotation);

                    ColorizeTool.PlayOnce(prefab["Reflect"].Prefab,
                        target.CharacterCenterTransform.position,
                        target.CharacterCenterTransform.rotation,
                        prefab["Reflect"].ColorSetName);
                }
            });
        }

        // 버프 트리거 : Thanos
        [Handler]
        void OnHandle(BuffTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["FireStartTime"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    var character = slot.Character;

                    if (character == null) continue;

                    // 캐릭터 버프 비주얼 재생
                    var effect = PlayPrefab(slot, prefab["Buff"]);
                    // The buff effect is given the character together with the billboard key,
                    // tying the effect's textures to the buffed character.
                    MainTextureTargetContainer.Apply(effect, character, "billboard");

                    // 슬롯 버프 비주얼 재생
                    var prefabMsg = prefab["BuffSlot"];
                    PlayPrefab(slot, prefabMsg);
                }
            });

            DelayedCall(timing["ShakeStartTime"], () =>
            {
                // Characters are gathered from the target slots when the shake stage runs, not
                // when the message arrives.
                var characters = GetCharacterFromTargetSlots(msg.Targets);

                foreach (var character in characters)
                {
                    // DOShakePosition is called with randomness 90, no snapping and fade-out on;
                    // vibrato is rounded to the nearest int, so 7.6 becomes 8.
                    character.FigureImageTransform.DOShakePosition(
                        timing["ShakeDuration"],
                        timing["ShakeStrength"],
                        Mathf.RoundToInt(timing["ShakeVibrato"]), 90, false, true);
                }
            });
        }

        // [스트레스 테스트] : War Machine.
        [Handler]
        void OnHandle(WhiteTigerAttackTwiceTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            // The card is read when the message arrives because its CardId keys the attack
            // interrupt registered below.
            var card = msg.From.Character.Card;

            // The start effect's position is set to the pivot only after PlayPrefab places it, so
            // the pivot overrides the default placement.
            DelayedCall(timing["EffectStartTime"], () =>
            {
                var effect = PlayPrefab(msg.From, prefab["Start"]);
                effect.transform.position = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            });

            // 두번째 공격 인터럽트 핸들러 등록
            DynamicHandler.SetBattleLineAttackInterrupt(card.CardId,
                            timing["SecondDuration"], InterruptTiming.LastAttack, () =>
            {
                // Runs as the interrupt callback registered for this card's last battle-line
                // attack with SecondDuration, so this block depends on that attack taking place.
                // The two Hand children of the Change effect are moved onto Pivot0 and Pivot1.
                var effect = PlayPrefab(msg.From, prefab["Change"]);
                var leftPivotPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot0"]);
                var rightPivotPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot1"]);

                var leftHand = effect.FindChildByName("Hand_Left");
                leftHand.GetComponent<RectTransform>().position = leftPivotPos;

                var rightHand = effect.FindChildByName("Hand_Right");
                rightHand.GetComponent<RectTransform>().position = rightPivotPos;

                // This delay is scheduled only once the interrupt callback runs, so
                // BladeBackStartTime is measured from the interrupt rather than from the start of
                // the handler.
                DelayedCall(timing["BladeBackStartTime"], () =>
                {
                    var leftBack = leftHand.FindChildByName("BladBack0");
                    leftBack.gameObject.SetActive(false);

                    var rightBack = rightHand.FindChildByName("BladBack1");
                    rightBack.gameObject.SetActive(false);

                    // Blade is a member of the module, so every use of this trigger moves and
                    // activates the same object at the character center.
                    var blade = this.Blade;
                    blade.position = msg.From.Character.CharacterCenterTransform.position;
                    blade.gameObject.SetActive(true);
                });
            });
        }

        // Red Skull [Nightmaire]
        [Handler]
        void OnHandle(NightmareDebuffTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(msg.From, prefab["Start"]);
            });

            DelayedCall(timing["DebuffStartTime"], () =>
            {
                foreach (var item in msg.Targets)
                {
                    // Each slot effect is reset to unit scale and then reparented to Root, so it
                    // no longer follows the slot.
                    var effect = PlayPrefab(item, prefab["Slot"]);
                    effect.transform.localScale = Vector3.one;
                    effect.transform.SetParent(base.Root);

                    // GetOrAddComponent keeps a single SortingGroup on the effect, and its
                    // sortingOrder of 5 sets where it draws against other sorting groups.
                    var sortingGroup = effect.GetOrAddComponent<UnityEngine.Rendering.SortingGroup>();
                    sortingGroup.sortingOrder = 5;
                }
            });

            // The final debuff visual is timed by the trigger's Duration instead of a timing key.
            DelayedCall(msg.Trigger.Duration, () =>
             {
                 foreach (var item in msg.Targets)
                 {
                     PlayPrefab(item, prefab["Debuff"]);
                 }
             });
        }

        // 널스 [Heal]
        [Handler]
        void OnHandle(EnchantressLeaderHealTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                var effect = PlayPrefab(msg.From, prefab["Start"]);
                effect.transform.position = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            });

            DelayedCall(timing["HealStartTime"], () =>
            {
                // Only the leader targets are given the heal effect; the start effect plays at the
                // source's pivot.
                foreach (var item in msg.LeaderTargets)
                {
                    PlayPrefab(item, prefab["Heal"]);
                }
            });
        }

        // 로켓 [Radio active Warning]
        [Handler]
        void OnHandle(RadioactiveWarningStartTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            DelayedCall(timing["EffectStartTime"], () =>
            {
                var effect = PlayPrefab(msg.From, prefab["Start"]);
                effect.transform.position = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            });
        }

        // 로켓 [Radio active Warning] each turn activation
        [Handler]
        void OnHandle(RadioactiveWarningEachTurnTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            DelayedCall(timing["EffectStartTime"], () =>
            {
                foreach (var item in msg.Targets)
                {
                    PlayPrefab(item, prefab["Damage"]);
                }
            });

            DelayedCall(timing["HitStartTime"], () =>
            {
                foreach (var item in msg.Targets)
                {
                    // Damage is shown with the trigger's own HitData, in a separate stage after
                    // the damage prefabs start.
                    PlayDamaged(item.Character, msg.Trigger.HitData, null);
                }
            });
        }

        // 샌드맨 [Dust Effect]
        [Handler]
        void OnHandle(SandManDebuffTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var character = msg.From.Character;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(character, prefab["Start"]);
            });

            // The attack and attack-slot prefabs are both played on each target slot in the same
            // stage, timed by the key named Target.
            DelayedCall(timing["Target"], () =>
            {
                foreach (var item in msg.Targets)
                {
                    PlayPrefab(item, prefab["Attack"]);
                    PlayPrefab(item, prefab["AttackSlot"]);
                }
            });

            // The lasting debuff visual follows the trigger's Duration, as in the Nightmare
            // handler.
            DelayedCall(msg.Trigger.Duration, () =>
            {
                foreach (var item in msg.Targets)
                {
                    PlayPrefab(item, prefab["Debuff"]);
                }
            });
        }

        // 토르[Free Style]
        [Handler]
        void OnHandle(SmartMissileTriggerMessage_Remake msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            var height = timing["Height"];
            var radius = timing["Radius"];
            // MissileCount comes from a float timing value and is rounded, so 4.5 and 5.4 both
            // give 5 missiles per target.
            var missileCount = Mathf.RoundToInt(timing["MissileCount"]);

            foreach (var item in msg.Targets)
            {
                var character = item.Character;
                if (character == null) continue;
                var center = item.Character.CharacterCenterTransform;
                var origin = item.transform.position;
                // Each target gets its own sequence, so volleys on different targets run side by
                // side while missiles on one target are spaced by EachMissileDelay.
                var seq = DG.Tweening.DOTween.Sequence();
                for (int i = 0; i < missileCount; ++i)
                {
                    // These flags are copied into locals inside the loop so each callback keeps
                    // its own values instead of the shared loop counter. With 5 missiles, indices
                    // 0, 2 and 4 play the hit reaction and only index 4 also spawns the final
                    // effect.
                    bool lastHit = (i == missileCount - 1);
                    bool playHitEffect = i % 2 == 0;
                    seq.AppendCallbackFix(() =>
                    {
                        BaseProjectile projectile = ProjectileFactory.CreateProjectile(
                           ProjectileType.ParabolicMissile, prefab["Missile"].Prefab);
                        projectile.InitialScale = 1f;
                        projectile.GameObject.transform.localScale = Vector3.one * projectile.InitialScale;
                        projectile.SoundID = prefab["Missile"].SoundName;
                        ProcessColorVariation(projectile.GameObject, prefab["Missile"]);
                        // The launch point is random within a square of side 2 times Radius,
                        // Height above the slot origin; with Radius 1 and Height 5 over an origin
                        // at (0,0,0), x and z fall in [-1,1] and y is 5.
                        var projectilePos = origin + new Vector3(Random.Range(-radius, radius), height, Random.Range(-radius, radius));

                        if (playHitEffect)
                        {
                            projectile.Fire(projectilePos, center, () =>
                            {
                                PlayDamaged_WithBlackBack(character, ZenviRen.Data.CharacterHitData.DefaultHitData);
                            });
                        }
                        else
                        {
                            projectile.Fire(projectilePos, center, null);
                        }
                        // The final effect is spawned when the last missile is launched, not when
                        // it lands, at the center position read at that moment.
                        if (lastHit)
                        {
                            EffectFactory.Get("Fx_Duel_Sanpings", base.Root, center.position, Quaternion.identity, true);
                        }
                    });
                    // The interval follows every missile, including the last, so each sequence
                    // ends with one trailing delay.
                    seq.AppendIntervalFix(timing["EachMissileDelay"]);
                }
            }
        }

        // 윈터솔져[Supressive fire]
        [Handler]
        void OnHandle(SupressiveFireTriggerMessage msg)
        {
            // The first target is the anchor for the aim and shot prefabs, so the message needs at
            // least one target; damage is still applied to every target.
            var centerTarget = msg.Targets[0];
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var hitData = msg.Trigger.HitData;

            // Clears all trails in an effect's hierarchy so newly spawned or moved shots don't
            // keep trail points from before.
            System.Action<GameObject> clearTrailRenderer = (obj) =>
            {
                var trailRenderers = obj.GetComponentsInChildren<TrailRenderer>();
                foreach (var trail in trailRenderers)
                {
                    trail.Clear();
                }
            };

            DelayedCall(timing["AimStartTime"], () =>
            {
                PlayPrefab(centerTarget, prefab["Aim"]);
                var secondAim = PlayPrefab(centerTarget, prefab["Aim"]);
                // Two copies of the aim prefab play on the same slot, the second turned 90 degrees
                // about its local Z axis relative to the first; the shot stage repeats this
                // pattern.
                secondAim.transform.localEulerAngles = secondAim.transform.localEulerAngles.OverrideZ(90f);
            });

            DelayedCall(timing["ShotStartTime"], () =>
            {
                var first = PlayPrefab(centerTarget, prefab["Shot"]);
                var second = PlayPrefab(centerTarget, prefab["Shot"]);
                second.transform.localEulerAngles = second.transform.localEulerAngles.OverrideZ(90f);
                clearTrailRenderer(first);
                clearTrailRenderer(second);
            });

            DelayedCall(timing["HitStartTime"], () =>
            {
                foreach (var item in msg.Targets)
                {
                    PlayDamaged(item.Character, hitData, null);
                }
            });
        }

        // 윈터솔져[Supressive fire] Condition.
        [Handler]
        void OnHandle(SupressiveFireConditionHandlerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;

            foreach (var item in msg.Targets)
            {
                // The debuff prefab plays even on empty slots; only slots with a character get the
                // recovery callback below.
                PlayPrefab(item, prefab["Debuff"]);

                var character = item.Character;

                if (character == null) continue;

                // The slot is copied into its own local so the recovery callback plays on this
                // slot when the condition for this ConditionID and card fires later.
                var slot = item;
                DynamicHandler.SetCharacterCondition(msg.ConditionID,
                    character.Card.CardId, () =>
                 {
                     PlayPrefab(slot, prefab["RecoverDebuff"]);
                 });
            }
        }

        // 토니 스타크[Repulsor Charge]
        [Handler]
        void OnHandle(TonyStarkTransformTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var character = msg.From.Character;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                // The pivot is read when this stage runs, and every energy piece flies from its
                // slot toward that single point.
                var originPivot = GetPivotPositionAt(character, prefab["Pivot"]);

                foreach (var item in msg.Targets)
                {
                    // SlotShardCount is indexed by the slot's SlotEnum, and each shard becomes one
                    // projectile; a count of 0 fires none for that slot.
                    var shardCount = msg.SlotShardCount[item.SlotEnum];
                    for (int i = 0; i < shardCount; ++i)
                    {
                        BaseProjectile projectile =
                            ProjectileFactory.CreateProjectile(
                                ProjectileType.EnergyPiece, prefab["Piece"].Prefab);

                        ProcessColorVariation(projectile.GameObject, prefab["Piece"]);

                        projectile.Fire(item.transform.position, originPivot, null);
                    }
                }
                // The start effect plays on the character after all pieces for all slots have been
                // launched in the same callback.
                PlayPrefab(character, prefab["Start"]);
            });

            // Without IsTransform only the absorb stage above runs.
            if (msg.IsTransform)
            {
                DelayedCall(timing["TransformStartTime"], () =>
                {
                    var changeCharacter = msg.From.Character;

                    var image = changeCharacter.FigureImageTransform.
                        GetComponent<Image>();
                    var glow = changeCharacter.BillboardTransform.FindChildByName<Image>(
                        "Glow");

                    // The Change effect holds two image sets: one gets the origin card's billboard
                    // sprite and the other the target card's, both loaded by name from the
                    // message.
                    var effect = PlayPrefab(msg.From, prefab["Change"]);
                    var container = effect.FindChildByName(
                        "OriginImageSet").GetComponent<
                        MainTextureTargetContainer>();

                    var targetContainer = effect.FindChildByName(
                        "TargetImageSet").GetComponent<
                        MainTextureTargetContainer>();

                    var originSprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.OriginName, "billboard");
                    container.Apply(originSprite);

                    var targetSprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.TargetName, "billboard");
                    targetContainer.Apply(targetSprite);

                    var helper = effect.GetComponent<PlayableDirectorHelper>();

                    // The director calls these by name. ImageOff hides the figure image and swaps
                    // both it and the glow to the target sprite, so the new art is already in
                    // place when ImageOn shows it again. The duration argument is ignored.
                    helper.ActionPool["ImageOff"] = (duration) =>
                    {
                        image.SetActive(false);
                        image.sprite = targetSprite;
                        glow.sprite = targetSprite;
                    };

                    helper.ActionPool["ImageOn"] = (duration) =>
                    {
                        image.SetActive(true);
                    };
                });
            }
        }

        // 닉 퓨리[Meteor Strike] remake
        [Handler]
        void OnHandle(MeteorStrikeTriggerMessage_Remake msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;
            // Slot size is read once, when the handler runs, and used for every meteor's spread.
            var slotSize = Slot.GetSize();
            System.Action<Slot> makeMeteorStrikeOnSection = (slot) =>
            {
                var pos = slot.transform.position;
                // The landing point is random within a third of the slot size on either side of
                // the slot center, on the ground plane y = 0; the slot's y size is applied to
                // world z. For a slot centered at x = 2 with size x 3, randomX falls in [1,3].
                var randomX = Random.Range(pos.x - slotSize.x / 3f, pos.x + slotSize.x / 3f);
                var randomY = Random.Range(pos.z - slotSize.y / 3f, pos.z + slotSize.y / 3f);
                var toPos = new Vector3(randomX, 0, randomY);
                // A fixed offset places every meteor's start the same distance and direction from
                // its landing point, and LookAt below turns it to face that point.
                var offSet = new Vector3(1.7f, 4.5f, 3.2f);
                var fromPos = toPos + offSet;
                var obj = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Duel_Meteorite", Root, null);
                obj.transform.position = fromPos;
                obj.transform.LookAt(toPos);
                var controller = obj.GetComponent<ProjectileController>();
                SoundModule.PlayTagSound(obj);
                // Moves over MoveDuration with MoveEasing; on arrival the projectile controller is
                // completed and the explosion spawns at the landing point.
                obj.transform.DOMove(toPos, timing["MoveDuration"]).SetEase(easing["MoveEasing"]).OnComplete(() =>
                {
                    controller.CompleteAction();
                    EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Meteorite_Boom_Root", toPos, Quaternion.identity);
                });
            };

            DelayedCall(timing["MeteorStartTime"], () =>
            {
                // Shuffle is called on msg.Targets itself when this stage runs, so the order of
                // strikes changes on each use of the trigger.
                msg.Targets.Shuffle();
                var sequence = DOTween.Sequence();
                // The foreach variable is fresh for each iteration, so each queued callback
                // strikes its own slot; strikes are spaced by EachMeteorDelay.
                foreach (var slot in msg.Targets)
                {
                    sequence.AppendCallbackFix(() =>
                    {
                        makeMeteorStrikeOnSection(slot);
                    });
                    sequence.AppendIntervalFix(timing["EachMeteorDelay"]);
                }
            });


            DelayedCall(timing["HitStartTime"], () =>
            {
                // Damage is timed on its own by HitStartTime and isn't linked to when individual
                // meteors land.
                foreach (var character in GetCharacterFromTargetSlots(msg.Targets))
                {
                    PlayDamaged(character, msg.Trigger.HitData, null);
                }
            });
        }

        // 블랙 위도우[Discard]
        [Handler]
        void OnHandle(BlackWidowDiscardTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            // The pivot is computed once and used both as the start effect's spot and as the
            // launch point for every projectile.
            var handPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);

            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefabAt(msg.From, prefab["Start"], handPos);
            });

            DelayedCall(timing["ShootStartTime"], () =>
            {
                foreach (var item in msg.TargetCards)
                {
                    // One projectile flies from the pivot to each target card's position, using
                    // the Projectile prefab entry.
                    FireScreenProjectile(handPos, item.position, prefab["Projectile"]);
                }
            });

            DelayedCall(timing["CardEffectStartTime"], () =>
             {
                foreach (var item in msg.TargetCards)
                {
                    // Each card gets the plain CardEffect plus a CardSpark whose colors are set
                    // from the prefab entry's color set.
                    EffectTool.PlayOnce(prefab["CardEffect"].Prefab, item, true, null, null, false);
                    var spark = EffectTool.PlayOnce(prefab["CardSpark"].Prefab, item, true, null, null, false);
                    ColorSelector.Set(spark, prefab["CardSpark"].ColorSetName);
                 }
             });
        }

        // 캡틴 아메리카[skill:ShieldThrow Silence]
        [Handler]
        void OnHandle(SilenceCharacterTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["MaskStartTime"], () =>
            {
                foreach (var item in msg.Targets)
                {
                    var character = item.Character;

                    if (character == null) continue;

                    // Skips characters that already have this condition registered, so a repeat
                    // silence doesn't stack another front effect or callback on the same card.
                    if (!DynamicHandler.IsRegisteredCharacterCondition(msg.ConditionID, character.Card.CardId))
                    {
                        var effect = PlayPrefab(item, prefab["SilenceFront"]);
                        var helper = effect.GetComponent<PlayableDirectorHelper>();

                        // The SilenceFront director helper is captured and played only when the
                        // registered condition callback fires; effects without a helper do nothing
                        // then.
                        DynamicHandler.SetCharacterCondition(msg.ConditionID,
                            character.Card.CardId, () =>
                            {
                                if (helper != null)
                                {
                                    helper.Play();
                                }
                            });
                    }
                }
            });

            DelayedCall(timing["ShakeStartTime"], () =>
            {
                foreach (var character in GetCharacterFromTargetSlots(msg.Targets))
                {
                    // Vibrato is cast with (int), which truncates toward zero, so 9.7 gives 9,
                    // unlike the rounding used in the buff shake.
                    character.Figure.RequestShake(
                        timing["ShakeDuration"],
                        timing["ShakeStrength"],
                        (int)timing["ShakeVibrato"]);
                }
            });
        }

        // 사이코라프[venomous fang fight]
        [Handler]
        void OnHandle(ScorpionPoisonTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;

            // Characters come from the target slots, and each gets the Poison effect even when
            // that effect has no texture container.
            foreach (var character in GetCharacterFromTargetSlots(msg.Targets))
            {
                GameObject effect = PlayPrefab(character, prefab["Poison"]);
                MainTextureTargetContainer container = effect.GetComponent<MainTextureTargetContainer>();
                // Without a MainTextureTargetContainer the sprite step is skipped for that
                // character only.
                if (container == null)
                    continue;

                // The poisoned character's own billboard sprite is loaded by card name and set on
                // every image target in the container.
                var poisonSprite = AssetBundleManager.LoadCardAsset<Sprite>(character.Card.Name, "billboard");

                foreach (var image in container.ImageTargets)
                {
                    image.sprite = poisonSprite;
                }
            }
        }
        
        // 슈퍼 스퀄장[Squirrel Summon]
        [Handler]
        void OnHandle(SquirrelGirlSummonSquirrelsTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            var easing = msg.Trigger.TriggerEasing;
            // The shuffled values 0, 1 and 2 give the three squirrels different delay multipliers
            // in random order; with EachSquirrelDelay 0.2 and a shuffle of [2,0,1], Pivot1 starts
            // at 0.4, Pivot2 at 0 and Pivot3 at 0.2.
            var numList = new List<float> { 0, 1, 2 };
            numList.Shuffle();
            var targetByPivotPos = msg.TargetLeader.transform.position;
            var pivotOfPlayerPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot1"]);
            // The move below is relative, so each squirrel travels twice the vector from Pivot1 to
            // the leader. With Pivot1 at (0,0,0) and the leader at (0,0,3), every squirrel moves
            // by (0,0,6), reaching past the leader along parallel paths from Pivot1, Pivot2 and
            // Pivot3.
            var refVector = (targetByPivotPos - pivotOfPlayerPos) * 2;
            for (int i = 0; i < numList.Count; i++)
            {
                // The pivot name is built per iteration as Pivot1 to Pivot3 and held in a
                // loop-local variable, so each sequence's callbacks keep their own pivot.
                var currentPivotName = "Pivot" + (i + 1);
                var sequence = DOTween.Sequence();
                sequence.AppendCallbackFix(() =>
                {
                    var pivotPos = GetPivotPositionAt(msg.From.Character, prefab[currentPivotName]);
                    var effect = PlayPrefab(msg.From, prefab["SquirrelStart"]);
                    effect.transform.position = pivotPos;
                });
                // A fixed 0.1 second gap separates the start effect from the squirrel spawn on the
                // same pivot.
                sequence.AppendIntervalFix(0.1f);
                sequence.AppendCallbackFix(() =>
                {
                    var pivotPos = GetPivotPositionAt(msg.From.Character, prefab[currentPivotName]);
                    var obj = PlayPrefab(msg.From, prefab["Squirrel"]);
                    obj.transform.position = pivotPos;
                    obj.transform.localScale = Vector3.one;
                    // The squirrel is parented to the character's transform after being placed, so
                    // it moves with the character while it runs.
                    obj.transform.SetParent(msg.From.Character.transform);
                    // Self-destruction is turned off so the object lasts until the move's
                    // OnComplete despawns it back to the pool.
                    obj.GetComponent<EffectController>().SelfDestroyAfterComplete = false;
                    // Trails are cleared after the position is set so the jump to the pivot leaves
                    // no streak before the move starts.
                    var trailRenderers = obj.GetComponentsInChildren<TrailRenderer>();

                    foreach (var trail in trailRenderers)
                    {
                        trail.Clear();
                    }

                    obj.transform.DOMove(refVector, timing["SquirrelMoveDuration"]).
                            SetEase(easing["SquirrelMoveEasing"]).
                            SetRelative().OnComplete(
                            () =>
                            {
                                EffectPrefabPool.Despawn(obj);
                            });
                });
                // The delay is read with the current i while the loop runs, so it isn't affected
                // by capture.
                sequence.SetDelay(timing["EachSquirrelDelay"] * numList[i]);
            }
        }
        
        // 슈퍼 스퀄장[Squirrel Fadeout]
        [Handler]
        void OnHandle(SquirrelGirlFadeOutTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            // The battle log is looked up by name under the front layer canvas to find where the
            // fade-out goes in the drawing order.
            var battleLog = FrontLayerCanvas.transform.FindChildByName("BattleLog");
            var director = DirectorTool.PlayOnce(prefab["FadeOut"].Prefab, base.FrontUILayer);
            // Moving the director to the battle log's sibling index pushes the battle log one
            // place later, and Unity UI draws later siblings on top, so the fade draws just
            // beneath the battle log.
            director.transform.SetSiblingIndex(battleLog.GetSiblingIndex());
        }
    }
}
