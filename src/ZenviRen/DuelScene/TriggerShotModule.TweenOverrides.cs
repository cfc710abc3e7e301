/*
 * Plays the presentation for a set of trigger abilities in the duel scene. Each override casts the
 * incoming TriggerMessage to its own message type and reads the trigger's Prefabs, Timing and
 * Easing tables by string key. It then schedules effects, projectiles and damage through shared
 * helpers such as EffectTool, PlayPrefab, PlayDamaged, DelayedCall and DOTween sequences,
 * parenting detached effects under Root. A message of the wrong subtype makes the `as` cast yield
 * null, and the first member access then throws. Hood and GwenPool return their driving sequence,
 * while the rest return null and only fire side effects.
 */
using ZenviRen;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using Sirenix.Utilities;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region Hood
        public override Tween Hood(TriggerMessage message)
        {
            // Target characters are collected into a list now, so the sequence's callbacks work on
            // the targets as they were when the trigger fired.
            var msg = message as CombinedWillpowerTriggerMessage;
            var characters = msg.Targets.Select(a => a.Character).ToList();
            string characterEffectPath = msg.Trigger.Prefabs["CharacterEffect"].Prefab;
            string uiEffectPath = msg.Trigger.Prefabs["UIEffect"].Prefab;

            var seq = DOTween.Sequence();
            // First step: the character effect plays on every target's billboard at once. The UI
            // effect follows Trigger.Duration seconds later.
            seq.AppendCallbackFix(() =>
            {
                foreach (var character in characters)
                {
                    EffectTool.PlayOnce(characterEffectPath, character.BillboardTransform);
                }
            });

            seq.AppendIntervalFix(msg.Trigger.Duration);
            seq.AppendCallbackFix(() =>
            {
                foreach (var character in characters)
                {
                    var character_ = character;
                    // The UI effect is moved to the character's UI centre in world space, and its
                    // rotation and scale are reset, so the anchor's transform doesn't skew it.
                    EffectTool.PlayOnce(uiEffectPath, character.BillboardTransform, true, ps =>
                    {
                        ps.transform.position = character_.UICenterPosition;
                        ps.transform.localRotation = Quaternion.identity;
                        ps.transform.localScale = Vector3.one;
                    });
                }
            });

            // The sequence is registered with Holder and also returned, so the caller can track it
            // as well.
            Holder.Add(seq);

            return seq;
        }
        #endregion
        #region Meteor
        public override Tween Meteor(TriggerMessage message)
        {
            var msg = message as MeteorStrikeTriggerMessage;
            var timing = msg.Trigger.Timing;
            var easing = msg.Trigger.Easing;

            // Row and Column set how far a meteor may land from the origin along the z and x axes.
            var rowMax = timing["Row"];
            var columnMax = timing["Column"];

            // Spawns one meteor in the quadrant picked by the two ±1 signs. For example, rowConst
            // -1, columnConst 1 and rolls of 2 and 3 give a landing point of (3, 0, -2).
            Action<int, int> makeMeteorStrikeOnSection = (rowConst, columnConst) =>
            {
                // Calc position
                var row = rowConst * UnityEngine.Random.Range(0, rowMax);
                var column = columnConst * UnityEngine.Random.Range(0, columnMax);

                var toPos = new Vector3(column, 0, row);
                // The meteor starts at a fixed offset above the landing point and drops onto it.
                var fromPos = toPos + new Vector3(1.7f, 4.5f, 3.2f);

                // Make meteor
                var eff = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Duel_Meteorite", Root);
                var effHead = eff.transform.FindChildByName("Static");
                eff.transform.position = fromPos;
                eff.transform.LookAt(fromPos);
                ZenviRen.Sound.SoundModule.PlayTagSound(eff);

                // Movement uses MoveDuration and the MoveEasing curve. Everything after impact is
                // hung on the move tween's completion.
                var moveTween = eff.transform.DOMove(toPos, timing["MoveDuration"])
                        .SetEase(easing["MoveEasing"]);

                moveTween.OnComplete(() =>
                {
                    // The meteor head is hidden at impact while the trail lingers. After 1 s the
                    // head is switched back on before the object returns to the pool, so the next
                    // spawn starts with it visible.
                    effHead.SetActive(false);

                    DelayedCall(1f, () =>
                    {
                        effHead.SetActive(true);
                        EffectPrefabPool.Despawn(eff);
                    });

                    EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Meteorite_Boom_Root", toPos, Quaternion.identity);
                });
            };

            // Meteors
            DOTween.Sequence().AppendCallbackFix(() =>
            {
                // The inner sequence is built when the outer callback runs. It queues MeteorCount
                // strikes spaced EachMeteorDelay apart.
                var sequence = DOTween.Sequence();
                for (int i = 0; i < (int)timing["MeteorCount"]; i++)
                {
                    // Random.Range(0, 2) on ints yields 0 or 1, so (0 - 0.5) * 2 = -1 and (1 -
                    // 0.5) * 2 = 1. Each meteor gets an independent sign per axis.
                    int rowConst = (int)((UnityEngine.Random.Range(0, 2) - 0.5f) * 2);
                    int columnConst = (int)((UnityEngine.Random.Range(0, 2) - 0.5f) * 2);

                    sequence.AppendCallbackFix(() => makeMeteorStrikeOnSection(rowConst, columnConst));
                    sequence.AppendIntervalFix(timing["EachMeteorDelay"]);
                }
            });

            // Damage
            DOTween.Sequence().AppendCallbackFix(() =>
            {
                foreach (var character in GetCharacterFromTargetSlots(msg.Targets))
                {
                    PlayDamaged(character, msg.Trigger.HitData);
                }
            });

            return null;
        }
        #endregion
        #region Storm
        public override Tween Storm(TriggerMessage message)
        {
            var msg = message as StormSummoningTriggerMessage;
            var sparkEffectPath = msg.Trigger.Prefabs["Spark"].Prefab;

            foreach (var slot in msg.Targets)
            {
                // Each spark starts at its slot and is then reparented to Root. Unity keeps its
                // world position, and the effect no longer follows the slot's transform.
                EffectTool.PlayOnce(sparkEffectPath, slot.transform, Vector3.zero, Quaternion.identity, true, effect =>
                {
                    effect.transform.SetParent(Root);
                });
            }

            return null;
        }
        #endregion
        #region SonicScream
        public override Tween SonicScream(TriggerMessage message)
        {
            var msg = message as SonicScreamMessage;
            var prefab = msg.Trigger.Prefabs;

            // A shown card turns the scream 60 degrees around Y. Otherwise it turns 90 degrees.
            // Only the Y angle is overridden.
            var rotation = msg.IsShowCard ? 60.0f : 90.0f;

            var scream = PlayPrefab(msg.From, prefab["Scream"]);
            scream.transform.localEulerAngles = scream.transform.localEulerAngles.OverrideY(rotation);

            foreach (var slot in msg.Targets)
            {
                var character = slot.Character;

                // Empty target slots are skipped, so they get neither damage nor a hit effect.
                if (character != null)
                {
                    PlayDamaged(character, msg.Trigger.HitData);
                    PlayPrefab(character, prefab["Hit"]);
                }
            }

            return null;
        }
        #endregion
        #region GwenPool
        public override Tween GwenPool(TriggerMessage message)
        {
            var msg = message as GwenPoolTriggerMessage;
            var prefabs = msg.Trigger.Prefabs;
            var timing = msg.Trigger.Timing;

            // HUD Icon effect
            var iconEffect = prefabs["Icon"].Prefab;
            // The HUD resources icon flashes as soon as the trigger starts, independent of the
            // shots.
            EffectTool.PlayOnce(iconEffect, hud.ResourcesIcon);

            // Shoot effect.
            var fromTransform = PlayPrefab(msg.From.Character, prefabs["ShootStart"]).transform;

            // Shuffle is applied to msg.Targets itself, and the shots below follow whatever order
            // that list ends up in.
            IxmeZa.ListEx.Shuffle<Slot>(msg.Targets);

            // Shoot
            var shootSequence = DOTween.Sequence();
            foreach(var to in msg.Targets)
            {
                // Each shot fires when its callback runs and reads the shoot-start effect's
                // position at that moment. Damage and the hit effect wait for the projectile to
                // arrive.
                shootSequence.AppendCallbackFix(() =>
                {
                    var projectile = ProjectileFactory.CreateProjectile(msg.Trigger.ProjectileData);
                    projectile.Fire(fromTransform.position, to.Character.transform.position, () =>
                    {
                        PlayDamaged(to.Character, msg.Trigger.HitData);
                        PlayPrefab(to, prefabs["HitEffect"]);
                    });
                });

                // Shots are spaced ShootDelay apart. Five targets and a delay of 0.1 put the last
                // shot about 0.4 s after the first, and the sequence runs one more interval after
                // it.
                shootSequence.AppendIntervalFix(timing["ShootDelay"]);
            }

            return shootSequence;
        }
        #endregion
        #region YmirTrigger
        public override Tween YmirTrigger(TriggerMessage message)
        {
            var msg = message as YmirTriggerMessage;
            var prefab = msg.Trigger.Prefabs;

            // 발동자를 중심으로 경고 이펙트 시전
            PlayPrefab(msg.From.Character, prefab["Start"]);

            // Empty slots are skipped in this pass and the next one, so only occupied slots get
            // ice effects.
            foreach (var slot in msg.Targets)
            {
                if (slot.Character == null)
                {
                    continue;
                }
                var character = slot.Character;
                PlayableDirectorHelper playable0 = DirectorTool.PlayOnce(
                    "Prefabs/FX/Fx_Duel_ETC_IceBillboard_Front", character.BillboardTransform);
                // Both ice timelines run at double speed with their timeline object inactive.
                playable0.SetActiveTimelineObject(false);
                playable0.SetTimeScale(2.0f);
                Image charImage = playable0.transform.FindChildByName<Image>("Image_Mask");
                // The ice billboard's mask image is given the frozen character's own billboard
                // art. The art is looked up by card name.
                charImage.sprite = AssetBundleManager.LoadCardAsset<Sprite>(character.Card.Name, "billboard");
                // A second ice timeline is laid on the slot itself, under the character.
                PlayableDirectorHelper playable1 = DirectorTool.PlayOnce(
                    "Prefabs/FX/Fx_Duel_ETC_IceSlot", slot.transform);
                playable1.SetActiveTimelineObject(false);
                playable1.SetTimeScale(2.0f);
            }

            // 대상자들을 중심으로 적중 효과 연출
            foreach (var slot in msg.Targets)
            {
                if (slot.Character == null)
                {
                    continue;
                }
                EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_DarkElf_CenterHit", slot.Character.BillboardTransform);
            }

            return null;
        }
        #endregion
        #region HellstormTrigger
        public override Tween HellstormTrigger(TriggerMessage message)
        {
            var msg = message as HellstormTriggerMessage;
            var prefab = msg.Trigger.Prefabs;
            var timing = msg.Trigger.Timing;

            foreach (var slot in msg.Targets)
            {
                // One effect timeline plays per target slot, with its scale reset and then
                // detached to Root. Its speed comes from the TimeScale timing entry.
                var playable = DirectorTool.PlayOnce(prefab["Effect"].Prefab, slot.transform);
                playable.transform.localScale = Vector3.one;
                playable.transform.SetParent(Root);
                playable.SetActiveTimelineObject(false);
                playable.SetTimeScale(timing["TimeScale"]);
            }

            foreach (var character in GetCharacterFromTargetSlots(msg.Targets))
            {
                // This overload passes the Hit prefab along with the hit data, so PlayDamaged gets
                // the impact effect too.
                PlayDamaged(character, msg.Trigger.HitData, prefab["Hit"]);
            }
            return null;
        }
        #endregion
        #region DoctorVoodooJerichoDrumm
        public override Tween DoctorVoodooJerichoDrumm(TriggerMessage message)
        {
            var msg = message as DoctorVoodooJerichoDrummTriggerMessage;

            // 주술사 연출
            EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_BaronMordo_Front", msg.From.Character.BillboardTransform);

            // 대상자 연출
            foreach (var character in GetCharacterFromTargetSlots(msg.Targets))
            {
                EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_GammarayWarning_Start", character.BillboardTransform);
            }

            // 대상자 공격
            foreach (var character in GetCharacterFromTargetSlots(msg.Targets))
            {
                PlayDamaged(character, msg.Trigger.HitData);
            }

            return null;
        }
        #endregion
        #region GreenGoblinNormanOsborn
        public override Tween GreenGoblinNormanOsborn(TriggerMessage message)
        {
            var msg = message as GreenGoblinNormanOsbornTriggerMessage;
            var timing = msg.Trigger.Timing;
            var from = msg.From;
            var centerTarget = msg.OriginSlot;

            // Projectile
            var bomb = ProjectileFactory.CreateProjectile(ProjectileType.Bomb);
            // The bomb flies from the caster's slot to OriginSlot. onArriveBomb runs on impact,
            // and local functions can be called before their declaration.
            bomb.Fire(from.transform.position, centerTarget.transform.position, onArriveBomb);

            // Damage bomb target, wait the timing and then hit targets
            void onArriveBomb()
            {
                EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Pumpkindelivery_Boom", centerTarget.transform.position, Quaternion.identity);

                // The centre slot is hit first, on arrival. The other targets are hit only after
                // HitDelay more seconds.
                PlayDamaged(centerTarget.Character, msg.Trigger.HitData);

                DelayedCall(timing["HitDelay"], hitTargets);
            }

            // Damage targets
            void hitTargets()
            {
                // Every slot in Targets gets damage and a boom at its own position. This loop has
                // no null check on the slot's character.
                foreach (var slot in msg.Targets)
                {
                    var targetSlot = slot;
                    var targetCharacter = targetSlot.Character;

                    PlayDamaged(targetCharacter, msg.Trigger.HitData);
                    EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Pumpkindelivery_Boom", targetSlot.transform.position, Quaternion.identity);
                }
            }

            return null;
        }
        #endregion
        #region BlackBolt
        public override Tween BlackBolt(TriggerMessage message)
        {
            var msg = message as BlackBoltTriggerMessage;
            var prefab = msg.Trigger.Prefabs;

            PlayPrefab(msg.From.Character, prefab["Start"]);

            // The attack effect is spawned at the caster's slot, its scale is reset, and then it
            // is detached to Root, so it doesn't inherit the slot's transform.
            var attackEffect = EffectTool.PlayOnce(prefab["Attack"].Prefab, msg.From.transform);
            attackEffect.transform.localScale = Vector3.one;
            attackEffect.transform.SetParent(Root);

            foreach (var hitedCharacter in GetCharacterFromTargetSlots(msg.Targets))
            {
                PlayDamaged(hitedCharacter, msg.Trigger.HitData);

                EffectTool.PlayOnce("Prefabs/FX/Eff_Hit", hitedCharacter.BillboardTransform);
            }
            

            return null;
        }
        #endregion
        #region UmarTrigger
        public override Tween UmarTrigger(TriggerMessage message)
        {
            var msg = message as UmarTriggerMessage;
            var prefab = msg.Trigger.Prefabs;
            var timing = msg.Trigger.Timing;

            // Start effect
            EffectTool.PlayOnce(prefab["Start"].Prefab, fromCharacter.BillboardTransform);

            // Hit effect
            DOTween.Sequence().AppendCallbackFix(() =>
            {
                // The hit-effect sequence and the damage sequence below use the same
                // EachTargetDelay spacing. Target k is handled at k × delay in both, so with a
                // delay of 0.2 the third target's effect and damage both land at 0.4 s.
                var sequence = DOTween.Sequence();
                foreach (var slot in msg.Targets)
                {
                    sequence.AppendCallbackFix(() =>
                    {
                        PlayPrefab(slot, prefab["Hit"]);
                    });

                    sequence.AppendIntervalFix(timing["EachTargetDelay"]);
                }
            });

            // Damage
            DOTween.Sequence().AppendCallbackFix(() =>
            {
                var sequence = DOTween.Sequence();
                foreach (var slot in msg.Targets)
                {
                    sequence.AppendCallbackFix(() =>
                    {
                        PlayDamaged(slot.Character, msg.Trigger.HitData);
                    });

                    sequence.AppendIntervalFix(timing["EachTargetDelay"]);
                }
            });

            return null;
        }
        #endregion
        #region FandralTrigger
        public override Tween FandralTrigger(TriggerMessage message)
        {
            var msg = message as FandralTriggerMessage;
            var prefab = msg.Trigger.Prefabs;
            var timing = msg.Trigger.Timing;

            foreach (var slot in msg.Targets)
            {
                var character = slot.Character;
                // Each target gets a frenzy effect on its billboard, a slot effect and a shake of
                // its figure. A null character here would throw.
                EffectFactory.Frenzy(character.BillboardTransform, character.Card.Name, null);

                EffectTool.PlayOnce(prefab["Slot"].Prefab, slot.transform);

                // DOShakePosition takes vibrato as an int, so the timing value is rounded.
                character.FigureTransform.DOShakePosition(timing["ShakeDuration"],
                    timing["ShakeStrength"], Mathf.RoundToInt(timing["ShakeVibrato"]));
            }
            return null;
        }
        #endregion
        #region HelaTrigger
        public override Tween HelaTrigger(TriggerMessage message)
        {
            var msg = message as HelaTriggerMessage;
            var prefab = msg.Trigger.Prefabs;

            // The start effect is placed at the pivot point computed for the caster, overriding
            // wherever PlayPrefab put it.
            var pivot = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);

            var effect = PlayPrefab(msg.From, prefab["Start"]);
            effect.transform.position = pivot;

            // Attack effects go on every leader first. A second pass then plays hit effects and
            // calls each leader's damage animation with an empty string.
            foreach (var leader in msg.LeaderTargets)
            {
                EffectTool.PlayOnce(prefab["Attack"].Prefab, leader.FigureTransform);
            }

            foreach (var leader in msg.LeaderTargets)
            {
                EffectTool.PlayOnce(prefab["Hit"].Prefab, leader.FigureTransform);
                leader.PlayDamaged(string.Empty);
            }

            return null;
        }
        #endregion
        #region GhostRiderTrigger
        public override Tween GhostRiderTrigger(TriggerMessage message)
        {
            var msg = message as GhostRiderTriggerMessage;
            var prefab = msg.Trigger.Prefabs;
            var timing = msg.Trigger.Timing;
            var hitData = msg.Trigger.HitData;

            // Fire effect on origin slot
            var fireField = EffectTool.PlayOnce(prefab["Firefield"].Prefab, msg.OriginSlot.transform);
            var fireWall = EffectTool.PlayOnce(prefab["Firewall"].Prefab, msg.OriginSlot.transform);

            // Fire wall effect reverse
            if (msg.Reverse)
            {
                // A reversed trigger turns both fire effects 180 degrees about Z.
                fireField.transform.localEulerAngles = fireField.transform.localEulerAngles.OverrideZ(180);
                fireWall.transform.localEulerAngles = fireWall.transform.localEulerAngles.OverrideZ(180);
            }

            fireWall.transform.localScale = Vector3.one;
            fireWall.transform.SetParent(Root);

            // Damage
            foreach (var slot in msg.Targets)
            {
                // Damage spreads outward by row. With origin row 1, a target in row 3 and HitGap
                // 0.15, the delay is 0.3 s, and a target in the origin row is delayed by 0.
                var distance = Mathf.Abs(slot.Row - msg.OriginSlot.Row);
                var hitDelay = timing["HitGap"] * distance;

                var targetSlot = slot;
                DelayedCall(hitDelay, () => PlayDamaged(targetSlot.Character, hitData, prefab["Hit"]));
            }

            return null;
        }
        #endregion
        #region AntManTrigger
        public override Tween AntManTrigger(TriggerMessage message)
        {
            var msg = message as AntManTriggerMessage;
            var prefab = msg.Trigger.Prefabs;
            var timing = msg.Trigger.Timing;
            var backgroundPath = prefab["Background"].Prefab;
            // The second child of this module holds the Image that is swapped between the card's
            // character and billboard art.
            var imageTransform = this.transform.GetChild(1);
            var name = msg.From.Card.Name;
            var duration = timing["ShakeDuration"];
            var strength = timing["ShakeStrength"];
            var vibrato = timing["ShakeVibrato"].RoundToInt();
            var hitData = msg.Trigger.HitData;

            // Play scale up effect
            DOTween.Sequence().AppendCallbackFix(() =>
            {
                // The looping scale-up effect is stored in the scaleUp field so the delayed
                // despawn below can find it. Its texture is then taken from the caster's
                // billboard.
                scaleUp = EffectTool.PlayLoop(prefab["ScaleUp"].Prefab, fromCharacter.FigureTransform);
                MainTextureTargetContainer.Apply(scaleUp, fromCharacter, "billboard");
            }).AppendIntervalFix(timing["ScaleUpDuration"]);

            DOTween.Sequence().AppendCallbackFix(() =>
            {
                var image = imageTransform.GetComponent<Image>();
                var alpha_BigTable_ForCrop = BundleResources.Load<Sprite>("Images/Battlefield/LeaderAlpha");
                image.sprite = AssetBundleManager.LoadCardAsset<Sprite>(name, "character");
                // The large character art is shown cropped by the LeaderAlpha mask texture
                // assigned to _MaskTex.
                image.material.SetTexture("_MaskTex", alpha_BigTable_ForCrop.texture);

            }).AppendIntervalFix(timing["ScaleUpDuration"] - timing["ImageChangeDuration"]);

            // Delayed despawn
            DelayedCall(timing["ShrinkDurationfix"] + timing["ImageChangeDuration"], () =>
            {
                if (scaleUp != null)
                {
                    EffectPrefabPool.Despawn(scaleUp);
                }
            });

            // Shake, Attack, Damage
            DOTween.Sequence().AppendCallbackFix(() =>
            {
                // The caster slot and every target slot shake with the same duration, strength and
                // vibrato while damage and hit effects play.
                msg.From.transform.DOShakePosition(duration, strength, vibrato);

                PlayPrefab(msg.From, prefab["Attack"]);

                foreach (var slot in msg.Targets)
                {
                    slot.transform.DOShakePosition(duration, strength, vibrato);
                    PlayDamaged(slot.Character, hitData);
                    PlayPrefab(slot, prefab["Hit"]);
                }
            }).AppendIntervalFix(timing["AttackFixedTime"] / 2);

            // Replace the effect to small
            DOTween.Sequence().AppendCallbackFix(() =>
            {
                // The scale-down loop replaces the large effect. It is kept in scaleDown for its
                // own delayed despawn.
                scaleDown = EffectTool.PlayLoop(prefab["ScaleDown"].Prefab, fromCharacter.FigureTransform);
                MainTextureTargetContainer.Apply(scaleDown, fromCharacter, "billboard");
            }).AppendIntervalFix(timing["AttackFixedTime"]);

            DOTween.Sequence().AppendCallbackFix(() =>
            {
                var image = imageTransform.GetComponent<Image>();
                image.sprite = AssetBundleManager.LoadCardAsset<Sprite>(name, "billboard");
                // Clearing _MaskTex and restoring the billboard sprite returns the image to its
                // normal state.
                image.material.SetTexture("_MaskTex", null);
            }).AppendIntervalFix(timing["ScaleUpDuration"]);

            // Delayed despawn
            DelayedCall(timing["ScaleDownDuration"] + timing["AttackFixedTime"], () =>
            {
                if (scaleDown != null)
                {
                    EffectPrefabPool.Despawn(scaleDown);
                }
            });

            return null;
        }

        /// <summary>
        /// Looping effects spawned by AntManTrigger. They live on the instance so the DelayedCall
        /// despawn callbacks read whatever is stored when they run.
        /// </summary>
        GameObject scaleUp = null;
        GameObject scaleDown = null;
        #endregion
        #region WaspTrigger
        public override Tween WaspTrigger(TriggerMessage message)
        {
            var msg = message as WaspTriggerMessage;
            var prefab = msg.Trigger.Prefabs;
            var timing = msg.Trigger.Timing;
            var easing = msg.Trigger.Easing;

            var character = msg.From.Character;
            // Only the first target is used, so the list must hold at least one slot.
            var target = msg.Targets[0];

            // Position and image scale are captured before anything changes, so the return trip
            // and the final reset restore the starting state.
            var originalPosition = character.FigureTransform.position;

            var originalScale = character.FigureImageTransform.localScale;

            var sequence = DOTween.Sequence();

            // Effect ready
            sequence.AppendCallbackFix(() =>
            {
                // The figure image shrinks to a tenth while the scale-down effect plays. The next
                // step starts after ScaleDownDuration.
                character.FigureImageTransform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                PlayPrefab(character, prefab["ScaleDown"]);
            }).AppendIntervalFix(timing["ScaleDownDuration"]);

            // Move to target
            sequence.AppendCallbackFix(() =>
            {
                var inDuration = timing["InDuration"];
                var toPos = target.Character.CharacterCenterTransform.position;

                // The figure flies to the target's centre and is hidden on arrival. The sequence
                // waits InDuration, so the damage step follows the arrival.
                character.FigureTransform.DOMove(toPos, inDuration).SetEase(easing["InEasing"]).OnComplete(() =>
                {
                    character.FigureImageTransform.gameObject.SetActive(false);
                });
            }).AppendIntervalFix(timing["InDuration"]);

            // Damage target
            sequence.AppendCallbackFix(() =>
            {
                PlayDamaged(target.Character, msg.Trigger.HitData, prefab["Hit"]);
            });

            // Move to original pos
            sequence.AppendCallbackFix(() =>
            {
                var outDuration = timing["OutDuration"];
                // The image is shown again before the figure flies back. The scale-up effect plays
                // once it reaches its original position.
                character.FigureImageTransform.gameObject.SetActive(true);

                character.FigureTransform.DOMove(originalPosition, outDuration)
                    .SetEase(easing["OutEasing"])
                    .OnComplete(() =>
                    {
                        PlayPrefab(character, prefab["ScaleUp"]);
                    });
            }).AppendIntervalFix(timing["OutDuration"] + timing["ScaleUpDuration"]);

            // Effect disappear
            sequence.AppendCallbackFix(() =>
            {
                // The original scale is restored only after both OutDuration and ScaleUpDuration
                // have passed.
                character.FigureImageTransform.localScale = originalScale;
            });

            return null;
        }
        #endregion
        #region ShroudTrigger
        public override Tween ShroudTrigger(TriggerMessage message)
        {
            var msg = message as ShroudTriggerMessage;
            var prefab = msg.Trigger.Prefabs;
            var timing = msg.Trigger.Timing;
            var easing = msg.Trigger.Easing;

            // Play start effect on the both side of character
            var character = msg.From.Character;

            // The Start prefab is played twice, once at each side's pivot. Each copy uses its own
            // uniform scale from LeftSize or RightSize.
            new Action(() => {
                var leftPos = GetPivotPositionAt(character, prefab["LeftPivot"]);
                var rightPos = GetPivotPositionAt(character, prefab["RightPivot"]);

                var leftSize = timing["LeftSize"];
                var rightSize = timing["RightSize"];

                var start = PlayPrefab(character, prefab["Start"]);
                start.transform.position = leftPos;
                start.transform.localScale = Vector3.one * leftSize;

                var start2 = PlayPrefab(character, prefab["Start"]);
                start2.transform.position = rightPos;
                start2.transform.localScale = Vector3.one * rightSize;
            })();

            return null;
        }
        #endregion
    }
}
