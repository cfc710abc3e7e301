/*
 * Turns trigger-skill messages into timed visual effects on the duel board. Each [Handler] method
 * takes one message type, reads its trigger's timing, easing and prefab tables by string key, and
 * schedules effects through DelayedCall or DOTween sequences built with the DOTweenEx helpers.
 * Most handlers follow the same shape: a start effect on the source character or slot, then target
 * effects, PlayDamaged reactions or DieOnSlot calls at later keyed times. Separate DelayedCall
 * calls are made one after another when the handler runs, so the on-screen order comes from the
 * timing values rather than from call order. The handlers share class members such as Root, Holder
 * and the layer transforms, and keep no state of their own between messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using EvtaRel.Duel;
using ZenviRen.AssetBundle;
using IxmeZa;
using ZenviRen.Data;
using Melvezo;
using static ZenviRen.Data.DB;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using Sirenix.Utilities;

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        /// <summary>
        /// Drops a bomb on each target slot from the source character's pivot. When a bomb lands,
        /// it plays the boom director there and later calls DieOnSlot for that slot. Targets are
        /// split by column into a left group and a right group, and the two groups launch at
        /// different times.
        /// </summary>
        [Handler]
        void OnHandle(PumpkinBombDeliveryTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;

            var leftTargets = new List<Slot>();
            var rightTargets = new List<Slot>();

            // Max throws on an empty sequence, so the message must carry at least one target.
            var max = msg.Targets.Max(slot => slot.Column);
            
            foreach (var target in msg.Targets)
            {
                // Only slots in the largest column go to the right group. For example, columns 0,
                // 1, 1, 2 give max 2, so three targets go left and one goes right.
                if (target.Column < max)
                {
                    leftTargets.Add(target);
                    continue;
                }
               
                rightTargets.Add(target);
            }

            // Builds and runs the whole flight of one bomb; right chooses which side the arc peaks
            // on. A null target makes it return at once, which lets the second right bomb be
            // skipped.
            var makeBomb = new Action<Sequence, Slot, bool>((sq, target, right) =>
            {
                if (target == null) return;
                // Every call in this handler passes null, so each bomb gets a fresh sequence of
                // its own.
                sq = sq ?? DOTween.Sequence();

                AppendEffectStartDelay(sq);

                // Start and landing positions are read when the bomb is made, not when it lands,
                // so a target that moves keeps the old destination.
                var startPos = GetPivotPositionAt(msg.From.Character, msg.Trigger.TriggerPrefab["Pivot"]);
                var destination = target.Character.UICenterPosition;

                var top = timing["Top"];
                // Peak of the arc: 100 units toward the bomb's own side and 280 above the landing
                // point. For example, destination (0, 0, z) on the left gives (-100, 280, z).
                var toPosition = new Vector3(destination.x + (right ? 100f : -100f), destination.y + 280f, destination.z);
                var bounceHeight = 50f;

                //Create Bomb
                var bomb = EffectTool.PlayOnce(msg.Trigger.TriggerPrefab["Bomb"].Prefab, Root, true, obj =>
                {
                    obj.transform.position = startPos;
                    // Starts at zero scale and only reaches full size during the final drop.
                    obj.transform.localScale = Vector3.zero;
                    obj.transform.eulerAngles = right ? new Vector3(0f, -30f, 0f) : new Vector3(0f, -30f, 0f);
                    obj.transform.localPosition = right ? new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, 10f) : new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, 10f);
                }, null, false);

                // The flight runs in three phases: wait Top, jump to the peak over InsideSafety,
                // then drop over DownSafety. Each callback starts its tweens, and the interval
                // after it, of the same length, waits for them to finish.
                DOTweenEx.AppendIntervalFix(sq, top);
                DOTweenEx.AppendCallbackFix(sq, () =>
                {
                    // A single jump of height 50 on top of the straight path to the peak.
                    bomb.transform.DOJump(toPosition, bounceHeight, 1, timing["InsideSafety"]).Play();
                });

                DOTweenEx.AppendIntervalFix(sq, timing["InsideSafety"]);
                DOTweenEx.AppendCallbackFix(sq, () =>
                {
                    bomb.transform.DOMove(destination, timing["DownSafety"]).SetEase(Ease.InSine);
                    // The bomb ends at the same euler angles as the root of the boom director
                    // prefab, which is loaded from the bundle for this purpose.
                    bomb.transform.DORotate(BundleResources.Load<GameObject>(msg.Trigger.TriggerPrefab["BoomDirector"].Prefab).transform.eulerAngles, timing["DownSafety"]).SetEase(Ease.InSine);
                    bomb.transform.DOScale(Vector3.one, timing["DownSafety"]).SetEase(Ease.InSine);
                });

                DOTweenEx.AppendIntervalFix(sq, timing["DownSafety"]);
                DOTweenEx.AppendCallbackFix(sq, () =>
                {
                    // Uses Unity's overloaded null check, so the destroy is skipped if the bomb
                    // object is already gone.
                    if (bomb != null)
                    {
                        EffectTool.Destroy(bomb);
                    }
             
                    // DieOnSlot is called 10 seconds after the director's callback fires, not at
                    // impact.
                    DirectorTool.PlayOnce(msg.Trigger.TriggerPrefab["BoomDirector"].Prefab, destination, Quaternion.identity, (director) => DOVirtualEx.DelayedCallFix(10f, () => DieOnSlot(target)));

                    // Runs once for each landed bomb, so up to four times per message.
                    OnAppliedTriggerSkillEffect();
                });
            });

            DelayedCall(timing["EffectStartTime"], () =>
            {
                // The two left bombs launch together. The first right bomb follows after
                // Interval2, and the next after a further Interval2, but only when the right group
                // has a second slot.
                var makeBombRight = timing["Interval2"];
                // Precondition: at least two left targets and one right target, or the indexing
                // throws. Left targets beyond the second, and right targets beyond the second, get
                // no bomb.
                makeBomb(null, leftTargets[0], false);
                makeBomb(null, leftTargets[1], false);
                DelayedCall(makeBombRight, () =>
                {
                    makeBomb(null, rightTargets[0], true);
                    // The second right bomb is chosen when it fires. With only one right target,
                    // null is passed and makeBomb returns at once.
                    DelayedCall(timing["Interval2"], () => makeBomb(null, (1 < rightTargets.Count) ? rightTargets[1] : null, true));
                });
            });
        }
        /// <summary>
        /// Fires a lightning bolt from the source pivot toward the first target, then shocks and
        /// damages every sorted target, staggered by key.
        /// </summary>
        [Handler]
        void OnHandle(ChainLightningTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            // Targets[0] sets only the bolt's direction and length; every target, the first
            // included, is struck through SortedTargets.
            var firstTarget = msg.Targets[0];

            DelayedCall(timing["EffectStartTime"], () =>
            {
                var firstTargetPos = firstTarget.Character.UICenterPosition;
                var handPos = GetPivotPositionAt(msg.From.Character, msg.Trigger.TriggerPrefab["Pivot"]);

                var direction = firstTargetPos - handPos;
                var distance = direction.magnitude;
                // Bolt length is the distance measured in units of four slot widths, times
                // LightningScale. For example, slot width 100, distance 200 and scale 1 give an X
                // scale of 0.5.
                var rate = distance / (Slot.GetSize().x * 4) * msg.Trigger.TriggerTiming["LightningScale"];

                var lightningObj = EffectTool.PlayOnce(msg.Trigger.TriggerPrefab["Lightning"].Prefab,
                    null, false);

                lightningObj.transform.position = handPos;
                lightningObj.transform.localScale = lightningObj.transform.localScale.OverrideX(rate);

                // y is negated before Atan2 for the Z rotation used here. For example, direction
                // (100, -100) gives 45 degrees.
                var angle = Mathf.Atan2(-direction.y, direction.x);
                lightningObj.transform.localEulerAngles =
                    lightningObj.transform.localEulerAngles.OverrideZ(angle * Mathf.Rad2Deg);

                // Each entry gets its own sequence running in parallel, so the hits are staggered
                // only by the interval derived from its key.
                msg.SortedTargets.ForEach(sorted =>
                {
                    var seq = DOTween.Sequence();
                    // Set by the first callback when the sequence plays; the cleanup callback
                    // reads the same captured variable later.
                    GameObject shock = null;

                    DOTweenEx.AppendCallbackFix(seq, () => shock = PlayPrefab(sorted.Value, msg.Trigger.TriggerPrefab["Shock"]));

                    // Each target is hit 0.5s plus 1.2s per key after its shock: key 0 after 0.5s,
                    // key 2 after 2.9s. Its shock is removed one second after its hit.
                    DOTweenEx.AppendIntervalFix(seq, (1.2f * sorted.Key) + 0.5f);


                    DOTweenEx.AppendCallbackFix(seq, () => PlayDamaged(sorted.Value.Character, msg.Trigger.HitData, msg.Trigger.TriggerPrefab["Hit"]));

                    DOTweenEx.AppendIntervalFix(seq, 1f);
                    DOTweenEx.AppendCallbackFix(seq, () => { if (shock != null) EffectTool.Destroy(shock); });
                });
            });
        }

        /// <summary>
        /// Charges every target, then after SecondEffectStartTime shakes the camera and strikes the
        /// targets in reverse key order.
        /// </summary>
        [Handler]
        void OnHandle(LightningStormTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var firstTarget = msg.Targets[0];
            // Ends up as the largest key. With no sorted targets it stays -999, and no per-target
            // sequence is built.
            var maxLength = -999;
            foreach (var pair in msg.SortedTargets.Keys)
            {
                maxLength = maxLength >= pair ? maxLength : pair;
            }

            DelayedCall(timing["EffectStartTime"], () =>
            {
                var firstTargetPos = firstTarget.Character.UICenterPosition;
                var handPos = GetPivotPositionAt(msg.From.Character, msg.Trigger.TriggerPrefab["Pivot"]);

                var direction = firstTargetPos - handPos;
                var distance = direction.magnitude;
                var rate = distance / (Slot.GetSize().x * 4) * msg.Trigger.TriggerTiming["LightningScale"];

                var lightningObj = EffectTool.PlayOnce(msg.Trigger.TriggerPrefab["Lightning"].Prefab,
                    null, false);

                lightningObj.transform.position = handPos;
                lightningObj.transform.localScale = lightningObj.transform.localScale.OverrideX(rate);

                var angle = Mathf.Atan2(-direction.y, direction.x);
                lightningObj.transform.localEulerAngles =
                    lightningObj.transform.localEulerAngles.OverrideZ(angle * Mathf.Rad2Deg);

                // Each target shows ChargeSlot at once and ChargeHit after 1 s plus 0.5 s per key,
                // so key 2 waits 2 s.
                msg.SortedTargets.ForEach(sorted =>
                {
                    var seq = DOTween.Sequence();

                    DOTweenEx.AppendCallbackFix(seq, () => PlayPrefab(sorted.Value, msg.Trigger.TriggerPrefab["ChargeSlot"]));

                    DOTweenEx.AppendIntervalFix(seq, (0.5f * sorted.Key) + 1f);

                    DOTweenEx.AppendCallbackFix(seq,
                        () => PlayPrefab(sorted.Value, msg.Trigger.TriggerPrefab["ChargeHit"]));
                });
            });

            // Scheduled independently of the charge phase, so the two phases overlap when
            // SecondEffectStartTime is shorter than the charge delays.
            DelayedCall(timing["SecondEffectStartTime"], () =>
            {
                ShakeCamera(msg.Trigger.HitData.Duration, msg.Trigger.HitData.ShakeStrength,
                    msg.Trigger.HitData.ShakeVibrato);

                msg.SortedTargets.ForEach(sorted =>
                {
                    var seq = DOTween.Sequence();

                    // The largest key is struck first. With maxLength 3, key 3 waits 0 s and key 0
                    // waits 1.05 s before its shock, and each damage reaction follows its shock by
                    // 0.75 s.
                    DOTweenEx.AppendIntervalFix(seq, 0.35f * (maxLength - sorted.Key));

                    DOTweenEx.AppendCallbackFix(seq, () => PlayPrefab(sorted.Value, msg.Trigger.TriggerPrefab["Shock"]));

                    DOTweenEx.AppendIntervalFix(seq, 0.75f);

                    DOTweenEx.AppendCallbackFix(seq,
                        () => PlayDamaged(sorted.Value.Character, msg.Trigger.HitData,
                            msg.Trigger.TriggerPrefab["Hit"]));

                    // A trailing gap that only lengthens the sequence; no step follows it.
                    DOTweenEx.AppendIntervalFix(seq, 0.8f);
                });
            });
        }
        /// <summary>
        /// 아모라 (Amora)
        /// Trigger Id : EnchantressAmora
        /// </summary>
        [Handler]
        void OnHandle(EnchantressAmoraTriggerMessage msg)
        {
            // Plays a start effect at the source hand pivot, fires a screen projectile to each
            // target card, then plays a card effect on each card, at three independent keyed
            // times.
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            var character = msg.From.Character;
            // The hand position is sampled when the handler runs and is reused by both later
            // callbacks.
            var handPos = GetPivotPositionAt(character, prefab["Pivot"]);

            DelayedCall(timing["EffectStartTime"], () =>
            {
                // Created under the character's center transform, then moved to the hand position.
                var effect = DirectorTool.PlayOnce(prefab["Start"].Prefab, character.CharacterCenterTransform);
                ProcessColorVariation(effect.transform.gameObject, prefab["Start"]);
                effect.transform.position = handPos;
            });
            
            DelayedCall(timing["ShootStartTime"], () =>
            {
                // TargetCards are transforms; the projectiles aim at their world positions as read
                // at shoot time.
                var toList = msg.TargetCards;

                foreach (var pos in toList)
                {
                    FireScreenProjectile(handPos, pos.position, prefab["Projectile"]);
                }
            });
           
            DelayedCall(timing["CardEffectStartTime"], () =>
            {
                foreach (var to in msg.TargetCards)
                {
                    var cardEffect = EffectTool.PlayOnce(prefab["CardEffect"].Prefab, to);
                    // Colour variation from the CardEffect entry is applied to each spawned card
                    // effect.
                    ProcessColorVariation(cardEffect, prefab["CardEffect"]);
                }
            });
        }
        /// <summary>
        /// Trigger Id : Destroyer
        /// </summary>
        [Handler]
        void OnHandle(DestroyerTriggerMessage msg)
        {
            // Fires two laser rays, one from each of the source's eye pivots, at every target, and
            // plays the target's damage reaction at the same moment.
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            var fromCharacter = msg.From.Character;
            var fromBillboard = msg.From.Character.BillboardTransform;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                // Eye positions are taken once at effect start and shared by all targets.
                var leftEyePivotPos = GetPivotPositionAt(fromCharacter, prefab["LeftEyePivot"]);
                var rightEyePivotPos = GetPivotPositionAt(fromCharacter, prefab["RightEyePivot"]);

                PlayPrefab(msg.From, prefab["Start"]);

                // Sizes one laser to span fromPos to toPos and aims it at toTransform.
                Action<Transform, Transform, Vector3, Vector3> MakeRayToTarget = (fromTransform, toTransform, fromPos, toPos) =>
                {
                    var rayLength = toPos - fromPos;
                    var distance = rayLength.magnitude;
                    var slotSize = Slot.GetSize();
                    var defaultScale = slotSize.y;
                    
                    // Laser Y scale is the distance in slot heights times LengthScale. For
                    // example, slot height 150, distance 300 and LengthScale 1 give 2.
                    var rate = distance / defaultScale;
                    rate *= timing["LengthScale"];
                    
                    var laserObj = EffectTool.PlayOnce(prefab["Shoot"].Prefab, fromTransform, true);
                    laserObj.transform.position = fromPos;
                    laserObj.transform.localScale = Vector3.one.OverrideY(rate);
                    // Reparented to Root after placing. SetParent keeps the world position by
                    // default, so only the hierarchy changes.
                    laserObj.transform.SetParent(Root);
                    // LookAt aims the forward axis at the target; the next lines then force local
                    // X to 90 degrees in Root's space.
                    laserObj.transform.LookAt(toTransform);

                    var laserAngle = laserObj.transform.localEulerAngles;
                    laserObj.transform.localEulerAngles = laserAngle.OverrideX(90.0f);
                };

                

                foreach (var target in msg.Targets)
                {
                    var toTransform = target.Character.CharacterCenterTransform;
                    MakeRayToTarget(fromBillboard, toTransform, leftEyePivotPos, toTransform.position);
                    MakeRayToTarget(fromBillboard, toTransform, rightEyePivotPos, toTransform.position);
                    // Damage is shown together with the rays, with no travel delay.
                    PlayDamaged(target.Character, msg.Trigger.HitData, prefab["Hit"]);
                }
            });
        }
        /// <summary>
        /// 데블공룡 (Devil Dinosaur)
        /// Trigger Id : DevilDinosaurTrigger
        /// </summary>
        [Handler]
        void OnHandle(DevilDinosaurTriggerMessage msg)
        {
            // Makes the source character rise and grow, then fall back and shrink, then shake
            // together with its slot. Meanwhile, the target slots shake and take hits at their own
            // keyed times.
            var timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;

            var hitData = msg.Trigger.HitData;
            var fromCharacter = msg.From.Character;

            var duration = hitData.Duration;
            var strength = hitData.ShakeStrength;
            var vibrato = hitData.ShakeVibrato;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                var seq = DOTween.Sequence();

                // Scale is captured at effect start so that the down phase returns to it.
                var initScale = fromCharacter.transform.localScale;

                DOTweenEx.AppendCallbackFix(seq, () =>
                {
                    // The rise and the growth share UpDuration and UpEasing; the interval that
                    // follows waits for them.
                    fromCharacter.BounceUp(timing["UpDuration"], timing["UpDistance"], easing["UpEasing"]);
                    fromCharacter.transform.DOScale(timing["Scale"], timing["UpDuration"]).SetEase(easing["UpEasing"]);
                });

                DOTweenEx.AppendIntervalFix(seq, timing["UpDuration"]);

                DOTweenEx.AppendCallbackFix(seq, () =>
                {
                    fromCharacter.transform.DOScale(initScale, timing["UpDuration"]).SetEase(easing["DownEasing"]);
                    // The negated UpDistance moves the character back down by the amount it rose.
                    fromCharacter.BounceUp(timing["DownDuration"], -timing["UpDistance"], easing["DownEasing"]);
                });

                DOTweenEx.AppendIntervalFix(seq, timing["DownDuration"]);

                DOTweenEx.AppendCallbackFix(seq, () =>
                {
                    // Shakes both the source slot and its character with the hit's duration,
                    // strength and vibrato, using randomness 90 and no snapping.
                    msg.From.transform.DOShakePosition(duration, strength, vibrato, 90.0f, false);
                    fromCharacter.transform.DOShakePosition(duration, strength, vibrato, 90.0f, false);
                });
            });

            // Slot shaking and hits use their own timing keys, not the end of the bounce sequence.
            DelayedCall(timing["SlotShakeStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    target.transform.DOShakePosition(duration, strength, vibrato, 90.0f, false);
                }
            });
            
            DelayedCall(timing["HitStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    PlayDamaged(target.Character, hitData);
                    // Only the extra hit effect is guarded against an empty slot.
                    if (target.Character != null)
                    {
                        EffectTool.PlayOnce("Prefabs/FX/Eff_Hit", target.Character.BillboardTransform,
                            true);
                    }
                    
                }
            });
        }
        /// <summary>
        /// 오딘 (Odin)
        /// Trigger Id : Odin
        /// </summary>
        [Handler]
        void OnHandle(OdinTriggerMessage msg)
        {
            // Plays the start effect on the source character, then a Slot effect and a SlotFront
            // effect on every target slot at two further keyed times.
            var timing = msg.Trigger.TriggerTiming;
            var prefabs = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(msg.From.Character, prefabs["Start"]);
            });
           
            DelayedCall(timing["SlotTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    PlayPrefab(target, prefabs["Slot"]);
                }
            });
           
            DelayedCall(timing["SlotFrontTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    PlayPrefab(target, prefabs["SlotFront"]);
                }
            });
        }

        /// <summary>
        /// Trigger Id : LivingFlameMessage
        /// </summary>
        [Handler]
        void LivingFlame(LivingFlameMessage msg)
        {
            // Plays a fixed director on UiLayers; the message's contents are not read.
            DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_EternityFlame", UiLayers);
        }
        /// <summary>
        /// 오딘 (Odin) 궁극기
        /// Trigger Id : OdinForceMessage
        /// </summary>
        [Handler]
        void OdinForce(OdinForceMessage msg)
        {
            // Same pattern as LivingFlame, with a different fixed director and an unread message.
            DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_ETC_OdinPower", UiLayers);
        }
        /// <summary>
        /// 헤임달(Heimdal) 궁극기
        /// Trigger Id : HeimdallsClairvoyanceMessage
        /// </summary>
        [Handler]
        void HeimdalClairvoyance(HeimdallsClairvoyanceMessage msg)
        {
            DirectorTool.PlayOnce("Prefabs/FX/Fx_SimpleFadeOutLong", UiLayers);
        }
        /// <summary>
        /// 헬라 (Hela)
        /// Trigger Id : FearOfDeathMessage
        /// </summary>
        [Handler]
        void OnHandle(FearOfDeathMessage msg)
        {
            // Marks the area slot, drops the attack effect on it, then damages every target, all
            // within a fixed 0.6 s sequence.
            var prefab = msg.Trigger.TriggerPrefab;

            var warningPrefabPath = "Prefabs/FX/Fx_Duel_Hela_Attack_Slot";
            var prefabPath = "Prefabs/FX/Fx_Duel_Hela_Attack_ToLayer";

            // Hit data comes from the common card presentation data, so this hit does not use
            // msg.Trigger.HitData.
            var commonCardData = CardDataRepository.GetCardPresentationData(string.Empty);
            var hitData = commonCardData.Common.Hit;

            var toSlot = msg.Area;
            var targets = msg.Targets;

            var seq = DOTween.Sequence();

            DOTweenEx.AppendCallbackFix(seq, () => EffectTool.PlayOnce(warningPrefabPath, toSlot.transform, true));

            DOTweenEx.AppendIntervalFix(seq, 0.3f);

            // The director is placed on CharacterLayer at the area slot's world position.
            DOTweenEx.AppendCallbackFix(seq, () => DirectorTool.PlayOnce(prefabPath, CharacterLayer, (effect) => effect.transform.position = toSlot.transform.position));

            DOTweenEx.AppendIntervalFix(seq, 0.3f);

            // Damage and the Hit prefab play 0.6 s after the warning: 0.3 s of warning, then 0.3 s
            // after the attack effect.
            DOTweenEx.AppendCallbackFix(seq, () =>
            {
                targets.ForEach(target =>
                {
                    PlayDamaged(target.Character, hitData);
                    PlayPrefab(target, prefab["Hit"]);
                });
            });

            Holder.Add(seq);
        }
        /// <summary>
        /// Trigger Id : FirstAidTriggerMessage
        /// </summary>
        [Handler]
        void OnHandle(FirstAidTriggerMessage msg)
        {
            // After HealStart, plays the HealEffect prefab on every target character.
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var seq = DOTween.Sequence();

            DOTweenEx.AppendIntervalFix(seq, timing["HealStart"]);

            DOTweenEx.AppendCallbackFix(seq, () =>
            {
                foreach (var target in msg.Targets)
                {
                    PlayPrefab(target.Character, prefab["HealEffect"]);
                }
            });
        }
        [Handler]
        void OnHandle(CleaTriggerMessage msg)
        {
            // Plays the start effect at the source pivot, then the heal effect on every target
            // character at HealStartTime.
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefabAt(msg.From, prefab["Start"], prefab["Pivot"]);
            });

            DelayedCall(timing["HealStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    PlayPrefab(target.Character, prefab["HealEffect"]);
                }
            });
        }
        /// <summary>
        /// Trigger Id : CombinedWillpower
        /// </summary>
        [Handler]
        void OnHandle(CombinedWillpowerTriggerMessage msg)
        {
            // Plays a character effect on every target character, then, after the trigger's
            // Duration, a UI effect at each character's UI center.
            var characterEffectPath = "Prefabs/FX/Fx_Duel_CombinedWillpower";
            var uiEffectPath = "Prefabs/FX/Fx_Duel_CombinedWillpower_UI";

            // Characters are collected when the handler runs, so later changes to the slots are
            // not reflected.
            var characters = GetCharacterFromTargetSlots(msg.Targets);
            var timing = msg.Trigger.TriggerTiming;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                var seq = DOTween.Sequence();

                DOTweenEx.AppendCallbackFix(seq, () =>
                {
                    foreach (var character in characters)
                    {
                        EffectTool.PlayOnce(characterEffectPath, character.BillboardTransform);
                    }
                });

                // The gap uses msg.Trigger.Duration rather than a timing-table key.
                DOTweenEx.AppendIntervalFix(seq, msg.Trigger.Duration);

                DOTweenEx.AppendCallbackFix(seq, () =>
                {
                    foreach (var character in characters)
                    {
                        var character_ = character;
                        EffectTool.PlayOnce(uiEffectPath, character.BillboardTransform, true, (ps) =>
                        {
                            // Position, rotation and scale are reset after parenting to the
                            // billboard, so the effect sits at the UI center at unit size.
                            ps.transform.position = character_.UICenterPosition;
                            ps.transform.localRotation = Quaternion.identity;
                            ps.transform.localScale = Vector3.one;
                        });
                    }
                });

                Holder.Add(seq);
            });
        }
        /// <summary>
        /// Trigger Id : MeteorStrikeTriggerMessage
        /// </summary>
        [Handler]
        void Onhandle(MeteorStrikeTriggerMessage msg)
        {
            // Rains 25 meteors over a grid spanning the board, each preceded by an indicator, and
            // damages the targets at HitStartTime.
            var timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;

            // Half the board's rows and columns; for example, 4 rows give 2.
            var halfRow = EvtaRel.Duel.Battlefield.Row / 2.0f;
            var halfColumn = EvtaRel.Duel.Battlefield.Column / 2.0f;
            var slotSize = Slot.GetSize();
            var rowMax = halfRow * slotSize.x;
            var columnMax = halfColumn * slotSize.y;

            // Returns a random angle between 0 and 360 degrees; it is called once per axis for
            // each meteor.
            Func<float> range = () => UnityEngine.Random.Range(0f, 360f);
            // row and column are fractions from -0.5 to 0.5, turned into local offsets from Root.
            Action<float, float> makeMeteorStrikeOnSection = (row, column) =>
            {
                // Offsets are 0.7 of the half board extent per unit of row or column. With
                // Battlefield.Row 4 and slot width 100, row 0.5 gives 70.
                var currRow = row * (rowMax * 0.7f);
                var currColumn = column * (columnMax * 0.7f);

                var indicator = EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_MeteorStrike_Indi", Root, false);
                // Columns map to local x and rows to local y.
                indicator.transform.localPosition = new Vector3(currColumn, currRow);

                var seq = DOTween.Sequence();

                // The indicator's loop starts halfway through IndleTime.
                DOTweenEx.AppendIntervalFix(seq, timing["IndleTime"] * 0.5f);

                DOTweenEx.AppendCallbackFix(seq, () =>
                {
                    EffectTool.PlayKeepAlive(indicator, "loop_middle", true);
                    EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_MeteorStrike_MeteorLoop", indicator.transform, false,
                        (meteor) =>
                        {
                            meteor.transform.localPosition = Vector3.zero;
                            var rotation = new Vector3(range(), range(), range());
                            // Each meteor starts at the indicator's center and travels to local z
                            // -1000 while tumbling to random angles. FastBeyond360 allows
                            // rotations past a full turn.
                            meteor.transform.DOLocalMove(new Vector3(0, 0, -1000), timing["MeteorStartTime"])
                                .SetEase(easing["MeteorEasing"]);
                            meteor.transform.DOLocalRotate(rotation, timing["MeteorStartTime"], RotateMode.FastBeyond360)
                                .SetEase(easing["MeteorEasing"]);
                        });
                });
            };

            DelayedCall(timing["MeteorStartTime"], () => {
                // Steps of 0.25 from -0.5 to 0.5 give five values per axis, 25 sections in all.
                // Because 0.25 is exact in binary, 0.5 is reached.
                for (var column = -0.5f; column <= 0.5; column += 0.25f)
                {
                        for (var row = -0.5f; row <= 0.5; row += 0.25f)
                        {
                            makeMeteorStrikeOnSection(row, column);
                        }
                }
            });

            DelayedCall(timing["HitStartTime"], () =>
            {
                ShakeCamera(msg.Trigger.HitData.Duration, msg.Trigger.HitData.ShakeStrength, msg.Trigger.HitData.ShakeVibrato);
                msg.Targets.ForEach(hSlot =>
                {
                    // Empty target slots get no damage and no hit effect.
                    if (hSlot.Character == null) return;
                    PlayDamaged(hSlot.Character, msg.Trigger.HitData);
                    PlayPrefab(hSlot.Character, msg.Trigger.TriggerPrefab["Hit"]);
                });
            });
        }
        /// <summary>
        /// Trigger Id : StormSummoningTriggerMessage
        /// </summary>
        [Handler]
        private void OnHandle(StormSummoningTriggerMessage msg)
        {
            // Plays a wind effect over the board at once and shakes every occupied slot's figure
            // image. It then sparks each target slot at SparkStartTime.
            var timing = msg.Trigger.TriggerTiming;
            var exhaustEffectPath = "Prefabs/FX/Fx_Duel_StormSummoning_StartWind";
            var sparkEffectPath = "Prefabs/FX/Fx_Duel_StormSummoning_StartFront";

            EffectTool.PlayOnce(exhaustEffectPath, Root, true);

            var module = Melvezo.GameSystem.FindModule<BattlefieldModule>();
            // Walks slot indexes from 0 up to, but excluding, (int)SlotEnum.Slot12, skipping empty
            // slots.
            for (var i = 0; i < (int)SlotEnum.Slot12; i++)
            {
                var slot = module.GetSlotBySlotIndex(i);
                if (slot.Character == null)
                    continue;

                // Shakes for the trigger's Duration, with strength and vibrato taken from the
                // timing table; the vibrato is truncated to int.
                slot.Character.FigureImageTransform.DOShakePosition(msg.Trigger.Duration, timing["ShakeStrength"], (int)timing["ShakeVibrator"],
                    90.0f, false, false);
            }

            DelayedCall(timing["SparkStartTime"], () =>
            {
                msg.Targets.ForEach(target =>
                {
                    // Spawned at the slot's origin, then moved under Root.
                    EffectTool.PlayOnce(sparkEffectPath, target.transform, Vector3.zero, Quaternion.identity, true,
                        (effect) => effect.transform.SetParent(Root));
                });
            });
        }
        /// <summary>
        /// Trigger Id : SonicScreamMessage
        /// </summary>
        [Handler]
        void OnHandle(SonicScreamMessage msg)
        {
            // Plays the scream from the source slot, turned according to which half of the board
            // it sits in. It then damages every target that has a character.
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var module = Melvezo.GameSystem.FindModule<BattlefieldModule>();

            var isUpper = false;
            // Which half counts as upper depends on whether Slot3 is drawn above Slot12. For
            // example, if Slot3's local y is larger, a source at Slot3 or later counts as upper.
            if (module.GetSlot(SlotEnum.Slot3).transform.localPosition.y >
                module.GetSlot(SlotEnum.Slot12).transform.localPosition.y)
            {
                isUpper = msg.From.SlotEnum >= SlotEnum.Slot3;
            }
            else
            {
                isUpper = msg.From.SlotEnum < SlotEnum.Slot3;
            }

            // Upper sources keep Y rotation 0; all others are turned 180 degrees about Y.
            var rotation = isUpper ? 0.0f : 180.0f;
            
            var seq = DOTween.Sequence();
            
            DOTweenEx.AppendIntervalFix(seq, timing["ScreamStart"]);
            DOTweenEx.AppendCallbackFix(seq, () =>
            {
                var obj = PlayPrefab(msg.From, prefab["Scream"]);
                obj.transform.localEulerAngles = obj.transform.localEulerAngles.OverrideY(rotation);
            });
           
            // InsertCallback places the hits at absolute time CharacterShake in the sequence, not
            // after ScreamStart. Hits therefore land before the scream when CharacterShake is
            // smaller.
            seq.InsertCallback(timing["CharacterShake"], () => 
            {
                msg.Targets.ForEach(target =>
                {
                    var character = target.Character;
                    if (character != null)
                    {
                        PlayDamaged(character, msg.Trigger.HitData);
                        PlayPrefab(character, prefab["Hit"]);
                    }
                });
            });
        }
        /// <summary>
        /// 그웬(Gwenpool)
        /// Trigger Id : GwenPoolTriggerMessage
        /// </summary>
        [Handler]
        void OnHandle(GwenPoolTriggerMessage msg)
        {
            // Blows up each target, then handles the targets one after another: each gets a hit
            // effect, an icon on the HUD front layer at the source position, and a damage reaction
            // one second later. A final effect plays on all targets at ShootStartTime.
            var timing = msg.Trigger.TriggerTiming;
            var prefabs = msg.Trigger.TriggerPrefab;

            var fromTransform = msg.From.Character.CharacterCenterTransform;
            var hud = msg.BattlefieldBoard;
            // The opponent and the own player use different icon prefabs.
            var iconEffect = !msg.IsMyPlayer ? prefabs["UiOpponent"].Prefab : prefabs["UiMy"].Prefab;

            DelayedCall(timing["ResourceEffectStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    var character = target.Character;
                    PlayPrefab(character, prefabs["CharacterBoom"]);
                }
            });
            
            DelayedCall(timing["EffectStartTime"], () =>
             {
                 // A single sequence takes the targets in turn, 1.5 s each. The third target's
                 // damage therefore comes 4 s after EffectStartTime.
                 var seq = DOTween.Sequence();

                 foreach (var target in msg.Targets)
                 {
                     var character = target.Character;

                     DOTweenEx.AppendCallbackFix(seq, () => PlayPrefab(character, prefabs["CharacterHit"]));

                     // Icons are created while the sequence is being built, so all of them exist
                     // from EffectStartTime; each is destroyed at its target's turn.
                     var icon = EffectTool.PlayOnce(iconEffect, hud.FrontLayer, false);
                     icon.transform.position = fromTransform.position;
                     icon.transform.localScale = Vector3.one;

                     DOTweenEx.AppendIntervalFix(seq, 1.0f);

                     DOTweenEx.AppendCallbackFix(seq, () =>
                     {
                         EffectTool.Destroy(icon);
                         
                         PlayDamaged(character, msg.Trigger.HitData, prefabs["CharacterBoomHit"]);
                     });

                     DOTweenEx.AppendIntervalFix(seq, 0.5f);
                 }
             });

            // Scheduled independently of the sequence, so this effect can play before later
            // targets are damaged if ShootStartTime comes earlier.
            DelayedCall(timing["ShootStartTime"], () =>
            {
                msg.Targets.ForEach(target =>
                {
                    var character = target.Character;
                    PlayPrefab(character, prefabs["CharacterBoomAfter"]);
                });
            });
        }
        [Handler]
        private void OnHandle(YmirTriggerMessage msg)
        {
            // Plays a start effect on the source, freezes each occupied target slot with ice
            // effects, then plays a hit effect on those characters.
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectStartTime"], () => PlayPrefab(msg.From.Character, prefab["Start"]));

            DelayedCall(timing["FreezeTime"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    if (slot.Character == null)
                    {
                        continue;
                    }

                    var target = slot.Character;
                    // Both ice directors have their timeline object switched off and run at double
                    // speed.
                    var effect = DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_ETC_IceBillboard_Front", target.BillboardTransform);
                    effect.SetActiveTimelineObject(false);
                    effect.SetTimeScale(2.0f);

                    var mask = effect.transform.FindChildByName<Image>("Image_Mask");
                    // The mask image shows the target card's billboard sprite, loaded from its
                    // asset bundle by card name.
                    mask.sprite = AssetBundleManager.LoadCardAsset<Sprite>(target.Card.Name, "billboard");

                    var freeze = DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_ETC_IceSlot", slot.transform);
                    freeze.SetActiveTimelineObject(false);
                    freeze.SetTimeScale(2.0f);
                }
            });
            
            DelayedCall(timing["FrontBoomStartTime"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    // Occupancy is checked again at this later time rather than reused from the
                    // freeze pass.
                    if (slot.Character == null)
                    {
                        continue;
                    }

                    var target = slot.Character;
                    EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_DarkElf_CenterHit", target.BillboardTransform);
                }
            });
        }
        /// <summary>
        /// 헬스톰(Helstrom)
        /// Trigger Id : HellstormTriggerMessage
        /// </summary>
        [Handler]
        void OnHandle(HellstormTriggerMessage msg)
        {
            // Plays the effect prefab at every target slot and later damages the characters in
            // those slots.
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    var effect = DirectorTool.PlayOnce(prefab["Effect"].Prefab, target.transform);
                    // Unit scale is set while the effect is parented to the slot; it is then moved
                    // under Root keeping its world pose, with playback speed from TimeScale.
                    effect.transform.localScale = Vector3.one;
                    effect.transform.SetParent(Root);
                    effect.SetActiveTimelineObject(false);
                    effect.SetTimeScale(timing["TimeScale"]);
                }
            });

            DelayedCall(timing["HitStartTime"], () =>
            {
                // Characters are read from the slots at hit time.
                var characters = GetCharacterFromTargetSlots(msg.Targets);

                foreach (var target in characters)
                {
                    PlayDamaged(target, msg.Trigger.HitData, prefab["Hit"]);
                }
            });
        }
        /// <summary>
        /// Trigger Id : DoctorVoodooJerichoDrummTriggerMessage
        /// </summary>
        [Handler]
        void OnHandle(DoctorVoodooJerichoDrummTriggerMessage msg)
        {
            // Plays a front effect on the source, a warning on every target character at
            // HitStartTime, and the damage reaction only at ShakeStartTime.
            var timing = msg.Trigger.TriggerTiming;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_BaronMordo_Front", msg.From.Character.BillboardTransform);
            });

            DelayedCall(timing["HitStartTime"], () =>
            {
                // Each phase collects the characters from the slots afresh.
                foreach (var target in GetCharacterFromTargetSlots(msg.Targets))
                {
                    EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_GammarayWarning_Start", target.BillboardTransform);
                }
            });
            
            DelayedCall(timing["ShakeStartTime"], () =>
            {
                foreach (var target in GetCharacterFromTargetSlots(msg.Targets))
                {
                    PlayDamaged(target, msg.Trigger.HitData);
                }
            });
        }
        /// <summary>
        /// 노먼(알록달록) (Norman)
        /// Trigger Id : GreenGoblinNormanOsborn
        /// </summary>
        [Handler]
        private void OnHandle(GreenGoblinNormanOsbornTriggerMessage msg)
        {
            // Plays the front effect from the source and damages the center target and the rest.
            // When the bomb motion fires, it plays the back effect on each target and calls
            // DieOnSlot for them.
            var timing = msg.Trigger.TriggerTiming;

            var from = msg.From;
            // Targets[0] is the center. Removing it changes the message's own list, so every later
            // use of msg.Targets covers only the other targets.
            var centerTarget = msg.Targets[0];
            msg.Targets.Remove(centerTarget);

            var onArriveBomb = new Action(() =>
            {
                OnAppliedTriggerSkillEffect();
                // The center gets its back effect at once and the others 0.4 s later. Each
                // DieOnSlot call comes 10 s after its director's callback.
                DOVirtualEx.DelayedCallFix(0.4f, () => {
                    msg.Targets.ForEach(target => DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_NormanOsborn_Back", target.BillboardTransform, director => DOVirtualEx.DelayedCallFix(10f, () => DieOnSlot(target))));
                });
                DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_NormanOsborn_Back", centerTarget.BillboardTransform, director => DOVirtualEx.DelayedCallFix(10f, () => DieOnSlot(centerTarget)));
            });

            DelayedCall(timing["EffectStartTime"], () =>
            {
                var effect = DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_NormanOsborn_Front", from.Character.CharacterCenterTransform,
                    null, () => 
                    {
                        PlayDamaged(centerTarget.Character, msg.Trigger.HitData);
                        msg.Targets.ForEach(target => PlayDamaged(target.Character, msg.Trigger.HitData));
                    });

                // onArriveBomb is attached to the front effect through AddMotion.
                DirectorTool.AddMotion(onArriveBomb, effect);
            });
        }
        /// <summary>
        /// Trigger Id : BlackBoltTriggerMessage
        /// </summary>
        [Handler]
        void OnHandle(BlackBoltTriggerMessage msg)
        {
            // Plays a start effect on the source character and an attack effect under the source
            // slot, which is then moved to Root. Later it damages every target character with a
            // generic hit effect.
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(msg.From.Character, prefab["Start"]);

                var attackBlack = EffectTool.PlayOnce(prefab["Attack"].Prefab, msg.From.transform);
                attackBlack.transform.localScale = Vector3.one;
                attackBlack.transform.SetParent(Root);
            });

            DelayedCall(timing["HitStartTime"], () =>
            {
                var characters = GetCharacterFromTargetSlots(msg.Targets);
                foreach (var target in characters)
                {
                    PlayDamaged(target, msg.Trigger.HitData);
                    EffectTool.PlayOnce("Prefabs/FX/Eff_Hit", target.BillboardTransform);
                }
            });
        }
        /// <summary>
        /// 우마르(Umar)
        /// Trigger Id : UmarTriggerMessage
        /// </summary>
        [Handler]
        void OnHandle(UmarTriggerMessage msg)
        {
            // Plays a start effect at the source pivot, then a hit effect at each target's pivot,
            // then damage with TargetBoom.
            var fromCharacter = msg.From.Character;
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefabAt(msg.From, prefab["Start"], prefab["Pivot"]);
            });

            // Shuffles msg.Targets in place before either loop runs, so both loops visit the
            // targets in the same random order.
            msg.Targets.Shuffle();

            DelayedCall(timing["HitEffectStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    PlayPrefabAt(target.transform, prefab["HitPivot"], prefab["TargetPivot"], x => { });
                }
            });

            DelayedCall(timing["HitStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    PlayDamaged(target.Character, msg.Trigger.HitData, prefab["TargetBoom"]);
                }
            });
        }
    }
}
