/*
 * Handles the duel scene's trigger messages. Each [Handler] OnHandle overload takes one message
 * type and turns it into visuals: prefabs, DOTween moves and shakes, projectiles, timelines and UI
 * resource effects. Most handlers read string-keyed Timing, Prefab and Easing dictionaries from
 * the message data and schedule their steps through DelayedCall, so every key they read must exist
 * in that data. Closures share captured locals between scheduled steps, so a later step only sees
 * what an earlier one has already assigned. Longer-lived state lives outside the handlers: tweens
 * go to Holder or ActiveTweenPool, shield actions to DynamicHandler and pooled objects to
 * EffectPrefabPool.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using DG.Tweening;
using DG.Tweening.Core;
using Melvezo;
using IxmeZa;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using ZenviRen.UI;
using ZenviRen.Data;
using UnityEngine.Events;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Trigger에 의한 Prefab, projectile, UI 연출을 처리한다.
    /// </summary>
    partial class TriggerShotModule : TriggerShotModuleBase
    {
        // 두 촉수가 목표 위치로 날아갔다가 시작 위치로 되돌아오는 trigger
        #region VenomTentacleCombatLeader.json - 0000021209
        
        [Handler]
        void OnHandle(VenomTentacleCombatLeaderMessage msg)
        {
            // Every later lookup uses fixed keys, such as "ShootDuration", "ShootEasing" and
            // "ReturnStartTime", so the trigger data must define all of them or the indexer throws
            // when that step runs.
            var timing = msg.Data.Timing;
            var prefab = msg.Data.Prefab;
            Dictionary<string, Ease> easing = msg.Data.Easing;

            // 캐릭터 손 좌표
            var character = msg.From.Character;
            // Both hand positions are read once, when the message is handled. Later steps reuse
            // these values as launch and return points even if the character moves in between.
            Vector3 leftPos = GetPivotPositionAt(character, prefab["LeftPivot"]);
            Vector3 rightPos = GetPivotPositionAt(character, prefab["RightPivot"]);

            // Spawns one tentacle prefab and parks it at a hand position. The prefab must contain
            // children named "MovePivot" and "Pivot", because their transforms are used without a
            // null check. "Fx_TentacleWeb" is optional.
            Func<Vector3, string, GameObject> createTentacleAtPivot = delegate(Vector3 startPos, string tentacleName)
            {
                // Tentacle을 생성하고 시작 위치에 배치
                var tentacle = PlayPrefab(msg.From, prefab[tentacleName]);
                // The tentacle stays inactive until onShootAction switches it on, so it is not
                // seen at the hand before the shot starts.
                tentacle.SetActive(false);

                var web = tentacle.FindChildByName("Fx_TentacleWeb");
                if(web != null) web.SetActive(false);

                // MovePivot and Pivot both start at the hand. Only MovePivot is tweened later, so
                // Pivot stays as the fixed anchor at the hand while MovePivot travels.
                var movePivot = tentacle.FindChildByName("MovePivot");
                movePivot.transform.position = startPos;

                var pivot = tentacle.FindChildByName("Pivot");
                pivot.transform.position = startPos;

                return tentacle;
            };

            // 날아가는 연출 처리
            Action<GameObject> onShootAction = delegate(GameObject tentacle)
            {
                // Activates the tentacle and moves MovePivot to the message's target position over
                // ShootDuration. The web child is turned on only once that move has finished.
                tentacle.SetActive(true);

                var movePivot = tentacle.FindChildByName("MovePivot");
                var web = tentacle.FindChildByName("Fx_TentacleWeb");

                Sequence seq = DOTween.Sequence();
                seq.Append(movePivot.transform.DOMove(msg.TargetPosition, timing["ShootDuration"]).SetEase(easing["ShootEasing"]));
                // The callback is appended after the move, so it runs only when the tentacle
                // reaches the target. Unlike the create step, this does not check the web for
                // null.
                seq.AppendCallbackFix( delegate()
                {
                    web.SetActive(true);
                });
                // The sequence is passed to Holder here. The return tween is passed to Holder the
                // same way.
                Holder.Add(seq);
            };

            // 되돌아오는 연출 처리
            Action<GameObject, Vector3> onReturnAction = delegate(GameObject tentacle, Vector3 returnPosition)
            {
                // Tweens MovePivot back to the given position over ReturnDuration. The object
                // stays active, with its web still shown, after it returns.
                var movePivot = tentacle.FindChildByName("MovePivot");

                Tweener tween = movePivot.transform.DOMove(returnPosition, timing["ReturnDuration"]);
                tween.SetEase(easing["ReturnEasing"]);
                Holder.Add(tween);
            };


            // Both variables are assigned by the ShootStartTime step and read by the
            // ReturnStartTime step. The data must put ReturnStartTime after ShootStartTime, or the
            // return step receives null tentacles.
            GameObject leftTentacle = null;
            GameObject rightTentacle = null;


            DelayedCall(timing["EffectStartTime"], delegate()
            {
                var effect = PlayPrefab(character, prefab["Start"]);
                // The start effect plays on the character, and MainTextureTargetContainer.Apply is
                // then called with the caster and the "billboard" key.
                MainTextureTargetContainer.Apply(effect, msg.From.Character, "billboard");
            });


            DelayedCall(timing["TentacleStartTime"], delegate()
            {
                PlayPrefab(character, prefab["Start2"]);
            });


            DelayedCall(timing["ShakeStartTime"], delegate()
            {
                // ShakeVibrato is stored as a float in the timing table and is truncated to int
                // here. For example, 10.9 becomes 10.
                character.Figure.RequestShake(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"]);
            });


            // Both tentacles are created and launched in the same step, so they leave their hands
            // together and share ShootDuration and ShootEasing.
            DelayedCall(timing["ShootStartTime"], delegate()
            {
                // 생성
                leftTentacle = createTentacleAtPivot(leftPos, "LeftTentacle");
                rightTentacle = createTentacleAtPivot(rightPos, "RightTentacle");

                // 날아가는 연출 처리
                onShootAction(leftTentacle);
                onShootAction(rightTentacle);
            });


            // Each tentacle returns to the hand position it was launched from, captured when the
            // handler ran.
            DelayedCall(timing["ReturnStartTime"], delegate()
            {
                // 되돌아오는 연출 처리
                onReturnAction(leftTentacle, leftPos);
                onReturnAction(rightTentacle, rightPos);
            });
            
        }
                
        #endregion

        // 대상 방향에 맞춰 베기 이펙트의 회전 값을 보간하여 적용하는 trigger
        #region KillMongerCombatLeader.json - 0000027342

        // 원본 각도(45도 간격)별 이펙트의 각 축 회전 값
        #region KillMonger 각도에 따른 각 축 밑에 들어가는 값 확인 (아예 참조 용도)

        /// 각도 별 x축 각도
        /// 360은 0과 같은 값을 가져야 보간이 이어짐
        Dictionary<int, float> killMongerRotationX = new Dictionary<int, float>()
        {
            { 0, 175.0f},
            { 45, 9.0f },
            { 90, 3.5f },
            { 135, 181.0f },
            { 180, 187.0f },
            { 225, 178.0f },
            { 270, -2.5f },
            { 315, 175.0f },
            { 360, 175.0f },
        };
        
        /// 각도 별 y축 각도
        /// ref. y 축 값
        Dictionary<int, float> killMongerRotationY = new Dictionary<int, float>()
        {
            { 0, 3.0f },
            { 45, -190.0f },
            { 90, 186.0f },
            { 135, 4.2f },
            { 180, 3.6f },
            { 225, -11.0f },
            { 270, 174.0f },
            { 315, 3.0f },
            { 360, 3.0f }
        };

        /// 각도 별 z축 각도
        /// ref. z 축 값
        Dictionary<int, float> killMongerRotationZ = new Dictionary<int, float>()
        {
            { 0, 92.0f },
            { 45, 293.0f },
            { 90, -15.0f },
            { 135, -178.0f },
            { 180, -122.0f },
            { 225, -40.0f },
            { 270, 143.0f },
            { 315, 0.0f },
            { 360, 92.0f }
        };
        
        
        #endregion

        /// <summary>
        /// Plays the "Slash" effect and rotates its "Slash_Rot" child to face the target. It
        /// interpolates between the per-45-degree rotation tables killMongerRotationX, Y and Z,
        /// using the clockwise XZ angle from caster to target.
        /// </summary>
        [Handler]
        void OnHandle(KillMongerCombatMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Data.Prefab;

            // 45도 한 칸의 딕셔너리로 어디에 속하는지 판별
            Func<float, Dictionary<int, float>, float> getRotateArr = delegate(float origAngle, Dictionary<int, float> dictionary)
            {
                // There are eight 45-degree buckets covering [0, 360). Each table therefore needs
                // entries at every multiple of 45 from 0 to 360, because the right edge of the
                // last bucket reads key 360.
                for (int i = 0; i < 8; i++)
                {
                    int left = 45 * i;
                    int right = 45 * (i + 1);

                    // 왼쪽 <= 원본 각도 < 오른쪽 -> 해당 위치를 알아냈을 때
                    if (left <= origAngle && origAngle < right)
                    {
                        // 현재 각도
                        // 예, [45, 90) 구간 45도 일 경우 결과는 0.0f
                        float current = (1.0f - (right - origAngle) / 45.0f);
                        // 왼쪽, 오른쪽 값을 이용하여 해당 위치가 어디에 속하는지 구함
                        return Mathf.Lerp(dictionary[left], dictionary[right], current);
                    }
                }

                // Any angle outside [0, 360), including exactly 360 or a negative value, matches
                // no bucket and yields −1 for that axis.
                return -1.0f;
            };
            
            // 자기 위치
            Vector3 firePos = msg.From.transform.position; 
            // 목표 위치
            Vector3 targetPos = msg.TargetPosition;            
            // 자신을 중심으로 목표 지점(XZ 평면)까지의 시계 방향 각도
            float anlgeXZ = TriggerPrefabHelper.CalculateXZPlaneAngle(firePos, targetPos);
            
            // The three axes are interpolated independently with the same angle and weight. The
            // result is a blended Euler triple, not a blended rotation, so large jumps between
            // neighbouring table entries, such as X going from 181 to 187, pass straight through.
            Vector3 rotation = new Vector3(getRotateArr(anlgeXZ, killMongerRotationX),
                                            getRotateArr(anlgeXZ, killMongerRotationY),
                                            getRotateArr(anlgeXZ, killMongerRotationZ));

            // 이펙트 재생
            GameObject killMonger = PlayPrefab(msg.From, prefab["Slash"]);

            // 위에서 구한 회전 값을 해당 이펙트에 적용
            GameObject slashRotate = killMonger.FindChildByName("Slash_Rot");

            // The rotation is set as a local Euler angle on the "Slash_Rot" child, so it adds to
            // whatever orientation PlayPrefab gave the parent effect.
            slashRotate.transform.localEulerAngles = rotation;
        }            

        #endregion

       

        // 대상 방향에 따라 베기 이펙트의 위치와 각도를 바꾸는 trigger
        #region BlackPantherClawCombat.json - 0000023338
        
        // 캐릭터끼리의 상대 방향에 따라 연출의 위치와 각도만 다르게 세팅
        [Handler]
        void OnHandle(BlackPantherClawCombatMessage msg)
        {
            // Chooses one of two fixed local placements for the claw slash, depending on which
            // side of the caster the target lies.
            Dictionary<string, TriggerPrefab> prefab = msg.Data.Prefab;

            Vector3 firePos = msg.From.transform.position;
            Vector3 targetPos = msg.TargetPosition;

            GameObject blackPanther = PlayPrefab(msg.From, prefab["Slash"]);

            // The prefab must contain a "Slash_Rot" child. Its localPosition and localEulerAngles
            // are overwritten below without a null check.
            Transform clawRotTransform = blackPanther.transform.FindChildByName("Slash_Rot");

            // 시계 방향으로 각도가 이동하기 때문에 150도 미만은 시전 목표가 오른쪽인 상황
            float anlgeXZ = TriggerPrefabHelper.CalculateXZPlaneAngle(firePos, targetPos);
            
            // Example: a target at 90 degrees takes the first branch, while one at 150 or 200
            // degrees takes the second. The angle is split at 150, not at 180.
            if (anlgeXZ < 150.0f)
            {
                clawRotTransform.localPosition = new Vector3(0.11f, -0.21f, 0.13f);
                clawRotTransform.localEulerAngles = new Vector3(131f, 58f, -151f);
            }
            else
            {
                clawRotTransform.localPosition = new Vector3(-0.11f, -0.14f, 0.12f);
                clawRotTransform.localEulerAngles = new Vector3(173f, 131f, -108f);
            }
        }
        
        #endregion
        // 발사체를 정해진 횟수만큼 리더의 피격 위치들로 날려보내고 각각 피격 이펙트를 재생하는 연출
        #region OddBallCombatLeader - 0000029473
        [Handler]
        void OnHandle(OddBallCombatLeaderMessage msg)
        {
            // Fires FireCount projectiles at the defending leader's hit pivots, one every
            // FireInterval, and plays a hit effect where each one lands.
            var timing = msg.Data.Timing;
            var prefab = msg.Data.Prefab;
            
            Leader leader = msg.Defender.GetLeader();
            // Without a leader there is nothing to aim at, so nothing is scheduled.
            if (leader == null)
            {
                return;
            }
            
            // 리더의 피격 좌표 배열
            List<Vector3> pivotList = GetChildPivotPosition(leader.FigureTransform, prefab["HitPivot"].Prefab);

            DelayedCall(timing["FireStartTime"], delegate()
            {
                Sequence seq = DOTween.Sequence();
                // The launch point is read once, when the fire step starts, and shared by every
                // shot in the sequence.
                Vector3 startPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);

                // The loop compares an int with the float timing value. For example, a FireCount
                // of 3.5 produces four shots (i = 0 to 3).
                for (int i = 0 ; i < timing["FireCount"]; ++i)
                {
                    // The index is copied because the callback runs later. Capturing i directly
                    // would give every callback the value it has after the loop.
                    int currentIndex = i;
                    seq.AppendCallbackFix(delegate()
                    {
                        GameObject obj = PlayPrefab(msg.From, prefab["Attack"]);
                        obj.transform.position = startPos;

                        var projectile = ProjectileFactory.CreateProjectile(msg.Data.ProjectileData);
                        
                        // The shots cycle through the pivots. For example, five shots on three
                        // pivots use indices 0, 1, 2, 0, 1. With no pivots, each shot falls back
                        // to the defender's target position.
                        var targetPos = pivotList.Count < 1 ? msg.Defender.GetTargetPosition() : pivotList[currentIndex % pivotList.Count];

                        // The hit effect is played on the leader but then moved to the exact pivot
                        // the projectile was aimed at.
                        projectile.Fire(startPos, targetPos, delegate
                        {
                            var hit = PlayPrefab(leader, prefab["Hit"]);
                            hit.transform.position = targetPos;
                        });
                    });
                    
                    // The interval comes after every callback, including the last, so the sequence
                    // ends one FireInterval after the final shot.
                    seq.AppendIntervalFix(timing["FireInterval"]);
                }
            });
        }
        #endregion

        // 손 이펙트가 목표 위치로 뻗었다가 되돌아오는 trigger
        #region MoonGirlCombatLeader.json - 0000023185
        [Handler]
        void OnHandle(MoonGirlCombatLeaderMessage msg)
        {
            // Stretches a pooled "Hand" effect from a caster pivot to the target and back, then
            // returns it to EffectPrefabPool once it has come back.
            var timing = msg.Data.Timing;
            var prefab = msg.Data.Prefab;
            Dictionary<string, Ease> easing = msg.Data.Easing;

            Vector3 startPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            Vector3 targetPos = msg.TargetPosition;

            // obj and hand are assigned by the fire step and read by the return step. The null
            // checks there cover a return step that runs before the fire step.
            GameObject obj = null;
            GameObject hand = null;
            
            DelayedCall(timing["FireStartTime"], delegate()
            {                               
                // The effect is taken from the pool under Root rather than through PlayPrefab.
                // This is why it is despawned by hand after the return tween.
                obj = EffectPrefabPool.Spawn(prefab["Hand"].Prefab, Root);
                obj.transform.position = startPos;
                
                var helper = obj.GetComponentInChildren<EffectRotationHelper>();
                if (helper != null)
                    helper.Process(startPos, targetPos);
                
                // Only the "Pivot_Front" child moves. The root stays at startPos, where the
                // rotation helper oriented it toward the target.
                hand = obj.FindChildByName("Pivot_Front");
                Tweener move = hand.transform.DOMove(targetPos, timing["ShootDuration"]);
                
                move.SetEase(easing["ShootEasing"]);
            });
            
            DelayedCall(timing["ReturnStartTime"], delegate()
            {
                if (hand != null)
                {
                    // The hand returns to the launch point captured when the handler ran.
                    Tweener move = hand.transform.DOMove(startPos, timing["ReturnDuration"]);                                           
                    // The pooled object is despawned only after the return move completes, so it
                    // is not recycled while still visible.
                    move.OnComplete(delegate()
                    {
                        if (obj != null)
                        {
                            EffectPrefabPool.Despawn(obj, true);
                        }
                    });                   
                    
                    move.SetEase(easing["ShootEasing"]);
                }
            });
        }
        #endregion

        // 대상 위치마다 좌우 피벗에서 번갈아 발사체를 날려보내는 연출
        #region StarLordAnnihilationConquestCombat.json - 0000029494
        [Handler]
        void OnHandle(StarLordAnnihilationConquestCombatLeader msg)
        {
            // Fires one "Ring" object per hit position, alternating between the caster's left and
            // right muzzles, each at its own start time.
            var prefab = msg.Data.Prefab;
            var timing = msg.Data.Timing;
             
            // 리더 대상의 타겟 위치 배열
            List<Vector3> pivotList = null;
            // A leader target provides its HitPivot positions. Any other target is treated as a
            // single hit position at its centre.
            if (msg.Target.IsLeader)
            {
                pivotList = GetChildPivotPosition(msg.Target.GetLeader(), prefab["HitPivot"]);
            }
            else
            {
                pivotList = new List<Vector3>()
                {
                    msg.Target.GetCenterPosition()
                };
            }

            for (int i = 0; i < pivotList.Count; ++i)
            {
                // The timing keys are numbered per shot: "ShootStartTime0", "ShootStartTime1" and
                // so on. The data therefore needs one key for every hit position, or the lookup
                // throws.
                float startMillis = timing["ShootStartTime" + i];

                // Even indices use LeftPivot and odd ones RightPivot. For example, three shots go
                // left, right, left.
                int iFloatValue = i % 2;
                TriggerPrefab pivot = iFloatValue == 1 ? prefab["RightPivot"] : prefab["LeftPivot"];
                // The muzzle and hit positions are resolved before scheduling and held in locals
                // declared inside the loop, so each delayed call keeps its own pair.
                Vector3 muzzlePivotPosition = GetPivotPositionAt(msg.From.Character, pivot);
                
                // 이동 대상의 해당 루프에서의 타겟 위치
                Vector3 hitPivot = pivotList[i];
                
                DelayedCall(startMillis, () =>
                {
                    SpawnAndTransformObjectByTriggerPrefab(prefab["Ring"], msg, muzzlePivotPosition, hitPivot);
                });
            }                                                     
        }
        #endregion

        #region PlayPrefabTriggerMessage

        /// <summary>
        /// 프리팹을 재생하는 task
        /// </summary>
        /// <param name="msg">재생에 필요한 정보가 담긴 Message</param>
        [Handler]
        void OnHandle(PlayPrefabTriggerMessage msg)
        {
            GameObject effect = null;
            // Without a pivot the prefab plays at the target's default placement. With one,
            // PlayPrefabAt positions it at that pivot on the target.
            if (msg.Pivot == null)
            {
                effect = PlayPrefab(msg.Target, msg.Prefab);
            }
            else
            {
                effect = PlayPrefabAt(msg.Target, msg.Prefab, msg.Pivot);
            }

            // InitAction lets the sender adjust the spawned effect right after it is created.
            if (msg.InitAction != null)
            {
                msg.InitAction(effect);
            }
        }

        #endregion

        #region PlayTimelineWaitForSecondTriggerMessage

        /// <summary>
        /// 타임라인을 재생하고, 지정된 시간 이후에 타임라인을 이어서 재생하는 task
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(PlayTimelineWaitForSecondTriggerMessage msg)
        {
            // Plays the same timeline prefab on every target slot and keeps each
            // PlayableDirectorHelper, so that every one of them can be resumed together after
            // ExpireTime.
            List<PlayableDirectorHelper> helpers = new List<PlayableDirectorHelper>();
            foreach (var slot in msg.Targets)
            {
                GameObject obj = PlayPrefab(slot, msg.TimelinePrefab);
                helpers.Add(obj.GetComponent<PlayableDirectorHelper>());
            }
            // All collected helpers resume at the same moment, however many targets there were.
            DelayedCall(msg.ExpireTime, delegate()
            {
                foreach (var helper in helpers)
                {
                    helper.Resume();
                }
            });
        }

        #endregion

        #region PlayDamagedLeaderTriggerMessage
        /// <summary>
        /// 리더에게 타격 리액션을 출력하고 리액션에 출력하고자 하는 프리팹을 출력하는 task
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(PlayDamagedLeaderTriggerMessage msg)
        {
            // The extra prefab is optional, but the damage reaction below plays in every case.
            if (msg.Prefab != null)
            {
                PlayPrefab(msg.Target, msg.Prefab);
            }
            msg.Target.PlayDamaged(String.Empty, false, false);
        }

        #endregion

        #region ShakeCharacterTriggerMessage

        /// <summary>
        /// 캐릭터 흔들기 task
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(ShakeCharacterTriggerMessage msg)
        {
            // Slots without a character are skipped, so shaking an empty slot does nothing.
            Character character = msg.Target.Character;
            if (character == null)
            {
                return;
            }

            // 캐릭터에게 흔들림 요청
            character.Figure.RequestShake(msg.Duration, msg.Strength, msg.Vibrato);
        }

        #endregion

        #region PlayDamagedTriggerMessage

        /// <summary>
        /// 유닛은 프리팹을 출력하고, 리더는 데미지 수식이 출력되는 task
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(PlayDamagedTriggerMessage msg)
        {
            // The handler passes the target's character, hit data and prefab straight to
            // PlayDamaged.
            PlayDamaged(msg.Target.Character, msg.HitData, msg.Prefab);
        }

        #endregion

        #region PlayPrefabUITriggerMessage

        /// <summary>
        /// UI 위치에 Prefab을 재생하는 task
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(PlayPrefabUITriggerMessage msg)
        {
            // Resolves the UI anchor for the requested position and player. If there is no anchor,
            // nothing is played and InitAction is not called.
            Transform parentTransform = GetUiPosition(msg.Position, msg.TargetPlayerNo);
            if (parentTransform == null)
            {
                return;
            }

            string prefabName = msg.Prefab.Prefab;
            EffectType effectType = msg.Prefab.EffectType;

            GameObject effect = null;
            // Only EffectType.ParticleSystem goes through EffectTool; every other type is played
            // as a timeline through DirectorTool.
            if (effectType == EffectType.ParticleSystem)
            {
                effect = EffectTool.PlayOnce(prefabName, parentTransform, true);
            }
            else
            {
                var helper = DirectorTool.PlayOnce(prefabName, parentTransform, null, null, true);
                effect = helper.gameObject;
            }

            // The colour set is applied whichever tool produced the effect, before InitAction sees
            // it.
            ColorSelector.Set(effect, msg.Prefab.ColorSetName);
            if (msg.InitAction != null)
            {
                msg.InitAction(effect);
            }
        }

        #endregion

        #region FireResourceToBoardTriggerMessage

        /// <summary>
        /// 발사체가 재화 UI에 날아가는 연출을 출력하는 task
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(FireResourceToBoardTriggerMessage msg)
        {
            // The gather effect starts from FromPivot when one is given, otherwise from the
            // caster's character centre.
            Vector3 startPos = msg.FromPivot == null ? msg.From.Character.CharacterCenterTransform.position : GetPivotPositionAt(msg.From.Character, msg.FromPivot);

            // Hud에 수치를 적을 보드 가져오기
            BattlefieldBoard hud = GetBattlefieldBoard(msg.TargetPlayerNo);

            // 투사체 만들기
            ProjectileBaseData projectileData = DefaultProjectileData.GetData(ProjectileType.OnScreen);

            // 연출 Start
            Sequence seq = DOTween.Sequence();
            // The order matters. GatherResource starts the flying pieces, the interval waits
            // roughly their flight time, and only then is the SetResource tween appended, so the
            // counter changes as the pieces arrive.
            seq.AppendCallbackFix(delegate()
            {
                // 재화 획득 연출 시작
                hud.GatherResource(startPos, msg.ResultResourceCount, msg.ChangeResourceCount, msg.IsMuteGetResourceVoice);
            });
            seq.AppendIntervalFix(projectileData.Duration);
            seq.Append(hud.SetResource(msg.ResultResourceCount, msg.ChangeResourceCount));
        }

        #endregion

        #region PlayCameraShakeTriggerMessage

        /// <summary>
        /// 카메라 흔들기 task, 이미 흔들리는 중이면 무시
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(PlayCameraShakeTriggerMessage msg)
        {
            // The camera's hash code keys its shake in ActiveTweenPool. Any request that arrives
            // while a shake with that key is still registered is dropped rather than queued.
            int hashCode = GameCamera.GetHashCode();
            if (ActiveTweenPool.Instance.FindTween(hashCode) == null)
            {
                Tweener shake = GameCamera.transform.DOShakePosition(msg.Duration, msg.Strength, msg.Vibrato);
                // Clearing the entry on completion is what allows the next shake request through.
                // Without it, the camera would shake only once.
                shake.OnComplete(delegate ()
                {
                    ActiveTweenPool.Instance.Kill(hashCode, false);
                });
                ActiveTweenPool.Instance.Add(hashCode, shake);
            }
        }

        #endregion

        #region PlayActionTriggerMessage

        /// <summary>
        /// 대상에게 지정된 Action을 실행하는 task
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(PlayActionTriggerMessage msg)
        {
            // The action runs only when both the action and its target are present. Otherwise the
            // message is ignored.
            if (msg.Action != null && msg.Target != null)
            {
                msg.Action(msg.Target);
            }
        }

        #endregion

        #region FireResourceToBoard (EvtaRel.Duel.Execution.SetPlayerResourceCount 사용 버전)

        /// <summary>
        /// Does the same gather-then-update sequence as the FireResourceToBoardTriggerMessage
        /// handler, but reads its counts from a SetPlayerResourceCount execution. The caller
        /// supplies the start position and player.
        /// </summary>
        private void FireResourceToBoard(SetPlayerResourceCount execution, PlayerNo playerNo, Vector3 startPosition)
        {
            // Hud에 수치를 적을 보드 가져오기
            BattlefieldBoard hud = GetBattlefieldBoard(playerNo);
            // 투사체 만들기
            ProjectileBaseData projectileData = DefaultProjectileData.GetData(ProjectileType.OnScreen);
            // The mute flag is read now, when the method is called. The counts are read from the
            // execution when the callback and the append run.
            bool isMuted = execution.IsMuteGetResourceVoice;

            // 연출 Start
            Sequence seq = DOTween.Sequence();
            seq.AppendCallbackFix(delegate ()
            {
                // 재화 획득 연출 시작
                hud.GatherResource(startPosition, execution.ResultResourceCount, execution.ChangeResourceCount, isMuted);
            });
            seq.AppendIntervalFix(projectileData.Duration);
            seq.Append(hud.SetResource(execution.ResultResourceCount, execution.ChangeResourceCount));
        }

        /// <summary>
        /// 화면 상 2D 투사체를 출력하는 함수
        /// </summary>
        /// <param name="startPosition">투사체가 출발할 화면 좌표</param>
        /// <param name="endPosition">투사체가 도착할 화면 좌표</param>
        /// <param name="projectilePrefab">Projectile 으로 사용할 프리팹의 TriggerPrefab 값</param>
        private void FireScreenProjectile(Vector3 startPosition, Vector3 endPosition, TriggerPrefab projectilePrefab = null)
        {
            // Default는 자원 오브젝트 값으로 처리
            string prefab = projectilePrefab == null ? "Prefabs/FX/Fx_Duel_SlotResource_Piece" : projectilePrefab.Prefab;
            // When no TriggerPrefab is given, the default resource-piece prefab path is used and
            // no colour variation is applied.
            var projectile = ProjectileFactory.CreateProjectile(ProjectileType.OnScreen, prefab) as OnScreenProjectile;           

            // TriggerPrefab이 지정된 경우 해당 TriggerPrefab의 색상 설정을 적용
            if (projectilePrefab != null)
            {
                ProcessColorVariation(projectile.GameObject, projectilePrefab);
            }

            // The projectile flies on FrontLayerCanvas between screen coordinates, with no
            // callbacks attached.
            projectile.Fire(FrontLayerCanvas, startPosition, endPosition, null, null, null);
        }

        #endregion

        #region RhinoTriggerMessage

        [Handler]
        void OnHandle(RhinoTriggerMessage_Remake msg)
        {
            // Plays the start effect and a figure shake, then a speed-line effect aimed from the
            // character toward the move target.
            Character character = msg.From.Character;
            var timing = msg.Timing;
            var prefab = msg.Prefab;

            // 리노 시작, 이펙트 재생
            DelayedCall(timing["RhinoEffectStartTime"], delegate ()
            {
                EffectTool.PlayOnce(prefab["Start"].Prefab, character.BillboardTransform, true);
                // This shakes FigureTransform directly with DOShakePosition, instead of using
                // Figure.RequestShake like the other handlers. ShakeVibrato is truncated to int.
                character.FigureTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"]);
            });

            // 리노 이펙트 재생
            DelayedCall(timing["SpeedlineStartTime"], delegate ()
            {
                GameObject obj = EffectTool.PlayOnce(prefab["Speedline"].Prefab, character.transform, true);

                Vector3 target = msg.MoveTargetPosition;
                // Both positions are read when the speed-line step runs, so current reflects where
                // the caster is at that moment.
                Vector3 current = msg.From.transform.position;

                EffectRotationHelper speedLine = obj.GetComponent<EffectRotationHelper>();
                if (speedLine != null)
                    speedLine.Process(current, target);
            });
        }
        

        #endregion
        #region BreakSlotTriggerMessage

        /// <summary>
        /// 슬롯으로부터 파편이 생성되는 이팩트를 재생하는 task
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(BreakSlotTriggerMessage msg)
        {
            // Each slot gets two break effects. Only the second is detached from the slot.
            var prefab = msg.Trigger.TriggerPrefab;
            foreach (var slot in msg.Targets)
            {
                PlayPrefab(slot, prefab["SlotBreak"]);
                var effect = PlayPrefab(slot, prefab["SlotBreak2"]);
                // After the scale reset, the debris effect is moved under Root, keeping its world
                // position, so it outlives or ignores later changes to the slot.
                effect.transform.localScale = Vector3.one;
                effect.transform.SetParent(Root);
            }
        }

        #endregion

        #region CleaShieldStartTriggerMessage

        /// <summary>
        /// 클레아의 방패 소환 연출 task
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(CleaShieldStartTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            // The hand effect is spawned on the caster and then moved to the caster's "Pivot"
            // position.
            DelayedCall(timing["EffectStartTime"], delegate ()
            {
                GameObject handObject = PlayPrefab(msg.From, prefab["Hand"]);
                handObject.transform.position = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            });
        }

        #endregion

        #region CleaShieldShotMessage

        /// <summary>
        /// 클레아가 방패를 등장시키는 연출 task
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(CleaShieldShotMessage msg)
        {
            // Spawns a shield on each target character and hands DynamicHandler an action that
            // starts the shield's timeline. At most one such action is registered per condition ID
            // and card ID.
            var prefab = msg.Trigger.TriggerPrefab;

            // 연출을 재생해야 하는 모든 대상에게 연출 수행
            foreach (var slot in msg.Targets)
            {
                // 캐릭터가 존재하지 않는 슬롯은 건너뜀
                if (slot.Character == null)
                {
                    continue;
                }

                // 캐릭터 카드 ID
                var settingId = slot.Character.Card.CardId;

                // 아직 등록되지 않은 캐릭터에게만 방패 연출을 등록
                if (DynamicHandler.IsRegisteredCharacterCondition(msg.ConditionID, settingId) == false)
                {
                    // Shield 등장 연출
                    GameObject shield = PlayPrefab(slot, prefab["Shield"]);

                    // Shield 연출에서 재생할 Timeline
                    PlayableDirectorHelper helper = shield.GetComponent<PlayableDirectorHelper>();

                    // Shield 연출 재생                            
                    Action playingShieldAction = delegate ()
                    {
                        if (helper != null)
                        {
                            helper.Play();
                        }
                    };

                    DynamicHandler.SetCharacterCondition(msg.ConditionID, settingId, playingShieldAction);
                }
            }
        }

        #endregion

        #region DoctorStrangeShieldStartTriggerMessage

        /// <summary>
        /// 닥터 스트레인지 스턴 보호막 소환 연출 task
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(DoctorStrangeShieldStartTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            // Only the caster's hand effect is played, after EffectStartTime. The shields
            // themselves come from DoctorStrangeShieldMessage.
            DelayedCall(timing["EffectStartTime"], delegate ()
            {
                PlayPrefab(msg.From, prefab["Hand"]);
            });
        }

        #endregion

        #region DoctorStrangeShieldMessage

        /// <summary>
        /// 닥터 스트레인지가 보호막을 등장시키는 연출 task
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(DoctorStrangeShieldMessage msg)
        {
            // Uses the same once-per-condition-and-card registration as the Clea shield handler.
            // Empty slots are skipped, and the shield's timeline start is stored as the action
            // given to DynamicHandler.
            var prefab = msg.Trigger.TriggerPrefab;

            // 연출을 재생해야 하는 모든 대상에게 연출 수행
            foreach (var slot in msg.Targets)
            {
                // 캐릭터가 존재하지 않는 슬롯은 건너뜀
                if (slot.Character == null)
                {
                    continue;
                }

                // 캐릭터 카드 ID
                var settingId = slot.Character.Card.CardId;

                // 아직 등록되지 않은 캐릭터에게만 보호막 연출을 등록
                if (DynamicHandler.IsRegisteredCharacterCondition(msg.ConditionID, settingId) == false)
                {
                    // Shield 등장 연출
                    GameObject shield = PlayPrefab(slot, prefab["Shield"]);

                    // Shield 연출에서 재생할 Timeline
                    PlayableDirectorHelper helper = shield.GetComponent<PlayableDirectorHelper>();

                    // Shield 연출 재생                            
                    Action playingShieldAction = delegate ()
                    {
                        if (helper != null)
                        {
                            helper.Play();                                    
                        }                       
                    };

                    // The action is stored only on first registration. A later message with the
                    // same condition and card ID leaves the earlier action in place.
                    DynamicHandler.SetCharacterCondition(msg.ConditionID, settingId, playingShieldAction);
                }
            }
        }

        #endregion

        #region ValkyrieTriggerMessage

        /// <summary>
        /// 발키리의 방패 시간차 소환 연출 task
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(ValkyrieTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            // The caster effect and the shields have separate start times. All target shields then
            // appear together in one step.
            DelayedCall(timing["EffectStartTime"], delegate()
            {
                PlayPrefab(msg.From, prefab["Start"]);
            });
            DelayedCall(timing["ShieldStartTime"], delegate()
            {
                foreach (var slot in msg.Targets)
                {
                    PlayPrefab(slot, prefab["Shield"]);
                }
            });
        }

        #endregion

        #region BaronMordoTriggerMessage

        /// <summary>
        /// 시작 이펙트 후 각 리더에게 발사 이펙트를 늘려 뻗고 리더 피격 연출을 재생하는 task
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(BaronMordoTriggerMessage_Remake msg)
        {
            // After a start effect, the handler stretches one "Shoot" beam from the caster to each
            // leader in LeaderTargets, plays that leader's hit timeline, and can optionally play
            // its damage reaction.
            var timing = msg.Timing;
            var prefab = msg.Prefab;

            DelayedCall(timing["EffectStartTime"], delegate ()
            {
                PlayPrefab(msg.From, prefab["Start"]);
            });
            DelayedCall(timing["ShootStartTime"], delegate ()
            {
                // The caster position is read when the shoot step runs and shared by every beam.
                Vector3 startPos = msg.From.transform.position;
                foreach (Leader leader in msg.LeaderTargets)
                {
                    GameObject shoot = PlayPrefab(msg.From, prefab["Shoot"]);
                    shoot.transform.localScale = Vector3.one;
                    // The beam is moved under Root, keeping its world position, so the rotation
                    // and scale set below are not inherited from the caster.
                    shoot.transform.SetParent(Root);

                    EffectRotationHelper helper = shoot.GetComponentInChildren<EffectRotationHelper>();
                    if (helper != null)
                    {
                        Vector3 targetPos = leader.transform.position;
                        helper.Process(startPos, targetPos);

                        // 리더까지의 거리에 맞춰 이펙트 길이 조정
                        float lengthScale = (targetPos - startPos).magnitude / Slot.GetSize().y;
                        helper.transform.localScale = new Vector3(1f, lengthScale, 1f);
                    }

                    // The leader-hit timeline plays for every leader, even when the beam has no
                    // rotation helper.
                    DirectorTool.PlayOnce(prefab["LeaderHit"].Prefab, leader.FigureTransform, null, null, true);
                    if (msg.PlayDamaged)
                    {
                        leader.PlayDamaged(String.Empty, false, false);
                    }
                }
            });
        }

        #endregion

        #region SimpleHealTriggerMessage

        /// <summary>
        /// 회복 이펙트를 재생하는 task
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(SimpleHealTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            // The heal prefab plays only on the caster, after EffectStartTime.
            DelayedCall(timing["EffectStartTime"], delegate ()
            {
                PlayPrefab(msg.From, prefab["Heal"]);
            });
        }

        #endregion
                        
        #region GatherResourceFromMySlot

        /// <summary>
        /// 자신의 슬롯에서 재화가 모이고, 재화 UI로 이동하는 task
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(GatherResourceFromMySlot msg)
        {
            var timing = msg.Trigger.TriggerTiming;

            // trigger 연출이 실행 될 때까지 기다림
            DelayedCall(timing["EffectStartTime"], delegate ()
            {
                // The caster's position and player number are read when the delayed step runs, so
                // the pieces start from where the caster is at that time.
                FireResourceToBoard(msg.SetPlayerResourceCount, msg.From.PlayerNo, msg.From.transform.position);
            });
        }

        #endregion        
              

        #region FireTriggerProjectileMessage
        /// <summary>
        /// 발사체가 특정 캐릭터 또는 리더에게 발사되고, 피격 연출과 피격 이펙트가 재생되는 task
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void OnHandle(FireTriggerProjectileMessage msg)
        {
            // The projectile starts from FirePivot when one is given, otherwise from the caster's
            // character centre. It is aimed at the target character's centre, read now.
            Vector3 startPosition = msg.FirePivot != null ? GetPivotPositionAt(msg.From.Character, msg.FirePivot) : msg.From.Character.CharacterCenterTransform.position;
            Vector3 targetPosition = msg.Target.Character.CharacterCenterTransform.position;

            var projectile = ProjectileFactory.CreateProjectile(msg.ProjectileData);
            // Both hit reactions wait for the projectile's arrival callback, so nothing plays on
            // the target before the projectile lands.
            projectile.Fire(startPosition, targetPosition, delegate
            {
                // 피격 연출
                if (msg.PlayDamaged)
                {
                    // PlayDamaged is called here without a prefab, and the hit prefab is played
                    // separately below when one is set.
                    PlayDamaged(msg.Target.Character, msg.HitData);
                }

                // 타격 이펙트 재생
                if (msg.HitPrefab != null)
                {
                    PlayPrefab(msg.Target, msg.HitPrefab);
                }
            });
        }
        #endregion
    }
}
