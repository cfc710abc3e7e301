/*
 * Turns duel trigger messages into timed visual presentations; each method marked as a Melvezo
 * handler receives one message type and stages its effects. Most handlers read three string-keyed
 * tables from the message's trigger (timings, prefabs and easings) and schedule closures through
 * DelayedCall, so every step's start comes from data rather than code. Effects are spawned through
 * PlayPrefab, EffectTool, DirectorTool or the effect pool and then animated with DOTween tweens
 * and sequences. Some steps are not timed at all: they are registered with DynamicHandler, and
 * Playable Director timeline events drive them later. The closures capture locals such as
 * materials, images and helper lists, so those values are shared between steps that run at
 * different times.
 */
using System.Collections.Generic;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule : TriggerShotModuleBase
    {
        /// <summary>
        /// 스파이더맨 스킬[SpiderManWebShootSkill]을 처리합니다.
        /// </summary>
        /// <param name="msg">메시지 데이터</param>
        [Melvezo.Handler]
        void OnHandle(SpiderManWebShootTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;
            var character = msg.From.Character;
            var prefab = msg.Trigger.TriggerPrefab;

            // With no target transform in the message, the opponent hand pivot under Root is used.
            // The message itself is updated, so both delayed closures below read the same
            // transform.
            if (msg.TargetTransform == null)
            {
                msg.TargetTransform = Root.FindChildByName("OpponentPlayerHandPivot");
            }

            // The web line comes from the effect pool under Root, and its WebLineController does
            // the drawing; it is initialized before either fire call, because both fire calls only
            // run later.
            var effect = EffectPrefabPool.Spawn(prefab["WebLine"].Prefab, Root);
            var effectPresentor = effect.GetComponent<WebLineController>();
            var pivotPosition = GetPivotPositionAt(character, prefab["Pivot"]);

            effectPresentor.Initialize(pivotPosition, msg.From);

            // The target position is read inside the closure, when the call fires rather than now,
            // so the head aims wherever the target is at ShootStartTime.
            DelayedCall(timing["ShootStartTime"], () =>
            {
                effectPresentor.FireHead
                (
                    msg.TargetTransform.position,
                    timing["ShootDuration"],
                    easing["ShootEasing"]
                );
            });

            // The tail is scheduled on its own; its start relative to the head depends only on
            // TailShootStartTime and ShootStartTime in the data.
            DelayedCall(timing["TailShootStartTime"], () =>
            {
                effectPresentor.FireTail
                (
                    msg.TargetTransform.position,
                    timing["TailShootDuration"],
                    easing["TailShootEasing"]
                );
            });
        }

        /// <summary>
        /// 스파이더맨 카드 묶음[SpiderManBindCard]을 처리합니다.
        /// </summary>
        /// <param name="msg">메시지 데이터</param>
        [Melvezo.Handler]
        void OnHandle(SpiderManBindCardTriggerMessage msg)
        {           
            var prefab = msg.Trigger.TriggerPrefab;
            // The bind effect is set up on the card transform, but its timeline is not played
            // here; the helper is kept so that a later condition can play it.
            var helper = ZenviRen.CommonTools.DirectorTool.PlayOnce
            (
                prefab["Bind"].Prefab, 
                msg.CardTransform, 
                null, 
                null,
                true
            );

            // Playable Director의 이벤트로 카드 움직임을 제어할 수 있게 함.
            var action = new System.Action(() => 
            {
                helper.Play();
            });

            // Whatever is registered for this source and target card pair is removed first, then
            // the new action is registered under the same IDs.
            DynamicHandler.RemoveUiCondition(msg.SourceCardID, msg.TargetCardID);
            DynamicHandler.SetUiCondition(msg.SourceCardID, msg.TargetCardID, action);
        }

        /// <summary>
        /// Stages a drone on the source slot, resources flying to the owner's board, and a box
        /// drop, speedline and recruit effects on the target slots, each at its own timing key.
        /// </summary>
        [Melvezo.Handler]
        void OnHandle(TacticalRetrievalTriggerMessage_Remake msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefabs = msg.Trigger.TriggerPrefab;
            var easing = msg.Trigger.TriggerEasing;

            // Drone and GetResource are local functions declared just below; C# lets them be
            // called before their declaration.
            DelayedCall(timing["DroneStartTime"], () => Drone());
            DelayedCall(timing["GetResourceStartTime"], () => GetResource());

            // The drone appears on the source slot.
            void Drone()
            {
                PlayPrefab(msg.From, prefabs["Drone"]);
            }

            // The resources fly from the source slot to its owner's board.
            void GetResource()
            {
                // The player number comes from the resource-count object itself, and the flight
                // starts at the source slot's world position.
                FireResourceToBoard(msg.SetPlayerResourceCount, msg.SetPlayerResourceCount.PlayerNo, msg.From.transform.position);
            }

            // Collects the director helper of each box, speedline and recruit effect as the
            // closures spawn them.
            List<PlayableDirectorHelper> helperList = new List<PlayableDirectorHelper>();
            // Applied to each recruit effect's local position after it is reparented: 0.3 left and
            // 1 down.
            var offset = new Vector3(-0.3f, -1, 0);

            // The targets are shuffled once, in place, before any closure runs. Targets[0] is
            // therefore a random slot, and it is the same slot for both the box drop and the
            // speedline. Both closures need at least one target.
            msg.Targets.Shuffle();

            DelayedCall(timing["BoxDropStartTime"], () =>
            {
                // ┌┐  ▲
                // ││  │
                // └┘ 50cm

                var slot = msg.Targets[0];
                var boxEffect = EffectTool.PlayOnce(prefabs["BoxDrop"].Prefab, slot.transform.position + (Vector3.up * 0.5f), Quaternion.identity, true);
                // The box is reparented to Root after spawning, so the shake and move that follow
                // are not tied to the slot's transform.
                boxEffect.transform.SetParent(this.Root);
                helperList.Add(boxEffect.GetComponent<PlayableDirectorHelper>());

                var shake = timing["BoxDropShakeDuration"];
                // Here 90 is the vibrato argument, and the strength is one unit on each axis.
                boxEffect.transform.DOShakePosition(shake, Vector3.one, 90);

                var drop = timing["BoxDropDuration"];
                // SetDelay(shake) holds the drop until the shake ends. For example, with a shake
                // of 0.4 and a drop of 0.3, the box lands 0.7 after this closure runs. The drop
                // uses the easing stored under BoxDropShakeEasing.
                boxEffect.transform.DOMove(slot.transform.position, drop)
                    .SetEase(easing["BoxDropShakeEasing"])
                    .SetDelay(shake);
            });

            DelayedCall(timing["SpeedlineStartTime"], () =>
            {
                var slot = msg.Targets[0];
                var speedlineEffect = EffectTool.PlayOnce(prefabs["Speedline"].Prefab, slot.transform, true);
                // Zeroing the local position while still parented to the slot puts the speedline
                // on the slot's origin. Reparenting to Root then keeps that world position, and
                // the scale is reset afterwards.
                speedlineEffect.transform.localPosition = Vector3.zero;
                speedlineEffect.transform.SetParent(this.Root);
                speedlineEffect.transform.localScale = Vector3.one;
                helperList.Add(speedlineEffect.GetComponent<PlayableDirectorHelper>());
            });

            DelayedCall(timing["BoxOpenStartTime"], () =>
            {
                // Every target gets a recruit effect, not just the shuffled first slot.
                foreach(var slot in msg.Targets)
                {
                    var recruitEffect = EffectTool.PlayOnce(prefabs["Recruit"].Prefab, slot.transform, true);
                    recruitEffect.transform.SetParent(this.Root);
                    // Each recruit effect keeps its slot's position after it is reparented to Root,
                    // moved by the same offset.
                    recruitEffect.transform.localPosition += offset;
                    helperList.Add(recruitEffect.GetComponent<PlayableDirectorHelper>());
                }
            });
        }

        /// <summary>
        /// 헐크 공격[HulkMeleeAttackSkill] 시간연출 메시지를 처리합니다.
        /// </summary>
        /// <param name="msg">메시지 데이터</param>
        [Melvezo.Handler]
        void OnHandle(HulkMeleeAttackStartTriggerMessage msg)
        {
            var character = msg.From.Character;
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            
            DelayedCall(timing["EffectStartTime"], () =>
            {
                EffectTool.PlayOnce(prefab["Start"].Prefab, character.BillboardTransform, true);
                // The shake vibrato is stored as a float in the timing table and truncated to int;
                // the trailing 90 is the randomness.
                character.FigureTransform.DOShakePosition(
                    timing["ShakeDuration"],
                    timing["ShakeStrength"],
                    (int)timing["ShakeVibrato"], 90);
            });

            DelayedCall(timing["SpeedlineStartTime"], () =>
            {
                // Only the first target is used to aim the speedline.
                var slot = msg.Targets[0];
                var effect = EffectTool.PlayOnce(prefab["Speedline"].Prefab, character.transform, true);
                var toPosition = slot.transform.position;
                var fromPosition = msg.From.transform.position;

                var rotationHelper = effect.GetComponent<EffectRotationHelper>();
                // The speedline is turned from the source toward the slot only when the effect
                // carries an EffectRotationHelper; otherwise it keeps the prefab's orientation.
                if (rotationHelper != null)
                {
                    rotationHelper.Process(fromPosition, toPosition);
                }
            });
        }

        /// <summary>
        /// 헐크 공격[HulkMeleeAttackSkill] 히트연출 메시지를 처리합니다.
        /// </summary>
        /// <param name="msg">메시지 데이터</param>
        [Melvezo.Handler]
        void OnHandle(HulkMeleeAttackOnHitTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var slot = msg.Target;
            var fromPosition = msg.From.transform.position;
            var toPosition = slot.transform.position;
            // The sign of the z difference picks the variant. For example, from z 2 to z 5 gives
            // deltaZ 3, so AttackC is used; a negative difference uses AttackB, and equal z uses
            // the plain Attack.
            var deltaZ = toPosition.z - fromPosition.z;

            TriggerPrefab attackTriggerAlias;
            if (deltaZ > 0)
            {
                attackTriggerAlias = prefab["AttackC"];
            }
            else if (deltaZ < 0)
            {
                attackTriggerAlias = prefab["AttackB"];
            }
            else
            {
                attackTriggerAlias = prefab["Attack"];
            }

            var attackEffect = PlayPrefab(msg.From, attackTriggerAlias);
            var rotationHelper = attackEffect.GetComponent<EffectRotationHelper>();
            if (rotationHelper != null)
            {
                // The callback maps the angle given by Process: above 160 returns 0, and anything
                // else returns 180. So 170 gives 0, and exactly 160 gives 180.
                rotationHelper.Process(fromPosition, toPosition, (angle) => 
                {
                    return angle > 160 ? 0 : 180;
                });
            }

            // The hit effect and damage are played at once, with no timing table, right after the
            // attack effect.
            PlayPrefab(slot, prefab["Hit"]);
            PlayDamaged(slot.Character, msg.Trigger.HitData);
        }

        /// <summary>
        /// 어벤져스 총사령관[CalamitousPortalSkill]의 슬롯 소멸 메시지를 처리합니다.
        /// </summary>
        /// <param name="msg">메시지 데이터</param>
        [Melvezo.Handler]
        void OnHandle(CalamitousPortalDisappearTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefabs = msg.Trigger.TriggerPrefab;
            // The material is loaded once and shared. No copy is made, so every target figure
            // below is assigned this same Material and its _Slide value.
            var material = BundleResources.Load<Material>("Materials/Ch_slot_OpponentLeader_Spawn");

            DelayedCall(timing["EffectStartTime"], () => 
            {
                foreach (var slot in msg.Targets)
                {
                    PlayPrefab(slot, prefabs["Slot"]);
                    PlayPrefab(slot, prefabs["SlotFront"]);
                }
            });

            DelayedCall(timing["Disappear"], () =>
            {
                foreach(var slot in msg.Targets)
                {
                    // Empty slots are skipped; a slot without a character gets only the slot
                    // effects above.
                    var character = slot.Character;

                    if (slot.Character != null)
                    {
                        var figureImage = slot.Character.FigureImageTransform.GetComponent<Image>();
                        figureImage.material = material;
                        // _Slide starts at 1.1 and tweens to -0.1 over ScaleDownDuration. The
                        // scale to zero and the drop to y -0.35 use the same duration, so all
                        // three finish together.
                        figureImage.material.SetFloat("_Slide", 1.1f);
                        figureImage.material.DOFloat(-0.1f, "_Slide", timing["ScaleDownDuration"]);

                        PlayPrefab(slot, prefabs["Particle"]);
                        // The idle animation is stopped here and not restarted; the appear handler
                        // restarts it at the end of its sequence.
                        character.Figure.StopIdleAnimation();
                        character.FigureTransform.DOScale(Vector3.zero, timing["ScaleDownDuration"]);
                        character.FigureTransform.DOMoveY(-0.35f, timing["ScaleDownDuration"]);
                    }                    
                }                    
            });
        }

        /// <summary>
        /// 어벤져스 총사령관[CalamitousPortalSkill]의 슬롯 등장 메시지를 처리합니다.
        /// </summary>
        /// <param name="msg">메시지 데이터</param>
        [Melvezo.Handler]
        void OnHandle(CalamitousPortalAppearEachTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefabs = msg.Trigger.TriggerPrefab;
            var character = msg.Target.Character;

            // An empty target slot gets no presentation at all, not even slot effects.
            if (character == null)
                return;

            // A new Material is built from the loaded one, so this figure's _Slide tween affects
            // only this figure. It starts at -0.1, the value the disappear handler ends on.
            var shader = new Material(BundleResources.Load<Material>("Materials/Ch_slot_OpponentLeader_Spawn"));
            shader.SetFloat("_Slide", -0.1f);

            var img = character.FigureImageTransform.GetComponent<Image>();
            // A copy of the figure's current material is kept so it can be put back once the rise
            // finishes.
            var defaultMaterial = new Material(img.material);

            img.material = shader;
            
            // The original scale is recorded before the figure is collapsed to zero scale and
            // local y -0.35, the state the disappear handler leaves behind.
            var originScale = character.FigureTransform.localScale;
            character.FigureTransform.localScale = Vector3.zero;
            character.FigureTransform.localPosition = character.FigureTransform.localPosition.OverrideY(-0.35f);

            character.Figure.StopIdleAnimation();
            PlayPrefab(msg.Target, prefabs["Slot"]);
            PlayPrefab(msg.Target, prefabs["SlotFront"]);

            DelayedCall(timing["EachRecruitStartTime"], () =>
            {
                // The reverse of the disappear handler: _Slide goes from -0.1 to 1.1 over
                // ScaleUpDuration.
                img.material.DOFloat(1.1f, "_Slide", timing["ScaleUpDuration"]);

                PlayPrefab(msg.Target, prefabs["ParticleUp"]);
                PlayPrefab(msg.Target, prefabs["Up"]);

                var sequence = DOTween.Sequence();
                var scale = character.FigureTransform.DOScale(originScale, timing["ScaleUpDuration"]);
                var move = character.FigureTransform.GetComponent<RectTransform>().DOAnchoredMove(new Vector3(0, 0.15f, 0), timing["ScaleUpDuration"]);

                // Join makes the move run alongside the scale, both over ScaleUpDuration. The
                // callback appended after them runs only once both have finished, and then
                // restores the saved material and restarts idle.
                sequence.Append(scale);
                sequence.Join(move);
                sequence.AppendCallbackFix(() => 
                {
                    img.material = defaultMaterial;
                    character.Figure.StartIdleAnimation();
                });
            });
        }

        /// <summary>
        /// 팔랑스 바이러스[PhalanxVirusSkill] 히트연출 메시지를 처리합니다.
        /// </summary>
        /// <param name="msg">메시지 데이터</param>
        [Melvezo.Handler]
        void OnHandle(PhalanxVirusTriggerMessage_Remake msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            // Start effects and damage use separate timing keys over the same target list, so
            // every target is marked first and then damaged.
            DelayedCall(timing["EffectStartTime"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    PlayPrefab(slot, prefab["Start"]);
                }
            });

            DelayedCall(timing["DamageStartTime"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    PlayDamaged(slot.Character, msg.Trigger.HitData);
                }
            });
        }

        /// <summary>
        /// 헐크[BruceBavnnerTransformSkill]의 변신 메시지를 처리합니다.
        /// </summary>
        /// <param name="msg">메시지 데이터</param>
        [Melvezo.Handler]
        void OnHandle(BruceBannerTransformTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var fromCharacter = msg.From.Character;

            DelayedCall(timing["GetResourceStartTime"], () => {
                var board = GetBattlefieldBoard(msg.From.PlayerNo);

                // A screen projectile between the owning player's board resource icon and the
                // character's center.
                FireScreenProjectile(
                    board.ResourcesIcon.position,
                    fromCharacter.CharacterCenterTransform.position); 
            });

            DelayedCall(timing["EffectStartTime"], () => 
            {
                // 그로기 연출 제거한 후에 변신 연출
                var groggyEffect = fromCharacter.transform.FindChildByName("Fx_Duel_Groggy_TypeA(Clone)");
                // The groggy effect is found by its exact instance name under the character and
                // destroyed only if present, before the transform effect plays.
                if (groggyEffect != null)
                {
                    DirectorTool.Destroy(groggyEffect.gameObject);
                }

                var effect = PlayPrefab(fromCharacter, prefab["Start"]);
                var image = fromCharacter.FigureImageTransform.GetComponent<Image>();
                var glow = fromCharacter.BillboardTransform.FindChildByName<Image>("Glow");

                // The start effect must contain children named OriginImageSet and TargetImageSet.
                // They receive the billboard sprites for the origin and target card names.
                var originImageContainer = effect.FindChildByName("OriginImageSet").GetComponent<MainTextureTargetContainer>();
                var targetImageContainer = effect.FindChildByName("TargetImageSet").GetComponent<MainTextureTargetContainer>();

                var originSprite = AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>(msg.OriginName, "billboard");
                originImageContainer.Apply(originSprite);

                var targetSprite = AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>(msg.TargetName, "billboard");
                targetImageContainer.Apply(targetSprite);

                var helper = effect.GetComponent<PlayableDirectorHelper>();
                // Timeline events call these ActionPool entries by name. ImageOff does nothing,
                // while ImageOn swaps the figure and glow sprites to the target sprite, so the
                // visible change happens when the timeline raises that event rather than at a
                // timing key.
                helper.ActionPool["ImageOff"] = (duration) => 
                {
                    // no-op
                };

                helper.ActionPool["ImageOn"] = (duration) => 
                {
                    image.sprite = targetSprite;
                    glow.sprite = targetSprite;
                };
            });

            DelayedCall(timing["FirstShakeStartTime"], () =>
            {
                // The first and second shakes have their own start, duration, strength and vibrato
                // keys; 90 is the randomness in both.
                fromCharacter.FigureImageTransform.DOShakePosition(
                    timing["FirstShakeDuration"],
                    timing["FirstShakeStrength"],
                    (int)timing["FirstShakeVibrato"], 90);
            });

            DelayedCall(timing["ShakeStartTime"], () =>
            {
                fromCharacter.FigureImageTransform.DOShakePosition(
                    timing["ShakeDuration"],
                    timing["ShakeStrength"],
                    (int)timing["ShakeVibrato"], 90);
            });
        }

        /// <summary>
        /// 수르트의 왕[SurturLeaderSkill]의 전송 메시지를 처리합니다.
        /// </summary>
        /// <param name="msg">메시지 데이터</param>
        [Melvezo.Handler]
        void OnHandle(SurturLeaderSkillMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectStartTime"], () => 
            {
                foreach(var slot in msg.Targets)
                {
                    // Each flame is spawned under its slot, reset to unit scale, and then moved
                    // under Root. Its timeline object is switched off, and the TimeScale value is
                    // passed to the director.
                    var effect = DirectorTool.PlayOnce
                    (
                        prefab["FlameEffect"].Prefab, 
                        slot.transform
                    );
                    effect.transform.localScale = Vector3.one;
                    effect.transform.SetParent(this.Root);
                    effect.SetActiveTimelineObject(false);
                    effect.SetTimeScale(timing["TimeScale"]);
                }
            });

            DelayedCall(timing["HitStartTime"], () => 
            {
                // Damage goes to the characters resolved from HitTarget, which is a separate list
                // from the Targets that received flames; each one is damaged with the Hit prefab.
                foreach (var target in GetCharacterFromTargetSlots(msg.HitTarget))
                {
                    PlayDamaged(target, msg.Trigger.HitData, prefab["Hit"]);
                }
            });
        }

        /// <summary>
        /// 겨울 병사[WinterSoldierBoomSkill]의 폭발 메시지를 처리합니다.
        /// </summary>
        /// <param name="msg">메시지 데이터</param>
        [Melvezo.Handler]
        void OnHandle(WinterSoldierBoomTriggerMessage_Remake msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectStartTime"], () => 
            {
                foreach(var targetSlot in msg.Targets)
                {
                    var character = targetSlot.Character;

                    // Slots without a character get no explosion.
                    if (character == null)
                    {
                        continue;
                    }

                    var prefab1 = prefab["GP"].Prefab;
                    var prefab2 = prefab["Behind"].Prefab;
                    var prefab3 = prefab["Front"].Prefab;
                    var prefab4 = prefab["Flash"].Prefab;

                    // One pooled package under Root carries all four effect layers, so moving,
                    // rotating and scaling it moves them all.
                    var effectPackage = EffectPrefabPool.Spawn(prefab1, Root);
                    var distance = (effectPackage.transform.position - character.transform.position).magnitude;
                    // Farther targets start later. For example, with MushroomEffectDuration 1.0
                    // and a distance of 16, the delay is 1.0 × 16 / 32 = 0.5.
                    var delay = timing["MushroomEffectDuration"] * distance / 32f;

                    DirectorTool.PlayOnce
                    (
                        prefab1,
                        effectPackage.transform,
                        (effect) => 
                        {
                            // Each layer is placed 0.25 up and tilted 16 degrees about x relative
                            // to the package, so all four layers share one frame.
                            var bindPoint = effect.transform;
                            bindPoint.localPosition = new Vector3(0, 0.25f, 0);
                            bindPoint.localRotation = Quaternion.Euler(16, 0, 0);
                        }
                    );

                    DirectorTool.PlayOnce
                    (
                        prefab2,
                        effectPackage.transform,
                        (effect) => 
                        {
                            var bindPoint = effect.transform;
                            bindPoint.localPosition = new Vector3(0, 0.25f, 0);
                            bindPoint.localRotation = Quaternion.Euler(16, 0, 0);
                        }
                    );

                    var dest = character.transform.position;
                    // The move and the rotation share the same delay, duration and OutCubic ease.
                    // The rotation target is the package's current Euler angles minus 360 on y.
                    effectPackage.transform.DOMove(dest, timing["MushroomEffectDuration"]).SetDelay(delay).SetEase(Ease.OutCubic);
                    effectPackage.transform.DORotate(effectPackage.transform.eulerAngles - new Vector3(0, 360f, 0), timing["MushroomEffectDuration"]).SetDelay(delay).SetEase(Ease.OutCubic);
                    // After arrival, the package scales to 1.25 and back, 0.3 each way.
                    effectPackage.transform.DOScale(1.25f, 0.3f).SetLoops(2, LoopType.Yoyo).SetDelay(delay + timing["MushroomEffectDuration"]);

                    // The boom waits for the travel plus ScaleAnimationDuration. For example, 0.5
                    // + 1.0 + 0.6 gives 2.1 after the EffectStartTime call.
                    var boomDelay = delay + timing["MushroomEffectDuration"] + timing["ScaleAnimationDuration"];
                    DelayedCall(boomDelay, () => {

                        DirectorTool.PlayOnce
                        (
                            prefab3,
                            effectPackage.transform,
                            (effect) => 
                            {
                                var bindPoint = effect.transform;
                                bindPoint.localPosition = new Vector3(0, 0.25f, 0);
                                bindPoint.localRotation = Quaternion.Euler(16, 0, 0);
                            }
                        );

                        DirectorTool.PlayOnce
                        (
                            prefab4,
                            effectPackage.transform,
                            (effect) => 
                            {
                                var bindPoint = effect.transform;
                                bindPoint.localPosition = new Vector3(0, 0.25f, 0);
                                bindPoint.localRotation = Quaternion.Euler(16, 0, 0);
                            }
                        );
                    });
                }     
            });
        }

        /// <summary>
        /// 요밀[YmirLeaderSkill]의 냉동 메시지를 처리합니다.
        /// </summary>
        /// <param name="msg">메시지 데이터</param>
        [Melvezo.Handler]
        void OnHandle(YmirLeaderSkillMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["YmirLeaderSkillEffectStartTime"], () => 
            {
                foreach(var slot in msg.Targets)
                {
                    PlayPrefab(slot, prefab["YmirLeaderSkillEffect"]);
                }
            });

            DelayedCall(timing["FreezeStartTime"], () => 
            {
                foreach(var slot in msg.Targets)
                {
                    var character = slot.Character;
                    // Empty slots receive the skill effect but no ice billboard or condition.
                    if (character == null)
                        continue;

                    var card = character.Card;
                    var effect = PlayPrefab(slot, prefab["IceBillboard"]);

                    var textureSetter = effect.GetComponent<MainTextureTargetContainer>();
                    // The ice billboard shows the frozen card's own billboard sprite.
                    textureSetter.Apply(AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>(card.Name, "billboard"));

                    // The ice timeline does not play on a timer. It plays only when DynamicHandler
                    // invokes this action for the condition ID and the card's ID, and only if the
                    // effect has a PlayableDirectorHelper.
                    DynamicHandler.SetCharacterCondition(
                        msg.ConditionID, 
                        card.CardId,
                        () => {

                        var helper = effect.GetComponent<PlayableDirectorHelper>();
                        if (helper != null)
                        {
                            helper.Play();
                        }
                    });
                }
            });
        }

        /// <summary>
        /// 비전[VisionMoveSkill]의 일회성 이동 메시지를 처리합니다.
        /// </summary>
        /// <param name="msg">메시지 데이터</param>
        [Melvezo.Handler]
        void OnHandle(VisionMoveTriggerMessage msg)
        {
            // With no character in the middle slot, nothing is scheduled and the figure's material
            // is left untouched.
            if (msg.InterSlot == null || msg.InterSlot.Character == null)
            {
                return; // 중간자리가 비어있다면 연출 없음
            }

            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            var fromCharacter = msg.From.Character;
            var fromImage = fromCharacter.FigureImageTransform.GetComponent<Image>();

            // The figure's material is saved and cleared; it is put back only when the fade back
            // to full opacity completes.
            var material = fromImage.material;
            fromImage.material = null;

            DelayedCall(timing["ScanStartTime"], () =>
            {
                // The middle slot's scan shows the middle character's sprite, and the target
                // slot's scan shows the moving character's sprite.
                var interSlotEffect = PlayPrefab(msg.InterSlot, prefab["TargetScan"]);
                var applier1 = interSlotEffect.GetComponent<MainTextureTargetContainer>();
                if (applier1 != null)
                {
                    applier1.Apply(AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>(msg.InterSlot.Character.Card.Name, "billboard"));
                }

                var targetSlotEffect = PlayPrefab(msg.TargetSlot, prefab["TargetScan"]);
                var applier2 = targetSlotEffect.GetComponent<MainTextureTargetContainer>();
                if (applier2 != null)
                {
                    applier2.Apply(AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>(fromCharacter.Card.Name, "billboard"));
                }
            });

            DelayedCall(timing["ToZeroStartTime"], () =>
            {
                // The fade out and fade in are scheduled independently, both linear, at
                // ToZeroStartTime and ToOneStartTime.
                fromImage.DOFade(0, timing["ToZeroDuration"]).SetEase(Ease.Linear);
            });

            DelayedCall(timing["ToOneStartTime"], () =>
            {
                fromImage.DOFade(1, timing["ToOneDuration"]).SetEase(Ease.Linear).OnComplete(() =>
                {
                    fromImage.material = material;
                });
            });
        }

        /// <summary>
        /// 포탈 현시[ShowPortalSkill]의 메시지를 처리합니다.
        /// </summary>
        /// <param name="msg">메시지 데이터</param>
        [Melvezo.Handler]
        void OnHandle(ShowPortalTriggerMessage msg)
        {
            var prefabs = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var sequence = DOTween.Sequence();
            // The opening interval delays every callback appended after it. All portal callbacks
            // therefore run back to back once ConditionPresentationDuration plus
            // PortalDisappearStartTime has passed.
            sequence.AppendIntervalFix(msg.ConditionPresentationDuration + timing["PortalDisappearStartTime"]);

            foreach (var slot in msg.Targets)
            {
                var eff = PlayPrefab(slot, prefabs["SlotBack"]);
                // Moving the effect to first sibling places it before the slot's other children in
                // the hierarchy.
                eff.transform.SetAsFirstSibling();

                // Each callback captures its own effect from this iteration, so every slot's
                // portal is played.
                sequence.AppendCallbackFix(() => 
                {
                    var helper = eff.GetComponent<PlayableDirectorHelper>();

                    if (helper != null)
                    {
                        helper.SetActiveTimelineObject(false);
                        helper.Play();
                    }
                });
            }
        }

        /// <summary>
        /// 도르마무[DormammuSkill]의 행동 봉인 메시지를 처리합니다.
        /// </summary>
        /// <param name="msg">메시지 데이터</param>
        [Melvezo.Handler]
        void OnHandle(DormammuSilenceTargetsTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;

            DelayedCall(timing["EffectStartTime"], () => 
            {
                PlayPrefab(msg.From, prefab["Start"]);
            });

            DelayedCall(timing["SlotEffectStartTime"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    PlayPrefab(slot, prefab["Slot"]);
                }
            });

            DelayedCall(timing["PortalAppearStartTime"], () => 
            {
                var sequence = DOTween.Sequence();
                // The sequence starts at PortalAppearStartTime, so it waits only the difference.
                // For example, appear 1.0 and disappear 2.5 gives a wait of 1.5, and the callbacks
                // fire at 2.5.
                sequence.AppendIntervalFix(timing["PortalDisappearStartTime"] - timing["PortalAppearStartTime"]);

                foreach (var slot in msg.Targets)
                {
                    var eff = PlayPrefab(slot, prefab["SlotBack"]);
                    eff.transform.SetAsFirstSibling();

                    sequence.AppendCallbackFix(() => 
                    {
                        var helper = eff.GetComponent<PlayableDirectorHelper>();

                        if (helper != null)
                        {
                            helper.SetActiveTimelineObject(false);
                            helper.Play();
                        }
                    });
                }
            });
        }

        /// <summary>
        /// 도르마무[DormammuSkill]의 불의 세례 메시지를 처리합니다.
        /// </summary>
        /// <param name="msg">메시지 데이터</param>
        [Melvezo.Handler]
        void OnHandle(FlamesOfTheFaltineTriggerMessage_Remake msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectStartTime"], () => 
            {
                foreach(var slot in msg.Targets)
                {
                    PlayPrefab(slot, prefab["Slot"]);
                }
            });

            // Damage is applied to every target's character at HitStartTime, after the slot
            // effects' own start.
            DelayedCall(timing["HitStartTime"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    PlayDamaged(slot.Character, msg.Trigger.HitData);
                }
            });
        }

        /// <summary>
        /// 블랙 위도우[ShadowStrikeSkill]이 유혹자 카드의 행동 메시지를 처리합니다.
        /// </summary>
        /// <param name="msg">메시지 데이터</param>
        [Melvezo.Handler]
        void OnHandle(ShadowStrikeTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectStartTime"], () => 
            {
                EffectTool.PlayOnce(prefab["Start"].Prefab, msg.CardHolder.transform, true);
            });

            DelayedCall(timing["ColorFadeStartTime"], () =>
            {
                var hexCode = "#262121";

                // An FF alpha is appended to the hex code before parsing. If parsing fails, the
                // images and texts keep their colors, but the background mask below still plays.
                if (ColorUtility.TryParseHtmlString(hexCode + "FF", out var html))
                {
                    // Every Image and Text anywhere under the card holder tweens to the same color
                    // over ColorFadeDuration.
                    var images = msg.CardHolder.GetComponentsInChildren<Image>();
                    foreach(var i in images)
                    {
                        i.DOColor(html, timing["ColorFadeDuration"]);
                    }

                    var texts = msg.CardHolder.GetComponentsInChildren<Text>();
                    foreach(var i in texts)
                    {
                        i.DOColor(html, timing["ColorFadeDuration"]);
                    }
                }

                var lightEffectGroup = msg.CardHolder.transform.FindChildByName("LightEffectGroup");
                var bgEffect = ZenviRen.CommonTools.EffectTool.PlayOnce(prefab["BGMask"].Prefab, lightEffectGroup, true);
                var bg = bgEffect.GetComponent<Image>();
                // The near-instant fade sets the mask fully transparent first. On completion it
                // fades to alpha 214/255, about 0.84, over ColorFadeDuration.
                bg.DOFade(0, 0.001f).OnComplete(() => 
                {
                    bg.DOFade(214 / 255f, timing["ColorFadeDuration"]);
                });
            });

            DelayedCall(timing["CardAttackStartTime"], () => 
            {
                EffectTool.PlayOnce(prefab["Attack"].Prefab, msg.CardHolder.transform, true);
            });

            DelayedCall(timing["ShakeStartTime"], () => 
            {
                var sequence = DOTween.Sequence();
                var rect = msg.CardHolder.GetComponent<RectTransform>();

                // A card holder without a RectTransform gets no shake.
                if (rect == null)
                {
                    return;
                }

                // ShakeTimes is truncated to int, so 2.9 gives two rounds. Each round is a shake
                // followed by ShakeInterval, including the last.
                for (int i = 0; i < (int)timing["ShakeTimes"]; ++i)
                {
                    sequence.Append(rect.DOShakeAnchorPos(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"], 90));
                    sequence.AppendIntervalFix(timing["ShakeInterval"]);
                }
            });

            DelayedCall(timing["DestroyStartTime"], () => 
            {
                var effect = DirectorTool.PlayOnce(prefab["Destroy"].Prefab, FrontLayerCanvas.transform);
                // The destroy effect is placed on the front layer canvas with a RectTransform
                // ensured, at anchored (0, 91) and triple scale.
                var rect = effect.GetOrAddComponent<RectTransform>();
                rect.anchoredPosition = new Vector2(0, 91);
                rect.localScale = Vector3.one * 3;
            });
        }

        /// <summary>
        /// 블랙 위도우[ShadowStrikeSkill]이 대장 대상의 행동 메시지를 처리합니다.
        /// </summary>
        /// <param name="msg">메시지 데이터</param>
        [Melvezo.Handler]
        void OnHandle(ShadowStrikeLeaderTriggerMessage msg)
        {
            // With no leader targets, the handler returns before reading any trigger data.
            if (msg.LeaderTargets.Count == 0) 
            {
                return;
            }

            var prefab = msg.Trigger.TriggerPrefab;
            foreach (var t in msg.LeaderTargets)
            {
                var effect = PlayPrefab(t, prefab["LeaderAttack"]);

                var sortingGroup = effect.GetOrAddComponent<SortingGroup>();
                // The SortingGroup's order is 10 when the message comes from my player and 0
                // otherwise.
                sortingGroup.sortingOrder = msg.IsFromMyPlayer ? 10 : 0;

                t.PlayDamaged(string.Empty, false, false);
            }
        }
    }
}
