/*
 * Plays the on-board visual sequences for a set of card triggers in the duel scene, one handler
 * method per trigger message type. Each handler reads three lookup tables from the message's
 * Trigger (prefabs, timings in seconds, easings) by fixed string keys and schedules effects,
 * shakes, projectiles and damage reactions. Most handlers use several independent DelayedCall
 * timers that all start when the handler runs, so each timing value is an offset from the
 * message's arrival rather than from the previous step. Handlers that need strict ordering chain
 * steps in a DOTween Sequence. CreateAtPivot and ShootAtPivot are shared helpers for the two-sided
 * ElectroTriggerMessage handler.
 */
using Melvezo;
using IxmeZa;
using ZenviRen.AssetBundle;
using ZenviRen.UI;
using ZenviRen.Data;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Presentation;
using ZenviRen.CommonTools;
using ZenviRen.Sound;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule : TriggerShotModuleBase
    {
        /// <summary>
        /// Runs one web line from the source slot to the first target only, holds it, pulls the
        /// head back, then starts the resource gather on the board HUD. The steps are chained in
        /// one Sequence, so each timing key adds to the ones before it: with EffectStartTime 0.2,
        /// WebToSlotDuration 0.3 and WebHoldDuration 0.5, the hit visuals appear at 0.5s and the
        /// return starts at 1.0s.
        /// </summary>
        [Handler]
        void OnHandle(SpiderGwenTriggerMessage msg)
        {
            var target = msg.Targets[0];
            var prefabDic = msg.Trigger.TriggerPrefab;
            var timingDic = msg.Trigger.TriggerTiming;
            var easeDic = msg.Trigger.TriggerEasing;

            // Spawn web
            var webObj = EffectPrefabPool.Spawn(prefabDic["Web"].Prefab, Root);
            var webLine = webObj.GetComponent<WebLineController>();
            // The pivot position is taken once, before any tweens run, and is reused later as the
            // start point of the resource gather.
            var startPos = GetPivotPositionAt(msg.From.Character, prefabDic["Pivot"]);
            webLine.Initialize(startPos, msg.From);

            Sequence sequence = DOTween.Sequence();
            // Effect start delay
            sequence.AppendIntervalFix(timingDic["EffectStartTime"]);
            // Web to target
            var webToTarget = webLine.FireHead(target.transform.position, timingDic["WebToSlotDuration"], easeDic["WebToSlotEasing"]);
            sequence.Append(webToTarget);
            // Web gather resource
            sequence.AppendCallbackFix(()=>
            {
                webLine.WebHit.SetActive(true);
                // These DelayedCall timers start when the callback fires, not when the handler
                // starts, so OnHitLensFlareDelay and OnHitResourceDelay are measured from the
                // moment the web reaches the target.
                DelayedCall(timingDic["OnHitLensFlareDelay"], () =>
                {
                    webLine.LensGlow.SetActive(true);
                });
                DelayedCall(timingDic["OnHitResourceDelay"], () =>
                {
                    webLine.ResourceImage.SetActive(true);
                });
            });
            sequence.AppendIntervalFix(timingDic["WebHoldDuration"]);
            // Web return
            var returnHead = webLine.Head.DOMove(webObj.transform.position, timingDic["WebReturnDuration"], false).SetEase(easeDic["WebReturnEasing"]);
            sequence.Append(returnHead);
            // When head back
            sequence.AppendCallbackFix(() =>
            {
                webLine.WebHit.SetActive(false);
                webLine.LensGlow.GetComponent<ParticleSystem>().Play();
                webLine.ResourceImage.SetActive(false);
            });
            // Shoot Resource
            sequence.AppendIntervalFix(timingDic["ShootResourceDelay"]);
            sequence.AppendCallbackFix(()=>
            {
                // The web object is despawned 3 seconds after this callback, which gives its
                // effects time to finish before it goes back to the pool.
                DelayedCall(3f, () =>
                {
                    webLine.DespawnSelf();
                });
                var shootRsSeq = DOTween.Sequence();
                var hud = msg.BattlefieldBoard;
                var rsData = DefaultProjectileData.GetData(ProjectileType.OnScreen);
                shootRsSeq.AppendCallbackFix(()=>
                {
                    // The gather projectile flies from the web's start point. SetResource runs
                    // only after the projectile's configured Duration, so the HUD counts change
                    // when the projectile lands rather than when it is fired.
                    hud.GatherResource(startPos, msg.ShardCount, msg.ChangeShardCount, msg.IsBattleLineAttack);
                });
                shootRsSeq.AppendIntervalFix(rsData.Duration);
                shootRsSeq.AppendCallbackFix(() =>
                {
                    hud.SetResource(msg.ShardCount, msg.ChangeShardCount);
                });
            });
        }

        /// <summary>
        /// Plays the source's front and back effects, then draws one lightning effect per target,
        /// then plays hits. The three timers are independent offsets from the handler's start.
        /// </summary>
        [Handler]
        void ThorThunder(ThorThunderMessage msg)
        {
            var fromSlot = msg.From;

            var fromCharacter = fromSlot.Character;
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            DelayedCall(timing["ThorEffectStartTime"], () =>
            {
                var backEffect = EffectTool.PlayOnce(prefab["BackEffect"].Prefab, fromCharacter.BillboardTransform);
                // Moving the back effect to the first sibling index puts it ahead of the front
                // effect in the billboard's child order.
                backEffect.transform.SetAsFirstSibling();
                var frontEffect = EffectTool.PlayOnce(prefab["FrontEffect"].Prefab, fromCharacter.BillboardTransform);
            });

            DelayedCall(timing["ThunderShootStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    var targetTrans = target.transform;
                    var targetPos = targetTrans.position;
                    // The lightning length is the distance to the target measured in slot heights:
                    // a target 3 units away with a slot height of 1.5 gives a ratio of 2, which
                    // doubles the lightning child's Y scale below.
                    var heightRatio = (targetPos - msg.From.transform.position).magnitude / Slot.GetSize().y;
                    var shakeTiming = msg.Trigger.TriggerTiming;
                    var shakeDuration = shakeTiming["ShakeDuration"];
                    var shakeStrength = shakeTiming["ShakeStrength"];
                    // This shake is started once for each target, so several targets start several
                    // shakes on the same figure transform.
                    fromCharacter.FigureImageTransform.DOShakePosition(shakeDuration, shakeStrength, 60);
                    var effect = EffectTool.PlayOnce(prefab["Thunder"].Prefab, fromSlot.transform);
                    // The scale is reset while the effect is still under the slot and before it is
                    // moved to Root. SetParent keeps the world position by default.
                    effect.transform.localScale = Vector3.one;
                    effect.transform.SetParent(Root);
                    // LookAt aims the effect's forward axis at the target. The next two lines keep
                    // the resulting Y and Z angles and replace the X angle with 90.
                    effect.transform.LookAt(targetTrans);
                    var offset = effect.transform.localEulerAngles;
                    effect.transform.localEulerAngles = offset.OverrideX(90);
                    var line = effect.transform.FindChildByName( "Fx_Dule_Thor_Lightning_Default");
                    line.localScale = new Vector3(1, heightRatio, 1);
                }
            });

            DelayedCall(timing["HitEffectStartTime"], () =>
            {
                foreach (var dst in msg.Targets)
                {
                    PlayDamaged(dst.Character, msg.Trigger.HitData);
                    PlayPrefab(dst, prefab["HitEffect"]);
                }
            });
        }


        /// <summary>
        /// Plays a first explosion and a mine prefab on each target that has a character. Slots
        /// whose Character is null are skipped.
        /// </summary>
        [Handler]
        void GravityMine(GravityMineMessage msg)
        {
            var timingDic = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            foreach (var target in msg.Targets)
            {
                var targetCharacter = target.Character;
                if (targetCharacter == null)
                {
                    continue;
                }
                // The explosion is parented to the character layer and then given the billboard's
                // world position and rotation in the spawn callback, so it does not follow the
                // character after it spawns.
                EffectTool.PlayOnce(prefab["FirstBoom"].Prefab, CharacterLayer.transform, true, (obj) =>
                {
                    obj.transform.position = targetCharacter.BillboardTransform.position;
                    obj.transform.rotation = targetCharacter.BillboardTransform.rotation;
                });
                PlayPrefab(target, prefab["Mine"]);
            }
            DelayedCall(msg.StartDelay, () =>
            {
            });
        }

        /// <summary>
        /// Throws a looping shield that visits each target in turn and then returns to the source.
        /// While the shield is away, the source's figure is shown with its no-shield sprite. Each
        /// target adds a move followed by a hit callback, so with 3 targets and EachTargetDuration
        /// 0.2 the hits land at 0.2s, 0.4s and 0.6s, and the return starts after that.
        /// </summary>
        [Handler]
        void CaptinAmericaThrowShield(CaptainAmericaTriggerMessage msg)
        {
            var timingDic = msg.Trigger.TriggerTiming;
            var easeDic = msg.Trigger.TriggerEasing;
            var prefab = msg.Trigger.TriggerPrefab;

            // Setup
            var fromCharacter = msg.From.Character;
            // The original sprite is kept here so the final callback can restore it after the
            // return.
            var originalSprite = fromCharacter.Figure.Image.sprite;
            var fromImg = fromCharacter.Figure.Image;
            var noshieldSprite = AssetBundleManager.LoadCardAsset<Sprite>(fromCharacter.Card.Name, "billboard_noshield");
            Vector3 mask = GetPivotPositionAt(fromCharacter, prefab["Pivot"]);
            fromImg.sprite = noshieldSprite;
            // The same fixed angle is used for the shield's spawn orientation and as its rotation
            // goal on the return, so the shield ends in the orientation it started with.
            Vector3 orgLocalAngle = new Vector3(-67.31f, -336.36f, 0);
            var shield = EffectTool.PlayLoop(prefab["Shield"].Prefab, Root);
            shield.transform.position = mask;
            shield.transform.localEulerAngles = orgLocalAngle;
            shield.transform.DOLocalRotate(Vector3.zero, timingDic["RotationDuration"], RotateMode.Fast).SetEase(easeDic["RotationEasing"]);
            SoundModule.PlayTagSound(shield);
            Sequence sequence = DOTween.Sequence();
            foreach (var tg in msg.Targets)
            {
                var targetCharacter = tg.Character;
                sequence.Append(shield.transform.DOMove(tg.transform.position, timingDic["EachTargetDuration"], false).SetEase(easeDic["ShieldEase"]));
                // Each loop pass declares its own targetCharacter, so each callback damages its
                // own target and not the last one in the list.
                sequence.AppendCallbackFix(() =>
                {
                    // When hit
                    PlayDamaged(targetCharacter, msg.Trigger.HitData, prefab["Hit"]);
                });
            }

            // Return to cap
            sequence.Append(shield.transform.DOMove(mask, timingDic["ReturnToCapDuration"], false).SetEase(easeDic["ReturnToCapEasing"]));
            // Join runs the rotation at the same time as the return move, with the same duration
            // and easing.
            sequence.Join(shield.transform.DOLocalRotate(orgLocalAngle, timingDic["ReturnToCapDuration"], RotateMode.Fast).SetEase(easeDic["ReturnToCapEasing"]));
            sequence.AppendCallbackFix(() =>
            {
                var psc = shield.GetComponent<ProjectileController>();
                psc.CompleteAction();
                fromImg.sprite = originalSprite;
            });
            Holder.Add(sequence);
        }

        /// <summary>
        /// Plays a start effect on the source, one beam per target character, and then hits on
        /// those same characters. Each of the three timers counts from the handler's start.
        /// </summary>
        [Handler]
        void NovaTriggerHandle(NovaRichardTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var fromCharacter = msg.From.Character;
            var fromSlot = msg.From;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["NovaEffectStartTime"], () =>
            {
                EffectTool.PlayOnce(prefab["Start"].Prefab, fromCharacter.BillboardTransform);
            });

            DelayedCall(timing["BeamShootStartTime"], () =>
            {
                // The target characters are looked up again inside each timer, at the time it
                // fires, rather than once when the handler starts.
                var characters = GetCharacterFromTargetSlots(msg.Targets);
                foreach (var target in characters)
                {
                    var heightRatio = (target.transform.position - fromSlot.transform.position).magnitude / Slot.GetSize().y;
                    var effect = EffectTool.PlayOnce(prefab["Beam"].Prefab, fromSlot.transform);
                    effect.transform.localScale = Vector3.one;
                    effect.transform.SetParent(Root);
                    var helix = effect.FindChildByName( "Fx_Deul_NovaBeam_Helix");
                    var scale = effect.FindChildByName( "Fx_Duel_NovaBeam_Scale");
                    var causatic = effect.FindChildByName( "Fx_Deul_NovaBeam_Center_Caustic");
                    // The three beam parts are stretched by the distance in slot heights, but
                    // along different local axes: the helix along Z, and the scale and caustic
                    // parts along Y.
                    helix.transform.localScale = helix.transform.localScale.OverrideZ(heightRatio);
                    scale.transform.localScale = scale.transform.localScale.OverrideY(heightRatio);
                    causatic.transform.localScale = causatic.transform.localScale.OverrideY(heightRatio);
                    effect.transform.LookAt(target.transform);
                    var offset = effect.transform.localEulerAngles;
                    effect.transform.localEulerAngles = offset.OverrideX(90);
                };
            });
            DelayedCall(timing["ThirdTargetStartTime"], () =>
            {
                var characters = GetCharacterFromTargetSlots(msg.Targets);
                foreach (var target in characters)
                {
                    PlayDamaged(target, msg.Trigger.HitData, prefab["Hit"]);
                }
            });
        }

        /// <summary>
        /// Plays one start effect at the source's character center and one slot effect on every
        /// target, each on its own timer.
        /// </summary>
        [Handler]
        void OnHandle(NightmareTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                var fromCharacter = msg.From.Character;
                EffectTool.PlayOnce(prefab["Start"].Prefab, fromCharacter.CharacterCenterTransform);
            });

            DelayedCall(timing["SlotEffectStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    EffectTool.PlayOnce(prefab["SlotEffect"].Prefab, target.transform);
                }
            });
        }

        /// <summary>
        /// Picks the slash direction from the column order. It plays RightSlash when the source's
        /// column is lower than the target's, and LeftSlash when the columns are equal or the
        /// source's column is higher. Unlike most handlers, the delays come from fields on the
        /// message rather than from the timing table.
        /// </summary>
        [Handler]
        void FrostGiantBerserkerHandle(FrostGiantBerserkerTriggerMessage msg)
        {
            var fromCharacter = msg.From.Character;
            var prefab = msg.Trigger.TriggerPrefab;
            DelayedCall(msg.SlashStartDelay, () =>
            {
                if (msg.From.Column < msg.Target.Column)
                {
                    PlayPrefab(fromCharacter, prefab["RightSlash"]);
                }
                else
                {
                    PlayPrefab(fromCharacter, prefab["LeftSlash"]);
                }
            });

            DelayedCall(msg.HitEffectStartDelay, () =>
            {
                PlayDamaged(msg.Target.Character, msg.Trigger.HitData, prefab["Hit"]);
            });
        }

        /// <summary>
        /// Hits only the first target. The start, shot and hit each have their own timer.
        /// </summary>
        [Handler]
        void ShockerHandle(ShockerTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var from = msg.From;
            var prefab = msg.Trigger.TriggerPrefab;
            DelayedCall(timing["ShockerEffectStartTime"], () =>
            {
                var start = EffectTool.PlayOnce(prefab["Start"].Prefab, from.Character.BillboardTransform);
                start.SetActive(true);
            });

            var target = msg.Targets[0];
            DelayedCall(timing["ShootStartTime"], () =>
            {
                var shoot = EffectTool.PlayOnce(prefab["Shoot"].Prefab, Root);
                shoot.SetActive(true);
                shoot.transform.position = from.transform.position;
                // The shot uses a fixed scale and is not stretched by distance, unlike the
                // lightning and beam effects.
                shoot.transform.localScale = new Vector3(0.85f, 0.8f, 0.6f);
                shoot.transform.LookAt(target.transform);
                var offset = shoot.transform.localEulerAngles;
                shoot.transform.localEulerAngles = offset.OverrideX(90);
            });

            DelayedCall(timing["HitStartTime"], () =>
            {
                var character = target.Character;
                var targetTransform = character.CharacterCenterTransform;

                PlayDamaged(target.Character, msg.Trigger.HitData);
                var hit = EffectTool.PlayOnce(prefab["Hit"].Prefab, target.Character.BillboardTransform);
                hit.SetActive(true);
            });
        }

        /// <summary>
        /// Plays the start effect and the shot at both a left pivot and a right pivot on the
        /// source, then hits only the first target.
        /// </summary>
        [Handler]
        void OnHandle(ElectroTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            DelayedCall(timing["ShockerEffectStartTime"], () =>
            {
                CreateAtPivot(prefab["LeftPivot"].Prefab, prefab["Start"].Prefab, msg.From);
                CreateAtPivot(prefab["RightPivot"].Prefab, prefab["Start"].Prefab, msg.From);
            });

            var target = msg.Targets[0];
            DelayedCall(timing["ShootStartTime"], () =>
            {
                ShootAtPivot(prefab["LeftPivot"].Prefab, prefab["Shoot"].Prefab, msg.From, target);
                ShootAtPivot(prefab["RightPivot"].Prefab, prefab["Shoot"].Prefab, msg.From, target);
            });

            DelayedCall(timing["HitStartTime"], () =>
            {
                var character = target.Character;

                PlayDamaged(target.Character, msg.Trigger.HitData);
                var hit = EffectTool.PlayOnce(prefab["Hit"].Prefab, target.Character.BillboardTransform);
                hit.SetActive(true);
            });
        }

        /// <summary>
        /// Spawns the pivot prefab under the source's billboard only to read its world position,
        /// returns it to the pool right away, and plays the effect there. The effect stays parented
        /// to the billboard.
        /// </summary>
        void CreateAtPivot(string pivotName, string prefabName, Slot start)
        {
            var pivot = EffectPrefabPool.Spawn(pivotName, start.Character.BillboardTransform);
            var startPos = pivot.transform.position;
            EffectPrefabPool.Despawn(pivot);
            var effect = EffectTool.PlayOnce( prefabName, start.Character.BillboardTransform);
            effect.transform.position = startPos;
        }

        /// <summary>
        /// Finds the pivot position the same way as CreateAtPivot, but plays the effect under Root.
        /// It then stretches the effect's Y scale by the distance to the target in slot heights and
        /// aims it using the LookAt and X-override pattern.
        /// </summary>
        void ShootAtPivot(string pivotName, string prefabName, Slot start, Slot target)
        {
            var pivot = EffectPrefabPool.Spawn(pivotName, start.Character.BillboardTransform);
            var startPos = pivot.transform.position;
            EffectPrefabPool.Despawn(pivot);
            var effect = EffectTool.PlayOnce(prefabName, Root);
            effect.transform.position = startPos;
            var heightRatio = (target.transform.position - effect.transform.position).magnitude / Slot.GetSize().y;
            effect.transform.localScale = effect.transform.localScale.OverrideY(heightRatio);
            effect.transform.LookAt(target.transform);
            effect.transform.localEulerAngles = effect.transform.localEulerAngles.OverrideX(90);
        }

        /// <summary>
        /// Plays the source effect and shake, then two speedline effects aimed using the first
        /// target's position.
        /// </summary>
        [Handler]
        void RhinoPreHandle(RhinoPrePresentationTriggerMessage msg)
        {
            var fromCharacter = msg.From.Character;
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            DelayedCall(timing["RhinoEffectStartTime"], () =>
            {
                EffectTool.PlayOnce(prefab["Start"].Prefab, fromCharacter.BillboardTransform);
                // The vibrato count is cast to int, which drops the fraction: 9.6 becomes 9. The
                // other handlers use Mathf.RoundToInt, which would give 10.
                fromCharacter.FigureTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"]);
            });
            DelayedCall(timing["SpeedlineStartTime"], () =>
            {
                var secondTarget = msg.FirstTarget.Character;
                var first = EffectTool.PlayOnce(prefab["Speedline"].Prefab, fromCharacter.transform);
                var second = EffectTool.PlayOnce(prefab["Speedline"].Prefab, fromCharacter.transform);
                var dir = (secondTarget.transform.position - first.transform.position).normalized;
                // The direction is turned into angles in three steps: a unit direction of (1,0,0)
                // becomes (0.5,0,-0.5) and then (90,0,-90) degrees. The second speedline uses the
                // same angles except for a fixed Y angle and a fixed local offset.
                dir = dir / 2 - new Vector3(0, 0, 0.5f);
                var rotTz = dir * 180;
                first.transform.localEulerAngles = rotTz;
                second.transform.localEulerAngles = rotTz.OverrideY(-44.65f);
                second.transform.localPosition = new Vector3(-0.296f, 0, 0);
            });
        }

        /// <summary>
        /// Hits the first target right away with the RhinoHit prefab, and hits the rest after
        /// SecondHitStartTime.
        /// </summary>
        [Handler]
        void RhinoHandle(RhinoTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            var firstTarget = msg.FirstTarget;
            var firstCharacter = firstTarget.Character;
            PlayDamaged(firstCharacter, msg.Trigger.HitData, prefab["RhinoHit"]);

            // The first target is removed from the message's own list before the timer is
            // scheduled, so the delayed loop does not hit it a second time. Any later reader of
            // msg.Targets also sees the list without it.
            msg.Targets.Remove(firstTarget);
            DelayedCall(timing["SecondHitStartTime"], () =>
            {
                var characters = GetCharacterFromTargetSlots(msg.Targets);
                foreach (var target in characters)
                {
                    PlayDamaged(target, msg.Trigger.HitData, prefab["Hit"]);
                }
            });
        }

        [Handler]
        void BladeEricHandle(BladeEricBrooksTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var fromCharacter = msg.From.Character;
            var prefab = msg.Trigger.TriggerPrefab;
            // headPosition stays at the zero vector unless the prefab table has a Pivot entry.
            // Both later uses check the same key before relying on it. The position is read once,
            // when the handler starts.
            var headPosition = new Vector3();
            if (prefab.ContainsKey("Pivot"))
            {
                headPosition = GetPivotPositionAt(fromCharacter, prefab["Pivot"]);
            }
            DelayedCall(timing["TriggerBlinkStartTime"], () =>
            {
                EffectFactory.RedBlink(fromCharacter);
            });

            DelayedCall(timing["BladeEffectStartTime"], () =>
            {
                var effect = EffectTool.PlayOnce(prefab["Start"].Prefab, fromCharacter.BillboardTransform);
                if (prefab.ContainsKey("Pivot"))
                {
                    effect.transform.position = headPosition;
                }
            });
            DelayedCall(timing["AbsorbStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    var targetCharacter = target.Character;
                    var targetPos = target.Character.CharacterCenterTransform;
                    var fromPos = fromCharacter.CharacterCenterTransform;
                    EffectFactory.RedBlink(targetCharacter);
                    Func<int, Transform, Vector3, BaseProjectile> createPiece = (columnIndex, source, hitPos) =>{
                        var projectile = ProjectileFactory.CreateProjectile(ProjectileType.EnergyPiece, prefab["Piece"].Prefab);
                        projectile.Fire(source.position, hitPos, null);
                        return projectile;
                    };
                    var forwardPos = prefab.ContainsKey("Pivot")? headPosition: fromPos.transform.position;
                    // PieceCount is a float compared with an int counter, so a fractional count
                    // rounds up: 3.5 fires 4 pieces (i = 0 to 3). Each piece flies from the
                    // target's character center toward the head pivot, or toward the source's
                    // center if there is no pivot.
                    for (int i=0; i < timing["PieceCount"]; ++i)
                        createPiece(0, targetPos, forwardPos);
                }
            });
        }

        /// <summary>
        /// Plays smoke and glow on the source, shakes it, then hits every target.
        /// </summary>
        [Handler]
        void ExecutionerHandle(SkurgeExecutionerTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var fromCharater = msg.From.Character;
            var prefab = msg.Trigger.TriggerPrefab;
            DelayedCall(timing["EffectStartTime"], () =>
            {
                EffectTool.PlayOnce(prefab["StartSmoke"].Prefab, fromCharater.BillboardTransform);
                EffectTool.PlayOnce(prefab["StartGlow"].Prefab, fromCharater.BillboardTransform);
            });
            DelayedCall(timing["ShakeStartTime"], () =>
            {
                fromCharater.transform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], Mathf.RoundToInt(timing["ShakeVibrato"]));
            });
            DelayedCall(timing["HitStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    // The smoke line is played on the source once for each target, so several
                    // targets produce several overlapping smoke lines.
                    PlayPrefab(msg.From, prefab["SmokeLine"]);
                    PlayDamaged(target.Character, msg.Trigger.HitData, prefab["Hit"]);
                }
            });
        }

        /// <summary>
        /// Plays the source effect and shake, then hits the targets one after another in a
        /// Sequence. Each hit is a callback followed by a HitDelay interval, so with HitDelay 0.1
        /// and 3 targets the hits land 0, 0.1 and 0.2 seconds after HitStartTime.
        /// </summary>
        [Handler]
        void OnHandle(SifTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var fromCharater = msg.From.Character;
            var prefab = msg.Trigger.TriggerPrefab;
            DelayedCall(timing["EffectStartTime"], () =>
            {
                EffectTool.PlayOnce(prefab["Self"].Prefab, fromCharater.BillboardTransform);
            });
            DelayedCall(timing["ShakeStartTime"], () =>
            {
                fromCharater.transform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], Mathf.RoundToInt(timing["ShakeVibrato"]));
            });

            DelayedCall(timing["HitStartTime"], () =>
            {
                var sqe = DOTween.Sequence();
                var characters = GetCharacterFromTargetSlots(msg.Targets);
                foreach (var target in characters)
                {
                    // Copying into ch gives each callback its own character for the damage and
                    // slash calls.
                    var ch = target;
                    sqe.AppendCallbackFix(()=>{
                        PlayDamaged(ch, msg.Trigger.HitData);
                        EffectFactory.Slash(ch.BillboardTransform);
                    });
                    sqe.AppendIntervalFix(timing["HitDelay"]);
                }
            });
        }
    }
}
