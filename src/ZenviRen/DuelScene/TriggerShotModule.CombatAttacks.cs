/*
 * Plays the visual effects for combat attacks in a duel scene. Each [Handler] OnHandle overload
 * takes one kind of combat message and reads string-keyed entries from its Data.Prefab,
 * Data.Timing and, where present, projectile or easing tables. It spawns effect prefabs with
 * PlayPrefab and places, aims or scales them, or passes them to helpers such as
 * EffectRotationHelper, EffectLengthHelper, MainTextureTargetContainer and TriggerPrefabHelper.
 * Staged attacks schedule each step with DelayedCall or a DOTween sequence, so the Timing values
 * set both when each step starts and the order of the steps. Closures capture values from the
 * message when it is handled, and those values are used when the scheduled steps run later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melvezo;
using DG.Tweening;
using DG.Tweening.Core;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.AssetBundle;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 트리거 생긴거가 너무 커서 따로 TriggerModule에서 가져옴
    /// </summary>
    partial class TriggerShotModule : TriggerShotModuleBase
    {
        [Handler]
        void OnHandle(FireMultipleProjectileCombatLeaderMessage msg)
        {
            var prefab = msg.Data.Prefab;
            var timing = msg.Data.Timing;
            // One bullet is fired for each position returned here, so the number of hit pivots
            // under the leader's figure sets the number of shots.
            var hitPivots = GetChildPivotPosition(msg.Leader.FigureTransform, prefab["HitPivot"].Prefab);
            // The y and z of startPos come from the attacker's pivot. Its x is overwritten inside
            // createStickBullet on every call, and each call writes the same value because it
            // depends only on From.Index.
            var startPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            var projData = msg.Data.ProjectileData;
            var seq = DOTween.Sequence();
            foreach (var hitPivot in hitPivots)
            {
                // A local copy gives each queued callback its own target rather than a shared one.
                var targetPos = hitPivot;
                // Each bullet is queued as a callback followed by an EachFireDelay gap. The first
                // bullet fires as soon as the sequence starts, and a trailing gap follows the last
                // one.
                seq.AppendCallbackFix(() => createStickBullet(targetPos));
                seq.AppendIntervalFix(timing["EachFireDelay"]);
            }

            void createStickBullet(Vector3 targetPos)
            {
                var size = Slot.GetSize();
                var leftMargin = projData.CurrentProjectileData.FloatData["LeftMargin"];
                var scaleX = projData.CurrentProjectileData.FloatData["ScaleX"];
                var scaleZ = projData.CurrentProjectileData.FloatData["ScaleZ"];

                var parent = Root.Find("Canvas/CombatTriggerLayer");
                // Only x is replaced, and it is taken from the attacker's slot column. Example:
                // size.x 100, Index 2 and leftMargin 10 give startPos.x = -200 - 100 + 50 + 10 =
                // -240 and targetPos.x = -140. The bullet therefore travels one slot width, ending
                // at the slot's centre plus the margin.
                startPos.x = -msg.From.Index * size.x - size.x + (size.x * 0.5f) + leftMargin;
                targetPos.x = -msg.From.Index * size.x + (size.x * 0.5f) + leftMargin;


                // Bullets are parented under Canvas/CombatTriggerLayer, so they move on a two-knot
                // UI path in that layer's space.
                var go = PlayPrefab(parent, prefab["PassiveStickBullet"]);

                {
                    var helper = go.GetComponent<UiPathMover>();
                    Debug.Assert(helper != null);
                    var path = new UiPath();
                    path.AddKnot(startPos, good: false);
                    path.AddKnot(targetPos, good: true);
                    helper.Move(path);
                }
                // The scale is set after the move starts. Y is always 1, and X and Z come from the
                // current projectile data.
                go.transform.localScale = new Vector3(scaleX, 1, scaleZ);
            }
        }

        /// <summary>
        /// Swing effect aimed from the attacker toward the target. The lambda collapses any angle
        /// above 160 to 0 and every other angle to 180, so only two facings are possible.
        /// </summary>
        [Handler]
        void OnHandle(SwingCombatMessage msg)
        {
            var prefab = msg.Data.Prefab;
            var startPos = msg.From.transform.position;
            var targetPos = msg.TargetPosition;
            var go = PlayPrefab(msg.From, prefab["Swing"]);
            var helper = go.GetComponent<EffectRotationHelper>();
            if (helper != null)
                helper.Process(startPos, targetPos, angle => angle > 160.0f ? 0.0f : 180.0f);
        }

        /// <summary>
        /// Two timed stages: the Hand effect starts at EffectStartTime and the attack starts at
        /// SwingStartTime.
        /// </summary>
        [Handler]
        void OnHandle(CaptainMarvelCombatMessage msg)
        {
            var prefab = msg.Data.Prefab;
            var timing = msg.Data.Timing;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(msg.From, prefab["Hand"]);
            });

            DelayedCall(timing["SwingStartTime"], () =>
            {
                // Positions are read when this delayed call runs, not when the message arrives, so
                // they reflect where the attacker is at that moment.
                var startPos = msg.From.transform.position;
                var targetPos = msg.TargetPosition;
                // The attack variant depends on the sign of the z difference. Example: start z 1
                // and target z 3 give 2, which picks AttackC. A negative difference picks AttackB,
                // and an exact tie picks Attack.
                var horizontalPos = targetPos.z - startPos.z;
                TriggerPrefab trigger;
                if (horizontalPos > 0)
                    trigger = prefab["AttackC"];
                else if (horizontalPos < 0)
                    trigger = prefab["AttackB"];
                else
                    trigger = prefab["Attack"];

                var go = PlayPrefab(msg.From, trigger);
                var helper = go.GetComponent<EffectRotationHelper>();
                if (helper != null)
                    helper.Process(startPos, targetPos, angle => angle > 160.0f ? 0.0f : 180.0f);
            });
        }
        
        /// <summary>
        /// Shoot effect aimed with no angle remapping. Its length child is then scaled from the
        /// ScaleX, ScaleY and ScaleZ values, which are read from the Timing table.
        /// </summary>
        [Handler]
        void OnHandle(CaptainMarvelCombatLeaderMessage msg)
        {
            var timing = msg.Data.Timing;
            var prefab = msg.Data.Prefab;
            var startPos = msg.From.transform.position;
            var targetPos = msg.TargetPosition;
            var go = PlayPrefab(msg.From, prefab["Shoot"]);
            {
                var helper = go.GetComponent<EffectRotationHelper>();
                if (helper != null)
                    helper.Process(startPos, targetPos);
            }
            {
                var helper = go.GetComponentInChildren<EffectLengthHelper>();
                if (helper != null)
                    helper.transform.localScale = new Vector3(timing["ScaleX"], timing["ScaleY"], timing["ScaleZ"]);
            }
        }

        [Handler]
        void OnHandle(CaptainMarvelSHIELDCombatLeaderMessage msg)
        {
            var timing = msg.Data.Timing;
            var prefab = msg.Data.Prefab;
            // The laser is aimed from the character's centre rather than from the slot transform.
            var startPos = msg.From.Character.CharacterCenterTransform.position;
            var targetPos = msg.TargetPosition;
            var go = PlayPrefab(msg.From, prefab["Shoot"]);
            TriggerPrefabHelper.ProcessLaserEffect(Root, go, startPos, targetPos);
            // The position is assigned after ProcessLaserEffect, so the pivot position is the one
            // that stays.
            go.transform.position = GetPivotPositionAt(msg.From.Character, msg.Pivot);
            {
                var helper = go.GetComponentInChildren<EffectLengthHelper>();
                if (helper != null)
                    helper.transform.localScale = new Vector3(timing["ScaleX"], timing["ScaleY"], timing["ScaleZ"]);
            }
        }
            
        /// <summary>
        /// Two identical projectiles, one at LeftPivot and one at RightPivot. Both are aimed along
        /// the same centre-to-defender direction, so they fly parallel instead of converging.
        /// </summary>
        [Handler]
        void OnHandle(GridCombatLeaderMessage msg)
        {
            var prefab = msg.Data.Prefab;
            var startPos = msg.From.Character.CharacterCenterTransform.transform.position;
            var endPos = msg.Defender.GetTargetPosition();
            Action<TriggerPrefab> createProjectile = (pivot) =>
            {
                var go = PlayPrefab(msg.From, msg.Data.Prefab["Shoot"]);
                var helper = go.GetComponent<EffectRotationHelper>();
                helper.Process(startPos, endPos);
                // The effect is moved to its pivot only after it is aimed, which keeps the
                // direction computed from the character centre.
                go.transform.position = GetPivotPositionAt(msg.From.Character, pivot);
            };

            createProjectile(prefab["LeftPivot"]);
            createProjectile(prefab["RightPivot"]);
        }

        /// <summary>
        /// Spear effect whose rotation helper sits on a child. The computed angle is turned by 90
        /// degrees before it is applied.
        /// </summary>
        [Handler]
        void OnHandle(SpearCombatMessage msg)
        {
            var prefab = msg.Data.Prefab;
            var startPos = msg.From.transform.position;
            var targetPos = msg.TargetPosition;
            var go = PlayPrefab(msg.From, prefab["Spear"]);
            var helper = go.GetComponentInChildren<EffectRotationHelper>();
            if(helper != null)
                helper.Process(startPos, targetPos, angle => angle + 90);
        }

        /// <summary>
        /// Nothing is played when the slot has no character.
        /// </summary>
        [Handler]
        void OnHandle(CorvusCombatLeaderMessage msg)
        {
            var prefab = msg.Data.Prefab;
            var character = msg.From.Character;
            if (character == null) return;
            var eff = PlayPrefab(msg.From, prefab["Swing"]);
            // A tween from 0 to 0 is used only as an update callback for its length: while the
            // effect stays active, it is snapped to the character's position on each update so it
            // follows the figure.
            DOTweenEx.ToFloat(0f, 0f, 3f, t => 
            {
                if (eff.activeSelf)
                    eff.transform.position = character.transform.position;
            });
        }
        
        [Handler]
        void OnHandle(BlackMambaCombatLeaderMessage msg)
        {
            var timing = msg.Data.Timing;
            var prefab = msg.Data.Prefab;
            // The pivot position is captured once, when the message arrives, and both the Start
            // and Shoot stages use it.
            var pivotPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            DelayedCall(timing["EffectStartTime"],
                () =>
                {
                  var go = PlayPrefab(msg.From, prefab["Start"]);
                  go.transform.position = pivotPos;  
                });

            DelayedCall(timing["ShootStartTime"],
                () =>
                {
                    var targetPos = msg.TargetPosition;
                    var go = PlayPrefab(msg.From, prefab["Shoot"]);
                    go.transform.position = pivotPos;
                    // The beam is stretched so its length matches the distance to the target,
                    // measured in slot heights. Example: a distance of 300 with a slot height of
                    // 100 gives a factor of 3, which triples the prefab's Y scale.
                    var scaleFactor = (targetPos - pivotPos).magnitude / Slot.GetSize().y;
                    var originalScale = go.transform.localScale;
                    go.transform.localScale = originalScale.OverrideY(originalScale.y * scaleFactor);
                    // LookAt turns the beam toward the target. X rotation is then forced to 90 so
                    // the stretched Y axis lies along that direction.
                    go.transform.LookAt(targetPos);
                    go.transform.localEulerAngles = go.transform.localEulerAngles.OverrideX(90);
                });

            DelayedCall(timing["DebuffStartTime"],
                () =>
                {
                    // Both debuff effects play on the leader at the same moment.
                    PlayPrefab(msg.Leader, prefab["Debuff"]);
                    PlayPrefab(msg.Leader, prefab["Debuff2"]);
                });
            
        }

        [Handler]
        void OnHandle(SpotCombatCharacterMessage msg)
        {
            var prefab = msg.Data.Prefab;
            var startPos = msg.From.transform.position;
            var endPos = msg.Target.transform.position;
            var angleZ = TriggerPrefabHelper.CalculateXZPlaneAngle(startPos, endPos);
            // The yaw snaps to one of two facings. Example: an angle of 120 gives 0 and an angle
            // of 200 gives 180. The Hand effect plays on the target, not on the attacker.
            var targetAngle = angleZ < 170 ? 0 : 180;
            var go = PlayPrefab(msg.Target, prefab["Hand"]);
            go.transform.localEulerAngles = go.transform.localEulerAngles.OverrideY(targetAngle);
        }

        [Handler]
        void OnHandle(SpotCombatLeaderMessage msg)
        {
            // Five stages, each started at its own Timing key: hand on the leader, shake of the
            // attacker's figure, flare, scan, and hit on the leader.
            var timing = msg.Data.Timing;
            var prefab = msg.Data.Prefab;

            DelayedCall(timing["HandStartTime"], () =>
            {
                PlayPrefab(msg.Leader, prefab["Hand"]);
            });

            DelayedCall(timing["ShakeStartTime"], () =>
            {
                // Vibrato is stored as a float in the Timing table and is cast to int for the
                // shake call.
                msg.From.Character.FigureImageTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"],
                    (int)timing["ShakeVibrato"]);
            });

            DelayedCall(timing["FlareStartTime"], () =>
            {
                PlayPrefab(msg.From, prefab["Flare"]);
            });

            DelayedCall(timing["ScanStartTime"], () =>
            {
                var go = PlayPrefab(msg.From, prefab["Scan"]);
                // The scan effect takes the attacking card's billboard sprite as its texture when
                // it has a MainTextureTargetContainer.
                var cardName = msg.From.Character.Card.Name;
                var targetContainer = go.GetComponent<MainTextureTargetContainer>();
                if(targetContainer != null)
                    targetContainer.Apply(AssetBundleManager.LoadCardAsset<Sprite>(cardName, "billboard"));
            });

            DelayedCall(timing["HitStartTime"], () =>
            {
                PlayPrefab(msg.Leader, prefab["Hit"]);
            });
        }

        [Handler]
        void OnHandle(ThunderBallCombatMessage msg)
        {
            var timing = msg.Data.Timing;
            var prefab = msg.Data.Prefab;
            var character = msg.From.Character;
            // Nothing is played when the slot has no character.
            if (character == null) return;
            var startPos = msg.From.transform.position;
            var targetPos = msg.Defender.GetCenterPosition();
            var targetAngle = TriggerPrefabHelper.CalculateXZPlaneAngle(startPos, targetPos);
            string direction;
            // The XZ angle is sorted into four uneven sectors. Examples: 340 and 10 give Top, 100
            // gives Right, 200 gives Bottom, and 250 gives Left.
            if (targetAngle > 330 || targetAngle <= 30)
                direction = "Top";
            else if (targetAngle > 30 && targetAngle <= 150)
                direction = "Right";
            else if (targetAngle > 150 && targetAngle <= 220)
                direction = "Bottom";
            else
                direction = "Left";

            // The animator controller for the chosen direction is loaded now, when the message
            // arrives, and is assigned later when the ball spawns.
            var runtimeAnimatorController = BundleResources.Load<RuntimeAnimatorController>($"Animation/FxAnim_ThunderBall_{direction}_Attack");
            var fromImage = character.FigureImageTransform.GetComponent<Image>();
            var fromName = character.Card.Name;
            // The image and card name are captured now, so the sprite swaps below act on this
            // character's figure.
            DelayedCall(timing["BallStartTime"], () => 
            {
                var go = PlayPrefab(msg.From, prefab["Ball"]);
                var animator = go.GetComponentInChildren<Animator>();
                animator.runtimeAnimatorController = runtimeAnimatorController;
            });

            // The figure shows billboard2 between SpriteChangeStartTime and SpriteReturnStartTime
            // and then returns to billboard. The result depends on the change time being earlier
            // than the return time.
            DelayedCall(timing["SpriteChangeStartTime"], () => 
            {
                var sprite = AssetBundleManager.LoadCardAsset<Sprite>(fromName, "billboard2");
                fromImage.sprite = sprite;
            });

            DelayedCall(timing["SpriteReturnStartTime"], () => 
            {
                var sprite = AssetBundleManager.LoadCardAsset<Sprite>(fromName, "billboard");
                fromImage.sprite = sprite;
            });
        }

        /// <summary>
        /// Fires a web line whose head travels to the target first. Its tail stays attached to the
        /// start point until TailShootStartTime and then follows the head.
        /// </summary>
        [Handler]
        void OnHandle(SpiderWebCombatLeaderMessage msg)
        {
            var slot = msg.Attacker.GetSlot();
            var timing = msg.Data.Timing;
            var prefab = msg.Data.Prefab;
            var easing = msg.Data.Easing;
            var go = EffectPrefabPool.Spawn(prefab["WebLine"].Prefab, Root);
            var webLine = go.GetComponent<WebLineController>();
            GameObject startPivot = null;
            Func<Vector3> getStartPosition;

            // With a Pivot entry, the start point is an inactive pooled object under the slot's
            // effect location, used only as a moving anchor. Without one, the start is the
            // attacker's centre.
            if (prefab.ContainsKey("Pivot"))
            {
                var pivotContainer = GetEffectPositionTransform(slot, prefab["Pivot"].EffectLocation);
                startPivot = EffectPrefabPool.Spawn(prefab["Pivot"].Prefab, pivotContainer);
                startPivot.SetActive(false);
                getStartPosition = () => startPivot.transform.position;
            }
            else
                getStartPosition = () => msg.Attacker.GetCenterPosition();
            
            // The start position is evaluated once here to place the line, and it is evaluated
            // again on every update of the wait tween below.
            webLine.Initialize(getStartPosition(), slot);
            webLine.FireHead(msg.TargetPosition, timing["ShootDuration"], easing["ShootEasing"]);

            var seq = DOTween.Sequence();
            // A tween from 0 to 0 acts as a timed wait. On each update it pins the tail to the
            // current start position, so the tail follows a moving attacker until the tail shot
            // begins.
            var delayWaitTween = DOTweenEx.ToFloat(0, 0, timing["TailShootStartTime"], t =>
            {
                webLine.Tail.position = getStartPosition();
            });
            var tailShootTween = webLine.FireTail(msg.TargetPosition, timing["TailShootDuration"], easing["TailShootEasing"]);
            seq.Append(delayWaitTween).Append(tailShootTween);
            // After the tail shot finishes, any pivot anchor is reactivated and returned to the
            // pool.
            seq.AppendCallbackFix(() => 
            {
                if (startPivot != null)
                {
                    startPivot.SetActive(true);
                    EffectPrefabPool.Despawn(startPivot, true);
                }
            });
        }

        /// <summary>
        /// Start effect at the pivot, then a distortion on the leader that is sized and textured
        /// from the leader's figure image.
        /// </summary>
        [Handler]
        void OnHandle(QuakeCombatLeaderMessage msg)
        {
            var timing = msg.Data.Timing;
            var prefab = msg.Data.Prefab;
            DelayedCall(timing["EffectStartTime"],
                () =>
                {
                    var go = PlayPrefab(msg.From, prefab["Start"]);
                    go.transform.position = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
                });
            DelayedCall(timing["DistortionStartTime"], () =>
            {
                var go = PlayPrefab(msg.Leader, prefab["Distortion"]);
                var targetContainer = go.GetComponent<MainTextureTargetContainer>();
                if (targetContainer != null)
                {
                    var leaderRect = msg.Leader.FigureImage.GetComponent<RectTransform>();
                    var leaderSize = leaderRect.rect;
                    foreach (var uiParticle in targetContainer.UiParticleTargets)
                    {
                        var main = uiParticle.ParticleSystem.main;
                        // startSize3D is turned on so the separate X, Y and Z start sizes take
                        // effect. Example: a leader rect of 200 by 300 gives particles 200 wide
                        // and 300 high, with Z fixed at 1.
                        main.startSize3D = true;
                        main.startSizeX = new ParticleSystem.MinMaxCurve(leaderSize.width);
                        main.startSizeY = new ParticleSystem.MinMaxCurve(leaderSize.height);
                        main.startSizeZ = new ParticleSystem.MinMaxCurve(1.0f);
                    }

                    // The particles are textured with the sprite the leader shows when this stage
                    // runs.
                    targetContainer.Apply(msg.Leader.FigureImage.sprite);
                }
            });
        }

        /// <summary>
        /// Same staged pattern as the quake handler, plus an attack effect aimed at the leader's
        /// billboard at AttackStartTime.
        /// </summary>
        [Handler]
        void OnHandle(BlackBoltCombatLeaderMessage msg)
        {
            var timing = msg.Data.Timing;
            var prefab = msg.Data.Prefab;
            DelayedCall(timing["EffectStartTime"],
                () =>
                {
                    PlayPrefab(msg.From, prefab["Start"]);
                });
            DelayedCall(timing["AttackStartTime"], () => 
            {
                var go = PlayPrefab(msg.From, prefab["Attack"]);
                var helper = go.GetComponentInChildren<EffectRotationHelper>();
                if(helper != null)
                {
                    var startPos = msg.From.transform.position;
                    var targetPos = msg.Leader.BillboardTransform.position;
                    helper.Process(startPos, targetPos);
                }
            });
            DelayedCall(timing["DistortionStartTime"], () =>
            {
                var go = PlayPrefab(msg.Leader, prefab["Distortion"]);
                var targetContainer = go.GetComponent<MainTextureTargetContainer>();
                if (targetContainer != null)
                {
                    var leaderRect = msg.Leader.FigureImage.GetComponent<RectTransform>();
                    var leaderSize = leaderRect.rect;
                    foreach (var uiParticle in targetContainer.UiParticleTargets)
                    {
                        var main = uiParticle.ParticleSystem.main;
                        main.startSize3D = true;
                        main.startSizeX = new ParticleSystem.MinMaxCurve(leaderSize.width);
                        main.startSizeY = new ParticleSystem.MinMaxCurve(leaderSize.height);
                        main.startSizeZ = new ParticleSystem.MinMaxCurve(1.0f);
                    }

                    targetContainer.Apply(msg.Leader.FigureImage.sprite);
                }
            });
        }

        [Handler]
        void OnHandle(WaspCombatLeaderMessage msg)
        {
            var timing = msg.Data.Timing;
            var prefab = msg.Data.Prefab;
            var character = msg.From.Character;
            // The original scale is captured when the message arrives, so the restore step puts
            // back the scale from before the shrink.
            var originalScale = character.FigureImageTransform.localScale;
            DelayedCall(timing["EffectStartTime"], () => 
            {
                // The figure is shrunk to 0.1 at the same moment the ScaleDown effect plays.
                character.FigureImageTransform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                PlayPrefab(character, prefab["ScaleDown"]);
            });
            // The return time comes from the message, not from the Timing table. The restore is
            // delayed by ScaleUpDuration on top of it. Example: a ReturnStartTime of 1.2 with a
            // ScaleUpDuration of 0.3 restores the scale at 1.5.
            DelayedCall(msg.ReturnStartTime, () => 
            {
                PlayPrefab(character, prefab["ScaleUp"]);
            });
            DelayedCall(msg.ReturnStartTime + timing["ScaleUpDuration"], () => 
            {
                character.FigureImageTransform.localScale = originalScale;
            });
            // Hiding and showing the figure are timed separately from the scale steps.
            DelayedCall(timing["HideImageStartTime"], () => 
            {
                character.FigureImageTransform.SetActive(false);
            });
            DelayedCall(timing["ShowImageStartTime"], () => 
            {
                character.FigureImageTransform.SetActive(true);
            });
        }

        [Handler]
        void OnHandle(VenomCombatMessage msg)
        {
            var go = PlayPrefab(msg.From, msg.Data.Prefab["Start"]);
            // The Start effect takes the attacker's billboard texture.
            MainTextureTargetContainer.Apply(go, msg.From.Character, "billboard");
        }

        [Handler]
        void OnHandle(DeathlokCombatLeaderMessage msg)
        {
            var prefab = msg.Data.Prefab;
            // Count, delay and random offsets come from the Missile entry, but each projectile is
            // created from the whole projectile data.
            var projData = msg.Data.ProjectileData.GetData(ProjectileType.Missile);
            var count = projData.FloatData["Count"];
            var delay = projData.FloatData["Delay"];
            var startPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            var targetPos = msg.Leader.BillboardTransform.position;
            var seq = DOTween.Sequence();
            // Count is a float, so the loop runs once for each whole i below it. Example: a Count
            // of 3 fires 3 missiles, and a Count of 3.5 fires 4.
            for (var i = 0; i < count; i++)
            {
                // Each missile gets its own x and y jitter within plus or minus RandomOffsetX and
                // RandomOffsetY, drawn now, when the message arrives. Z stays at the billboard's
                // value.
                var targetPosModify = targetPos + new Vector3(Random.Range(-projData.FloatData["RandomOffsetX"], projData.FloatData["RandomOffsetX"]),
                    Random.Range(-projData.FloatData["RandomOffsetY"], projData.FloatData["RandomOffsetY"]), 0);
                // Missiles leave the same pivot at intervals of Delay. The first one fires as soon
                // as the sequence starts.
                seq.AppendCallbackFix(() => ProjectileFactory.CreateProjectile(msg.Data.ProjectileData).Fire(startPos, targetPosModify));
                seq.AppendIntervalFix(delay);
            }
        }

        [Handler]
        void OnHandle(SandManCombatMessage msg)
        {
            var prefab = msg.Data.Prefab;
            // Three tables of rotation values sampled every 45 degrees, one table per Euler axis.
            // The 360 entry repeats the 0 entry, so the interpolation joins up across the wrap.
            IDictionary<int, float> unitCurves = new Dictionary<int, float>()
            {
                {0, -2.037f},
                {45, -11.224f},
                {90, -8.353f},
                {135, -10.695f},
                {180, 28.785f},
                {225, 12.913f},
                {270, -2.308f},
                {315, 4.206f},
                {360, -2.037f},
            };
            IDictionary<int, float> unitCurves2 = new Dictionary<int, float>()
            {
                {0, -43.794f},
                {45, -23.874f},
                {90, 3.657f},
                {135, -303.124f},
                {180, -252.17f},
                {225, -212.267f},
                {270, -156.079f},
                {315, -136.187f},
                {360, -43.794f},
            };
            IDictionary<int, float> unitCurves3 = new Dictionary<int, float>()
            {
                {0, 6.128f},
                {45, -34.518f},
                {90, -61.494f},
                {135, -38.967f},
                {180, -50.116f},
                {225, -23.173f},
                {270, -30.028f},
                {315, -17.788f},
                {360, 6.128f},
            };

            // Finds the 45-degree segment that contains the angle and interpolates linearly
            // between its two ends. Example: 100 with unitCurves lies in 90 to 135, so fraction =
            // 1 - 35/45 ≈ 0.222 and the result ≈ -8.353 + 0.222 × (-2.342) ≈ -8.873.
            var getUnitCurve = new Func<float, IDictionary<int, float>, float>((origAngle, dictionary) =>
            {
                for (var index = 0; index < 8; ++index)
                {
                    var leftAngle = 45 * index;
                    var rightAngle = 45 * (index + 1);
                    if (leftAngle <= origAngle && origAngle < rightAngle)
                    {
                        var fraction = 1f - (rightAngle - origAngle) / 45f;

                        return Mathf.Lerp(dictionary[leftAngle], dictionary[rightAngle], fraction);
                    }
                }
                // Angles outside the range from 0 up to but not including 360 match no segment and
                // give -1.
                return -1;
            });

            var startPos = msg.From.transform.position;
            var targetPos = msg.TargetPosition;
            var angle = TriggerPrefabHelper.CalculateXZPlaneAngle(startPos, targetPos);
            // 이미지 상으로 슬래쉬가 발생하는 시작 포지션과 현재 캐릭터 포지션의 약간 차이가 존재합니다(왼쪽)
            // x축으로 반시계 방향으로 fx가 기울어지는걸 캐릭터의 공격 방향에 따라 회전시켜준 것에 대한 보정(오른쪽)
            // ddd에서 적용한 로직을 적용하려 했으나, 끝점 타입이 다르고,offset이 적용된것 같아 보여 별개로 적용
            var rad = angle * Mathf.Deg2Rad;
            // Example offsets: angle 0 gives (-0.1, -0.21, 0.35), angle 90 gives about (-0.227,
            // -0.21, 0.05), and angle 180 gives (-0.28, -0.21, 0.35).
            var slashOffset = new Vector3(-Mathf.Sin(rad / 2) * 0.18f - 0.1f
                                        , -Mathf.Sin(rad * 2) * 0.08f - 0.21f
                                        , Mathf.Cos(rad + Mathf.PI / 2) * 0.3f + 0.35f);
            // Each Euler axis is interpolated from its own table at the same attack angle.
            var adjustAngle = new Vector3(
                  getUnitCurve(angle, unitCurves)
                , getUnitCurve(angle, unitCurves2)
                , getUnitCurve(angle, unitCurves3));
            // The root of the effect sits at the pivot. The offset and rotation are applied to the
            // Slash_Pivot child, so they act relative to that pivot.
            var go = PlayPrefab(msg.From, prefab["Slash"]);
            go.transform.position = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            var slash = go.FindChildByName("Slash_Pivot");
            slash.transform.localPosition = slashOffset;
            slash.transform.localEulerAngles = adjustAngle;
        }
    }
}
