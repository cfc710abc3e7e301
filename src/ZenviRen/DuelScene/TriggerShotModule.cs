/*
 * Plays combat visual effects, one [Handler] method per combat message type. Each handler reads
 * string-keyed prefab, timing and easing tables from the message data. It spawns effect prefabs at
 * character pivots, slots or leaders, and aims or stretches them toward a target position. Timed
 * steps are staged through DelayedCall or DOTween sequences. Positions read before a delayed step
 * are captured by the closure, while positions read inside the step are taken when it runs. Root,
 * Slot, PlayPrefab and the pivot helpers come from the shared base.
 */
using Melvezo;
using System;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.AssetBundle;
using System.Linq;
using UnityEngine.Rendering;
using ZenviRen.CommonTools;

namespace ZenviRen.DuelScene {
    /// <summary>
    /// DuelScene의 트리거에 의한 효과 연출을 모아놨습니다.
    /// </summary>
    partial class TriggerShotModule : TriggerShotModuleBase {
        #region Attack

        #region Projectile

        [Handler]
        void OnHandle(FireCombatProjectileMessage msg) {
            var projData = msg.ProjectileData.CurrentProjectileData;
            // An empty prefab entry ends the handler before the factory call, so no projectile is
            // created for it.
            if (projData.ProjectilePrefab.IsNullOrEmpty()) return;
            var projectile = ProjectileFactory.CreateProjectile(msg.ProjectileData);

            // Without a Pivot the shot starts at the attacker's center; with one it starts at that
            // pivot on the character in the attacker's slot. It always ends at the defender's
            // center, and the completion callback does nothing.
            var startPos = msg.Pivot == null ? msg.Attacker.GetCenterPosition() : GetPivotPositionAt(msg.Attacker.GetSlot().Character, msg.Pivot);
            projectile.Fire(startPos, msg.Defender.GetCenterPosition(), () => {
            });
        }

        #endregion

        #region Prefab

        [Handler]
        void OnHandle(PlayPrefabCombatMessage msg) {
            // A message missing either its target or its prefab is ignored, so InitAction is never
            // called for it.
            if (msg.Target == null ||
                msg.Prefab == null) return;
            GameObject spawnedObject;
            if (msg.Pivot == null)
                spawnedObject = PlayPrefab(msg.Target, msg.Prefab, msg.ForcePlay);
            else
                spawnedObject = PlayPrefabAt(msg.Target, msg.Prefab, msg.Pivot, msg.ForcePlay);

            // InitAction is optional and receives the spawned object from whichever branch
            // produced it.
            if (msg.InitAction != null)
                msg.InitAction(spawnedObject);
        }

        #endregion

        #region Laser

        [Handler]
        void OnHandle(LaserCombatMessage msg) {
            var timingData = msg.Data.Timing;
            var prefabData = msg.Data.Prefab;
            var easingData = msg.Data.Easing;
            var character = msg.From.Character;

            // Returning before the pool spawn means a message without a character never takes a
            // beam from the pool.
            if (character == null)
            {
                return;
            }

            // The beam is taken from the pool and its children are looked up right away, but it
            // stays hidden until LaserStartTime. The sequence below returns it to the pool.
            var beam = EffectPrefabPool.Spawn(prefabData["Laser"].Prefab, Root);
            var startPivot = beam.transform.FindChildByName("Pivot");
            var endPivot = beam.transform.FindChildByName("MovePivot");

            var beamRed = beam.transform.FindChildByName("BlackLine");

            // BlackLine is switched off here and is not switched on anywhere in this handler.
            beam.SetActive(false);
            beamRed.SetActive(false);
            

            DelayedCall(timingData["EffectStartTime"], () => {
                // The pivot is read inside the callback, so the start effect follows where the
                // character is when the delay ends, not when the message arrived.
                var pos = GetPivotPositionAt(character, prefabData["Pivot"]);
                var start = PlayPrefab(character, prefabData["Start"]);
         
                start.transform.position = pos;
            });

            DelayedCall(msg.LaserStartTime, delegate {
                var pos = GetPivotPositionAt(character, prefabData["Pivot"]);
                beam.SetActive(true);
                
                // Both pivots start on the same point and only MovePivot is tweened, so the span
                // between them grows from zero toward TargetPosition.
                startPivot.transform.position = pos;
                endPivot.transform.position = pos;
               var seq = DOTween.Sequence();
                var moveTweener = endPivot.transform.DOMove(msg.TargetPosition, timingData["MoveDuration"]).SetEase(easingData["MoveEasing"]);
                seq.Append(moveTweener);
                // Example: MoveDuration 0.3 and AfterArriveDuration 0.5 despawn the beam 0.8
                // seconds after LaserStartTime.
                seq.AppendIntervalFix(timingData["AfterArriveDuration"]);
                seq.AppendCallbackFix(() => {
                    EffectPrefabPool.Despawn(beam, true);
                });
            });
        }
        #endregion
        #region Destroyer

        [Handler]
        void OnHandle(DestroyerCombatMessage msg) {
            var prefabData = msg.Data.Prefab;
            var character = msg.From.Character;
            if (character == null)
            {
                return;
            }
            // Both eye positions are read once, before any effect plays.
            var leftPosition = GetPivotPositionAt(character, prefabData["LeftEyePivot"]);
            var rightPosition = GetPivotPositionAt(character, prefabData["RightEyePivot"]);

            // Each shot is placed at its start point and stretched to the end point. It is then
            // moved under Root and aimed with LookAt. Only the local X angle is then forced to 90,
            // so the yaw from LookAt is kept.
            Action<Vector3, Vector3> fire = (startPos, endPos) => {
                var effect = PlayPrefab(msg.From, prefabData["Shoot"]);
                effect.transform.position = startPos;
                EffectLengthHelper.Process(effect, startPos, endPos);
                effect.transform.SetParent(Root);
                effect.transform.LookAt(endPos);
                effect.transform.localEulerAngles = effect.transform.localEulerAngles.OverrideX(90);
            };

            PlayPrefab(msg.From, prefabData["Start"]);
            fire(leftPosition, msg.TargetPosition);
            fire(rightPosition, msg.TargetPosition);
        }

        #endregion

        #region Ultron

        [Handler]
        void OnHandle(UltronCombatMessage msg) {
            var prefabData = msg.Data.Prefab;

            var character = msg.From.Character;
            if (character == null)
            {
                return;
            }

            // Each beam plays a muzzle effect at its start point and a Shoot effect that
            // ProcessLaserEffect fits between the two points under Root.
            Action<Vector3, Vector3> createBeam = (startPos, endPos) => {
                var bulletStart = PlayPrefab(msg.From, prefabData["Start"]);
                bulletStart.transform.position = startPos;

               var beam = PlayPrefab(msg.From, prefabData["Shoot"]);
               TriggerPrefabHelper.ProcessLaserEffect(Root, beam, startPos, endPos);
            };

            Vector3 leftPosition = GetPivotPositionAt(character, prefabData["LeftPivot"]);
            createBeam(leftPosition, msg.TargetPosition);

            // The left beam is always fired, and the right one only when the data has a RightPivot
            // entry. Single-pivot data therefore yields one beam.
            if (prefabData.ContainsKey("RightPivot"))
            {
                var rightPosition = GetPivotPositionAt(character, prefabData["RightPivot"]);
                createBeam(rightPosition, msg.TargetPosition);
            }
        }

        #endregion

        #region Thor

        [Handler]
        void OnHandle(ThorCombatLeaderMessage msg) {
            var prefabData = msg.Data.Prefab;
            var timingData = msg.Data.Timing;
            
            DelayedCall(timingData["ThorEffectStartTime"], () => {
                var bg = PlayPrefab(msg.From, prefabData["BackEffect"]);
                // The back effect is moved to the first sibling slot so that, in sibling-ordered
                // drawing, it sits behind the front effect spawned next.
                bg.transform.SetAsFirstSibling();
                var fg = PlayPrefab(msg.From, prefabData["FrontEffect"]);
            });

            DelayedCall(timingData["ThunderShootStartTime"], () => {
                var targetPivot = msg.Defender.GetTargetPosition();

                var distance = targetPivot - msg.From.transform.position;
                // Beam length is measured in slot heights. Example: a distance of 300 with a slot
                // size y of 150 gives 2, which becomes the lightning child's Y scale.
                var length = distance.magnitude / Slot.GetSize().y;

                var character = msg.From.Character;
                // The vibrato is fixed at 60, while duration and strength come from the timing
                // table.
                character.FigureImageTransform.DOShakePosition(timingData["ShakeDuration"], timingData["ShakeStrength"], 60);

                var thunderEffect = EffectTool.PlayOnce(prefabData["Thunder"].Prefab, msg.From.transform);
                thunderEffect.transform.localScale = Vector3.one;
                thunderEffect.transform.SetParent(Root);
                thunderEffect.transform.LookAt(targetPivot);

                var euler = thunderEffect.transform.localEulerAngles;
                // LookAt points the effect at the target, then the X angle is overridden to 90
                // while Y and Z are kept.
                thunderEffect.transform.localEulerAngles = euler.OverrideX(90);

                var particle = thunderEffect.transform.FindChildByName("Fx_Dule_Thor_Lightning_Default");
                particle.localScale = new Vector3(1, length, 1);
            });

            DelayedCall(timingData["HitEffectStartTime"], () => {
                var targetLeader = msg.Defender.GetLeader();
                // The hit effect is skipped when the defender has no leader.
                if (targetLeader != null)
                {
                    PlayPrefab(targetLeader, prefabData["HitEffect"]); 
                }
            });
        }

        #endregion

        #region Electro

        [Handler]
        void OnHandle(ElectroCombatLeaderMessage msg) {
            var timingData = msg.Data.Timing;
            var prefabData = msg.Data.Prefab;

            var leftPos = GetPivotPositionAt(msg.From.Character, prefabData["LeftPivot"]);
            var rightPos = GetPivotPositionAt(msg.From.Character, prefabData["RightPivot"]);

            //장판 이펙트
            DelayedCall(timingData["ShockerEffectStartTime"], () => {
                var bg = PlayPrefab(msg.From, prefabData["BackEffect"]);
                bg.transform.SetAsFirstSibling();
                var fg = PlayPrefab(msg.From, prefabData["FrontEffect"]);
            });

            //공격
            DelayedCall(timingData["ShootStartTime"], () => {
                PlayPrefab(msg.From, prefabData["Shoot"]);
            });
        }


        #endregion

        #region Thanos

        [Handler]
        void OnHandle(ThanosCombatLeaderMessage msg) {
            var timingData = msg.Data.Timing;
            var prefabData = msg.Data.Prefab;

            // The start point is captured when the message arrives.
            var startPos = GetPivotPositionAt(msg.From.Character, prefabData["Pivot"]);
            
            DelayedCall(timingData["EffectStartTime"], () => {
                // Start plays at StartPivot when the data defines one, otherwise at the default
                // PlayPrefab placement.
                if (prefabData.ContainsKey("StartPivot"))
                {
                    PlayPrefabAt(msg.From, prefabData["Start"], prefabData["StartPivot"]); 
                }
                else
                {
                    PlayPrefab(msg.From, prefabData["Start"]);
                }
            });
            DelayedCall(timingData["ShootStartTime"], () => {
                // The end point is read when the shot fires, so it follows the leader's position
                // at that moment.
                var endPos = msg.Leader.transform.position;
                var bg = EffectTool.PlayOnce(prefabData["Shoot"].Prefab, Root);
                // The color variation is applied before the effect is positioned, stretched and
                // aimed.
                ProcessColorVariation(bg, prefabData["Shoot"]);
                bg.transform.position = startPos;
                EffectLengthHelper.Process(bg, startPos, endPos);
                bg.transform.LookAt(endPos);
                bg.transform.localEulerAngles = bg.transform.localEulerAngles.OverrideX(90);
            });
        }

        #endregion

        #region Single Beam


        [Handler]
        void OnHandle(FireSingleBeamCombatMessage msg) {
            var prefabData = msg.Data.Prefab;

            Vector3 startPos = GetPivotPositionAt(msg.From.Character, prefabData["Pivot"]);

            // Uses the same placement steps as the Thanos shot, but fires at once toward
            // msg.TargetPosition instead of after a delay.
            Action<Vector3, Vector3> fire = (from, to) => {
                var bg = EffectTool.PlayOnce(prefabData["Shoot"].Prefab, Root);
                ProcessColorVariation(bg, prefabData["Shoot"]);
                bg.transform.position = from;
                EffectLengthHelper.Process(bg, from, to);
                bg.transform.LookAt(to);
                bg.transform.localEulerAngles = bg.transform.localEulerAngles.OverrideX(90);
            };

            fire(startPos, msg.TargetPosition);
        }

        #endregion

        #region Whiplash

        [Handler]
        void OnHandle(WhiplashCombatMessage msg) {
            var character = msg.From.Character;

            if (character == null)
            {
                return;
            }

            // The white blink, sprite swap and claw effects all happen at once. Only the sprite
            // restore is delayed.
            EffectFactory.WhiteBlink(character, "billboard2");

            var charName = character.Card.Name;
            var figureImage = character.Figure.Image;
            // The current sprite is saved before the swap below so the delayed call can put it
            // back.
            var originSprite = figureImage.sprite;

            var prefabData = msg.Data.Prefab;

            Vector3 slotPos = msg.From.transform.position;
            Vector3 targetPos = msg.TargetPosition;
            var angle = slotPos.CalculateXZPlaneAngle(targetPos);
            // xAngle flips to 180 only for XZ angles strictly between 40 and 200. For example, 90
            // gives 180 and 30 gives 0.
            var xAngle = (40f < angle && angle < 200f) ? 180 : 0;
            // Z is zero when slot and target share the same z. Otherwise it is ±90, following the
            // sign of the cosine of angle.
            var zAngle = Mathf.Approximately(slotPos.z, targetPos.z) ? 0.0f : Mathf.Sign(Mathf.Cos(angle * Mathf.Deg2Rad)) * 90.0f;
            // Example: an angle of 120 with differing z gives (0, 180, -90), and an angle of 30
            // gives (0, 0, 90).
            var effAngle = new Vector3(0, xAngle, zAngle);
            Debug.Log(effAngle);

            var spr = AssetBundleManager.LoadCardAsset<Sprite>(charName, "billboard2");
            figureImage.sprite = spr;

            // Both claws share effAngle and differ only in the pivot they are placed at.
            Action<TriggerPrefab> clawEffect = (pivotPrefab) => {
                var pos = GetPivotPositionAt(character, pivotPrefab);
                var bg = PlayPrefab(msg.From, prefabData["Attack"]);
                bg.transform.position = pos;
                bg.transform.localEulerAngles = effAngle;
            };

            clawEffect(prefabData["LeftPivot"]);
            clawEffect(prefabData["RightPivot"]);

            var duration = msg.Data.Timing["ReturnSpriteDelay"];
            // After ReturnSpriteDelay the figure goes back to the sprite saved before the swap.
            DelayedCall(duration, () => {
                figureImage.sprite = originSprite;
            });
        }

        #endregion

        #region Shocker

        [Handler]
        void OnHandle(ShockerCombatLeaderMessage msg) {
            var timingData = msg.Data.Timing;
            var prefabData = msg.Data.Prefab;

            var leftPos = GetPivotPositionAt(msg.From.Character, prefabData["LeftPivot"]);
            var rightPos = GetPivotPositionAt(msg.From.Character, prefabData["RightPivot"]);

            //장판 이펙트
            DelayedCall(timingData["ShockerEffectStartTime"], () => {
                var bg = PlayPrefab(msg.From, prefabData["BackEffect"]);
                bg.transform.SetAsFirstSibling();
                var fg = PlayPrefab(msg.From, prefabData["FrontEffect"]);
            });

            //공격
            DelayedCall(timingData["ShootStartTime"], () => {
                PlayPrefab(msg.From, prefabData["Shoot"]);
            });
        }

        #endregion

        #region Slash

        [Handler]
        void OnHandle(SlashCombatMessage msg) {
            var prefabData = msg.Data.Prefab;
            var effect = PlayPrefab(msg.From, prefabData["Slash"]);
            // The rotation helper is searched in children, so it may sit below the effect root.
            var helper = effect.GetComponentInChildren<EffectRotationHelper>();

            var slotPos = msg.From.transform.position;
            var targetPos = msg.TargetPosition;
            var angle = helper.CalculateAngle(slotPos, targetPos, helper.GetAxis());
            // Example: an angle of 100 gives (0, 180, 0), 200 gives (0, 0, 0), and 300 gives (180,
            // 0, 0).
            var xAngle = 80f < angle && angle < 230f ? 0 : 180;
            var yAngle = angle < 170f ? 180 : 0;
            helper.transform.localEulerAngles = new Vector3(xAngle, yAngle, 0);
        }

        #endregion

        #region Claw

        [Handler]
        void OnHandle(ClawCombatMessage msg) {
            var prefabData = msg.Data.Prefab;
            // The claw plays on the defender's leader when the defender is a leader, otherwise on
            // the defender's slot.
            var effect = msg.Defender.IsLeader ? PlayPrefab(msg.Defender.GetLeader(), prefabData["Claw"]) : PlayPrefab(msg.Defender.GetSlot(), prefabData["Claw"]);
            var helper = effect.GetComponent<EffectRotationHelper>();
            // Here the helper must be on the effect root itself; without it the effect plays
            // unrotated.
            if (helper == null)
            {
                return;
            }
            var sourcePos = msg.From.transform.position;
            var destPos = msg.Defender.GetTargetPosition();
            // The rule maps angles strictly between 30 and 170 to 180, and every other angle to 0.
            helper.Process(sourcePos, destPos, (angle) => 30f < angle && angle < 170f ? 180 : 0);
        }

        #endregion

        #region DoctorOctopus

        [Handler]
        void OnHandle(DoctorOctopusCombatMessage msg) {

            String key;
            // A leader defender picks its side by owner: Right for the opposing player, Left for
            // the local player.
            if (msg.Defender.IsLeader)
                key = msg.Defender.PlayerNo != msg.MyPlayerNo ? "Right" : "Left";
            else
            {
                var fromPos = msg.From.transform.position;
                var toPos = msg.Defender.GetTargetPosition();
                var angle = fromPos.CalculateXZPlaneAngle(toPos);
                // For other targets the XZ angle decides. For example, 90 picks Right and 270
                // picks Left.
                key = angle < 180 ? "Right" : "Left";
            }

            PlayPrefab(msg.From, msg.Data.Prefab[key]);

        }

        #endregion

        #region WarMachine

        [Handler]
        private void OnHandle(WarMachineCombatMessage msg) {
            var projData = msg.Data.ProjectileData.CurrentProjectileData;
            var prefabData = msg.Data.Prefab;
            var timingData = msg.Data.Timing;

            var character = msg.From.Character;

            Vector3 leftPos = GetPivotPositionAt(character, prefabData["LeftPivot"]);
            Vector3 rightPos = GetPivotPositionAt(character, prefabData["RightPivot"]);

            // The whole salvo is laid out in one sequence up front. Missile i fires after the
            // preceding random-length intervals.
            var seq = DOTween.Sequence();
            var count = (int)timingData["MissileCount"];
            for (var i = 0; i < count; i++) {
                // Even indices fire from the left pivot and odd ones from the right. For example,
                // a count of 3 fires left, right, left.
                var fromPos = i % 2 == 1 ? rightPos : leftPos;
                var toPos = msg.Target.BillboardTransform.position;
                var isLast = i == count - 1;
                // The target and its random offset are fixed when the loop runs, not when the
                // missile fires. The two-argument Vector3 leaves z at 0, so only X and Y are
                // jittered.
                toPos += new Vector3(UnityEngine.Random.Range(-projData.FloatData["RandomOffsetX"], projData.FloatData["RandomOffsetX"]), UnityEngine.Random.Range(-projData.FloatData["RandomOffsetY"], projData.FloatData["RandomOffsetY"]));
                seq.AppendCallbackFix(() => {
                    var prefab = projData.ProjectilePrefab;
                    var proj = ProjectileFactory.CreateProjectile(msg.Data.ProjectileData.ProjectileType, prefab);
               
                    proj.Fire(fromPos, toPos, null);
                    // Only the last missile gets ProcessAfterComplete, assigned after Fire is
                    // called. With a count of 0 no missile is fired and it is never assigned.
                    if (isLast)
                    {
                        proj.FireCompleteAction = msg.ProcessAfterComplete;
                    }
                });
                // Each gap is MissileDelay scaled by 0.9 to 1.1. For example, a delay of 0.2 gives
                // 0.18 to 0.22 seconds.
                seq.AppendIntervalFix(timingData["MissileDelay"] * UnityEngine.Random.Range(0.9f, 1.1f));
            }
        }

        #endregion

        #region HulkCombat

        [Handler]
        void OnHandle(HulkCombatOnHitMessage msg) {
            var prefabData = msg.Data.Prefab;

            var startPos = msg.From.transform.position;
            var endPos = msg.TargetPosition;
            var yaw = endPos.z - startPos.z;
            TriggerPrefab hitPrefab;
            // The prefab is chosen by the sign of the z difference: positive picks AttackC,
            // negative picks AttackB, and an exactly equal z picks Attack.
            if (yaw > 0) hitPrefab = prefabData["AttackC"];
            else if (yaw < 0) hitPrefab = prefabData["AttackB"];
            else hitPrefab = prefabData["Attack"];
            var hit = PlayPrefab(msg.From, hitPrefab);

            var helper = hit.GetComponent<EffectRotationHelper>();
            if(helper != null)
            {
                // Angles above 160 map to 0, and all others to 180.
                helper.Process(startPos, endPos, (angle) => 160f < angle ? 0f : 180f);
            }
        }

        [Handler]
        void OnHandle(HulkCombatStartShakeMessage msg) {
            var character = msg.From.Character;
            var timingData = msg.Data.Timing;
            var prefabData = msg.Data.Prefab;

            PlayPrefab(msg.From, prefabData["Start"]);
            // ShakeVibrato is stored as a float and truncated by the int cast. For example, 10.9
            // becomes 10.
            character.FigureTransform.DOShakePosition(timingData["ShakeDuration"], timingData["ShakeStrength"], (int)timingData["ShakeVibrato"]);
        }

        [Handler]
        void OnHandle(HulkCombatSpeedlineMessage msg) {
            var character = msg.From.Character;
            var prefabData = msg.Data.Prefab;

            // The speedline is played under the character transform rather than under Root.
            var speedlineObj = EffectTool.PlayOnce(prefabData["Speedline"].Prefab, character.transform);

            var endPos = msg.TargetPosition;
            var startPos = msg.From.transform.position;

            var helper = speedlineObj.GetComponent<EffectRotationHelper>();
            if(helper != null)
            {
                helper.Process(startPos, endPos);
            }
        }

        #endregion

        #region Carnage

        [Handler]
        void OnHandle(CarnageCombatMessage msg) {
            var character = msg.From.Character;

            if (character == null)
            {
                return;
            }

            var bg = PlayPrefab(msg.From, msg.Data.Prefab["Back"]);
            // The back effect is moved to the first sibling slot before the front effect is
            // spawned.
            bg.transform.SetAsFirstSibling();
            var fg = PlayPrefab(msg.From, msg.Data.Prefab["Front"]);

            // Only a front effect that carries MainTextureTargetContainer receives the character's
            // billboard sprite.
            var helper = fg.GetComponent<MainTextureTargetContainer>();
            if(helper != null)
            {
                var spr = AssetBundleManager.LoadCardAsset<Sprite>(character.Card.Name, "billboard");
                helper.Apply(spr);
            }
            

            var slotWorld = PlayPrefab(msg.From, msg.Data.Prefab["Slot"]);
            DOTweenEx.ToFloat(0, 1, 3, (t) => { //한프레임쉐이크같은 짧은 프레임의 경우 1초 간격으로 딜레이가 발생할 수 있기 때문에 DOTween으로 수정
                    // For three seconds the slot effect is moved onto the character every update.
                    // The null and active checks stop the moves once the object is destroyed or
                    // disabled.
                    if (slotWorld != null && slotWorld.activeSelf) {
                        slotWorld.transform.position = character.transform.position;
                    }
                });
        }

        #endregion

        #region EricBrooks

        [Handler]
        void OnHandle(EricBrooksCombatLeaderMessage msg) {
            var timingData = msg.Data.Timing;
            var fromCharacter = msg.From.Character;
            var prefabData = msg.Data.Prefab;

            // headPosition keeps its zero value without a Pivot entry, but each later use is
            // guarded by the same ContainsKey check.
            Vector3 headPosition = Vector3.zero;
            if (prefabData.ContainsKey("Pivot"))
            {
                headPosition = GetPivotPositionAt(fromCharacter, prefabData["Pivot"]);
            }

            DelayedCall(timingData["TriggerBlinkStartTime"], () => {
                EffectFactory.RedBlink(fromCharacter);
            });

            //이펙트 시작시간
            //에너지 뿜뿜
            DelayedCall(timingData["BladeEffectStartTime"], () => {
                var effect = PlayPrefab(msg.From, prefabData["Start"]);
                if (prefabData.ContainsKey("Pivot"))
                {
                    effect.transform.position = headPosition;
                }
            });

            DelayedCall(timingData["AbsorbStartTime"], () => {
                // The pieces fly from the target leader's billboard to the attacker's head or
                // center, drawing energy toward the attacker.
                Vector3 endPos = msg.TargetLeader.BillboardTransform.position;
                var startTransform = fromCharacter.CharacterCenterTransform;
                var charBillboard = msg.TargetLeader;
                EffectFactory.RedBlinkLeader(charBillboard);

                var startPos = prefabData.ContainsKey("Pivot") ? headPosition : startTransform.position;
                // PieceCount is compared as a float, so a fractional count rounds up. For example,
                // 2.5 fires three pieces (i = 0, 1, 2).
                for (var i = 0; i < timingData["PieceCount"]; i++) {
                    var proj = ProjectileFactory.CreateProjectile(ProjectileType.EnergyPiece, prefabData["Piece"].Prefab);
                    proj.Fire(endPos, startPos, null);
                }

                // The hit plays on the target leader in the same step as the pieces are fired, not
                // when they arrive.
                PlayPrefab(msg.TargetLeader, prefabData["Hit"]);
            });
        }

        #endregion

        #region CaptainAmerica

        [Handler]
        void OnHandle(CaptainAmericaCombatLeaderMessage msg) {
            var prefabData = msg.Data.Prefab;
            var timingData = msg.Data.Timing;
            var easingData = msg.Data.Easing;

            var selfLeaderPos = msg.From.Character.CharacterCenterTransform.position;

            // 방패 오브젝트를 생성
            var shield = EffectPrefabPool.Spawn(prefabData["Shield"].Prefab);
            shield.transform.position = selfLeaderPos;

            // 리더 캐릭터 주변 고정 포지션들을 뽑아냅니다.
            var hitPivots = GetChildPivotPosition(msg.TargetLeader, prefabData["HitPivot"]);
            var seq = DOTween.Sequence();

            // The first pivot is taken out of the list so the bounce loop below only visits the
            // remaining ones.
            var firstPos = hitPivots[0];
            hitPivots.RemoveAt(0);

            //소스 리더 -> 타겟 리더 날라감
            seq.Append(shield.transform.DOMove(firstPos, timingData["ToLeaderDuration"])
                .SetEase(easingData["ToLeaderEasing"]));
            seq.AppendCallbackFix(() => {
                var hitPrefabToLeader = PlayPrefab(msg.TargetLeader, prefabData["Hit"]);
                hitPrefabToLeader.transform.position = firstPos; //타겟지점에서 히트 한번
            });

            //타겟 리더 주변 바운싱
            foreach (var targetPos in hitPivots) {
                seq.Append(shield.transform.DOMove(targetPos, timingData["EachBounceDuration"])
                    .SetEase(easingData["EachBounceEasing"]));
                seq.AppendCallbackFix(() => {
                    var newHit = PlayPrefab(msg.TargetLeader, prefabData["Hit"]);
                    newHit.transform.position = targetPos;
                });
            }

            // 타겟 리더 -> 소스 리더에 다시 원위치 시켜집
            seq.Append(shield.transform.DOMove(selfLeaderPos, timingData["ReturnDuration"]).SetEase(easingData["ReturnEasing"]));
            //방패이펙트 초기화
            var projController = shield.GetComponent<ProjectileController>();
            seq.AppendCallbackFix(() => {
                projController.CompleteAction();
            });
        }

        #endregion

        #endregion
    }
}
