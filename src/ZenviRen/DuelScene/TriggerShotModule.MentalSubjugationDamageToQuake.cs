/*
 * Turns trigger messages into staged duel effects. Each handler reads the trigger's timing, prefab
 * and sometimes easing tables, keyed by name, from msg.Trigger. It then schedules closures with
 * DelayedCall that play prefabs on slots, tween figure images or apply damage. The closures
 * capture msg, so they read its targets when they fire, not when they are scheduled. A few
 * handlers instead register deferred reactions through DynamicHandler, or start a coroutine that
 * counts usage messages before removing an effect. Any timing or prefab key missing from a
 * trigger's tables makes the Dictionary indexer throw KeyNotFoundException at that lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Melvezo;
using IxmeZa;
using DG.Tweening;
using UnityEngine.UI;
using ZenviRen.Data;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using ZenviRen.AssetBundle;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 트리거 사전 연출 모듈 클래스, HandlerMessage를 받아 연출을 수행
    /// </summary>
    partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region 정신굴복자
        /// <summary>
        /// Plays the virus effect and then damage on every target. Both offsets subtract
        /// msg.FormerDuration, so they are shortened by the time already spent. For example, a
        /// DamageEffectStartTime of 1.5 with a FormerDuration of 0.5 schedules the virus after 1.0.
        /// </summary>
        [Handler]
        void OnHandle(MentalSubjugationDamageTriggerMsg msg)
        {
            // Both tables are read here, but keys are looked up inside the closures. A missing key
            // therefore throws only when that stage fires, not when the message arrives.
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["DamageEffectStartTime"] - msg.FormerDuration, () =>
            {
                // msg.Targets is iterated when the callback runs. Any change to the list between
                // scheduling and firing is therefore seen here.
                foreach (Slot target in msg.Targets)
                {
                    PlayPrefab(target, prefab["Virus"]);
                }
            });

            // Uses the same FormerDuration shift as the virus stage, so the gap between effect and
            // hit stays HitStartTime minus DamageEffectStartTime.
            DelayedCall(timing["HitStartTime"] - msg.FormerDuration, () =>
            {
                foreach (Slot target in msg.Targets)
                {
                    PlayDamaged(target.Character, msg.Trigger.HitData);
                }
            });
        }

        /// <summary>
        /// Applies the transformation immediately, with no timing table. It clears temporary slot
        /// objects, swaps the card data, then writes the message's attack and HP.
        /// </summary>
        [Handler]
        void OnHandle(TransformCharacterTriggerMessage msg)
        {
            Character fromCharacter = msg.From.Character;
            // An empty source slot has nothing to transform, so the handler does nothing.
            if (fromCharacter == null)
            {
                return;
            }

            // 슬롯에서 일시적으로 등장하는 오브젝트 삭제
            fromCharacter.DespawnAndDestroyObjects();
            // 슬롯의 카드 객체 데이터 변경
            fromCharacter.SetCardDesc(msg.CardDesc);
            // 카드 객체의 카드 데이터 ATK값 초기화
            fromCharacter.SetATK(msg.Attack);
            // 카드 객체의 카드 데이터 HP값 초기화
            fromCharacter.SetHP(msg.Hp);
        }
        #endregion

        #region 시간 되감기
        /// <summary>
        /// Unlike the damage handler above, these offsets are not shifted by any earlier duration.
        /// </summary>
        [Handler]
        void OnHandle(RewindTimeTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            // The material is loaded once and shared as a template. Each image below gets its own
            // copy, so animating one target's _Slide value leaves the others unchanged.
            var material = BundleResources.Load<Material>("Materials/Ch_slot");

            DelayedCall(timing["MagicCircleStartTime"], () =>
            {
                foreach (Slot target in msg.Targets)
                {
                    PlayPrefab(target, prefab["MagicCircle"]);
                }
            });

            DelayedCall(timing["DisappearStartTime"], () =>
            {
                foreach (Slot target in msg.Targets)
                {
                    Character character = target.Character;
                    if (character == null)
                    {
                        // Slots without a character are skipped. The magic circle stage above
                        // still plays on them.
                        continue;
                    }

                    // The one-shot effect is placed at the character's world position with no
                    // rotation.
                    EffectTool.PlayOnce(prefab["Reverse"].Prefab, character.transform.position, Quaternion.identity, true);

                    var image = target.Character.FigureImageTransform.GetComponent<Image>();
                    image.material = new Material(material);
                    // Sweeps the copied material's _Slide value from 1.1 down to -0.1 over
                    // DisappearDuration, writing it on every update.
                    DOTweenEx.ToFloat(1.1f, -0.1f, timing["DisappearDuration"], (t) =>
                    {
                        image.material.SetFloat("_Slide", t);
                    });
                }
            });
        }
        #endregion

        #region 냉동 수면
        /// <summary>
        /// Runs five staged phases on the targets: slot effect, shrink, particles, resource pieces
        /// and lens effect. Each phase starts at its own absolute offset.
        /// </summary>
        [Handler]
        void OnHandle(BackInCryostasisTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, Ease> easing = msg.Trigger.TriggerEasing;

            DelayedCall(timing["SlotStartTime"], () =>
            {
                foreach (Slot target in msg.Targets)
                {
                    PlayPrefab(target, prefab["Slot"]);
                }
            });

            DelayedCall(timing["DisappearStartTime"], () =>
            {
                foreach (Slot target in msg.Targets)
                {
                    Character character = target.Character;
                    if (character == null)
                    {
                        continue;
                    }

                    // 캐릭터 이미지가 작아지며 아래로 내려감
                    character.FigureImageTransform.DOScale(Vector3.zero, timing["ScaleDownDuration"]).SetEase(easing["DownScaleEasing"]);
                    // Runs alongside the scale tween for the same ScaleDownDuration, with its own
                    // easing. DOMoveY sets a world Y of -0.2 as the end value; it does not move by
                    // -0.2.
                    character.FigureImageTransform.DOMoveY(-0.2f, timing["ScaleDownDuration"]).SetEase(easing["DownMoveEasing"]);
                }
            });

            DelayedCall(timing["ParticleStartTime"], () =>
            {
                foreach (Slot target in msg.Targets)
                {
                    GameObject particleGb = PlayPrefab(target, prefab["Particle"]);
                    // Scale is reset before reparenting. SetParent keeps the world transform by
                    // default, so the particle stays where it spawned, at the size that local
                    // scale one gave it under its spawn parent.
                    particleGb.transform.localScale = Vector3.one;
                    particleGb.transform.SetParent(FrontLayerCanvas.transform);
                }
            });

            DelayedCall(timing["PieceStartTime"], () =>
            {
                // The first target is the launch point for every resource piece, so this stage
                // needs at least one target.
                Slot fromSlot = msg.Targets[0];
                foreach (SetPlayerResourceCount resource in msg.SetResources)
                {
                    // Each resource entry flies from that slot toward the board of its own
                    // PlayerNo.
                    FireResourceToBoard(resource, resource.PlayerNo, fromSlot.transform.position);
                }
            });

            DelayedCall(timing["LensEffectStartTime"], () =>
            {
                foreach (Slot target in msg.Targets)
                {
                    PlayPrefab(target, prefab["LensEffect"]);
                }
            });
        }
        #endregion

        #region 닉퓨리
        /// <summary>
        /// Plays the muzzle, flare, projectile and hit stages from the source slot to the target.
        /// Both endpoints are captured now, so later stages use these positions even if the figures
        /// move.
        /// </summary>
        [Handler]
        void OnHandle(NightmareSetLeaderHpHalfTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;

            // Here the pivot is resolved from the slot. Other handlers pass the character instead.
            Vector3 startPos = GetPivotPositionAt(msg.From, prefab["Pivot"]);
            Vector3 endPos = msg.Target.FigureTransform.position;

            // 렌즈 플레어
            DelayedCall(timing["LensFlareStartTime"], () =>
            {
                GameObject lensFlareGb = PlayPrefab(msg.From, prefab["LensFlare"]);
                // The flare prefab is played on the source slot and then moved onto the pivot
                // position.
                lensFlareGb.transform.position = startPos;
            });

            // 손바닥
            DelayedCall(timing["EffectStartTime"], () =>
            {
                GameObject effectGb = PlayPrefab(msg.From, prefab["Start"]);
                effectGb.transform.position = startPos;
            });

            // 닉퓨리 총 발사
            DelayedCall(timing["HitEffectStartTime"], () =>
            {
                // 발사체 연출
                GameObject shootGb = PlayPrefab(msg.From, prefab["Shoot"]);
                shootGb.transform.position = startPos;
                // EffectLengthHelper receives both endpoints so the shot prefab can be fitted
                // between the pivot and the target figure.
                EffectLengthHelper.Process(shootGb, startPos, endPos);
                shootGb.transform.SetParent(this.Root);
                shootGb.transform.LookAt(endPos);
                // After LookAt aims the effect, only the X Euler angle is overwritten with 90,
                // keeping Y and Z. The effect's long axis then follows the aim direction.
                shootGb.transform.localEulerAngles = shootGb.transform.localEulerAngles.OverrideX(90);

                // 타겟의 타격 이펙트
                PlayPrefab(msg.Target, prefab["HitStart"]);

                // The Spark prefab plays twice: once on the source, moved to the pivot, and once
                // on the target slot at its default placement.
                GameObject sparkGb;

                // 타겟의 타격 이펙트
                sparkGb = PlayPrefab(msg.From, prefab["Spark"]);
                sparkGb.transform.position = startPos;

                // 슬롯의 타격 이펙트
                PlayPrefab(msg.Target, prefab["Spark"]);
            });

            // 타겟의 피격 시작
            DelayedCall(timing["HitStartTime"], () =>
            {
                // The hit effect and the slot's own damage reaction start together. This handler
                // uses the slot's PlayDamaged, not the HitData-based helper.
                PlayPrefab(msg.Target, prefab["Hit"]);
                msg.Target.PlayDamaged(string.Empty);
            });
        }
        #endregion

        #region 와칸다 영웅 버전 당신은 나의 은인
        /// <summary>
        /// Creates a line under the target figure right away but keeps it hidden until the catch
        /// stage. It then pulls the figure and its UI up along the line.
        /// </summary>
        [Handler]
        void OnHandle(YourFriendlyNeighborTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, Ease> easing = msg.Trigger.TriggerEasing;
            Character character = msg.Target.Character;
            // Without a character there is no figure to attach the line to, so nothing is spawned.
            if (character == null)
            {
                return;
            }

            // 줄 프리팹과 위치 설정하기
            GameObject webObj = EffectPrefabPool.Spawn(prefab["Web"].Prefab, character.FigureTransform, null);
            WebLineController webLine = webObj.GetComponent<WebLineController>();
            webLine.Initialize(Vector3.zero);
            RectTransform rectTransform = webLine.gameObject.GetComponent<RectTransform>();
            // The line origin sits 6 units up. This matches the 6-unit lift applied to the figure
            // and UI in the pull stage, so the pulled figure ends at the line's origin.
            rectTransform.anchoredPosition3D = Vector3.up * 6.0f;

            DelayedCall(timing["CatchFigureStartTime"], () =>
            {
                // 줄 프리팹 보이고 사운드 재생하기
                webLine.SetActive(true);
                webLine.PlayFireSound();
                // 줄 헤드가 타겟의 발에 달라 붙는 연출
                webLine.Head.DOLocalMove(-Vector3.up * 30.0f, timing["CatchFigureDuration"]).SetEase(easing["CatchFigureEasing"]);
            });

            DelayedCall(timing["CatchFigureWebHitStartTime"], () =>
            {
                // 충돌 지점의 붙는 줄 이펙트
                webLine.WebHit.SetActive(true);
            });

            DelayedCall(timing["PullFigureStartTime"], () =>
            {
                // 캐릭터를 슬롯 외부 위로 끌어 올림
                Transform uiTransform = character.transform.FindChildByName("UI");
                // The figure and the UI child share the same target, duration and easing, so they
                // rise together and stay aligned.
                character.FigureTransform.DOLocalMove(Vector3.up * 6.0f, timing["PullFigureDuration"]).SetEase(easing["PullFigureEasing"]);
                uiTransform.DOLocalMove(Vector3.up * 6.0f, timing["PullFigureDuration"]).SetEase(easing["PullFigureEasing"]);
            });

            DelayedCall(timing["SpeedLineStartTime"], () =>
            {
                // 스피드라인 연출
                PlayPrefab(msg.Target, prefab["SpeedLine"]);
            });
        }
        #endregion

        #region 인피네티 타노스
        /// <summary>
        /// Swaps the source figure's sprite from the origin card to the target card partway through
        /// a timeline-driven effect, and shakes the figure twice.
        /// </summary>
        [Handler]
        void OnHandle(InfinityThanosTransformTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            Character fromCharacter = msg.From.Character;
            DelayedCall(timing["EffectStartTime"], () =>
            {
                // Any leftover instantiated groggy effect on the character is destroyed first, so
                // it does not stay over the new image.
                Transform bindObject = fromCharacter.transform.FindChildByName("Fx_Duel_Groggy_TypeA(Clone)");
                if (bindObject != null)
                {
                    DirectorTool.Destroy(bindObject.gameObject);
                }

                GameObject objGb = PlayPrefab(fromCharacter, prefab["Start"]);
                var originImage = fromCharacter.FigureImageTransform.GetComponent<Image>();
                var glow = fromCharacter.BillboardTransform.FindChildByName<Image>("Glow");

                // The played prefab contains two containers. One receives the origin card's
                // billboard sprite and the other the target card's, both loaded by card name.
                MainTextureTargetContainer originImageTarget = objGb.FindChildByName("OriginImageSet").GetComponent<MainTextureTargetContainer>();
                MainTextureTargetContainer targetImageTarget = objGb.FindChildByName("TargetImageSet").GetComponent<MainTextureTargetContainer>();

                var originSprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.OriginName, "billboard");
                originImageTarget.Apply(originSprite);

                var targetSprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.TargetName, "billboard");
                targetImageTarget.Apply(targetSprite);

                PlayableDirectorHelper helper = objGb.GetComponent<PlayableDirectorHelper>();
                helper.ActionPool["ImageOff"] = (duration) =>
                {
                };
                // When the helper runs the action stored under ImageOn, both the figure image and
                // its glow switch to the target sprite. That is the moment the figure's look
                // changes.
                helper.ActionPool["ImageOn"] = (duration) =>
                {
                    originImage.sprite = targetSprite;
                    glow.sprite = targetSprite;
                };
            });

            DelayedCall(timing["FirstShakeStartTime"], () =>
            {
                // DOTween shake arguments are duration, strength, vibrato, a randomness of 90 and
                // no snapping. Vibrato is cast to int, which truncates, so 10.9 becomes 10.
                fromCharacter.FigureImageTransform.DOShakePosition
                (
                    timing["FirstShakeDuration"],
                    timing["FirstShakeStrength"],
                    (int)timing["FirstShakeVibrato"],
                    90.0f,
                    false
                );
            });

            // A second shake with its own keys, scheduled independently of the first. If the two
            // time ranges overlap, both tweens run on the same transform.
            DelayedCall(timing["ShakeStartTime"], () =>
            {
                fromCharacter.FigureImageTransform.DOShakePosition
                (
                    timing["ShakeDuration"],
                    timing["ShakeStrength"],
                    (int)timing["ShakeVibrato"],
                    90.0f,
                    false
                );
            });
        }
        #endregion

        #region 인피니티 건틀릿 타노스
        /// <summary>
        /// Makes the targets disappear one after another with an inverted slide material and a
        /// reverse effect on each.
        /// </summary>
        [Handler]
        void OnHandle(ThanosWithInfinityGauntletTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            var material = BundleResources.Load<Material>("Materials/Ch_slot_Invert");

            // Called before any scheduling, so the order msg.Targets has afterwards sets who
            // vanishes first.
            msg.Targets.Shuffle();

            DelayedCall(timing["DisappearStartTime"], () =>
            {
                // Loops by index so each target's position in the list sets its stagger.
                for (int i = 0; i < msg.Targets.Count; ++i)
                {
                    var character = msg.Targets[i].Character;
                    if (character == null)
                    {
                        continue;
                    }

                    // Stagger is index times Interval. With an Interval of 0.2, the third target
                    // (i = 2) starts 0.4 after the outer call. Skipped empty slots still use up
                    // their index, which leaves a gap in the rhythm.
                    float delay = i * timing["Interval"];
                    // The inner call is scheduled from inside the outer callback. Its delay is
                    // therefore counted from DisappearStartTime.
                    DelayedCall(delay, () =>
                    {
                        EffectTool.PlayOnce(prefab["Reverse"].Prefab, character.transform.position, Quaternion.identity, true);

                        var image = character.FigureImageTransform.GetComponent<Image>();
                        // Each image gets its own material copy, so the staggered _Slide tweens do
                        // not overwrite one another.
                        image.material = new Material(material);
                        DOTweenEx.ToFloat(1.1f, -0.1f, timing["DisappearDuration"], (t) =>
                        {
                            image.material.SetFloat("_Slide", t);
                        });
                    });
                }
            });
        }
        #endregion

        #region 데스 / 죽어라!
        /// <summary>
        /// Plays a start effect on the source, then fires one shot effect from the source pivot to
        /// the centre of every target.
        /// </summary>
        [Handler]
        void OnHandle(DeathShootProjectileTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;

            ProjectileData projData = msg.Trigger.ProjectileData;
            ProjectileBaseData baseData = projData.CurrentProjectileData;

            // The pivot is resolved once, when the message arrives. Every shot starts from that
            // captured position.
            Vector3 startPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            Vector3 targetPos = msg.Target.Character.CharacterCenterTransform.position;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(msg.From, prefab["Start"]);
            });

            DelayedCall(timing["ShootStartTime"], () =>
            {
                Action<Vector3, Vector3> shootAction = (from, to) =>
                {
                    var shootEffectGb = EffectTool.PlayOnce(prefab["Shoot"].Prefab, Root);
                    shootEffectGb.transform.position = from;

                    // Length is the distance divided by 1.5 slot heights. For example, a distance
                    // of 6 with a slot height of 2 gives 6 / 3 = 2. Only the Y scale is replaced
                    // by this ratio; X and Z keep their prefab values.
                    float lengthRatio = (to - from).magnitude / (1.5f * Slot.GetSize().y);
                    shootEffectGb.transform.localScale = shootEffectGb.transform.localScale.OverrideY(lengthRatio);
                    shootEffectGb.transform.LookAt(to);
                    // LookAt aims the effect, and forcing local X to 90 turns its stretched axis
                    // toward the target.
                    shootEffectGb.transform.localEulerAngles = shootEffectGb.transform.localEulerAngles.OverrideX(90.0f);
                };

                // 타겟이 배열상 여러개
                foreach(Slot target in msg.Targets)
                {
                    // Each target's centre is read when the shot fires, not when the message
                    // arrives.
                    Vector3 targetCenterPos = target.Character.CharacterCenterTransform.position;
                    shootAction(startPos, targetCenterPos);
                }
            });
        }

        /// <summary>
        /// Plays a front effect on the target at once, then particles, then an inverted slide that
        /// erases the figure.
        /// </summary>
        [Handler]
        void OnHandle(DeathRemoveCharacterTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;

            // This effect has no delay and plays as soon as the message is handled.
            PlayPrefab(msg.Target, prefab["EnemyFront"]);

            DelayedCall(timing["ParticleDelay"], () =>
            {
                GameObject particleGb = PlayPrefab(msg.Target, prefab["Particle"]);
                particleGb.transform.localScale = Vector3.one;
                // Scale is reset to one and the particle is moved under Root. Its world position
                // is kept through the reparenting.
                particleGb.transform.SetParent(Root);
            });

            DelayedCall(timing["DisappearDelay"], () =>
            {
                // Here the material is loaded when the stage fires. It is still copied, so only
                // this target's image is affected by the _Slide tween.
                var material = BundleResources.Load<Material>("Materials/Ch_slot_Invert");
                var image = msg.Target.Character.FigureImageTransform.GetComponent<Image>();
                image.material = new Material(material);
                DOTweenEx.ToFloat(1.1f, -0.1f, timing["DisappearDuration"], (t) =>
                {
                    image.material.SetFloat("_Slide", t);
                });
            });
        }
        #endregion

        #region 스파이더우먼
        /// <summary>
        /// Shoots from the source pivot to every target, applies damage, and finally shows a
        /// debuff. The debuff waits for the trigger's overall Duration instead of a timing key.
        /// </summary>
        [Handler]
        void OnHandle(SpiderWomanTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            // The pivot is captured once and reused for both the start effect and every shot.
            Vector3 pivotPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);

            DelayedCall(timing["EffectStartTime"], () =>
            {
                GameObject gb = PlayPrefab(msg.From, prefab["Start"]);
                gb.transform.position = pivotPos;
            });

            DelayedCall(timing["ShootStartTime"], () =>
            {
                Action<Vector3, Vector3> shootAction = (from, to) =>
                {
                    var shootEffectGb = EffectTool.PlayOnce(prefab["Shoot"].Prefab, Root);
                    shootEffectGb.transform.position = from;

                    // Uses the same 1.5-slot-height ratio as the shot above, so equal distances
                    // give equal Y scale in both handlers.
                    float lengthRatio = (to - from).magnitude / (1.5f * Slot.GetSize().y);
                    shootEffectGb.transform.localScale = shootEffectGb.transform.localScale.OverrideY(lengthRatio);
                    shootEffectGb.transform.LookAt(to);
                    shootEffectGb.transform.localEulerAngles = shootEffectGb.transform.localEulerAngles.OverrideX(90.0f);
                };

                // 타겟이 배열상 여러개
                foreach (Slot target in msg.Targets)
                {
                    Vector3 targetCenterPos = target.Character.CharacterCenterTransform.position;
                    shootAction(pivotPos, targetCenterPos);
                }
            });

            DelayedCall(timing["HitStartTime"], () =>
            {
                // 타겟이 배열상 여러개
                foreach (Slot target in msg.Targets)
                {
                    // Damage and the hit prefab are applied together on each target.
                    PlayDamaged(target.Character, msg.Trigger.HitData);
                    PlayPrefab(target, prefab["Hit"]);
                }
            });

            // Tied to msg.Trigger.Duration, so changing the timing table does not move this stage.
            DelayedCall(msg.Trigger.Duration, () =>
            {
                // 타겟이 배열상 여러개
                foreach (Slot target in msg.Targets)
                {
                    PlayPrefab(target, prefab["Debuff"]);
                }
            });
        }
        #endregion

        #region 블랙팬서맨 공포를 모르는 전사 발동 연출
        /// <summary>
        /// 블랙팬서맨의 공포를 모르는 전사 스킬 발동기 RPC 수신부
        /// </summary>
        /// <param name="msg">블랙팬서맨의 공포를 모르는 전사 스킬 감지 메시지</param>
        [Handler]
        void OnHandle(BlackPantherManWithoutFearTriggerMessage msg)
        {
            // Uses a fixed sequence: hand effect, sweep with a shake, then one hit per direction
            // at its own offset.
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            Character fromCharacter = msg.From.Character;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                // 손이 나오는 이펙트
                PlayPrefab(msg.From, prefab["Start"]);
            });

            DelayedCall(timing["AttackStartTime"], () =>
            {
                // 손이 쓸리는 이펙트
                PlayPrefab(msg.From, prefab["Attack"]);

                // 약간 흔들림
                fromCharacter.Figure.RequestShake(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"]);
            });

            // The key order fixes the pairing: the first target uses the up timing, the second
            // right, the third down and the fourth left.
            List<string> timeKeys = new List<string>
            {
                "UpTargetHitTime", "RightTargetHitTime", "DownTargetHitTime", "LeftTargetHitTime"
            };

            // Stops at whichever list ends first. A fifth target gets no hit, and with two targets
            // only the up and right keys are used.
            for (int i = 0; i < msg.Targets.Count && i < timeKeys.Count; ++i)
            {
                // The slot is copied into a variable scoped to the loop body. Each closure then
                // keeps its own target instead of reading i after the loop has finished.
                Slot target = msg.Targets[i];
                // Hit delay is the attack start plus the direction's offset. For example, an
                // AttackStartTime of 0.5 and a RightTargetHitTime of 0.3 fire the second target's
                // hit at 0.8.
                float delay = timing["AttackStartTime"] + timing[timeKeys[i]];

                DelayedCall(delay, () =>
                {
                    // 손이 베이는 이펙트
                    PlayPrefab(target, prefab["Hit1"]);

                    // 피가 튀는 이펙트
                    PlayPrefab(target, prefab["Hit2"]);

                    PlayDamaged(target.Character, msg.Trigger.HitData);
                });
            }
        }
        #endregion

        #region 스파이더맨 펑크 - HG 팬층 뚫코
        /// <summary>
        /// Waits for the next hit message carrying the source card's id. It then plays a noise
        /// effect textured with that character's billboard.
        /// </summary>
        [Handler]
        void OnHandle(SpiderManPunkBlockAttackTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Character fromCharacter = msg.From.Character;

            if (fromCharacter == null)
            {
                return;
            }

            // The id is read now and captured by value. The filter compares hits against the card
            // that owned the slot when this message arrived.
            int cardID = fromCharacter.Card.CardId;

            // The handler is registered as one-time, and the filter first checks that the hit's
            // CardID matches.
            DynamicHandler.SetOneTimeHandler<OnTriggerHit>
            (
                (hMsg) => { return cardID == hMsg.CardID; },
                (hMsg) =>
                {
                    GameObject gb = PlayPrefab(fromCharacter, prefab["Noise"]);
                    MainTextureTargetContainer.Apply(gb, fromCharacter, "billboard");
                }
            );
        }
        #endregion

        #region 헐크 터그오브워
        /// <summary>
        /// Plays jump, shake, floor-hit and attack effects on the source, then damages every
        /// target.
        /// </summary>
        [Handler]
        void OnHandle(HulkMaestroAttackAroundTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Character fromCharacter = msg.From.Character;
            if (fromCharacter == null)
            {
                return;
            }

            DelayedCall(timing["EffectStartTime"], () =>
            {
                // 머리 위에서 뛰어오르며 날라가기 쉐이더
                PlayPrefab(msg.From, prefab["Start"]);
            });

            DelayedCall(timing["ShakeStartTime"], () =>
            {
                // 슬롯 좌우로 흔들리는 연출
                fromCharacter.transform.DOShakePosition
                (
                    timing["ShakeDuration"],
                    timing["ShakeStrength"],
                    Mathf.RoundToInt(timing["ShakeVibrato"]),
                    90.0f,
                    false,
                    true
                );
            });

            DelayedCall(timing["HitFloorStartTime"], () =>
            {
                // 땅에 혀를 내리치며 타격
                PlayPrefab(msg.From, prefab["HitFloor"]);
            });

            DelayedCall(timing["HulkAttackStartTime"], () =>
            {
                // 다리를 올려 타격
                PlayPrefab(msg.From, prefab["HulkAttack"]);
            });

            // 타겟에게 피격 연출
            DelayedCall(timing["HitStartTime"], () =>
            {
                // Each target receives its hit effect and damage in the same frame.
                foreach (var target in msg.Targets)
                {
                    PlayPrefab(target, prefab["Hit"]);
                    PlayDamaged(target.Character, msg.Trigger.HitData);
                }
            });
        }
        #endregion

        #region 아이언맨 누더기 갑옷 마크 1
        [Handler]
        void OnHandle(CallHulkbusterArmorTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;

            // Plays a single transform effect on the source slot after TransformStartTime.
            DelayedCall(timing["TransformStartTime"], () =>
            {
                PlayPrefab(msg.From, prefab["Transform"]);
            });
        }
        #endregion

        #region 아이언맨 블랙-골드
        [Handler]
        void OnHandle(IronManBlackGoldTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;

            // Both chamber prefabs start together on the source slot. The flare and shield follow
            // at their own offsets.
            DelayedCall(timing["ChamberStartTime"], () =>
            {
                PlayPrefab(msg.From, prefab["Chamber"]);
                PlayPrefab(msg.From, prefab["Chamber2"]);
            });

            DelayedCall(timing["LensFlareStartTime"], () =>
            {
                PlayPrefab(msg.From, prefab["LensFlare"]);
            });

            DelayedCall(timing["ShieldStartTime"], () =>
            {
                PlayPrefab(msg.From, prefab["Shield"]);
            });
        }
        #endregion

        #region 스컬라이 비참한 진실
        [Handler]
        void OnHandle(StunningVisualEffectsTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;

            // This effect is placed under Root, not on a slot, so it does not follow any
            // character.
            DelayedCall(timing["EffectStartTime"], () =>
            {
                EffectTool.PlayOnce(prefab["Start"].Prefab, Root);
            });
        }
        #endregion

        #region 갤럭티투스 마지막노력
        /// <summary>
        /// 갤럭터투스 마지막 노력 스킬 감지 메시지 수신 시 작동
        /// </summary>
        /// <param name="msg">갤럭터투스 마지막 노력 스킬 감지 메시지</param>
        [Handler]
        private void OnHandle(StunningVisualEffectsSlotBombMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            // Only the first target is used, so the message must carry at least one.
            Slot target = msg.Targets[0];

            // A pooled bomb is spawned under the slot and hidden whether or not ShowBomb is set.
            // The visible bomb in the branch below is a separate PlayPrefab instance.
            GameObject bombObject = EffectPrefabPool.Spawn(prefab["Bomb"].Prefab, target.transform);
            bombObject.SetActive(false);

            if (msg.ShowBomb)
            {
                DelayedCall(timing["SlotStartTime"], () =>
                {
                    PlayPrefab(target, prefab["Slot"]);
                });

                DelayedCall(timing["LensFlareStartTime"], () =>
                {
                    PlayPrefab(target, prefab["LensFlare"]);
                });

                DelayedCall(timing["BombStartTime"], () =>
                {
                    PlayPrefab(target, prefab["Bomb"]);
                });
            }

            ConditionTriggerExecution execution = msg.ConditionTriggerExecution;
            // ShowBomb is copied into a local so the condition callback reads the value from this
            // moment.
            bool showBomb = msg.ShowBomb;

            // Registers a callback against the condition id and this slot's enum, passing
            // BombRemoveDuration along. When it runs with showBomb set, it plays the reverse
            // effect and moves the pooled bomb under the slot again.
            DynamicHandler.SetSlotCondition(execution.ConditionId, target.SlotEnum, () =>
            {
                if (showBomb)
                {
                    GameObject gb = PlayPrefab(target, prefab["Reverse"]);
                    bombObject.transform.SetParent(target.transform);
                }
            }, timing["BombRemoveDuration"]);
        }
        #endregion

        #region 블랙위도우 레드룸의 마지막 진실
        [Handler]
        void OnHandle(LostPowerSourceTriggerMessage_Start msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;

            // The slot effect plays first, and the condition is registered only inside this
            // delayed call. A condition that fires before SlotStartTime is not watched here.
            DelayedCall(timing["SlotStartTime"], () =>
            {
                PlayPrefab(msg.Targets[0], prefab["Slot"]);

                ConditionTriggerExecution execution = msg.ConditionTriggerExecution;

                // When the condition fires, a coroutine starts that waits for slot usage to return
                // to zero. It then plays the reverse effect and destroys it after
                // RemoveRemainTime.
                DynamicHandler.SetSlotCondition(execution.ConditionId, (condition) =>
                {
                    Chore.Execute(RemoveSlotChore(() =>
                    {
                        GameObject gb = PlayPrefab(msg.Targets[0], prefab["Reverse"]);
                        DelayedCall(timing["RemoveRemainTime"], () =>
                        {
                            DirectorTool.Destroy(gb);
                        });
                    }));
                });
            });
        }

        /// <summary>
        /// Adds up the Change value from each usage-count message and ends only when the running
        /// total is exactly zero. For example, changes of +1, +1, -1, -1 give totals 1, 2, 1, 0 and
        /// end after the fourth message. A first change of 0 ends it at once.
        /// </summary>
        IEnumerator RemoveSlotChore(System.Action removeSlotEffects)
        {
            int totalUsageCount = 0;
            while (true)
            {
                var waitMsg = WaitFor.Message<LostPowerSource_ChangeSlotUseCount>();
                // The coroutine pauses here until the wait completes. waitMsg.Msg is read only
                // after it resumes.
                yield return waitMsg;

                totalUsageCount += waitMsg.Msg.Change;
                if (totalUsageCount == 0)
                {
                    break;
                }
            }

            // Runs once, after the loop exits, so the removal effect plays a single time per
            // coroutine.
            removeSlotEffects();
        }
        #endregion

        #region 블랙위도우
        [Handler]
        void OnHandle(LostPowerSourceTriggerMessage_RemoveTrigger msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;

            // Enemy targets get a buff effect, then a scan effect textured with each character's
            // billboard.
            DelayedCall(timing["EnemyBuffStartTime"], () =>
            {
                foreach (Slot target in msg.Targets)
                {
                    PlayPrefab(target, prefab["Buff"]);
                }
            });

            DelayedCall(timing["EnemyScanStartTime"], () =>
            {
                foreach (Slot target in msg.Targets)
                {
                    GameObject enemyScan = PlayPrefab(target, prefab["EnemyScan"]);
                    // The scan prefab takes its texture from the target character's billboard
                    // asset.
                    MainTextureTargetContainer.Apply(enemyScan, target.Character, "billboard");
                }
            });
        }

        [Handler]
        void OnHandle(LostPowerSourceTriggerMessage_Buff msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;

            // All three stages subtract FormerShotDuration. For example, a MyBuffStartTime of 2.0
            // with a former shot of 1.2 starts after 0.8.
            DelayedCall(timing["MyBuffStartTime"] - msg.FormerShotDuration, () =>
            {
                foreach (Slot target in msg.Targets)
                {
                    PlayPrefab(target, prefab["Buff"]);
                }
            });

            DelayedCall(timing["MyBuff2StartTime"] - msg.FormerShotDuration, () =>
            {
                foreach (Slot target in msg.Targets)
                {
                    PlayPrefab(target, prefab["Buff2"]);
                }
            });

            DelayedCall(timing["MyScanStartTime"] - msg.FormerShotDuration, () =>
            {
                foreach (Slot target in msg.Targets)
                {
                    GameObject myScan = PlayPrefab(target, prefab["MyScan"]);
                    MainTextureTargetContainer.Apply(myScan, target.Character, "billboard");
                }
            });
        }
        #endregion

        #region 다크 엘프 불안정한 세계
        [Handler]
        void OnHandle(QuakeTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;

            // The pivot is resolved inside the callback, so the effect is placed at the source
            // character's position at EffectStartTime.
            DelayedCall(timing["EffectStartTime"], () =>
            {
                GameObject effect = PlayPrefab(msg.From, prefab["Start"]);
                effect.transform.position = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            });

            DelayedCall(timing["DistortionStartTime"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    // Each target slot gets a distortion effect textured with its own character's
                    // billboard.
                    GameObject distotion = PlayPrefab(slot, prefab["Distortion"]);
                    MainTextureTargetContainer.Apply(distotion, slot.Character, "billboard");
                }
            });
        }
        #endregion
    }
}
