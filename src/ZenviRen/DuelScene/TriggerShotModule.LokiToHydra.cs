/*
 * Reacts to card trigger messages in the duel scene by playing their visual effects, with each
 * method marked [Handler] taking one message type. Most handlers read two maps from msg.Trigger:
 * TriggerTiming holds named delays in seconds and TriggerPrefab holds named effect entries. They
 * then schedule one DelayedCall per phase, and its closure spawns effects, fires projectiles or
 * calls PlayDamaged. Phases are ordered by their delay values rather than by where they appear, so
 * two phases using the same key start together. Positions are either taken once when the message
 * arrives or read again inside each callback, and some effects are moved under Root after being
 * spawned on a slot.
 */
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule
    {
        /// <summary>
        /// Makes each target take on the source card's look. Caster and targets blink first. At
        /// "Change" each target replays a default appearance without its effect, gets a looping
        /// noise effect and a slot burst, shows the caster's billboard sprite and has its slot
        /// marked Epic.
        /// </summary>
        [Handler]
        void LokiHandle(LokiTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            var fromCharacter = msg.From.Character;
            DelayedCall(timing["EffectStartTime"], () =>
            {
                EffectFactory.GreenBlink(fromCharacter);
                foreach (var item in msg.Targets)
                {
                    EffectFactory.GreenBlink(item.Character);
                }
            });

            DelayedCall(timing["Change"], () =>
            {
                // The shared "Default" presentation is cloned so that blanking its Effect below
                // changes only this copy.
                var appear = DB.CardDataRepository.GetCardPresentationData("Default").Common.Appear;
                var appearClone = appear.GetClone();
                
                // Effect is set by reflection to an empty string, so PlayAppearance gets the
                // default appearance with no effect value; GetProperty returns null, and SetValue
                // then throws, if the type has no public Effect property.
                var effectProperty = appearClone.GetType().GetProperty("Effect");
                effectProperty.SetValue(appearClone, string.Empty);
                
                foreach (var slot in msg.Targets)
                {
                    Slot target = slot;
                    Character targetCharacter = slot.Character;
                    targetCharacter.PlayAppearance(appearClone,false);
                    var effect = EffectTool.PlayLoop(prefab["Noise"].Prefab, targetCharacter.FigureTransform);
                    targetCharacter.AddDespawnObject(effect);
                    var targetEffect =  EffectTool.PlayOnce(prefab["SlotEffect"].Prefab, target.transform);
                    // Scale is reset while the burst is still under the slot. SetParent then keeps
                    // its world position, so it stays over the slot but is no longer a child of
                    // it.
                    targetEffect.transform.localScale = Vector3.one;
                    targetEffect.transform.SetParent(Root);
                    // The sprite is loaded by the caster card's name, so every target shows the
                    // caster's billboard; it is loaded again for each target inside the loop.
                    var billboard = AssetBundleManager.LoadCardAsset<Sprite>(msg.From.Character.Card.Name, "billboard");
                    targetCharacter.FigureImageTransform
                        .GetComponent<Image>().sprite = billboard;
                    
                    target.SetRarityState(CardRarity.Epic);
                }
            });
        }

        /// <summary>
        /// Plays a red blink and a start effect on the caster's billboard, then shakes the caster's
        /// figure. ShakeVibrato is stored as a float and rounded, so 9.6 becomes 10, and 90 is the
        /// shake's randomness in degrees.
        /// </summary>
        [Handler]
        void SquirrelGirlHandle(SquirrelGirlTriggerMessage msg)
        {
            var fromChar = msg.From.Character;
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            DelayedCall(timing["EffectStartTime"],
                () =>
                {
                    EffectFactory.RedBlink(fromChar);
                    EffectTool.PlayOnce(prefab["Start"].Prefab, fromChar.BillboardTransform);
                });
            DelayedCall(timing["ShakeStartTime"], () =>
            {
                fromChar.FigureTransform.DOShakePosition(timing["ShakeDuration"],
                    timing["ShakeStrength"], Mathf.RoundToInt(timing["ShakeVibrato"]), 90f);
            });
        }

        /// <summary>
        /// Runs at once and reads no timing: the centre target blinks red and every listed target
        /// blinks white.
        /// </summary>
        [Handler]
        void PublicEnemyHandle(PublicEnemyTriggerMessage msg)
        {
            var fromChar = msg.CenterTarget.Character;
            EffectFactory.RedBlink(fromChar);
            foreach (var target in msg.Targets)
            {
                var targetChar = target.Character;
                EffectFactory.WhiteBlink(targetChar);
            }
        }

        /// <summary>
        /// Shoots one firearm projectile from the caster's hand pivot to each target character's
        /// centre. A target's damage reaction plays only when its projectile lands.
        /// </summary>
        [Handler]
        void OnHandle(TyphoidMaryTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            var fromCharacter = msg.From.Character;
            // The hand position is read once, here, so the start effect and every projectile use
            // where the pivot was when the message arrived.
            var handPosition = GetPivotPositionAt(fromCharacter, prefab["Pivot"]);
            DelayedCall(timing["EffectStartTime"], () =>
            {
                EffectTool.PlayOnce(prefab["Start"].Prefab, fromCharacter.BillboardTransform).transform.position = handPosition;
            });

            DelayedCall(timing["ProjectileStartTime"], () =>
            {
                foreach (var charTarget in GetCharacterFromTargetSlots(msg.Targets))
                {
                    var target = charTarget;
                    var projectile = ProjectileFactory.CreateProjectile(ProjectileType.Firearm, prefab["Projectile"].Prefab);
                    projectile.Duration = timing["ProjectileDuration"];
                    projectile.Fire(handPosition, 
                        target.CharacterCenterTransform.position, 
                        () =>
                        {
                            // This runs per projectile on arrival, so a hit lands about
                            // ProjectileStartTime plus ProjectileDuration after the message.
                            PlayDamaged(target, msg.Trigger.HitData, prefab["Hit"]);
                        });
                }
            });
        }

        /// <summary>
        /// Runs three timed phases: a start effect at the caster's hand, then a Debuff effect on
        /// each target, then a CommonDebuff effect on each target.
        /// </summary>
        [Handler]
        void OnHandle(PurpleManTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            var fromChar = msg.From.Character;
            
            DelayedCall(timing["SelfEffectStartTime"], () =>
            {
                // The pivot is read inside the callback, so the start effect follows the
                // character's position at SelfEffectStartTime.
                var handPosition = GetPivotPositionAt(fromChar, prefab["Pivot"]);
                EffectTool.PlayOnce(prefab["Start"].Prefab, fromChar.BillboardTransform).transform.position = handPosition;
            });
            DelayedCall(timing["DebuffStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    PlayPrefab(target.Character, prefab["Debuff"]);
                }
            });
            DelayedCall(timing["ChangeValueStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    PlayPrefab(target.Character, prefab["CommonDebuff"]);
                }
            });
        }

        /// <summary>
        /// Plays a start effect on the caster, then at "Target" plays both an attack effect and a
        /// slot attack effect on each target slot.
        /// </summary>
        [Handler]
        void OnHandle(SandmanTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var fromCharacter = msg.From.Character;
            
            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(fromCharacter, prefab["Start"]);
            });
            
            DelayedCall(timing["Target"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    PlayPrefab(target, prefab["Attack"]);
                    PlayPrefab(target, prefab["AttackSlot"]);
                }
            });
        }

        /// <summary>
        /// Plays a start effect at the hand, then sends resources from the board's resource icon to
        /// the hand and updates the shown count once they arrive. The start effect plays again at
        /// EndTime.
        /// </summary>
        [Handler]
        void OnHandle(BlackWidowTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var fromChar = msg.From.Character;
            var hud = msg.BattlefieldBoard;
            // The hand position is read once, here, so all three phases use the same point even if
            // the figure moves later.
            var handPosition = GetPivotPositionAt(fromChar, prefab["Pivot"]);
            DelayedCall(timing["EffectStartTime"], () =>
            {
                var resource = PlayPrefab(msg.From, prefab["Start"]);
                resource.transform.position = handPosition;
            });

            DelayedCall(timing["StealTime"], () =>
            {
                var projectileData = msg.ProjectileData;
                // The sequence holds back the counter update until the flight ends. It fires at
                // once, waits ProjectileData.Duration, then calls SetResource with the shard count
                // and the change.
                DOTween.Sequence()
                    .AppendCallbackFix(() =>
                    {
                        // The landing point is the hand position passed through OverrideY with its
                        // y plus 0.23, so a hand at y 1.0 gives 1.23.
                        hud.FireResourceOnScreen(hud.ResourcesIcon.position, 
                            handPosition.OverrideY(handPosition.y + 0.23f));
                        var isBattleLineAttack = msg.IsBattleLineAttack;
                        // The resource voice plays only when this is not a battle line attack; the
                        // flight and the counter update happen either way.
                        if (!isBattleLineAttack)
                        {
                            hud.PlayResourcesVoice(msg.ShardCount,msg.ChangeShardCount);    
                        }
                    })
                    .AppendIntervalFix(projectileData.Duration)
                    .AppendCallbackFix(() =>
                    {
                        hud.SetResource(msg.ShardCount, msg.ChangeShardCount);
                    });
            });
            DelayedCall(timing["EndTime"], () =>
            {
                var resource = PlayPrefab(msg.From, prefab["Start"]);
                resource.transform.position = handPosition;
            });
        }

        /// <summary>
        /// Sparkles under the hand, fires resources from each target slot to the hand and sparkles
        /// again. It then gathers the resources at the hand and updates the board after the
        /// projectile duration.
        /// </summary>
        [Handler]
        void OnHandle(JessicaJonesTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var fromChar = msg.From.Character;
            var hud = msg.BattlefieldBoard;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                // Both pivots are read inside each callback, so every phase uses the figure's
                // position at the moment it runs.
                var underHandPosition = GetPivotPositionAt(fromChar, prefab["UnderHandPivot"]);
                var resource = PlayPrefab(msg.From, prefab["Start"]);
                resource.transform.position = underHandPosition;
            });

            DelayedCall(timing["SlotGather"], () =>
            {
                var handPosition = GetPivotPositionAt(fromChar, prefab["Pivot"]);
                foreach (var attackTarget in msg.Targets)
                {
                    hud.FireResourceOnScreen(attackTarget.transform.position, handPosition);
                }
            });

            DelayedCall(timing["SecondSparkle"], () =>
            {
                var underHandPosition = GetPivotPositionAt(fromChar, prefab["UnderHandPivot"]);
                var resource = PlayPrefab(msg.From, prefab["Start"]);
                resource.transform.position = underHandPosition;
            });

            DelayedCall(timing["StealTime"], () =>
            {
                var handPosition = GetPivotPositionAt(fromChar, prefab["Pivot"]);
                var projectileData = msg.ProjectileData;
                DOTween.Sequence()
                    .AppendCallbackFix(() =>
                    {
                        // Gathering and the later SetResource are separated by
                        // ProjectileData.Duration, so the new count appears only after the gather
                        // has had that long to play.
                        hud.GatherResource(handPosition, msg.ShardCount, msg.ChangeShardCount, msg.IsBattleLineAttack);
                    })
                    .AppendIntervalFix(projectileData.Duration)
                    .AppendCallbackFix(() =>
                    {
                        hud.SetResource(msg.ShardCount, msg.ChangeShardCount);
                    });
            });
        }

        /// <summary>
        /// Plays a start effect on the caster and prepares each target slot. Each slot then plays a
        /// resource effect and a line effect at EachEffectStartTime.
        /// </summary>
        [Handler]
        void ThanosHandle(ThanosTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(msg.From.Character, prefab["Start"]);
            });
            DelayedCall(timing["SlotEffectStartTime"], () =>
            {
                foreach (var targetSlot in msg.Targets)
                {
                    // PrepareResourceEffect runs at SlotEffectStartTime. The slots are prepared
                    // before their effects play only when that value is smaller than
                    // EachEffectStartTime.
                    targetSlot.PrepareResourceEffect();
                }
            });
            DelayedCall(timing["EachEffectStartTime"], () =>
            {
                foreach (var targetSlot in msg.Targets)
                {
                    PlayPrefab(targetSlot, prefab["SlotResourcesEffect"]);
                    PlayPrefab(targetSlot, prefab["SlotResourcesEffectLine"]);
                }
            });
        }
        /// <summary>
        /// Plays a start effect on the caster, then one robot arm attack per target. The attack's
        /// timing and hit are left to RobotArmFireProjectile, which gets the whole timing map.
        /// </summary>
        [Handler]
        void DoctorOctoupsHandle(DoctorOctopusTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var fromCharacter = msg.From.Character;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(msg.From, msg.Trigger.TriggerPrefab["Start"]);
            });
            DelayedCall(timing["RobotArmsStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    RobotArmFireProjectile(fromCharacter, target, timing, msg.Trigger.HitData);
                }
            });
        }

        /// <summary>
        /// Hits each target, then flies an energy piece from each target back to the caster, and
        /// ends with a navy blink on the caster.
        /// </summary>
        [Handler]
        void CarnageHandle(VenomEdwardBrockTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var fromChar = msg.From.Character;
            var prefab = msg.Trigger.TriggerPrefab;
            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(msg.From, prefab["Start"]);
            });
            DelayedCall(timing["HitStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    // An empty slot falls back to its own transform, so the hit still appears on
                    // targets without a character.
                    Transform position = target.transform;
                    if (target.Character != null)
                    {
                        var targetChar = target.Character;
                        position = targetChar.BillboardTransform;
                    }
                    
                    // Hit is optional here, and without it this phase shows nothing. Start and
                    // Piece are read by indexer and must be present.
                    if (prefab.ContainsKey("Hit"))
                    {
                        EffectTool.PlayOnce(prefab["Hit"].Prefab, position);    
                    }
                }
            });
            DelayedCall(timing["PieceStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    Transform startPos = target.transform;
                    if (target.Character != null)
                    {
                        var targetChar = target.Character;
                        startPos = targetChar.CharacterCenterTransform;
                        EffectFactory.NavyBlink(targetChar);
                    }
                    // Every target sends a piece, including empty slots, which start from the slot
                    // transform; only targets with a character blink.
                    BaseProjectile baseProjectile = ProjectileFactory.CreateProjectile(ProjectileType.EnergyPiece, prefab["Piece"].Prefab);
                    baseProjectile.Fire(startPos.position, fromChar.CharacterCenterTransform.position);
                }
            });
            DelayedCall(timing["EndEffectStartTime"], () =>
            {
                EffectFactory.NavyBlink(fromChar);
            });
        }

        /// <summary>
        /// Plays a start effect on the caster, then a back effect on each target slot, then a front
        /// effect on each slot at SlotFrontTime.
        /// </summary>
        [Handler]
        void OnHandle(DormammuTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefabs = msg.Trigger.TriggerPrefab;
            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(msg.From,prefabs["Start"]);
            });

            DelayedCall(timing["SlotStartTime"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    var start = PlayPrefab(slot,prefabs["SlotStart"]);
                    // The back effect is moved to child index 1, early in the slot's child order.
                    // SlotFront keeps the place PlayPrefab gives it.
                    start.transform.SetSiblingIndex(1);
                }
            });

            DelayedCall(timing["SlotFrontTime"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    PlayPrefab(slot,prefabs["SlotFront"]);
                }
            });
        }

        /// <summary>
        /// Fires a curved bullet from the caster to each target. Separately, each projectile is
        /// pushed along BaseMoveDirection once MoveDelay has passed.
        /// </summary>
        [Handler]
        void PunisherHandle(PunisherTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;
            var fromCharacter = msg.From.Character;
            DelayedCall(timing["ShotStartTime"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    var slotCharacter = slot.Character;
                    var projectile =
                        ProjectileFactory.CreateProjectile(ProjectileType.Curve, ResourceReferences.PunisherBullet);
                    projectile.Duration = timing["ShotDuration"];
                    projectile.Fire(fromCharacter.CharacterCenterTransform.position,
                        slotCharacter.CharacterCenterTransform.position, ()=>
                        {
                            // On landing, the simple hit and the damage reaction play; null is
                            // passed to PlayDamaged, so no extra hit prefab is given.
                            EffectFactory.SimpleHit(slotCharacter.CharacterCenterTransform);
                            PlayDamaged(slotCharacter, msg.Trigger.HitData,null);
                        });
                    // This timer is per projectile and counts from ShotStartTime, not from
                    // landing, and false makes it follow Unity's time scale. With ShotDuration 0.3
                    // and MoveDelay 0.5, the push starts 0.2 seconds after the hit.
                    DG.Tweening.DOVirtual.DelayedCall(timing["MoveDelay"], () =>
                    {
                        projectile.MoveToDirection(msg.BaseMoveDirection, timing["MoveDuration"],
                                0, easing, msg.Trigger.HitData);
                        RectBarrier
                            .CalculatePosition(Camera.main, msg.BaseMoveDirection, 25f, projectile.ProjectilPrefab.transform.position);
                    }, false);
                }
            });
        }

        /// <summary>
        /// Damages each target character, then plays two slot break effects on every target slot at
        /// the same SlotBreakStartTime.
        /// </summary>
        [Handler]
        void KickedOutHandle(KickedOutTriggeMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["HitStartTime"], () =>
            {
                foreach (var target in GetCharacterFromTargetSlots(msg.Targets))
                {
                    // PlayDamaged receives the Hit prefab, and a simple hit is also played at the
                    // character's centre.
                    PlayDamaged(target, msg.Trigger.HitData, prefab["Hit"]);
                    EffectFactory.SimpleHit(target.CharacterCenterTransform);
                }
            });
            DelayedCall(timing["SlotBreakStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    // This effect goes through DirectorTool while the next one uses EffectTool.
                    // Both are moved to first child, ahead of the slot's other children.
                    var effect = DirectorTool.PlayOnce(prefab["SlotBreakStart"].Prefab,target.transform);
                    effect.transform.SetAsFirstSibling();
                }
            });
            
            DelayedCall(timing["SlotBreakStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    var effect = EffectTool.PlayOnce(prefab["SlotBreak"].Prefab,target.transform);
                    effect.transform.SetAsFirstSibling();
                }
            });
        }

        /// <summary>
        /// Handles empty and occupied target slots separately. Empty slots get a hit effect and
        /// lose their resources at EffectStartTime. Occupied slots take damage and get two more
        /// effects at SideEffect.
        /// </summary>
        [Handler]
        void RaidandCaptureHandle(RaidandCaptureTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    if (target.Character == null)
                    {
                        // The effect is spawned under Root at the slot's world position and
                        // rotation, not as a child of the slot.
                        EffectTool.PlayOnce(prefab["HitEffect"].Prefab, Root, target.transform.position,
                            target.transform.rotation);
                        target.DestroyResources(msg.IsSpikeBroken);
                    }
                }
            });
            DelayedCall(timing["SideEffect"], () =>
            {
                foreach (var targetSlot in msg.Targets)
                {
                    // Each slot is handled by one phase or the other, decided by whether it holds
                    // a character when that phase runs.
                    if (targetSlot.Character != null)
                    {
                        PlayDamaged(targetSlot.Character, msg.Trigger.HitData);
                        EffectTool.PlayOnce(prefab["HitEffect2"].Prefab, Root, targetSlot.transform.position,
                            targetSlot.transform.rotation);
                        EffectTool.PlayOnce(prefab["HitEffect3"].Prefab, Root, targetSlot.transform.position,
                            targetSlot.transform.rotation);
                    }
                }
            });
        }

        /// <summary>
        /// Fires arrows one after another. After ArrowStartTime, each target in turn gets an arrow
        /// effect and damage, followed by ArrowDelay, which is 0 when missing. With ArrowStartTime
        /// 0.5, ArrowDelay 0.3 and three targets, hits land at 0.5, 0.8 and 1.1 seconds.
        /// </summary>
        [Handler]
        void ShapShootersArrowHandle(SharpshootersArrowTriggerMessage msg)
        {

            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            var sequence = DOTween.Sequence().AppendIntervalFix(timing["ArrowStartTime"]);
            foreach (var slot in msg.Targets)
            {
                sequence.AppendCallbackFix(() =>
                {
                    // The arrow always plays on msg.SharpshootersArrow, not on the target; only
                    // the damage goes to the slot's character.
                    PlayPrefab(msg.SharpshootersArrow, prefab["Arrow"]);
                    PlayDamaged(slot.Character,msg.Trigger.HitData,null);
                }).AppendIntervalFix(timing.GetOrDefault("ArrowDelay", 0f));
            }
        }

        /// <summary>
        /// Marks the caster, then plays the same arrow effect once per target with ArrowDelay
        /// between them, as the Sharpshooter's Arrow handler does but with no damage.
        /// </summary>
        [Handler]
        void OnHandle(TargetLockedTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(msg.From.Character, prefab["TargetMark"]);
            });

            var sequence = DOTween.Sequence().AppendIntervalFix(timing["ArrowStartTime"]);
            foreach (var slot in msg.Targets)
            {
                sequence.AppendCallbackFix(() =>
                {
                    // Only the number of targets matters here: each one adds an arrow on
                    // msg.SharpshootersArrow and a delay.
                    PlayPrefab(msg.SharpshootersArrow, prefab["Arrow"]);
                }).AppendIntervalFix(timing.GetOrDefault("ArrowDelay", 0f));
            }
        }

        /// <summary>
        /// InTargets get back and front effects at SlotStartTime, and OutTargets, each a slot with
        /// a value, get move effects at SlotEndTime. The values are written to their slots only
        /// after the trigger's Duration.
        /// </summary>
        [Handler]
        void OnHandle(DoctorStrangeTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefabs = msg.Trigger.TriggerPrefab;
            DelayedCall(timing["EffectStartTime"], () => 
            {
                PlayPrefab(msg.From.Character, prefabs["StartEffect"]);
            });

            DelayedCall(timing["SlotStartTime"], () =>
            {
                foreach (var target in msg.InTargets)
                {
                    // The back effect is spawned on the slot's Back transform and moved to child
                    // index 1, while the front effect goes through PlayPrefab.
                    var start = EffectTool.PlayOnce(prefabs["SlotStart"].Prefab, target.Back);
                    start.transform.SetSiblingIndex(1);
                    PlayPrefab(target, prefabs["SlotStartFront"]);
                }
            });

            DelayedCall(timing["SlotEndTime"], () =>
            {
                foreach (var target in msg.OutTargets)
                {
                    PlayPrefab(target.Key,prefabs["SlotMove"]);
                    PlayPrefab(target.Key,prefabs["SlotMoveFront"]);
                }
            });
            
            // The trigger's total Duration is used instead of a timing key, so the values are
            // applied after the other phases are due; false is passed as SetResources' second
            // argument.
            DelayedCall(msg.Trigger.Duration, () =>
            {
                foreach (var out_target in msg.OutTargets)
                {
                    var slot = out_target.Key;
                    var value = out_target.Value;

                    slot.SetResources(value, false);
                }
            });
        }
        /// <summary>
        /// Plays the fixed herbal medicine effect on each target character's billboard at
        /// EffectStartTime; no prefab map is read.
        /// </summary>
        [Handler]
        void AsgardianHerbsHandle(AsgardianHerbsTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                foreach (var target in GetCharacterFromTargetSlots(msg.Targets))
                {
                    EffectTool.PlayOnce(@"Prefabs/FX/Fx_Duel_AsgardHerbalMedicine", target.BillboardTransform);
                }
            });
        }

        /// <summary>
        /// Plays the start effect at the caster's hand pivot, read when EffectStartTime is reached.
        /// </summary>
        [Handler]
        void OnHandle(AncientOneTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                var hand = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
                var resource = PlayPrefab(msg.From, prefab["Start"]);
                resource.transform.position = hand;
            });
        }

        /// <summary>
        /// At one moment, each target slot gets a slot effect and a front effect, which is moved
        /// under Root after its scale is reset. A slot that holds a character also takes damage.
        /// </summary>
        [Handler]
        void OnHandle(FlamesOfTheFaltineTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    EffectTool.PlayOnce(prefab["Slot"].Prefab, target.transform);
                    var effect = EffectTool.PlayOnce(prefab["SlotFront"].Prefab, target.transform);
                    effect.transform.localScale = Vector3.one;
                    effect.transform.SetParent(Root);

                    if (target.Character != null)
                    {
                        PlayDamaged(target.Character, msg.Trigger.HitData);
                    }
                }
            });
        }

        /// <summary>
        /// Plays the fixed start effect on each target character's billboard at EffectStartTime.
        /// </summary>
        [Handler]
        void OnHandle(RegenerativeSporeTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                foreach (var target in GetCharacterFromTargetSlots(msg.Targets))
                {
                    EffectTool.PlayOnce(@"Prefabs/FX/Fx_Duel_EnoughRest_Start", target.BillboardTransform);
                }
            });
        }
        
        /// <summary>
        /// Hits targets in random order, one every EffectInterval seconds, with an optional self
        /// effect on the caster. The order is shuffled before anything is scheduled, so the
        /// staggered delays follow the shuffled order.
        /// </summary>
        [Handler]
        void SimpleRandomAttackWithIntervalMHandle(SimpleRandomAttackWithIntervalMessage msg)
        {
            // 타겟 셔플
            msg.Targets.Shuffle();

            var timing = msg.Trigger.TriggerTiming;
            // No self effect is scheduled without a caster, and its character is checked again
            // when the callback runs.
            if (msg.From != null)
            {
                // 시전자 이펙트
                DelayedCall(timing["SelfEffectStartTime"], () =>
                {
                    var character = msg.From.Character;
                    if (character != null)
                    {
                        PlayPrefab(character, msg.Trigger.TriggerPrefab["SelfEffect"]);
                    }
                });
            }

            // 타겟 이펙트
            DelayedCall(Mathf.Max(timing["EffectStartTime"], 0f), () =>
            {
                // This runs once at EffectStartTime, where a negative value counts as 0, and
                // schedules one further call per target.
                var count = 0;
                foreach (var target in msg.Targets)
                {
                    // count++ is evaluated as each call is scheduled, so delays are 0, one
                    // interval, two intervals and so on. With EffectInterval 0.2 and three
                    // targets, hits land 0, 0.2 and 0.4 seconds after EffectStartTime.
                    DelayedCall(timing["EffectInterval"] * count++, () =>
                    {
                        var character = target.Character;
                        // An empty slot still uses up its step, so a gap is left where it falls in
                        // the order.
                        if (character != null)
                        {
                            PlayPrefab(character, msg.Trigger.TriggerPrefab["TargetEffect"]);
                            PlayDamaged(character, msg.Trigger.HitData);
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Plays the fixed afterlife effect on each target character's billboard at
        /// EffectStartTime.
        /// </summary>
        [Handler]
        void GuideToTheAfterlifeHandle(GuideToTheAfterlifeTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            DelayedCall(timing["EffectStartTime"], () =>
            {
                foreach (var target in GetCharacterFromTargetSlots(msg.Targets))
                {
                    EffectTool.PlayOnce(@"Prefabs/FX/Fx_Duel_WorldAfterDeath", target.BillboardTransform);
                }
            });
        }

        /// <summary>
        /// Runs at once and reads no timing: each target character gets the virus effect and damage
        /// together.
        /// </summary>
        [Handler]
        void PhalanxVirusHadle(PhalanxVirusTriggerMessage msg)
        {
            foreach (var target in GetCharacterFromTargetSlots(msg.Targets))
            {
                EffectTool.PlayOnce(@"Prefabs/FX/Fx_Duel_PhalanxVirus_Start", target.BillboardTransform);
                PlayDamaged(target, msg.Trigger.HitData);
            }
        }

        /// <summary>
        /// Plays a bomb effect on every target slot and moves it under Root, then damages the
        /// characters in those slots at HitStartTime.
        /// </summary>
        [Handler]
        void OnHandle(HydrasElectromagneticExplosiveTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            DelayedCall(timing["EffectStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    var effect = EffectTool.PlayOnce(@"Prefabs/FX/Fx_Duel_HydraBomb", target.transform);
                    effect.transform.localScale = Vector3.one;
                    effect.transform.SetParent(Root);
                }
            });

            DelayedCall(timing["HitStartTime"], () =>
            {
                foreach (var target in GetCharacterFromTargetSlots(msg.Targets))
                {
                    PlayDamaged(target, msg.Trigger.HitData);
                }
            });
        }
    }
}
