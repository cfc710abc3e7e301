/*
 * Builds the on-screen presentation for a group of duel trigger messages. Each handler reads the
 * prefab, timing and easing tables carried by the message's trigger, spawns effect prefabs on the
 * source and target slots, and schedules later steps with DelayedCall or DOTween sequences whose
 * offsets come from those tables. Some handlers register one-time handlers on DynamicHandler so
 * that a later trigger-end or trigger-hit message resumes a timeline, shakes a figure or shows a
 * shield. Others put named callbacks into a PlayableDirectorHelper's ActionPool for its timeline
 * to call. Damage visuals go through PlayDamaged, usually after a delay taken from the timing
 * table.
 */
using IxmeZa;
using System.Collections.Generic;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

#region Edited namespace
namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule: TriggerShotModuleBase
    {
        #region Private Methods
        /// <summary>
        /// Each target's "Chamber" effect waits for later messages instead of running on a timer.
        /// Its helper is resumed by the next TriggerShotEndMessage, and it is shaken by an
        /// OnTriggerHit carrying that target's card ID. A second loop adds a "Shield" effect on the
        /// same hit message. Targets without a character are skipped in both loops.
        /// </summary>
        void OnShowIronManBlackGoldTrigger(IronManBlackGoldTriggerMessage msg)
        {
            var prefab = msg.Trigger.PrefabTable;
            var timing = msg.Trigger.TimingTable;

            //Chamber loop
            foreach (var slot in msg.Targets)
            {
                var target = slot.Character;
                if (target == null)
                    continue;

                var cardID = target.Card.CardId;
                var chamberLoopObj = PlayPrefab(slot, prefab["Chamber"]);
                var helper = chamberLoopObj.GetComponent<PlayableDirectorHelper>();
                // A target whose chamber prefab has no PlayableDirectorHelper gets neither the
                // resume nor the shake handler, and SetIgnoreDamageShakeRequest is not called for
                // it. It still gets the shield handler in the second loop.
                if (helper == null)
                    continue;

                // The filter returns true, so the first TriggerShotEndMessage after registration
                // resumes this helper, whichever trigger it came from.
                DynamicHandler.SetOneTimeHandler<TriggerShotEndMessage>(
                    eMsg =>
                    {
                        return true;
                    }, eMsg =>
                    {
                        helper.Resume();
                    });

                DynamicHandler.SetOneTimeHandler<OnTriggerHit>(
                    hMsg =>
                    {
                        return cardID == hMsg.CardID;
                    }, hMsg =>
                    {
                        // The vibrato value is truncated by the int cast, so 10.7 becomes 10. The
                        // last argument is DOTween's randomness, in degrees.
                        helper.transform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"], 90f);
                    });
                // This is called after the shake handler is registered, and only for targets that
                // reached it.
                DynamicHandler.SetIgnoreDamageShakeRequest(cardID);
            }

            var lensFlarePrefab = PlayPrefab(msg.From, prefab["LensFlare"]);
            // The lens flare is spawned on the source slot but then moved to the source
            // character's pivot position from the "Pivot" entry.
            lensFlarePrefab.transform.position = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);

            // This loop runs over every target again, independently of the helper check above.
            // Each character gets its own hit handler keyed on its card ID, which is read when the
            // hit message arrives.
            foreach (var slot in msg.Targets)
            {
                var character = slot.Character;
                if (character == null)
                    continue;

                DynamicHandler.SetOneTimeHandler<OnTriggerHit>(
                    hMsg =>
                    {
                        return character.Card.CardId == hMsg.CardID;
                    }, hMsg =>
                    {
                        PlayPrefab(character, prefab["Shield"]);
                    });
            }
        }

        /// <summary>
        /// Two DelayedCalls fire at the same AttackWaitTime. The first plays the attack on the
        /// source, then a hit effect and damage for each target, with DamageEachTime as the
        /// interval argument. The second shakes each target and plays "HitFloor" on the source,
        /// using HitInterval as its interval and passing cancel:false.
        /// </summary>
        void OnShowHulkMaestroAttackAroundTrigger(HulkMaestroAttackAroundTriggerMessage msg)
        {
            var prefab = msg.Trigger.PrefabTable;
            var timing = msg.Trigger.TimingTable;

            PlayPrefab(msg.From, prefab["Start"]);
            DelayedCall(timing["AttackWaitTime"], () =>
            {
                PlayPrefab(msg.From, prefab["HulkAttack"]);
                DOTweenEx.ForeachDelayed(msg.Targets, (i, slot) =>
                {
                    PlayPrefab(slot, prefab["Hit"]);
                    // Unlike the second callback, this one does not skip slots whose Character is
                    // null before calling PlayDamaged.
                    PlayDamaged(slot.Character, msg.Trigger.HitData);
                },timing["DamageEachTime"]); ;
            });

            DelayedCall(timing["AttackWaitTime"],()=> {
                DOTweenEx.ForeachDelayed(msg.Targets, (i, slot) =>
                {
                    var character = slot.Character;
                    if (character == null)
                        return;
                    
                    // Mathf.RoundToInt rounds the vibrato, so 10.6 becomes 11. Other handlers here
                    // truncate with an int cast.
                    character.transform.DOShakePosition(
                        timing["ShakeDuration"], timing["ShakeStrength"], Mathf.RoundToInt(timing["ShakeVibrato"]), 90f);
                    PlayPrefab(msg.From, prefab["HitFloor"]);
                }, timing["HitInterval"]);
            },cancel:false);
        }

        /// <summary>
        /// The "Change" prefab's timeline drives the swap through two named actions. "ImageOff"
        /// hides the figure image. "ImageChange" shows it again with the billboard sprite loaded
        /// for msg.TargetName. The duration argument passed to both actions is ignored.
        /// </summary>
        void OnShowCallHulkbusterArmorTrigger(CallHulkbusterArmorTriggerMessage msg)
        {
            var prefab = msg.Trigger.PrefabTable;
            var character = msg.From.Character;
            var image = character.FigureImageTransform.GetComponent<Image>();
            var playObject = PlayPrefab(msg.From, prefab["Change"]);
            var helper = playObject.GetComponent<PlayableDirectorHelper>();

            helper.ActionPool["ImageOff"] = (duration) =>
            {
                image.SetActive(false);
            };
            helper.ActionPool["ImageChange"] = (duration) =>
            {
                image.SetActive(true);
                image.sprite = ZenviRen.AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>(msg.TargetName, "billboard");
            };
        }


        /// <summary>
        /// The start and target positions are read once, when the message is handled. If the target
        /// moves during FireWaitTime, the projectile still flies to the old center.
        /// </summary>
        void OnShowDeathShootProjectileTrigger(DeathShootProjectileTriggerMessage msg)
        {
            var prefab = msg.Trigger.PrefabTable;
            var startPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            var projData = msg.Trigger.ProjectileData;
            var targetPos = msg.Target.Character.CharacterCenterTransform.position;

            var startPrefab = PlayPrefab(msg.From, prefab["Start"]);
            startPrefab.transform.position = startPos;

            DelayedCall(msg.Trigger.TimingTable["FireWaitTime"], () => {
                var projectile = ProjectileFactory.CreateProjectile(projData);

                projectile.Fire(startPos, targetPos, () => {
                    // The hit effect plays from the projectile's completion callback, so its
                    // timing depends on the projectile's flight rather than on the timing table.
                    PlayPrefab(msg.Target, prefab["Hit"]);
                });
            });
        }

        void OnShowDeathRemoveCharacterTrigger(DeathRemoveCharacterTriggerMessage msg)
        {
            var prefab = msg.Trigger.PrefabTable;
            var timing = msg.Trigger.TimingTable;

            var particlePrefab = PlayPrefab(msg.Target, prefab["Particle"]);
            particlePrefab.transform.localScale = Vector3.one;
            // SetParent with one argument keeps the world position, so the particle stays where it
            // spawned but is no longer under the target slot.
            particlePrefab.transform.SetParent(Root);

            // The key "AppearWaitTme" is used as spelled, so the timing table entry must match it
            // exactly.
            DelayedCall(timing["AppearWaitTme"], () => {
                var invertMat = BundleResources.Load<Material>("Materials/Ch_slot_Invert");
                var image = msg.Target.Character.FigureImageTransform.GetComponent<Image>();

                // new Material copies the loaded invert material. Setting _Slide then changes only
                // this figure's image, not the shared asset.
                image.material = new Material(invertMat);
                // _Slide runs from 1.1 down to -0.1 over DisappearDuration, starting and ending
                // outside the 0 to 1 range.
                DOTweenEx.ToFloat(1.1f, -0.1f, timing["DisappearDuration"], (t) => {
                    image.material.SetFloat("_Slide", t);
                });
            });
        }
        /// <summary>
        /// Drives a web-pull sequence. The web head drops, the "WebHit" object appears after
        /// CatchWaitTime, and at PullWaitTime the source figure and its "UI" child are pulled while
        /// a speed-line effect plays on the target.
        /// </summary>
        void OnShowYourFriendlyNeighborhoodTrigger(YourFriendlyNeighborTriggerMessage msg)
        {
            var prefab = msg.Trigger.PrefabTable;
            var timing = msg.Trigger.TimingTable;
            var easing = msg.Trigger.EasingTable;

            var webLine = msg.Trigger.WebLine;
            webLine.SetActive(true);
            webLine.PlayFireSound();
            // DOLocalMove tweens to an absolute local position, here (0, -30, 0), not an offset
            // from where the head currently is.
            webLine.Head.DOLocalMove(-Vector3.up * 30f, timing["CatchFigureDuration"]).SetEase(easing["CatchFigureEasing"]);
            DelayedCall(timing["CatchWaitTime"], () => {
                webLine.WebHit.SetActive(true);
            });

            var character = msg.From.Character;
            DelayedCall(timing["PullWaitTime"], () => {
                var ui = character.transform.FindChildByName("UI");
                // The figure and the UI child use the same target (0, 6, 0), duration and easing,
                // so they move in step. The "UI" child is looked up when the callback runs.
                character.FigureTransform.DOLocalMove(Vector3.up * 6f, timing["PullFigureDuration"]).SetEase(easing["PullFigureEasing"]);
                ui.DOLocalMove(Vector3.up * 6f, timing["PullFigureDuration"]).SetEase(easing["PullFigureEasing"]);
            });

            DelayedCall(timing["PullWaitTime"], () => {
                PlayPrefab(msg.Target, prefab["SpeedLine"]);
            });
        }

        /// <summary>
        /// Runs a form change on the source character. Any leftover groggy effect is destroyed
        /// first. The "Start" prefab's two image containers get the origin and target billboard
        /// sprites, and its timeline's "ImageOn" action switches the figure image and the "Glow"
        /// image to the target sprite. The figure is shaken once at once and again after a delay.
        /// </summary>
        void OnShowInfinityThanosTransformTrigger(InfinityThanosTransformTriggerMessage msg)
        {
            var prefab = msg.Trigger.PrefabTable;
            var timing = msg.Trigger.TimingTable;

            var groggyObj = msg.From.Character.transform.FindChildByName("Fx_Duel_Groggy_TypeA(Clone)");
            if (groggyObj != null)
                DirectorTool.Destroy(groggyObj.gameObject);

            var particlePrefab = PlayPrefab(msg.From, prefab["Start"]);
            var image = msg.From.Character.FigureImageTransform.GetComponent<Image>();
            var glow = msg.From.Character.BillboardTransform.FindChildByName<Image>("Glow");

            var mainTextureTargetContainer = particlePrefab.FindChildByName("OriginImageSet").GetComponent<MainTextureTargetContainer>();
            var materialTargetContainer = particlePrefab.FindChildByName("TargetImageSet").GetComponent<MainTextureTargetContainer>();

            var originSprite = ZenviRen.AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>(msg.OriginName, "billboard");
            mainTextureTargetContainer.Apply(originSprite);
            var targetSprite = ZenviRen.AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>(msg.TargetName, "billboard");
            materialTargetContainer.Apply(targetSprite);

            var helper = particlePrefab.GetComponent<PlayableDirectorHelper>();
            // "ImageOff" is registered with an empty body, so when the timeline calls it, nothing
            // happens.
            helper.ActionPool["ImageOff"] = (duration) =>
            { };
            helper.ActionPool["ImageOn"] = (duration) =>
            {
                image.sprite = targetSprite;
                glow.sprite = targetSprite;
            };

            msg.From.Character.FigureImageTransform.DOShakePosition(timing["FirstShakeDuration"], timing["FirstShakeStrength"], (int)timing["FirstShakeVibrato"], 90f);
            // The second shake's delay is read from the "DelayShakeStrength" entry, which is used
            // here as a time.
            DelayedCall(timing["DelayShakeStrength"],()=> 
            {
                msg.From.Character.FigureImageTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"], 90f);
            });
        }

        /// <summary>
        /// Dissolves each target in turn. Each target adds a callback and then an interval of
        /// DisappearEachDelay to one sequence, so with 0.2 the third target starts at 0.4 seconds.
        /// </summary>
        void OnShowThanosWithInfinityGauntletTrigger(ThanosWithInfinityGauntletTriggerMessage msg)
        {
            var prefab = msg.Trigger.PrefabTable;
            var timing = msg.Trigger.TimingTable;
            var material = BundleResources.Load<Material>(Define.Path.THANOS_DECREASE_MAT);
            var crashSequence = DOTween.Sequence();

            foreach (var slot in msg.Targets)
            {
                DOTweenEx.AppendCallbackFix(crashSequence, () =>
                {
                // The character is read when the callback runs, not when the sequence is built. A
                // slot that is empty by then is skipped, but its interval still counts.
                var character = slot.Character;
                if (character == null)
                    return;
                
                var billboard = character.Figure;
                var image = billboard.Image;
                // Each figure gets its own copy of the loaded material. _Slide is set to 1.1
                // before the tween starts so the first frame matches the tween's start value.
                image.material = new Material(material);
                image.material.SetFloat("_Slide", 1.1f);

                DOTweenEx.ToFloat(1.1f, -0.1f, timing["DisappearDuration"], (t) =>
                {
                    image.material.SetFloat("_Slide", t);
                });

                // ParticleDelay is measured from this target's own callback, not from the start of
                // the sequence.
                DelayedCall(timing["ParticleDelay"], () =>
                {
                    var particlePrefab = PlayPrefab(slot, prefab["Particle"]);
                    particlePrefab.transform.localScale = Vector3.one;
                    particlePrefab.transform.SetParent(Root);
                });
                });
                DOTweenEx.AppendIntervalFix(crashSequence,timing["DisappearEachDelay"]);
            }
        }

        /// <summary>
        /// For each target that has a character, plays "Start" and, after InitEffectTime, "Attack"
        /// on the source. So with three targets the source effects play three times. The hits land
        /// at InitEffectTime + FirstImpactTime, for example 0.5 + 0.3 = 0.8 seconds.
        /// </summary>
        void OnShowBlackPantherManWithoutFearTrigger(BlackPantherManWithoutFearTriggerMessage msg)
        {
            var timing = msg.Trigger.TimingTable;
            var prefab = msg.Trigger.PrefabTable;

            foreach (var slot in msg.Targets)
            {
                var character = slot.Character;
                if (character == null)
                    continue;
                PlayPrefab(msg.From, prefab["Start"]);
                DelayedCall(timing["InitEffectTime"], () =>
                {
                    PlayPrefab(msg.From, prefab["Attack"]);
                    character.Figure.RequestShake(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"]);
                });
                DelayedCall(timing["InitEffectTime"] + timing["FirstImpactTime"], () =>
                {
                    PlayPrefab(slot, prefab["Hit1"]);
                    PlayPrefab(slot, prefab["Hit2"]);
                    PlayDamaged(slot.Character, msg.Trigger.HitData);
                });
            }
        }

        /// <summary>
        /// Damage with the "Hit" prefab is scheduled after DebuffWaitTime for every target,
        /// independently of the source timeline started below.
        /// </summary>
        void OnShowBlackPantherModernTrigger(BlackPantherModernTriggerMessage msg)
        {
            var trigger = msg.Trigger;
            var prefab = trigger.PrefabTable;
            var wait = trigger.TimingTable["DebuffWaitTime"];

            DelayedCall(wait, () => {
                foreach (var slot in msg.Targets)
                {
                    PlayDamaged(slot.Character, msg.Trigger.HitData, prefab["Hit"]);
                }
            });

            // The helper comes from PlayPrefabMulti and may be null, in which case no timeline
            // setup is done.
            var helper = PlayPrefabMulti(msg.From, prefab["Start"]);
            if (helper != null)
            {
                helper.SetActiveTimelineObject(false);
                // When the timeline fires "ColorChange", its timeline object is deactivated again
                // and Play restarts the helper.
                helper.ActionPool["ColorChange"] = msg_ =>
                {
                    if (helper != null)
                    {
                        helper.SetActiveTimelineObject(false);
                        helper.Play();
                    }
                };
            }
        }

        /// <summary>
        /// Shows only the delayed damage step, with the "Hit" prefab passed to PlayDamaged for
        /// every target.
        /// </summary>
        void OnShowKineticEnergyTrigger(KineticEnergyTriggerMessage msg)
        {
            var trigger = msg.Trigger;
            var prefab = trigger.PrefabTable;
            var wait = trigger.TimingTable["DebuffWaitTime"];

            DelayedCall(wait, () => {
                foreach (var slot in msg.Targets)
                {
                    PlayDamaged(slot.Character, msg.Trigger.HitData, prefab["Hit"]);
                }
            });
        }

        void OnShowBlackPantherMWFLeaderSkillTrigger(BlackPantherMWFLeaderSkillTriggerMessage msg)
        {
            var trigger = msg.Trigger;
            var prefab = trigger.PrefabTable;
            var timing = trigger.TimingTable; ;

            // A zero delay still sends the start effect through DelayedCall rather than playing it
            // inline.
            DelayedCall(0f, () =>
            {
                PlayPrefab(msg.Leader, prefab["Start"]);
            });

            DelayedCall(timing["SlashTime"], () =>
            {
                // The slash is played on the front layer canvas, not on any slot, so it is not
                // tied to a character's position.
                EffectTool.PlayOnce(prefab["Slash"].Prefab, FrontLayerCanvas.transform);
            });

            // Damage is applied once per target. After that, hit effects repeat on all targets
            // HitDelay apart.
            DelayedCall(timing["SkillDamageWaitTime"], () => {
                foreach (var slot in msg.Targets)
                {
                    PlayDamaged(slot.Character, msg.Trigger.HitData);
                }
                var hitSequence = DOTween.Sequence();
                // HitCount is compared as a float, so both 3.0 and 2.5 give three rounds (i = 0,
                // 1, 2).
                for (int i = 0; i < timing["HitCount"]; i++)
                {
                    DOTweenEx.AppendCallbackFix(hitSequence, () => {
                        foreach (var slot in msg.Targets)
                        {
                            PlayPrefab(slot, prefab["Hit"]);
                        }
                    });
                    DOTweenEx.AppendIntervalFix(hitSequence, timing["HitDelay"]);
                }
            });
        }
    
        /// <summary>
        /// Fires a beam from the source's pivot to the target's center. Start, lens flare, shoot
        /// and source spark are all moved to the pivot, while "HitStart" and a second spark play on
        /// the target at once. After HitDelay, the hit effect plays and damage is shown directly on
        /// the target slot.
        /// </summary>
        void OnShowNightmareSetLeaderHpHalfTrigger(NightmareSetLeaderHpHalfTriggerMessage msg)
        {
            var prefab = msg.Trigger.PrefabTable;

            var startPrefab = PlayPrefab(msg.From, prefab["Start"]);
            var startPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            startPrefab.transform.position = startPos;

            var lensFlare = PlayPrefab(msg.From, prefab["LensFlare"]);
            lensFlare.transform.position = startPos;

            var endPos = msg.Target.Character.CharacterCenterTransform.position;
            var shoot = PlayPrefab(msg.From, prefab["Shoot"]);
            shoot.transform.position = startPos;
            // The shoot effect is sized between the two points, detached to Root and aimed at the
            // end point. Its local X rotation is then forced to 90 degrees after LookAt.
            EffectLengthHelper.Process(shoot, startPos, endPos);
            shoot.transform.SetParent(Root);
            shoot.transform.LookAt(endPos);
            shoot.transform.localEulerAngles = shoot.transform.localEulerAngles.OverrideX(90f);

            PlayPrefab(msg.Target, prefab["HitStart"]);

            var spark = PlayPrefab(msg.From, prefab["Spark"]);
            spark.transform.position = startPos;
            PlayPrefab(msg.Target, prefab["Spark"]);

            DelayedCall(msg.Trigger.TimingTable["HitDelay"], () => {
                PlayPrefab(msg.Target, prefab["Hit"]);
                msg.Target.PlayDamaged(string.Empty, false, false);
            });
        }

        /// <summary>
        /// Pulls targets toward a goose spawned on the center slot. After ApproachWaitTime, each
        /// target is moved a fixed distance toward the center, one after another. Damage is shown
        /// at ApproachTotalDuration, and characters return to their slots ReturnWaitTime after
        /// that.
        /// </summary>
        void OnAdorableDeadlinessTrigger(AdorableDeadlinessTriggerMessage msg)
        {
            var prefab = msg.Trigger.PrefabTable;
            var centerPos = msg.CenterSlot.transform.position;
            var goose = PlayPrefab(msg.CenterSlot, prefab["Goose"]);
            goose.transform.SetParent(CharacterLayer);
            var spriteImage = ZenviRen.AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>("GooseGoose", "billboard");
            // The goose prefab's texture is replaced with the billboard sprite of the card asset
            // named "GooseGoose".
            MainTextureTargetContainer.Apply(goose, spriteImage);
            var timing = msg.Trigger.TimingTable;
            var easing = msg.Trigger.EasingTable;
            DelayedCall(timing["ApproachWaitTime"], () =>
            {
                var targets = msg.Targets;
                var sequence = DOTween.Sequence();
                foreach (var slot in targets)
                {
                    var character = slot.Character;
                    if (character == null)
                        continue; // Continue to next process

                    var currentPos = slot.transform.position;
                    var direction = centerPos - currentPos;
                    // Example: center (0,0,0), slot (3,4,0) and ApproachLength 2 give direction
                    // (-3,-4,0) and a move of (-1.2,-1.6,0), so the character heads to
                    // (1.8,2.4,0).
                    var lenghtVec = direction.normalized * timing["ApproachLength"];
                    var moveVec = lenghtVec;
                    DOTweenEx.AppendCallbackFix(sequence, () => {
                        PlayPrefab(character, prefab["Charm"]);
                        character.transform.DOMove(currentPos + moveVec, timing["ApproachDuration"]).SetEase(easing["ApproachEase"]);
                    });
                    DOTweenEx.AppendIntervalFix(sequence, timing["ApproachEachDelay"]);
                }
            });

            // This delay is measured from the message, not from the end of the staggered approach.
            // A long ApproachEachDelay can still be running when damage shows.
            DelayedCall(timing["ApproachTotalDuration"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    PlayDamaged(slot.Character, msg.Trigger.HitData, prefab["Hit"]);
                }
            });

            DelayedCall(timing["ApproachTotalDuration"] + timing["ReturnWaitTime"], () =>//chara come back
            {
                foreach (var slot in msg.Targets)
                {
                    var character = slot.Character;
                    if (character == null)
                        continue; // Continue to next process

                    // The return target is the slot's position at that moment, so the character
                    // goes back onto its slot, not to where the approach began.
                    var toPos = slot.transform.position;
                    character.transform.DOMove(toPos, timing["ReturnDuration"]).SetEase(easing["ReturnEase"]);
                }
            });
        }

        /// <summary>
        /// After DebuffWaitTime, throws FireCount projectiles from the source pivot at each target,
        /// FireInterval apart. Damage for all targets is scheduled separately at DebuffWaitTime +
        /// DamageDelay, not when the projectiles land.
        /// </summary>
        void OnShowOddBallThrowBallTrigger(OddBallThrowBallTriggerMessage msg)
        {
            var trigger = msg.Trigger;
            var prefab = trigger.PrefabTable;
            var timing = trigger.TimingTable;

            DelayedCall(timing["DebuffWaitTime"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    var character = slot.Character;
                    if (character == null)
                        continue;

                    var pivotList = new List<Vector3>();
                    // The "HitPivot" prefab is spawned under the billboard only to read the world
                    // positions of its children.
                    var tempPivotObj = EffectPrefabPool.Spawn(prefab["HitPivot"].Prefab, slot.Character.BillboardTransform);
                    foreach (Transform pivotTrans in tempPivotObj.transform)
                        pivotList.Add(pivotTrans.position);
                    // The object is returned to the pool before any shot fires. The shots use only
                    // the copied positions.
                    EffectPrefabPool.Despawn(tempPivotObj);

                    var sequence = DOTween.Sequence();
                    var startPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
                    for (int i = 0; i < timing["FireCount"]; i++)
                    {
                        // The copy gives each callback its own index. The for variable is shared
                        // by every closure, so they would all see FireCount.
                        var currentIndex = i;
                        DOTweenEx.AppendCallbackFix(sequence, () =>
                        {
                            var attackPrefab = PlayPrefab(msg.From, prefab["Attack"]);
                            attackPrefab.transform.position = startPos;
                            var projData = msg.Trigger.ProjectileData;
                            var projectile = ProjectileFactory.CreateProjectile(projData);
                            // Shots cycle through the pivots. With 3 pivots and 5 shots they hit
                            // pivots 0, 1, 2, 0, 1. With no pivots every shot aims at the
                            // character center.
                            var targetPos = pivotList.Count > 0 ? pivotList[currentIndex % pivotList.Count] : slot.Character.CharacterCenterTransform.position;

                            projectile.Fire(startPos, targetPos, () =>
                            {
                                var hitPrefab = PlayPrefab(slot, prefab["Hit"]);
                                hitPrefab.transform.position = targetPos;
                            });
                        });
                        DOTweenEx.AppendIntervalFix(sequence, timing["FireInterval"]);
                    }
                }
            });
            DelayedCall(timing["DamageDelay"] + timing["DebuffWaitTime"], () =>
            {
                foreach (var slot in msg.Targets)
                {
                    PlayDamaged(slot.Character, msg.Trigger.HitData);
                }
            });
        }
        #endregion
    }
}
//namespace ZenviRen.DuelScene
#endregion
