/*
 * Plays the duel-scene visuals for a set of trigger messages: effect prefabs, projectiles,
 * timelines, screen shakes and damage reactions on slots, characters, leaders and UI. Each handler
 * reads named entries from the trigger's timing and prefab tables and schedules its steps with
 * DelayedCall, DOTween sequences or timeline action callbacks. Several handlers also register
 * dynamic handlers, so part of the effect runs or resumes only when a later message arrives. That
 * message might be a follow-up trigger, a phase change, a cleared player flag or a
 * MassiveEarthquake signal. Closures capture the message and positions taken when the handler
 * runs, so later steps reuse those values.
 */
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using ZenviRen.UI;
using ZenviRen.CommonTools;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {

        /// <summary>
        /// Plays the "Start" prefab on the source and registers an expiring handler, with 5f as its
        /// expiry argument. When a BlackPantherModernTriggerMessage reaches that handler, it hides
        /// the start timeline's objects and replays its director. The same message type also
        /// reaches the next handler, which plays the attack itself.
        /// </summary>
        [Handler]
        private void OnHandle(BlackPantherModernStartTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerPrefab;
            var effect = PlayPrefab(msg.From, timing["Start"]);
            var helper = effect.GetComponent<PlayableDirectorHelper>();
            DynamicHandler.SetExpiringMessageHandler<BlackPantherModernTriggerMessage>(msg_ =>
            {
                // GetComponent returns null when the start prefab has no PlayableDirectorHelper,
                // and then the follow-up does nothing.
                if (helper != null)
                {
                    helper.SetActiveTimelineObject(false);
                    helper.Play();
                }
            }, 5f);
        }

        /// <summary>
        /// Plays Reflect on the source and Attack on the first target right away. The hits on every
        /// target wait for the HitDelay timing value, so all targets react together after the
        /// attack has started.
        /// </summary>
        [Handler]
        private void OnHandle(BlackPantherModernTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            PlayPrefab(msg.From, prefab["Reflect"]);
            PlayPrefab(msg.FirstTarget, prefab["Attack"]);
            DelayedCall(timing["HitDelay"], () =>
            {
                foreach (var slot in msg.Targets)
                    PlayDamaged(slot.Character, msg.Trigger.HitData, prefab["Hit"]);
            });
        }

        /// <summary>
        /// Same pattern as the modern trigger, without a reflect: Start on the source, then every
        /// target is damaged once HitStartTime elapses.
        /// </summary>
        [Handler]
        private void OnHandle(KineticEnergyTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            PlayPrefab(msg.From, prefab["Start"]);
            DelayedCall(timing["HitStartTime"], () =>
            {
                foreach (var slot in msg.Targets)
                    PlayDamaged(slot.Character, msg.Trigger.HitData, prefab["Hit"]);
            });
        }

        /// <summary>
        /// All three DelayedCalls are scheduled at the same moment, so each time is measured from
        /// the message and not from the previous step. With EffectStartTime 0.2 and SlashStartTime
        /// 0.5, the slash follows the effect by 0.3.
        /// </summary>
        [Handler]
        private void OnHandle(BlackPantherMWFLeaderSkillTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(msg.From, prefab["Start"]);
            });
            DelayedCall(timing["SlashStartTime"], () =>
            {
                PlayPrefab(msg.FirstTarget, prefab["Attack"]);
            });
            DelayedCall(timing["HitStartTime"], () =>
            {
                // Each hit gets its own random offset, with x in -0.3..0.3 and y in 1.5..3.5, plus
                // a random angle. The int overload of Random.Range excludes its upper bound, so
                // the angle is 0..359.
                foreach(var slot in msg.Targets)
                    PlayDamaged(slot.Character, msg.Trigger.HitData, prefab["Hit"], new Vector3(UnityEngine.Random.Range(-0.3f, 0.3f), UnityEngine.Random.Range(1.5f, 3.5f)), UnityEngine.Random.Range(0, 360));
                });
        }

        /// <summary>
        /// Shows the energy-up effect on the leader's Billboard child only when the leader is
        /// visible. The opponent's leader gets the "_Red" variant of the path.
        /// </summary>
        [Handler]
        private void EnergyUp(CommonEnergyLightUpMessage msg)
        {
            if (!msg.Leader.IsAppear())
                return;
            var pivot = msg.Leader.transform.FindChildByName("Billboard");
            var path = "Prefabs/CutScene/AllOutAttack/Fx_DuelLeader_MyLeader_AttackEnergyUp_Front";
            if (!msg.IsMyLeader)
                path += "_Red";
            DirectorTool.PlayOnce(path, pivot, obj =>
            {
                // Moves the spawned effect to the end of the Billboard's child list, so it comes
                // after the existing children in sibling order.
                obj.transform.SetAsLastSibling();
            });
        }

        /// <summary>
        /// Plays the energy-down effect on each target that has a character. Targets without a
        /// character are skipped, and so are any whose PlayOnce call returns null.
        /// </summary>
        [Handler]
        private void EnergyDown(CommonEnergyLightDownMessage msg)
        {
            foreach (var slot in msg.Targets)
            {
                var character = slot.Character;
                if (character == null)
                    continue;
                var path = "Prefabs/CutScene/AllOutAttack/Fx_DuelLeader_Billboard_AttackEnergyDown";
                if (!msg.IsMyLeader)
                    path += "_Red";
                var helper = DirectorTool.PlayOnce(path, character.transform);
                if (helper == null)
                    continue;
                // The effect is spawned at the character and then moved under CharacterLayer.
                // SetParent with one argument keeps the world position, so the effect stays over
                // the character but no longer follows its transform.
                helper.transform.SetParent(this.CharacterLayer);
                helper.transform.SetAsLastSibling();
            }
        }

        [Handler]
        private void SideCutIn(CommonSideCutInMessage msg)
        {
            // IsRightSide picks the right cut-in and false picks the left. The "_Red" suffix is
            // added when the attack is not the local player's.
            var path = !msg.IsRightSide ? "Prefabs/CutScene/AllOutAttack/Fx_AllOutLeftCutIn" : "Prefabs/CutScene/AllOutAttack/Fx_AllOutRightCutIn";
            if (!msg.IsMyAttack)
                path += "_Red";
            var helper = DirectorTool.PlayOnce(path, this.FrontLayerCanvas.transform);
            TriggerPrefabHelper.InitializeSideCutIn(helper, msg.CardName);
        }

        /// <summary>
        /// Runs four timed phases. Two pivots play at the center slot, then each target slot plays
        /// its approach, then a beak strike deals damage, then the return effect plays.
        /// </summary>
        [Handler]
        private void OnHandle(AdorableDeadlinessTriggerMessage msg)
        {
            var timing = msg.Timing;
            var prefab = msg.Prefab;
            var easing = msg.Easing;
            // The center position is captured now, so both pivots use where the center slot was
            // when the message arrived.
            var centerPos = msg.CenterSlot.transform.position;

            DelayedCall(timing["GooseStartTime"], () =>
            {
                PlayPrefabAt(msg.From, prefab["RightPivot"], centerPos);
                PlayPrefabAt(msg.From, prefab["LeftPivot"], centerPos);
            });

            // Shuffles the message's own target list in place before any delayed phase runs. The
            // approach, beak and return phases therefore all walk the same shuffled order.
            msg.Targets.Shuffle();
            DelayedCall(timing["ApproachStartTime"], () =>
            {
                foreach (var slot in msg.Targets)
                    PlayPrefab(slot, prefab["Slot"]);
            });

            DelayedCall(timing["HitStartTime"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    // Damage is not driven by a timing value here. It waits for the Beak timeline
                    // to raise its "Hit" action, so the reaction matches the strike frame in that
                    // timeline.
                    var prefabHelper = PlayPrefab(slot, prefab["Beak"]).GetComponent<PlayableDirectorHelper>();
                    prefabHelper.ActionPool["Hit"] = action =>
                    {
                        PlayDamaged(slot.Character, msg.Trigger.HitData, null);
                    };
                }
            });

            DelayedCall(timing["ReturnStartTime"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    PlayPrefab(slot, prefab["Return"]);
                }
            });
        }

        /// <summary>
        /// Plays Start on the source. At FireStartTime, each target with a character gets a DOTween
        /// sequence of FireCount shots, spaced by FireInterval. Damage for all targets comes
        /// separately at HitStartTime and does not wait for the projectiles to land.
        /// </summary>
        [Handler]
        private void OnHandle(OddBallThrowBallTriggerMessage msg)
        {
            var timing = msg.Timing;
            var prefab = msg.Prefab;

            PlayPrefab(msg.From, prefab["Start"]);

            DelayedCall(timing["FireStartTime"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    var target = slot;
                    var character = target.Character;
                    if (character == null)
                        continue;
                    var pivotList = new List<Vector3>();
                    // The HitPivot prefab is spawned under the billboard only to read its
                    // children's world positions, then despawned. The stored Vector3 values stay
                    // valid afterwards.
                    var pivotHolder = EffectPrefabPool.Spawn(prefab["HitPivot"].Prefab, slot.Character.BillboardTransform);

                    foreach (Transform point in pivotHolder.transform)
                        pivotList.Add(point.transform.position);
                    EffectPrefabPool.Despawn(pivotHolder);


                    Sequence fireSequence = DOTween.Sequence();
                    Vector3 startPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
                    // Shots cycle through the pivots. With FireCount 5 and three pivots, the shots
                    // aim at pivots 0, 1, 2, 0, 1.
                    for (int index = 0; index < timing["FireCount"]; ++index)
                    {
                        // A for-loop variable is shared by all iterations in C#. Without this
                        // copy, every callback would read the final index value.
                        var currentIndex = index;
                        fireSequence.AppendCallbackFix(() =>
                        {
                            var attack = PlayPrefab(msg.From, prefab["Attack"]);
                            attack.transform.position = startPos;

                            var projectile = ProjectileFactory.CreateProjectile(msg.Trigger.ProjectileData);
                            // If the HitPivot prefab has no children, every shot aims at the
                            // character's center instead.
                            var targetPos = pivotList.Count == 0 ? slot.Character.CharacterCenterTransform.position : pivotList[currentIndex % pivotList.Count];
                            projectile.Fire(startPos, targetPos, () =>
                            {
                                var hit = PlayPrefab(target, prefab["Hit"]);
                                hit.transform.position = targetPos;
                            });
                        });
                        fireSequence.AppendIntervalFix(timing["FireInterval"]);
                    }
                }
            });

            DelayedCall(timing["HitStartTime"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    PlayDamaged(slot.Character, msg.Trigger.HitData, null);
                }
            });
        }

        /// <summary>
        /// The fire position is computed once, before any delay. Each target's missile launches
        /// MissileStartTime after ShootStartTime, so it leaves after the target's Reflect effect
        /// has played.
        /// </summary>
        [Handler]
        private void OnHandle(GrandMasterTriggerMessage msg)
        {
            var timing = msg.Timing;
            var prefab = msg.Prefab;
            var startPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(msg.From, prefab["Start"]);
                PlayPrefab(msg.To.Character, prefab["Target"]);
            });
            DelayedCall(timing["ShootStartTime"], () =>
            {
                foreach (var targetSlot in msg.Targets)
                {
                    var target = targetSlot;
                    PlayPrefab(target, prefab["Reflect"]);
                    DelayedCall(timing["MissileStartTime"], () =>
                    {
                        var attack = PlayPrefab(msg.From, prefab["Attack"]);
                        attack.transform.position = startPos;
                        FireProjectile(startPos, target, prefab["Projectile"], prefab["Hit"]);
                        // KillTimes is decremented on the message itself, so the first KillTimes
                        // missile callbacks to run skip the damage reaction. With KillTimes 1 and
                        // three targets, one callback only decrements the counter and the other
                        // two play damage.
                        if (msg.KillTimes > 0)
                            msg.KillTimes--;
                        else
                            PlayDamaged(target.Character, msg.Trigger.HitData, null);
                    });
                }
            });
        }

        [Handler]
        private void OnHandle(BlackWidowsEspionageDiscardTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            // The start point is the released card position when one was given, and otherwise the
            // default pivot's position on the front canvas.
            Vector3 startPos;
            {
                if (msg.ActionCardReleasedPoint != null)
                {
                    var player = FrontLayerCanvas.transform.FindChildByName("MyPlayerHand");
                    // A pivot is spawned under MyPlayerHand and given the released point as its
                    // anchoredPosition. Its world position is read and the pivot despawned, which
                    // converts a hand-local UI point into world space.
                    var pivot = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Duel_Default_Pivot", player);
                    pivot.GetComponent<RectTransform>().anchoredPosition = msg.ActionCardReleasedPoint.Value;
                    startPos = pivot.transform.position;
                    EffectPrefabPool.Despawn(pivot);
                }
                else
                {
                    var pivot = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Duel_Default_Pivot", FrontLayerCanvas.transform);
                    startPos = pivot.transform.position;
                    EffectPrefabPool.Despawn(pivot);
                }
            }
            // Card positions are read when the delayed call runs. Projectiles therefore aim at
            // where the cards are at ShootStartTime, not where they were when the message arrived.
            DelayedCall(timing["ShootStartTime"], () =>
            {
                foreach (var cardTransform in msg.CardTransforms)
                {
                    FireScreenProjectile(startPos, cardTransform.position, prefab["Projectile"]);
                }
            });
            DelayedCall(timing["CardEffectStartTime"], () =>
            {
                foreach (var cardTransform in msg.CardTransforms)
                {
                    EffectTool.PlayOnce(prefab["CardEffect"].Prefab, cardTransform);
                    var effect = EffectTool.PlayOnce(prefab["CardSpark"].Prefab, cardTransform);
                    // Only the spark effect is recolored, using the color set named on the
                    // CardSpark prefab entry.
                    ColorSelector.Set(effect, prefab["CardSpark"].ColorSetName);
                }
            });
        }

        /// <summary>
        /// Fires two guided missiles from the source's left and right pivots at the opponent's
        /// library UI. After the projectile duration it plays the Library timeline there. That
        /// timeline is resumed only when the opponent's CantNotDiscard flag is unset.
        /// </summary>
        [Handler]
        private void OnHandle(KidLokiLockLibraryTriggerMessage msg)
        {
            var projData = msg.Trigger.ProjectileData;
            var library = GetUiPosition(EffectUIPosition.Library, msg.OpponentPlayerNo);
            var leftPosition = GetPivotPositionAt(msg.From.Character, msg.Prefab["LeftPivot"]);
            var rightPosition = GetPivotPositionAt(msg.From.Character, msg.Prefab["RightPivot"]);
            var endPosition = library.transform.position;

            Action<Vector3, Vector3> ThrowMissile = (startPos, endPos) =>
            {
                // The cast requires the projectile data to produce a GuidedMissileProjectile. Any
                // other projectile type makes the cast throw InvalidCastException.
                var projectile = (GuidedMissileProjectile)ProjectileFactory.CreateProjectile(projData);
                projectile.Fire(FrontLayerCanvas, startPos, endPos, () =>
                {
                });
            };

            ThrowMissile(leftPosition, endPosition);
            ThrowMissile(rightPosition, endPosition);

            // Waits the projectile data's own Duration, so the library effect starts in step with
            // the missile flight time.
            DelayedCall(projData.CurrentProjectileData.Duration, () =>
            {
                var helper = DirectorTool.PlayOnce(msg.Prefab["Library"].Prefab, library.transform);
                // Puts the library effect first among the library's children, ahead of the
                // existing ones in sibling order.
                helper.transform.SetAsFirstSibling();
                // The one-time handler accepts only an UnsetPlayerFlagMessage for CantNotDiscard
                // on the opponent's player number. Unset messages for other flags or players leave
                // the timeline as it is.
                var handler = DynamicHandler.SetOneTimeHandler<UnsetPlayerFlagMessage>(fMsg =>
                {
                    return fMsg.PlayerFlag == PlayerFlag.CantNotDiscard && fMsg.PlayerNo == msg.OpponentPlayerNo;
                }, fMsg =>
                {
                    helper.Resume();
                });
                // While that handler is registered, each DiscardFailed query plays the Hand effect
                // on the matching card in MyPlayerHandModule and answers true. Card ids with no
                // card object get no effect but still answer true.
                handler.RegisterQueryHandler<DiscardFailed> (dQuery =>
                {
                    var cardObject = MyPlayerHandModule.GetCardObject(dQuery.CardId);
                    if (cardObject != null)
                    {
                        EffectTool.PlayOnce(msg.Prefab["Hand"].Prefab, cardObject.transform);
                    }
                    return true;
                });
            });
        }

        /// <summary>
        /// Fires one shot from the left pivot and one from the right. Each landing damages its
        /// target and plays Hit at the landing point.
        /// </summary>
        [Handler]
        private void OnHandle(StarLordAnnihilationConquestTriggerMessage msg)
        {
            var prefab = msg.Prefab;
            var timing = msg.Timing;
            var leftPos = GetPivotPositionAt(msg.From.Character, (prefab["LeftPivot"]));
            var rightPos = GetPivotPositionAt(msg.From.Character, (prefab["RightPivot"]));

            Action<Slot, Vector3, Vector3> fireAction = (target, firePos, endPos) =>
            {
                PlayPrefabAt(msg.From, prefab["Muzzle"], firePos);
                var projectile = ProjectileFactory.CreateProjectile(msg.Trigger.ProjectileData);
                projectile.Fire(firePos, endPos, () =>
                {
                    PlayDamaged(target.Character, msg.Trigger.HitData, null);
                    PlayPrefabAt(target, prefab["Hit"], endPos);
                });
            };

            // With two or more targets, only the first two are shot. Their assignment is swapped
            // when the straight paths leftPos→target1 and rightPos→target2 would cross.
            if (msg.Targets.Count > 1)
            {
                // Fits the line z = m·x + b through two points in the x-z plane, ignoring height.
                // For example, the points (0,_,0) and (2,_,4) give m = 2 and b = 0.
                Func<Vector3, Vector3, Vector2> getFactor = (p1, p2) =>
                {
                    var m = (p2.z - p1.z) / (p2.x - p1.x);
                    var b = -m * p1.x + p1.z;
                    return new Vector2(m, b);
                };
                // Solves m1·x + b1 = m2·x + b2, which gives x = -(b1 - b2)/(m1 - m2). It returns
                // null for parallel lines, whose slopes differ by about zero.
                Func<Vector2, Vector2, float?> getCrossPointX = (line1, line2) =>
                {
                    var delta = line1.x - line2.x;
                    if (delta.Approximately(0f))
                    {
                        return null;
                    }
                    return -(line1.y - line2.y) / delta;
                };
                // Counts as a crossing only when the intersection x lies strictly inside the x
                // range spanned by all four endpoints. For left (-2,_,0)→(2,_,4) and right
                // (2,_,0)→(-2,_,4), the lines are z = x + 2 and z = -x + 2. They meet at x = 0,
                // which is inside -2..2, so the paths cross.
                Func<Vector3, Vector3, Vector3, Vector3, bool> isCross = (start1, end1, start2, end2) =>
                {
                    var factor1 = getFactor(start1, end1);
                    var factor2 = getFactor(start2, end2);
                    var crossPointX = getCrossPointX(factor1, factor2);
                    if (crossPointX == null)
                        return false;

                    var min = Mathf.Min(start1.x, end1.x, start2.x, end2.x);
                    var max = Mathf.Max(start1.x, end1.x, start2.x, end2.x);
                    return min < crossPointX.Value && crossPointX.Value < max;
                };

                var firstTarget = msg.Targets[0];
                var secondTarget = msg.Targets[1];
                var target1 = firstTarget.Character.CharacterCenterTransform.position;
                var target2 = secondTarget.Character.CharacterCenterTransform.position;
                var cross = isCross(leftPos, target1, rightPos, target2);

                DelayedCall(timing["ShootStartTime1Solo"], () =>
                {
                    // When the paths cross, the left pivot fires at the second target and the
                    // right pivot at the first, so the two shots no longer cross.
                    fireAction(cross ? secondTarget : firstTarget, leftPos, cross ? target2 : target1);
                });
                DelayedCall(timing["ShootStartTime2Solo"], () =>
                {
                    fireAction(cross ? firstTarget : secondTarget, rightPos, cross ? target1 : target2);
                });
            }
            else
            {
                var target = msg.Targets[0];
                // With one target, both shots hit that target, at the first two child positions of
                // its HitPivot prefab. Fewer than two positions means nothing is fired.
                var pivotList = GetChildPivotPosition(target, prefab["HitPivot"]);
                if (pivotList.Count < 2)
                    return;
                DelayedCall(timing["ShootStartTime1Solo"], () =>
                {
                    fireAction(target, leftPos, pivotList[0]);
                });
                DelayedCall(timing["ShootStartTime2Solo"], () =>
                {
                    fireAction(target, rightPos, pivotList[1]);
                });
            }
        }

        /// <summary>
        /// Queues one shot per target that has a character, with FireDelay between shots. Each
        /// target is damaged when its own projectile lands.
        /// </summary>
        [Handler]
        private void OnHandle(NicoMinoruFireballTriggerMessage msg)
        {
            var startPos = GetPivotPositionAt(msg.From.Character, msg.Prefab["WeaponPivot"]);
            var sequence = DOTween.Sequence();
            foreach (var target in msg.Targets)
            {
                var character = target.Character;
                if (character == null)
                    continue;
                // The aim point is captured when the handler runs, so each shot flies to where its
                // character's center was at that moment.
                var endPos = character.CharacterCenterTransform.position;
                sequence.AppendCallbackFix(() =>
                {
                    var projectile = ProjectileFactory.CreateProjectile(msg.Trigger.ProjectileData);
                    projectile.Fire(startPos, endPos, () =>
            {
                        PlayDamaged(character, msg.Trigger.HitData, null);
                    });
                });
                sequence.AppendIntervalFix(msg.Timing["FireDelay"]);
            }
        }

        /// <summary>
        /// Starts a looping slot effect on each target with randomized noise tiling. It keeps the
        /// timeline helpers so they can all be resumed once the phase reaches TurnEndPhase.
        /// </summary>
        [Handler]
        private void OnHandle(VishantisOmnipotenceTriggerMessage msg)
        {
            var prefab = msg.Prefab;
            var timing = msg.Timing;
            var helpers = new List<PlayableDirectorHelper>();

            foreach (var slot in msg.Targets)
            {
                var prefabHelper = PlayPrefab(slot, prefab["SlotLoop"]);
                helpers.Add(prefabHelper.GetComponent<PlayableDirectorHelper>());
                var slotGlowTransform = prefabHelper.transform.FindChildByName("SlotGlow");
                var particle = slotGlowTransform.GetComponent<UiParticles.UiParticles>();
                // Assigns a copy of the material before changing it. Setting the floats on the
                // shared material would give every slot using it the same tiling.
                particle.material = new Material(particle.material);
                // Each tiling factor is drawn between the Min and Max timing values, so each
                // slot's glow looks different.
                particle.material.SetFloat("_NoiseTex_U_Tile", UnityEngine.Random.Range(timing["NoiseTexUTileMin"], timing["NoiseTexUTileMax"]));
                particle.material.SetFloat("_NoiseTex_V_Tile", UnityEngine.Random.Range(timing["NoiseTexVTileMin"], timing["NoiseTexVTileMax"]));
            }

            DynamicHandler.SetOneTimeHandler<SetPhaseMessage>(sMsg => sMsg.PhaseToSet == EvtaRel.Phase.TurnEndPhase,
                sMsg =>
                {
                    foreach (var helper in helpers)
                    {
                        // Resumes only helpers whose timelines have not completed.
                        if (!helper.IsComplete())
                            helper.Resume();
                    }
                });
        }

        /// <summary>
        /// Binds every target slot and then every character to the timeline's generic bindings in
        /// order, plus the game camera at index 24. With three slots and three characters, the
        /// slots use 0–2, the characters 3–5, and index ends at 6.
        /// </summary>
        [Handler]
        private void OnHandle(MassiveEarthquakeDamageTriggerMessage msg)
        {
            var characters = GetCharacterFromTargetSlots(msg.Targets);
            var prefabHelper = DirectorTool.PlayOnce(msg.Prefab["Timeline"].Prefab, Root);

            int index = 0;
            foreach (var slot in msg.Targets)
            {
                prefabHelper.SetGenericBinding(index, slot.gameObject);
                index++;
            }
            foreach (var character in characters)
            {
                prefabHelper.SetGenericBinding(index, character.gameObject);
                index++;
            }
            prefabHelper.SetGenericBinding(24, GameCamera.gameObject);
            // The timeline raises the First, Second and Third actions. The first two each play a
            // SlotA effect, and the third sets up the rock and the hits.
            prefabHelper.ActionPool["First"] = (duration) =>
            {
                EffectTool.PlayOnce(msg.Prefab["SlotA"].Prefab, SlotLayer);
            };
            prefabHelper.ActionPool["Second"] = (duration) =>
            {
                EffectTool.PlayOnce(msg.Prefab["SlotA"].Prefab, SlotLayer);
            };
            prefabHelper.ActionPool["Third"] = (duration) =>
            {
                var slotBPrefab = EffectTool.PlayOnce(msg.Prefab["SlotB"].Prefab, SlotLayer);
                var particleSystem = slotBPrefab.GetComponent<ParticleSystem>();
                 // Pause(true) also pauses the child particle systems, so the SlotB effect holds
                 // its current frame.
                 particleSystem.Pause(true);
                foreach (var character in characters)
                {
                    PlayPrefab(character, msg.Prefab["Hit"]);
                }
                var rock = DirectorTool.PlayOnce(msg.Prefab["Rock"].Prefab, SlotLayer);
                var shakeTransform = rock.transform.FindChildByName("Shake");
                // A 999 duration with fadeOut off keeps the rock shaking at full strength until
                // the tween is killed when the rock timeline completes. The vibrato value is
                // truncated to int, so 10.7 becomes 10.
                var tween = shakeTransform.transform.DOShakePosition(999, msg.Timing["ShakeStrength"], (int)msg.Timing["ShakeVibrato"], fadeOut: false);
                rock.AddOnComplete(() =>
                {
                    tween.Kill();
                });
                Action action = () =>
                {
                    rock.Resume();
                };
                // Rock.Resume is handed to SetMassiveEarthquakeHandler, so the rock timeline
                // continues only when that handler invokes the action.
                DynamicHandler.SetMassiveEarthquakeHandler(action);
            };
            // On completion, clears the bindings at indices 0 to index-1, which are the slot and
            // character bindings, and then destroys the timeline object.
            prefabHelper.SetOnComplete(() =>
            {
                for (int i = 0; i < index; i++)
                {
                    prefabHelper.SetGenericBinding(i, null);
                }
                DirectorTool.Destroy(prefabHelper.gameObject);
            });
        }

        /// <summary>
        /// A coroutine that waits for count presentation messages of type T, one per loop, and then
        /// runs action. With a count of zero or less it runs action without waiting.
        /// </summary>
        IEnumerator MassiveEarthquakePresChore<T>(int count, Action action) where T : PresentationMessageBase
        {
            while (count > 0)
            {
                yield return Melvezo.WaitFor.Message<T>();
                count--;
            }
            action();
        }

        /// <summary>
        /// For each slot, launches a debris projectile 6 units sideways from the slot and plays
        /// Break on it. Column 0 throws left, column 2 throws right, and column 1 or any other
        /// column picks a side by coin toss.
        /// </summary>
        [Handler]
        private void OnHandler(CosmicExplosionDestroyResourceTriggerMessage msg)
        {
            var timing = msg.Timing;
            foreach (var slot in msg.Targets)
            {
                var slotPos = slot.transform.position;
                Vector3 directionVector;
                switch (slot.Column)
                {
                    case 0:
                        directionVector = Vector3.left;
                        break;
                    case 1:
                    // Column 1 and every unlisted column share the random direction, because case
                    // 1 and default are the same section.
                    default:
                        directionVector = Melvezo.RandomEx.CoinToss() ? Vector3.left : Vector3.right;
                        break;
                    case 2:
                        directionVector = Vector3.right;
                        break;
                }
                var targetPos = slotPos + directionVector * 6f;
                // Clones the projectile data so that setting a random Height for this slot leaves
                // the trigger's shared data unchanged.
                var projectileData = msg.Trigger.ProjectileData.Clone();
                projectileData.CurrentProjectileData.FloatData["Height"] = UnityEngine.Random.Range(timing["HeightMin"], timing["HeightMax"]);
                var projectile = ProjectileFactory.CreateProjectile(projectileData);
                projectile.Fire(slotPos, targetPos, () =>
                {
                });

                PlayPrefab(slot, msg.Prefab["Break"]);
            }
        }

        /// <summary>
        /// Shakes each leader target and spawns Hit effects at random pivot points. The pivot set
        /// depends on whether the leader belongs to the local player.
        /// </summary>
        [Handler]
        private void OnHandle(CosmicExplosionLeaderDamageTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            foreach (var target in msg.Targets)
            {
                var leader = target;
                var pivotPrefab = target.PlayerNo == DuelSceneMainModule.MyPlayerNo ? prefab["MyPivot"] : prefab["EnemyPivot"];
                var pivotList = GetChildPivotPosition(target, pivotPrefab);
                var sequence = DOTween.Sequence();
                // The hit count comes from a key built from the stack count, so a StackCount of 2
                // reads "HitCount2". The float value is truncated to int.
                for (int i = 0; i < (int)timing["HitCount" + msg.StackCount]; i++)
                {
                    sequence.AppendCallbackFix(() =>
                    {
                        var hit = PlayPrefab(leader, prefab["Hit"]);
                        // The int overload of Random.Range excludes its upper bound, so the index
                        // always falls within the pivot list.
                        hit.transform.position = pivotList[UnityEngine.Random.Range(0, pivotList.Count)];
                    });
                    // Each hit is followed by a fading shake lasting HitInterval. The shake also
                    // spaces the next hit callback in the sequence.
                    sequence.Append(target.transform.DOShakePosition(timing["HitInterval"], timing["ShakeStrength"], (int)timing["ShakeVibrato"], fadeOut: true));
                }
            }
        }

        /// <summary>
        /// Strafes each target from the side opposite its column: column 0 from the right pivot,
        /// column 1 from a coin-toss side, and column 2 or any other from the left. ProjectileCount
        /// shots are spaced by EachProjectileDelay.
        /// </summary>
        [Handler]
        private void OnHandle(JointAerialStrikeTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            foreach (var target in msg.Targets)
            {
                GameObject fromPos;
                switch (target.Column)
                {
                    case 0:
                        // The pivot prefab is spawned only to read its world position and is
                        // despawned just after.
                        fromPos = EffectPrefabPool.Spawn(prefab["RightPivot"].Prefab, Root);
                        break;
                    case 1:
                        fromPos = EffectPrefabPool.Spawn(prefab[Melvezo.RandomEx.CoinToss() ? "RightPivot" : "LeftPivot"].Prefab, Root);
                        break;
                    case 2:
                    default:
                        fromPos = EffectPrefabPool.Spawn(prefab["LeftPivot"].Prefab, Root);
                        break;
                }
                var fromPosition = fromPos.transform.position;
                EffectPrefabPool.Despawn(fromPos);
                var character = target.Character;
                var projectileCount = (int)timing["ProjectileCount"];
                var sequence = DOTween.Sequence();
                for (int i = 0; i < projectileCount; i++)
                {
                    // Marks the final shot. With ProjectileCount 3, only i = 2 is last.
                    var isLast = projectileCount - 1 == i;
                    sequence.AppendCallbackFix(() =>
                    {
                        var projectile = ProjectileFactory.CreateProjectile(msg.Trigger.ProjectileData);
                        // The target position is read when each shot fires, so later shots follow
                        // the character's current center.
                        projectile.Fire(fromPosition, character.CharacterCenterTransform.position, () =>
                        {
                            PlayDamaged(character, msg.Trigger.HitData, null);
                            // After the last shot lands, the character's weapon rotation is reset
                            // to identity.
                            if (isLast)
                                character.WeaponTransform.localRotation = Quaternion.identity;
                        });
                    });
                    sequence.AppendIntervalFix(timing["EachProjectileDelay"]);
                }
            }
        }
    }
}
