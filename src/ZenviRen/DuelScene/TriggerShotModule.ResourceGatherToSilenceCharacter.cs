/*
 * Turns duel executions and trigger messages into visual presentation: particle prefabs, timeline
 * directors, projectiles, screen shakes, blinks and damage reactions. Each handler looks up its
 * assets by key in PrefabDict, and its durations, strengths and offsets in TimingDict or
 * EasingDict. Steps are staged with CallAfter delays or DOTween sequences, so damage reactions
 * play after the effects that cause them. Handlers read module fields such as character, hud,
 * executionTargetEffect, centerTarget and Root. Effects meant to outlive their slot are spawned or
 * reparented under Root.
 */
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace ZenviRen.DuelScene
{
    #region Trigger module
    partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region Card presentation
        /// <summary>
        /// The execution must be a SetPlayerResourceCount, since the direct cast throws
        /// InvalidCastException for any other type. The start position and mute flag are read at
        /// once. The HUD gather animation runs half a second later with both the resulting count
        /// and the change amount.
        /// </summary>
        private void ResourceGather(IExecution execution)
        {
            var setPlayerResourceCount = (SetPlayerResourceCount)execution;
            var startPosition = executionTargetEffect.GetPosition(setPlayerResourceCount.CardAttachedSlot);
            // The gather sound is muted when the card's slot belongs to the opponent's side, as
            // executionTargetEffect reports it.
            var isMuted = executionTargetEffect.IsForOpponent(setPlayerResourceCount.CardAttachedSlot);
            // The lambda captures the position computed above, so the HUD animates from where the
            // slot was when the execution arrived.
            CallAfter(0.5f, () =>
            {
                hud.GatherResource(startPosition, setPlayerResourceCount.ResultResourceCount, setPlayerResourceCount.ChangeResourceCount, isMuted);
            });
        }
        #endregion

        #region Trigger presentation
        /// <summary>
        /// Two timed steps. First the Start burst plays on the billboard and the figure shakes.
        /// Then, after timing["Delay"] seconds, a speedline spawns on the character and is turned
        /// toward the move target.
        /// </summary>
        private void TriggerStart(RhinoTriggerMessage_Remake msg)
        {
            var prefab = PrefabDict<string>();
            var timing = TimingDict();

            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                EffectTool.PlayOnce(
                    prefab["Start"].Prefab,
                    character.BillboardTransform,
                    true);
                character.FigureTransform.
                    DOShakePosition(
                    timing["ShakeDuration"],
                    timing["ShakeStrength"],
                    (int)timing["ShakeVibrato"]);
            });
            seq.AppendInterval(timing["Delay"]);
            seq.AppendCallback(() =>
            {
                // The existing note says the RotationModifier's direction is forced. It is forced
                // by the helper below, using the source slot as origin and MoveTargetPosition as
                // the end.
                var speedline = EffectTool.PlayOnce(prefab["Speedline"].Prefab, character.transform, true);

                /* 어느 방향을 보고있던/보게 되느냐에 따라 RotationModifier의 방향 강제 */
                var target = msg.MoveTargetPosition;
                var origin = msg.From.transform.position;
                var helper = speedline.GetComponent<EffectRotationHelper>();
                // Speedline prefabs without EffectRotationHelper keep their authored rotation.
                if (helper != null) { helper.Process(origin, target); }
            });
        }

        /// <summary>
        /// The hand is spawned and moved to the source character's pivot in the first callback. Its
        /// director plays in the second. The second callback depends on the first having assigned
        /// hand, so the two must stay in this order.
        /// </summary>
        private void CleaShieldStart(CleaShieldStartTriggerMessage msg)
        {
            var prefab = PrefabDict<string>();

            GameObject hand = null;
            var seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                hand = PlayPrefab(msg.From, prefab["Hand"]);
                hand.transform.position = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            });
            seq.AppendCallback(() =>
            {
                var helper = hand.GetComponent<PlayableDirectorHelper>();
                if (helper != null) helper.Play();
            });
        }

        /// <summary>
        /// Same two-step hand sequence as CleaShieldStart, but the hand stays where PlayPrefab
        /// places it, with no pivot repositioning.
        /// </summary>
        private void DoctorStrangeShieldStart(DoctorStrangeShieldStartTriggerMessage msg)
        {
            var prefab = PrefabDict<string>();

            GameObject hand = null;
            var seq = DOTween.Sequence();
            seq.AppendCallback(() => { hand = PlayPrefab(msg.From, prefab["Hand"]); });
            seq.AppendCallback(() =>
            {
                var helper = hand.GetComponent<PlayableDirectorHelper>();
                if (helper != null) helper.Play();
            });
        }

        /// <summary>
        /// One Start effect on the caster, then one Shield effect per target. With no targets only
        /// the Start effect plays.
        /// </summary>
        private void ValkyrieShieldStart(ValkyrieTriggerMessage msg)
        {
            var prefab = PrefabDict<string>();
            PlayPrefab(msg.From, prefab["Start"]);

            foreach (var target in msg.Targets)
            {
                PlayPrefab(target, prefab["Shield"]);
            }
        }

        /// <summary>
        /// For each leader, a Shoot effect starts at the caster and is stretched to reach that
        /// leader. A LeaderHit director then plays on the leader's figure, and the leader flinches
        /// only when msg.PlayDamaged is set.
        /// </summary>
        private void BaronMordoHeal(BaronMordoTriggerMessage_Remake msg)
        {
            var prefab = PrefabDict<string>();
            PlayPrefab(msg.From, prefab["Start"]);

            var pivotPos = msg.From.transform.position;
            foreach (var leader in msg.LeaderTargets)
            {
                var speedline = PlayPrefab(msg.From, prefab["Shoot"]);
                // The scale is reset and the effect moved under Root. SetParent's default keeps
                // world placement, so the beam stays where it spawned but no longer belongs to the
                // caster's hierarchy.
                speedline.transform.localScale = Vector3.one;
                speedline.transform.SetParent(Root);

                var helper = speedline.GetComponentInChildren<EffectRotationHelper>();
                if (helper != null)
                {
                    var target = leader.transform.position;
                    helper.Process(pivotPos, target);

                    var boardPositionDistance = (target - pivotPos).magnitude;
                    var slotSize = Slot.GetSize();
                    // The prefab is sized for one slot height, so the length is expressed in slot
                    // heights. For a distance of 6 and a slot height of 2 the Y scale becomes 3.
                    var speedLineDistancePower = boardPositionDistance / slotSize.y;
                    helper.transform.localScale = new Vector3(1f, speedLineDistancePower, 1f);
                }
                // The leader hit plays right away, in the same frame as the beam, not after a
                // delay.
                DirectorTool.PlayOnce(prefab["LeaderHit"].Prefab, leader.FigureTransform, null, null, true);

                if (msg.PlayDamaged) leader.PlayDamaged(string.Empty, false);
            }
        }

        private void SimpleHeal(SimpleHealTriggerMessage msg)
        {
            var prefab = PrefabDict<string>();

            PlayPrefab(msg.From, prefab["Heal"]);
        }

        /// <summary>
        /// Resources fly from the source slot's own world position to its owner's board.
        /// </summary>
        private void GatherResourceFromMySlot(GatherResourceFromMySlot msg)
        {
            FireResourceToBoard(msg.SetPlayerResourceCount, msg.From.PlayerNo, msg.From.transform.position);
        }

        /// <summary>
        /// Every target slot sends projectiles to a fixed screen point. The module's character
        /// blinks white at 1 second, and at 1.8 seconds the gathered resources fly from that point
        /// to the owner's board.
        /// </summary>
        private void GatherResourceFromTargetSlots(GatherResourceFromTargetSlots msg)
        {
            var prefab = PrefabDict<string>();
            // Fixed world point where projectiles converge. It does not depend on any slot.
            var pivotPos = new Vector3(0f, 4.25f, 0f);
            if (msg.From != null)
            {
                var start = PlayPrefab(msg.From, prefab["Start"]);
                start.transform.position = pivotPos;
            }

            foreach (var target in msg.Targets)
            {
                // One projectile per resource changed, per target. With 3 targets and
                // ChangeResourceCount 2, six projectiles fire. A count of zero or less fires none.
                for (int loop=0;loop<msg.SetPlayerResourceCount.ChangeResourceCount;loop++)
                {
                    FireScreenProjectile(target.transform.position, pivotPos);
                }

            }
            CallAfter(1.0f, () =>
            {
                EffectFactory.WhiteBlink(character);
            });

            CallAfter(1.8f, () =>
            {
                // Without a source slot there is no player number to send resources to. The white
                // blink above still plays.
                if (msg.From == null) return;
                FireResourceToBoard(
                msg.SetPlayerResourceCount,
                msg.From.PlayerNo,
                pivotPos);
            });
        }

        private void BaronZemoBreakSlot(BaronZemoBreakSlotTriggerMessage msg)
        {
            var prefab = PrefabDict<string>();

            // All explosions are parented to Root at each slot's pose, so they are not attached to
            // the slot. The break directors below are parented to the slot transforms themselves.
            foreach (var target in msg.Targets)
            {
                EffectTool.PlayOnce(
                    prefab["BigBoom"].Prefab,
                    Root,
                    target.transform.position,
                    target.transform.rotation,
                    true);
            }
            foreach (var target in msg.Targets)
            {
                DirectorTool.PlayOnce(
                    prefab["SlotBreak"].Prefab,
                    target.transform,
                    null,
                    null,
                    true);
            }
        }

        private void NightNurseHealNearby(NightNurseHealNearbyTriggerMessage msg)
        {
            var prefab = PrefabDict<string>();

            foreach (var target in msg.Targets)
            {
                PlayPrefab(target, prefab["Heal"]);
            }
        }

        /// <summary>
        /// Timeline in seconds. At 0.05 all leader and slot targets blink red. At 1 the generic
        /// trigger start effect is dispatched for the source. At 2 the counterattack lands and
        /// every target reacts.
        /// </summary>
        private void BlackPantherReflectAttack(BlackPantherReflectAttackTriggerMessage msg)
        {
            var prefab = PrefabDict<string>();

            CallAfter(0.05f, () =>
            {
                foreach (var leader in msg.LeaderTargets)
                {
                    EffectFactory.RedBlinkLeader(leader);
                }
                foreach (var slot in msg.Targets)
                {
                    EffectFactory.RedBlink(slot.Character);
                }
            });

            CallAfter(1f, () =>
            {
                var go = new TriggerStartEffect();
                go.From = msg.From;
                go.Dispatch(null);
            });

            CallAfter(2f, () =>
            {
                PlayPrefab(msg.From, prefab["Attack"]);
                foreach (var slot in msg.Targets)
                {
                    PlayPrefab(slot, prefab["Hit"]);
                    // Slot targets take the trigger's HitData. Leaders below use their own
                    // PlayDamaged with an empty string.
                    PlayDamaged(slot.Character, msg.Trigger.HitData);
                }
                foreach (var leader in msg.LeaderTargets)
                {
                    EffectTool.PlayOnce(prefab["Hit"].Prefab, leader.FigureTransform);
                    leader.PlayDamaged(string.Empty, false);
                }
            });
        }

        /// <summary>
        /// Targets whose slot has no character are skipped entirely. The buff effect takes that
        /// character's billboard texture so the glow matches the card art.
        /// </summary>
        private void Buff(BuffTriggerMessage msg)
        {
            var prefab = PrefabDict<string>();
            var timing = TimingDict();

            foreach (var target in msg.Targets)
            {
                var targetChar = target.Character;
                if (targetChar == null)
                    continue;

                var buff = PlayPrefab(target, prefab["Buff"]);
                MainTextureTargetContainer.Apply(buff, targetChar, "billboard");
                PlayPrefab(target, prefab["BuffSlot"]);
            }

            // The shake pass works on characters collected separately from the same target list,
            // after all buff effects have been spawned.
            var characters = GetCharacterFromTargetSlots(msg.Targets);
            for (int loop = 0; loop < characters.Count; loop++)
            {
                characters[loop].FigureImageTransform.DOShakePosition(
                    timing["ShakeDuration"],
                    timing["ShakeStrength"],
                    Mathf.RoundToInt(timing["ShakeVibrato"]));
            }
        }

        /// <summary>
        /// The card is read before any delay, so the later callback uses the source card as it was
        /// when the message arrived. FirstHit plays at 0.05 seconds and the trigger start effect at
        /// 1 second. SecondHit plays at 1 + EffectStartTime, for example 1.4 seconds when
        /// EffectStartTime is 0.4.
        /// </summary>
        private void WhiteTigerAttackTwice(WhiteTigerAttackTwiceTriggerMessage msg)
        {
            var card = msg.From.Card;
            var prefab = PrefabDict<string>();
            var timing = TimingDict();

            CallAfter(0.05f, () =>
            {
                PlayPrefab(msg.From, prefab["FirstHit"]);
            });
            CallAfter(1f, () =>
            {
                var go = new TriggerStartEffect();
                go.From = msg.From;
                go.Trigger = msg.Trigger;
                go.Dispatch(null);
            });
            CallAfter(1f + timing["EffectStartTime"], () =>
            {
                // The SecondHit prefab must carry a MainTextureTargetContainer at its root. It
                // receives the card's billboard sprite so the second strike shows the attacker's
                // art.
                var go = PlayPrefab(msg.From, prefab["SecondHit"]);
                var bgTarget = go.GetComponent<MainTextureTargetContainer>();
                var sprite = AssetBundleManager.LoadCardAsset<Sprite>(card.Name,
                    "billboard");
                bgTarget.Apply(sprite);
            });
        }

        /// <summary>
        /// Everything runs 0.1 seconds after the trigger: Start on the caster, a Slot effect on
        /// each target, then a Debuff effect on each target.
        /// </summary>
        private void NightmareDebuff(NightmareDebuffTriggerMessage msg)
        {
            var prefab = PrefabDict<string>();

            CallAfter(0.1f, () =>
            {
                PlayPrefab(msg.From, prefab["Start"]);
                foreach (var target in msg.Targets)
                {
                    var slottt = PlayPrefab(target, prefab["Slot"]);
                    slottt.transform.localScale = Vector3.one;
                    slottt.transform.SetParent(Root);
                    // The detached slot effect gets sorting order 5 in its own SortingGroup, so it
                    // draws above same-layer renderers with lower orders, such as missile hits at
                    // order 1.
                    slottt.GetOrAddComponent<SortingGroup>().sortingOrder = 5;
                }
                foreach (var target in msg.Targets)
                {
                    PlayPrefab(target, prefab["Debuff"]);
                }
            });
        }

        private void EnchantressLeaderHeal(EnchantressLeaderHealTriggerMessage msg)
        {
            var prefab = PrefabDict<string>();

            var start = PlayPrefab(msg.From, prefab["Start"]);
            start.transform.position = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);

            foreach (var target in msg.LeaderTargets)
            {
                PlayPrefab(target, prefab["Heal"]);

            }
        }

        /// <summary>
        /// Only the first target slot is used, and an empty Targets throws on the index.
        /// </summary>
        private void RadioactiveWarningStart(RadioactiveWarningStartTriggerMessage msg)
        {
            var prefab = PrefabDict<string>();

            var slot = msg.Targets[0];
            var sandman = PlayPrefab(slot, prefab["Front"]);
            // The Front effect is registered with the character through AddDespawnObject rather
            // than left free-standing.
            slot.Character.AddDespawnObject(sandman);

            // Registers, keyed by the card id, a callback that spawns and returns a Slot effect
            // for a given slot. It also registers one that plays the director on such an effect,
            // doing nothing for null.
            DynamicHandler.SetSlotPresentationAroundCharacter(
                slot.Character.Card.CardId,
                appearParam =>
                {
                    var go = PlayPrefab(appearParam, prefab["Slot"]);
                    return go;
                },
                disappearParam =>
                {
                    if (disappearParam != null)
                    {
                        var helper = disappearParam.GetComponent<PlayableDirectorHelper>();
                        if (helper != null) helper.Play();
                    }
                });
        }

        /// <summary>
        /// All damage effects start first, then every target plays its damaged reaction with the
        /// trigger's HitData, in the same frame.
        /// </summary>
        private void RadioactiveWarningEachTurn(RadioactiveWarningEachTurnTriggerMessage msg)
        {
            var prefab = PrefabDict<string>();

            foreach (var target in msg.Targets)
            {
                PlayPrefab(target, prefab["Damage"]);
            }
            foreach (var target in msg.Targets)
            {
                PlayDamaged(target.Character, msg.Trigger.HitData);
            }
        }

        /// <summary>
        /// The Start effect uses the PlayPrefab overload that takes a character, unlike the
        /// slot-based calls that follow.
        /// </summary>
        private void SandManDebuff(SandManDebuffTriggerMessage msg)
        {
            var fromCharacter = msg.From.Character;
            var prefab = PrefabDict<string>();

            PlayPrefab(fromCharacter, prefab["Start"]);

            foreach (var slot in msg.Targets)
            {
                PlayPrefab(slot, prefab["Attack"]);
                PlayPrefab(slot, prefab["AttackSlot"]);
            }

            foreach (var slot in msg.Targets)
            {
                PlayPrefab(slot, prefab["Debuff"]);
            }
        }

        /// <summary>
        /// Seven missiles launch at once from random points on a horizontal circle of
        /// timing["Radius"]. The circle is raised timing["Height"] above the caster, and the
        /// missiles fall toward the slot returned by FindSlotWithSmartMissileEffect.
        /// </summary>
        private void SmartMissile(SmartMissileTriggerMessage_Remake msg)
        {
            var prefab = PrefabDict<string>();
            var timing = TimingDict();

            var origin = msg.From.transform.position;
            var center = FindSlotWithSmartMissileEffect().transform;
            var height = timing["Height"];
            var radius = timing["Radius"];
            for (int i = 0; i < 7; i++)
            {
                // Random degrees are converted to radians because Mathf.Cos and Mathf.Sin take
                // radians. For example, 90 degrees with radius 2 gives an offset of (0, 0, 2).
                var rad = Random.Range(0f, 360f) * Mathf.Deg2Rad;
                var spawnPosition = origin + height * Vector3.up + new Vector3(
                    radius * Mathf.Cos(rad), 0f, radius * Mathf.Sin(rad));
                // The two-argument Vector3 leaves z at 0, so the landing jitter is only in x and y
                // around the slot centre.
                var targetPosition = center.position + new Vector3(
                    Random.Range(-timing["RandomOffsetX"], timing["RandomOffsetX"]),
                    Random.Range(-timing["RandomOffsetY"], timing["RandomOffsetY"]));

                // Indices 0, 3 and 6 spawn hit effects, so three of the seven impacts show one.
                var playHitEffect = (i % 3 == 0);
                var lastHit = (i == 6);

                var res = ProjectileFactory.CreateProjectile(ProjectileType.Missile);
                res.Fire(spawnPosition, targetPosition, delegate ()
                {
                    // Damage is applied once, from the seventh missile's (index 6) completion
                    // callback, to the character on the source trigger's slot.
                    if (lastHit) PlayDamaged(msg.From.Trigger.Slot.Character, msg.Trigger.HitData);
                    if (playHitEffect)
                    {
                        var hitEffect = EffectTool.PlayOnce(prefab["Hit"].Prefab, targetPosition, center.rotation);
                        hitEffect.GetOrAddComponent<SortingGroup>().sortingOrder = 1;
                    }
                });
            }
        }

        private void SupressiveFire(SupressiveFireTriggerMessage msg)
        {
            var prefab = PrefabDict<string>();
            var timing = TimingDict();

            var hitData = msg.Trigger.HitData;

            // Two Aim effects are spawned on the central target, the second turned 90 degrees
            // about Z, so they form a cross.
            if (centerTarget != null)
            {
                PlayPrefab(centerTarget, prefab["Aim"]);

                /* 어느 방향을 보고있던/보게 되느냐에 따라 RotationModifier의 방향 강제 */
                var helper_ = PlayPrefab(centerTarget, prefab["Aim"]);
                var localEulerAngles_ = helper_.transform.localEulerAngles;
                helper_.transform.localEulerAngles = localEulerAngles_.OverrideZ(90f);
            }
            // The shots fire at 1 + EffectStartTime seconds as a crossed pair. Each is passed
            // through clearTrailRenderer after being spawned at the target.
            CallAfter(1f + timing["EffectStartTime"], () =>
            {
                var fire0 = PlayPrefab(centerTarget, prefab["Shot"]);
                var fire1 = PlayPrefab(centerTarget, prefab["Shot"]);

                /* 어느 방향을 보고있던/보게 되느냐에 따라 RotationModifier의 방향 강제 */
                var localEulerAngles = fire1.transform.localEulerAngles;
                fire1.transform.localEulerAngles = localEulerAngles.OverrideZ(90f);

                clearTrailRenderer(fire0);
                clearTrailRenderer(fire1);
            });

            CallAfter(4f, () => //Wait for supressive fire finish
            {
                // hitData was read when the message arrived and is reused for every target.
                foreach (var target in msg.Targets)
                {
                    PlayDamaged(target.Character, hitData);
                }
            });
        }

        /// <summary>
        /// Energy pieces fly from each target slot to the caster's pivot. The caster's Start effect
        /// plays, and 0.8 seconds later a Change effect swaps the figure's sprite from the origin
        /// card art to the target card art.
        /// </summary>
        private void TonyStarkTransform(TonyStarkTransformTriggerMessage msg)
        {
            var fromCharacter = msg.From.Character;
            var prefab = PrefabDict<string>();

            var pivotPos = GetPivotPositionAt(fromCharacter, prefab["Pivot"]);
            foreach (var target in msg.Targets)
            {
                // The number of pieces per slot comes from SlotShardCount, keyed by that slot's
                // SlotEnum. A count of 0 sends none from that slot.
                var shardCount = msg.SlotShardCount[target.SlotEnum];
                for (int loop = 0; loop < shardCount; loop++)
                {
                    var energyPiece = ProjectileFactory.CreateProjectile(ProjectileType.EnergyPiece, prefab["Piece"].Prefab);
                    ProcessColorVariation(energyPiece.GameObject, prefab["Piece"]);
                    energyPiece.Fire(target.transform.position, pivotPos);
                }
            }

            PlayPrefab(fromCharacter, prefab["Start"]);

            CallAfter(0.8f, () =>
            {
                // This local shadows the module's character field and refers to the transforming
                // card's character.
                var character = msg.From.Character;

                var image = character.FigureImageTransform.GetComponent<Image>();
                var glow = character.BillboardTransform.FindChildByName<Image>("Glow");

                var effect = PlayPrefab(msg.From, prefab["Change"]);

                var originImageSet = effect.FindChildByName("OriginImageSet")
                    .GetComponent<MainTextureTargetContainer>();
                var targetImageSet = effect.FindChildByName("TargetImageSet")
                    .GetComponent<MainTextureTargetContainer>();

                var spriteOrigin = AssetBundleManager.LoadCardAsset<Sprite>(msg.OriginName,
                    "billboard");
                originImageSet.Apply(spriteOrigin);
                var spriteTarget = AssetBundleManager.LoadCardAsset<Sprite>(msg.TargetName,
                    "billboard");
                targetImageSet.Apply(spriteTarget);

                var helper = effect.GetComponent<PlayableDirectorHelper>();
                // The director calls the named actions from its timeline. The figure and glow
                // switch to the target sprite while the image is inactive, so the change is hidden
                // until ImageOn reactivates it.
                helper.ActionPool["ImageOff"] = delegate (float duration)
                {
                    image.SetActive(false);

                    image.sprite = spriteTarget;
                    glow.sprite = spriteTarget;
                };
                helper.ActionPool["ImageOn"] = delegate (float duration)
                {
                    image.SetActive(true);
                };
            });
        }

        /// <summary>
        /// Meteors fall one by one on the target slots, spaced by EachMeteorDelay. The damage
        /// reactions for all characters on those slots play when the sequence completes.
        /// </summary>
        private void MeteorStrike(MeteorStrikeTriggerMessage_Remake msg)
        {
            var timing = TimingDict();
            var easing = EasingDict<string>();
            var slotSize = Slot.GetSize();

            Action<Slot> makeMeteorStrikeOnSection = slot =>
            {
                var slotPosition = slot.transform.position;
                // The landing point falls within the middle two thirds of the slot. For a slot
                // width of 3 it lies within 1 unit of the centre in x. The slot's height is
                // applied along world z.
                var x = UnityEngine.Random.Range(slotPosition.x - slotSize.x / 3, slotPosition.x + slotSize.x / 3);
                var y = UnityEngine.Random.Range(slotPosition.z - slotSize.y / 3, slotPosition.z + slotSize.y / 3);

                var toPos = new Vector3(x, 0, y);
                // Fixed offset so every meteor comes in from the same diagonal. LookAt points it
                // along that path.
                var fromPos = toPos + new Vector3(1.7f, 4.5f, 3.2f);

                var effectGo = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Duel_Meteorite", Root);
                effectGo.transform.position = fromPos;
                effectGo.transform.LookAt(toPos);

                var controller = effectGo.GetComponent<ProjectileController>();

                effectGo.PlayTagSound();

                var tween = effectGo.transform.DOMove(toPos, timing["MoveDuration"])
                    .SetEase(easing["MoveEasing"]);
                tween.OnComplete(() =>
                {
                    // The controller is told the flight is over before the explosion spawns at the
                    // landing point.
                    controller.CompleteAction();

                    EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Meteorite_Boom_Root",
                        toPos, Quaternion.identity);
                });
            };

            // After Shuffle, strikes are appended in the list's order. Each callback is followed
            // by its own interval, so 4 targets with a 0.3 second delay complete the sequence
            // after 1.2 seconds.
            msg.Targets.Shuffle();
            var seq = DOTween.Sequence();
            foreach (var slot in msg.Targets)
            {
                seq.AppendCallbackFix(() => makeMeteorStrikeOnSection(slot));
                seq.AppendIntervalFix(timing["EachMeteorDelay"]);
            }
            seq.OnComplete(() =>
            {
                var scanCharacters = GetCharacterFromTargetSlots(msg.Targets);
                for (int loop = 0; loop < scanCharacters.Count; loop++)
                {
                    PlayDamaged(scanCharacters[loop], msg.Trigger.HitData);
                }
            });
        }

        private void BlackWidowDiscard(BlackWidowDiscardTriggerMessage msg)
        {
            var prefab = PrefabDict<string>();

            // The start effect and every projectile originate from the hand position of FromHand's
            // character rather than from a board slot.
            var handPos = HandPosition(msg.FromHand.Character);

            PlayPrefabAt(msg.From, prefab["Start"], handPos);
            foreach (var target in msg.TargetCards)
            {
                FireScreenProjectile(handPos, target.position, prefab["Projectile"]);
            }
            // One second later each targeted card gets a card effect and a spark, tinted by the
            // ColorSetName configured on the CardSpark entry.
            CallAfter(1f, () =>
            {
                foreach (var target in msg.TargetCards)
                {
                    EffectTool.PlayOnce(prefab["CardEffect"].Prefab, target);
                    GameObject spark = EffectTool.PlayOnce(prefab["CardSpark"].Prefab, target);
                    ColorSelector.Set(spark, prefab["CardSpark"].ColorSetName);
                }
            });
        }

        private void SilenceCharacter(SilenceCharacterTriggerMessage msg)
        {
            var prefab = PrefabDict<string>();
            var timing = TimingDict();
        }
        #endregion

    }
    #endregion
}
