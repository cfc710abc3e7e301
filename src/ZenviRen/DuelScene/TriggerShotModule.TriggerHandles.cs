/*
 * Plays the on-screen animation for each kind of trigger message. Every handler follows the same
 * path: it looks up the prefab set for the trigger's data ID in prefabs, reads any Timing and
 * Easing values it needs from the trigger, then chains callbacks and intervals on a fresh
 * Timeline() and calls Play(). The steps within a handler run in the order they are appended, but
 * tweens, DelayedCall and director timelines started inside a callback run alongside the later
 * steps; only AppendInterval makes the timeline wait. Most handlers work on the module's
 * character, target, Root and hud fields, so the visible result depends on how those fields are
 * set when the timeline runs.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using System;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.CommonTools;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region Shroud

        void ShroudTriggerHandle(ShroudTriggerMessage msg)
        {
            var prefab = prefabs[msg.Trigger.Data.ID];
            var timing = msg.Trigger.Timing;
            var easing = msg.Trigger.Easing;
            Color color = msg.Trigger.Color;

            // Unity's SetParent keeps the world position by default, so the effect stays where
            // PlayPrefab put it but no longer follows the character's transform.
            Action<GameObject> setToRootPosition = (obj) =>
            {
                obj.transform.localScale = Vector3.one;
                obj.transform.SetParent(this.Root);
            };
            // The sequence fades the colour to the trigger colour's alpha when appearing, or to
            // alpha 0 when disappearing. Alongside it, a 0-to-1 or 1-to-0 value runs for 70% of
            // the duration. A trailing 30% interval makes the tween last 1.3 times the duration,
            // so 1 second gives 1.3 seconds.
            Func<bool, Image, float, Tween> createMaterialControlTween = (isAppear, image, duration) =>
            {
                Color endColor = new Color(color.r, color.g, color.b, isAppear ? color.a : 0);
                float font = isAppear ? 0f : 1f;
                float endFont = isAppear ? 1f : 0f;

                Tween tween = DOTween.Sequence()
                    .Append(DOTween.To(() => image.color, (value) => { image.color = value; }, endColor, duration))
                    .Join(DOTween.To(() => font, (value) => { image.color.SetMaterialNormal(value); }, endFont, duration * 0.7f))
                    .AppendInterval(duration * 0.3f);

                return tween;
            };


            // The material is taken from the Trigger prefab's renderer and is only read here. Each
            // image gets its own copy later.
            var material = prefab["Trigger"].Prefab.GetComponent<MeshRenderer>().sharedMaterial;
            var myImage = character.GetComponent<Billboard>().MyImage;

            Timeline()

                // 開場黑影
                .AppendCallback(() =>
                {
                    setToRootPosition(PlayPrefab(character, prefab["Particle"]));
                    // new Material makes a copy, so changing the image's material leaves the
                    // shared prefab material untouched.
                    myImage.material = new Material(material);
                    // The returned tween is not added to the timeline, so the next callback runs
                    // right away while the fade is still playing.
                    createMaterialControlTween(false, myImage, timing["FirstDisappearDuration"]);
                })

                // 玩家裁剪到對手後面位置
                .AppendCallback(() =>
                {
                    // Subtracting (0, 0, -0.2) adds 0.2 to z, so a target at (1, 0, 5) places the
                    // character at (1, 0, 5.2). At least one target slot must resolve to a
                    // character, or indexing [0] throws.
                    character.transform.position = GetCharacterFromTargetSlots(msg.Targets)[0].transform.position - new Vector3(0, 0, -0.2f);
                    createMaterialControlTween(true, myImage, timing["AppearBehindDuration"]);
                    PlayPrefab(target, prefab["OpponentStart"]);
                })

                // 等待
                .AppendInterval(timing["HoldDuration"])

                // 上浮
                .AppendCallback(() =>
                {
                    // Both characters are sent to this one point with the same UpDuration and
                    // UpEasing, so they rise together.
                    Vector3 targetPos = target.Character.transform.position.OverrideY(timing["UpDistance"]);

                    target.Character.transform.DOMove(targetPos, timing["UpDuration"]).SetEase(easing["UpEasing"]);
                    character.transform.DOMove(targetPos, timing["UpDuration"]).SetEase(easing["UpEasing"]);

                    PlayPrefab(msg.From, prefab["Bottom"]);
                })
                .AppendInterval(timing["UpDuration"])

                .Play();
        }

        /// <summary>
        /// Follows the same fade pattern as ShroudTriggerHandle, but it ends by fading both the
        /// character and the target's figure image.
        /// </summary>
        private void CloakTriggerHandle(CloakTriggerMessage msg)
        {
            var prefab = prefabs[msg.Trigger.Data.ID];
            var timing = msg.Trigger.Timing;
            Color color = msg.Trigger.Color;

            Action<GameObject> setToRootPosition = (obj) =>
            {
                obj.transform.localScale = Vector3.one; // 還不知道修改localpos前後有甚麼差異，先賦值Vector.one
                obj.transform.SetParent(this.Root);
            };
            Func<bool, Image, float, Tween> createMaterialControlTween = (isAppear, image, duration) =>
            {
                Color endColor = new Color(color.r, color.g, color.b, isAppear ? color.a : 0);
                float font = isAppear ? 0f : 1f;
                float endFont = isAppear ? 1f : 0f;

                Tween tween = DOTween.Sequence()
                    .Append(DOTween.To(() => image.color, (value) => { image.color = value; }, endColor, duration))
                    .Join(DOTween.To(() => font, (value) => { image.color.SetMaterialNormal(value); }, endFont, duration * 0.7f))
                    .AppendInterval(duration * 0.3f);

                return tween;
            };


            var material = prefab["Trigger"].Prefab.GetComponent<MeshRenderer>().sharedMaterial;
            var myImage = character.GetComponent<Billboard>().MyImage;

            Timeline()

                // 發動者開場動畫
                .AppendCallback(() =>
                {
                    setToRootPosition(PlayPrefab(msg.From, prefab["Start"]));
                })

                // 對手開場黑影
                .AppendCallback(() =>
                 {
                     // Unlike ShroudTriggerHandle, the particle is played through msg.From rather
                     // than through character.
                     setToRootPosition(PlayPrefab(msg.From, prefab["Particle"]));
                     myImage.material = new Material(material);
                     var tween = createMaterialControlTween(false, myImage, timing["FirstDisappearDuration"]);
                     // Assigning onComplete replaces any earlier handler. The move to 0.1 beyond
                     // the target in z happens only after the fade-out ends, 1.3 times
                     // FirstDisappearDuration later.
                     tween.onComplete = () =>
                     {
                         character.transform.position = target.Character.transform.position - new Vector3(0, 0, -0.1f);
                     };
                 })

                // 發動者後面黑影
                .AppendCallback(() =>
                {
                    // This step runs right after the previous callback, without waiting for the
                    // fade-out or its onComplete move.
                    createMaterialControlTween(true, myImage, timing["AppearBehindDuration"]);
                    PlayPrefab(msg.From, prefab["BackStart"]);

                })
                // 發動者開場特效
                .AppendCallback(() =>
                {
                    setToRootPosition(PlayPrefab(target, prefab["Start"]));
                })

                // 全黑出現
                .AppendCallback(() =>
                {
                    createMaterialControlTween(false, myImage, timing["DisappearAllDuration"]);

                    // The target's figure image also gets its own material copy, so its fade does
                    // not change the shared material.
                    var image = target.Character.FigureImageTransform.GetComponent<Image>();
                    image.material = new Material(material);
                    createMaterialControlTween(false, image, timing["DisappearAllDuration"]);

                })

                // 文字出現
                .AppendInterval(timing["TextDuration"])

                .Play();
        }


        void HeimdallTriggerHandle(HeimdallTriggerMessage msg)
        {
            var prefab = prefabs[msg.Trigger.Data.ID];
            // The icon position is read once, when the handler is called. Every later fire and
            // gather uses that captured value.
            Vector3 resourcePos = hud.ResourcesIcon.transform.position;

            Timeline()

                // 發動者開場動畫
                .AppendCallback(() =>
                {
                    PlayPrefab(msg.From, prefab["Start"]);
                })

                // 裂開自身資源
                .AppendCallback(() =>
                {
                    foreach (Slot target in msg.Targets)
                    {
                        // Each target slot loses its resources, and one resource is fired from
                        // that slot's position to the HUD icon. An empty target list skips both.
                        target.RemoveResources(msg.IsSpikeBroken);
                        hud.FireResourceOnScreen(target.transform.position, resourcePos);
                    }
                })

                //自己資源往外飛一段，飛到最遠點時拿回自己的資源
                .AppendCallback(() =>
                 {
                     var data = DefaultProjectileData.GetData(ProjectileType.OnScreen);
                     // A separate sequence waits for the on-screen projectile duration between
                     // gathering and setting the resource count, so the number changes only after
                     // the flight time.
                     Sequence GatherResourceSequence = DOTween.Sequence();
                     GatherResourceSequence.AppendCallbackFix(() => hud.GatherResource(resourcePos, msg.ShardCount, msg.ChangeShardCount, msg.IsBattleLineAttack));
                     GatherResourceSequence.AppendIntervalFix(data.Duration);
                     GatherResourceSequence.AppendCallbackFix(() => hud.SetResource(msg.ShardCount, msg.ChangeShardCount));

                 })
                .Play();
        }

        /// <summary>
        /// Gathers and sets the resource count in back-to-back callbacks, with no projectile wait
        /// between them as there is in HeimdallTriggerHandle.
        /// </summary>
        void TacticalRetrievalTriggerHandle(TacticalRetrievalTriggerMessage msg)
        {
            Vector3 resourcePos = hud.ResourcesIcon.transform.position;

            Timeline()
                .AppendCallback(() => hud.GatherResource(resourcePos, msg.ShardCount, msg.ChangeShardCount, msg.IsBattleLineAttack))
                .AppendCallback(() => hud.SetResource(msg.ShardCount, msg.ChangeShardCount))
                .Play();
        }

        void FalconTriggerHandle(FalconTriggerMessage msg)
        {

            var prefab = prefabs[msg.Trigger.Data.ID];
            var timing = msg.Trigger.Timing;
            var easing = msg.Trigger.Easing;


            // The destination is read from msg.To once, before the timeline starts, so later
            // movement of that slot is ignored.
            var targetPos = msg.To.Value.transform.position;

            Timeline()
                // 開場-自己屍體上拉
                .AppendCallback(() =>
                 {
                     EffectTool.PlayOnce(prefab["Smoke"].Prefab, msg.From.transform);

                     // The looping speed line is parented to the From character's figure. It is
                     // handed to AddDespawnObject on that character instead of being stopped in
                     // this handler.
                     var skyLine = EffectTool.PlayLoop(prefab["SpeedLine"].Prefab, msg.From.Character.FigureTransform);
                     msg.From.Character.AddDespawnObject(skyLine);
                 })

                .AppendCallback(() =>
                {
                    var upPos = new Vector3(0, timing["UpDistance"], 0);
                    // The dive starts straight above the destination. A target at (2, 0, 3) with
                    // UpDistance 4 gives a start point of (2, 4, 3).
                    var startPos = targetPos + upPos;
                    character.transform.position = startPos;
                })

                // 俯衝造成傷害
                .AppendCallback(() => { DelayedCall(timing["DownEffectStartTime"], () => EffectTool.PlayOnce(prefab["Hit"].Prefab, target.Character.BillboardTransform)); })
                    
                // 落地消失
                .AppendCallback(() =>
                {
                    EffectTool.PlayOnce(prefab["Smoke"].Prefab, target.transform);

                    var disappear = new Vector3(0, timing["DisappearDistance"], 0);

                    // SetRelative turns the vector into an offset from the current position. Both
                    // characters move by DisappearDistance and are then parked at (0, 10, 0).
                    character.transform.DOMove(disappear, timing["DisappearDuration"])
                        .SetEase(easing["DisappearEasing"]).SetRelative()
                        .OnComplete(() => character.transform.position = new Vector3(0, 10, 0));

                    target.Character.transform.DOMove(disappear, timing["DisappearDuration"])
                        .SetEase(easing["DisappearEasing"]).SetRelative()
                        .OnComplete(() => target.Character.transform.position = new Vector3(0, 10, 0));
                })
                
                .Play();

        }

        void StickTriggerHandle(StickTriggerMessage msg)
        {
            var prefab = prefabs[msg.Trigger.Data.ID];
            var hitData = msg.Trigger.HitData;

            Timeline()
                .AppendCallback(() => PlayDamaged(msg.Target.Character, hitData, prefab["Hit"]))
                .Play();
        }

        /// <summary>
        /// startTimeline is assigned in the first callback and played in the last step of the beam
        /// sequence, so the order of callbacks must stay as it is.
        /// </summary>
        void MoonDragonTriggerHandle(MoonDragonTriggerMessage msg)
        {
            var prefab = prefabs[msg.Trigger.Data.ID];
            var timing = msg.Trigger.Timing;
            var easing = msg.Trigger.Easing;
            var fromCharacter = msg.From.Character;
            PlayableDirectorHelper startTimeline = null;

            Timeline()
                .AppendCallback(() =>
                {
                    // 獲取pivot
                    Vector3 startPivotPos = GetPivotPositionAt(fromCharacter, prefab["Pivot"]);

                    // 開始timeline特效
                    startTimeline = DirectorTool.PlayOnce
                        (prefab["Start"].Prefab, fromCharacter.FigureTransform, null, null, true);

                    startTimeline.transform.position = startPivotPos;
                })

                .AppendCallback(() =>
                {
                    // 獲取光柱
                    var beam = ZenviRen.Presentation.EffectPrefabPool.Spawn(prefab["Beam"].Prefab, Root);
                    // The beam prefab must contain children named Pivot, MovePivot and BlackLine.
                    // The beam and the black line stay hidden until the character has floated up.
                    var startPivot = beam.transform.FindChildByName("Pivot");
                    var endPivot = beam.transform.FindChildByName("MovePivot");
                    var blackLine = beam.transform.FindChildByName("BlackLine");

                    // 隱藏光柱
                    beam.SetActive(false);
                    blackLine.SetActive(false);

                    // Marks the first pass of the loop below, which gets a longer travel time and
                    // also switches on the black line.
                    bool isFirstTarget = true;

                    var sequence = DOTween.Sequence();

                    sequence
                        .AppendCallbackFix(() => fromCharacter.BounceUp(timing["FloatingDuration"], timing["FloatingDistance"], easing["FloatingEase"]))
                        .AppendIntervalFix(timing["FloatingDuration"] + timing["FloatingHoldDelay"])

                        // 將pivot換地點，並且顯示光柱
                        .AppendCallbackFix(() =>
                        {
                            // 丟光柱
                            Vector3 newStartPivotPos = GetPivotPositionAt(fromCharacter, prefab["Pivot"]);
                            // The pivot is looked up again here because the BounceUp has moved the
                            // character. Both beam ends start at the same point, so the beam
                            // begins with zero length.
                            beam.SetActive(true);

                            // 修改pivot位置
                            startPivot.transform.position = newStartPivotPos;
                            endPivot.transform.position = newStartPivotPos;
                        });

                    // 跑每個目標的追蹤以及受擊邏輯
                    foreach (var target in msg.Targets)
                    {
                        // 第一個目標準備時間長一點
                        float timingToNextTarget = isFirstTarget ? timing["FirstBeamDelay"] : timing["EachTargetDelay"];
                        var targetCharacter = target.Character;

                        var tween = endPivot.transform.DOMove(target.transform.position, timingToNextTarget)
                            .SetEase(easing["BeamEasing"]);

                        sequence.Append(tween);

                        sequence.AppendCallbackFix(() => PlayDamaged(targetCharacter, msg.Trigger.HitData, prefab["Hit"]));

                        if (isFirstTarget)
                        {
                            sequence
                                .AppendCallbackFix(() => Melvezo.ComponentExtMethod.SetActive(blackLine, true));

                            isFirstTarget = false;
                        }
                    }

                    // With no targets, the sequence reaches this step right after the beam is
                    // shown, and the black line is never switched on.
                    sequence
                        // 光柱結束，播放timeline特效
                        .AppendCallbackFix(() =>
                        {
                            ZenviRen.Presentation.EffectPrefabPool.Despawn(beam, true);
                            startTimeline.SetActiveTimelineObject(false);
                            startTimeline.Play();
                        })

                        // 恢復表格上升
                        .AppendCallbackFix(() =>
                            fromCharacter.BounceUp(timing["ReturnDuration"], -timing["FloatingDistance"], easing["ReturnEase"]));
                })

                .Play();
        }

        void TheCollectorHandle(TheCollectorTriggerMessage msg)
        {
            string iconEffect = DefaultTriggerData.Data.TriggerHud.ResourcesIconFX;

            var prefab = prefabs[msg.Trigger.Data.ID];
            // The as cast gives null if the figure transform is not a RectTransform.
            var rt = msg.From.Character.FigureTransform as RectTransform;


            Timeline()
                .AppendCallback(() =>
                {
                    // The duration argument is ignored. Both pivot positions are computed when the
                    // action runs, not when it is registered, so they follow the character's pose
                    // at that moment.
                    Action<float> fireAction = duration =>
                    {
                        Vector3 resourcePosition1 = GetPivotPositionAt(msg.From.Character, prefab["ResourcePos1"]);
                        Vector3 resourcePosition2 = GetPivotPositionAt(msg.From.Character, prefab["ResourcePos2"]);

                        var data = DefaultProjectileData.GetData(ProjectileType.OnScreen);

                        var sequence = DOTween.Sequence();

                        sequence
                            // 發射資源飛到伺服器
                            .AppendCallbackFix(() =>
                            {
                                hud.FireResourceToBoard(resourcePosition1, true);
                                hud.FireResourceToBoard(resourcePosition2, false);

                                // NOTE: 如果是在Battle block的情境下不要播放語音
                                if (!msg.IsBattleLineAttack)
                                {
                                    hud.PlayResourcesVoice(msg.ShardCount, msg.ChangeShardCount);
                                }
                            })
                            .AppendIntervalFix(data.Duration)

                            // 數字UI做扣除與增值效果
                            .AppendCallbackFix(() => hud.SetResource(msg.ShardCount, msg.ChangeShardCount));
                    };

                    EffectTool.PlayOnce(iconEffect, hud.ResourcesIcon);

                    var baseTimeline = DirectorTool.PlayOnce
                        (prefab["StartSuccess"].Prefab, rt, null, null, true);

                    // The action is stored under the FireProjectile key in the started timeline's
                    // ActionPool rather than called here.
                    baseTimeline.ActionPool["FireProjectile"] = fireAction;
                })

                .AppendCallback(() =>
                {
                    // DecreaseResource only updates the displayed count. It fires no projectile
                    // and plays no voice.
                    Action<float> decreaseAction = duration =>
                    {
                        hud.SetResource(msg.ShardCount, msg.ChangeShardCount);
                    };

                    EffectTool.PlayOnce(iconEffect, hud.ResourcesIcon);

                    var comboTimeline = DirectorTool.PlayOnce
                        (prefab["StartFailure"].Prefab, (msg.From.Character.BillboardTransform as RectTransform), null, null, true);

                    comboTimeline.ActionPool["DecreaseResource"] = decreaseAction;
                })

                .Play();
        }

        #endregion

        #region BlackSquad

        void SurturTriggerHandle(SurturTriggerMessage msg)
        {
            var prefab = prefabs[msg.Trigger.Data.ID];

            // Plays the Start prefab on the source slot, with no timing or easing values.
            Timeline()
                .AppendCallback(() => PlayPrefab(msg.From, prefab["Start"]))
                .Play();
        }

        #endregion
    }
}
