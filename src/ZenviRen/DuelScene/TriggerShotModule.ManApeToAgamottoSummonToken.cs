/*
 * Handles six trigger messages, each scheduling prefabs, sprite swaps and hit feedback from its
 * trigger's prefab, timing and easing tables. ManApe turns a prefab toward its target and later
 * damages it. Nova Break plays Start and noise effects on the targets and the caster. Ultron plays
 * copy effects and buff or debuff feedback. The two Odin handlers form a pair: taunt hides the
 * caster and shows its card on the leader slot, and resolve restores both. Agamotto hides the
 * targets' characters until a token from the caster reaches them.
 */
using System.Collections.Generic;
using ZenviRen;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UiParticles;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule
    {
        /// <summary>
        /// Plays the Self prefab on the caster at once, turned by the angle between the
        /// caster-to-target direction and world forward. After HitDelay, hit feedback with the Hit
        /// prefab lands on the target's character.
        /// </summary>
        [Melvezo.Handler]
        void OnHandle(ManApeTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var hitData = msg.Trigger.HitData;

            var from = msg.From.transform.position;
            var target = msg.Target.transform.position;

            var t = target - from;
            var toDir = t.normalized;
            var dot = Vector3.Dot(toDir, Vector3.forward);
            // The dot product is mapped from the range -1..1 to 0..180: a target straight ahead
            // along +Z gives dot 1 and angle 180, straight behind gives 0, and directly sideways
            // gives 90. A zero offset normalizes to a zero vector, which also gives 90.
            var angle = ((dot + 1) / 2f) * 180;

            var self = PlayPrefab(msg.From, prefab["Self"]);
            var localEulerAngles = self.transform.localEulerAngles;
            // Only the Y rotation is replaced; X and Z keep the prefab's own angles.
            self.transform.localEulerAngles = localEulerAngles.OverrideY(angle);

            DelayedCall(timing["HitDelay"], () =>
            {
                PlayDamaged(msg.Target.Character, hitData, prefab["Hit"]);
            });
        }
    }

    partial class TriggerShotModule
    {
        /// <summary>
        /// Plays Start and then SwapNoise on every target and on the caster, each SwapNoise showing
        /// its own slot's card billboard.
        /// </summary>
        [Melvezo.Handler]
        void OnHandle(NovaBreakBattleLineTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;

            //ANN: 연출대상 LIST
            var effectTargets = new List<Slot>();
            effectTargets.AddRange(msg.Targets);
            // The caster is added last, so it gets both effects along with every target.
            effectTargets.Add(msg.From);

            DelayedCall(timing["EffectStartTime"], () =>
            {
                foreach (var target in effectTargets)
                {
                    PlayPrefab(target, prefab["Start"]);
                }
            });

            DelayedCall(timing["NoiseStartTime"], () =>
            {
                foreach (var target in effectTargets)
                {
                    var noise = PlayPrefab(target, prefab["SwapNoise"]);
                    var noiseTarget = noise.GetComponent<MainTextureTargetContainer>();
                    if (noiseTarget != null)
                        noiseTarget.Apply(AssetBundleManager.LoadCardAsset<Sprite>(target.Character.Card.Name, "billboard"));
                }
            });
        }
    }

    partial class TriggerShotModule
    {
        /// <summary>
        /// Debuff targets get the Buff prefab plus the default hit feedback with no hit prefab;
        /// buff targets get only the Buff prefab.
        /// </summary>
        [Melvezo.Handler]
        void OnHandle(UltronSummonBotOnHitTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;

            // CopyFrom plays on the caster and CopyTo on the single Target, each at its own delay.
            DelayedCall(timing["CopyFromStartTime"], () =>
            {
                PlayPrefab(msg.From, prefab["CopyFrom"]);
            });

            DelayedCall(timing["CopyToStartTime"], () =>
            {
                PlayPrefab(msg.Target, prefab["CopyTo"]);
            });

            DelayedCall(timing["BuffStartTime"], () =>
            {
                foreach (var target in msg.DebuffTargets)
                {
                    PlayPrefab(target, prefab["Buff"]);
                    PlayDamaged(target.Character, CharacterHitData.DefaultHitData, null);
                }

                foreach (var target in msg.BuffTargets)
                {
                    PlayPrefab(target, prefab["Buff"]);
                }
            });
        }
    }

    partial class TriggerShotModule
    {
        /// <summary>
        /// Hides the caster's figure and gauge, slides the leader image out and back, and
        /// re-initialises the leader image from the caster's card name. Noise effects show the
        /// caster card's billboard on the caster and its character sprite on the leader. Each step
        /// has its own timing key, and nothing runs when the caster has no character.
        /// </summary>
        [Melvezo.Handler]
        void OnHandle(OdinBattleLineTauntTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;

            var character = msg.From.Character;
            if (character == null)
                return;

            // The card name is captured once and reused by both noise sprites and the leader image
            // change.
            var cardName = character.Card.Name;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(msg.From, prefab["Start"]);
            });

            DelayedCall(timing["NoiseCharacterStartTime"], () =>
            {
                var noise = PlayPrefab(msg.From, prefab["NoiseCharacter"]);
                var noiseTarget = noise.GetComponent<MainTextureTargetContainer>();
                if (noiseTarget != null)
                    noiseTarget.Apply(AssetBundleManager.LoadCardAsset<Sprite>(cardName, "billboard"));

                PlayPrefab(msg.From, prefab["Dust"]);
            });

            DelayedCall(timing["OdinOffStartTime"], () =>
            {
                character.FigureImageTransform.SetActive(false);
                character.GaugeTransform.SetActive(false);
            });

            DelayedCall(timing["LeaderOutStartTime"], () =>
            {
                // The leader moves 1.7 units in anchored space, to +X for an opponent leader and
                // to -X otherwise, then returns to the anchor origin.
                var p = msg.LeaderTarget.IsOpponent ? new Vector3(1.7f, 0, 0) : new Vector3(-1.7f, 0, 0);
                var i = msg.LeaderTarget.FigureImage;
                var t = i.GetComponent<RectTransform>();

                var moveBack = t.DOAnchoredMove(p, timing["LeaderOutDuration"], false).SetEase(easing["LeaderOutEasing"]);
                var move = t.DOAnchoredMove(new Vector3(0, 0, 0), timing["LeaderInDuration"], false).SetEase(easing["LeaderInEasing"]);

                // Appending both tweens to one sequence makes the return start only after the
                // outward move has finished.
                DOTween.Sequence()
                    .Append(moveBack)
                    .Append(move);
            });

            DelayedCall(timing["ChangeLeaderStartTime"], () =>
            {
                msg.LeaderTarget.InitializeImage(cardName);
            });

            DelayedCall(timing["NoiseLeaderStartTime"], () =>
            {
                var noise = PlayPrefab(msg.LeaderTarget, prefab["NoiseLeader"]);
                var noiseTarget = noise.GetComponent<MainTextureTargetContainer>();
                if (noiseTarget != null)
                    noiseTarget.Apply(AssetBundleManager.LoadCardAsset<Sprite>(cardName, "character"));
            });
        }
    }

    partial class TriggerShotModule
    {
        /// <summary>
        /// Undoes the taunt. It shows the caster's figure and gauge again, re-initialises the
        /// leader image from the leader's own Name, plays the noise effects with that name's
        /// character sprite, and repeats the same slide. It ends with hit feedback on the caster,
        /// with no hit prefab.
        /// </summary>
        [Melvezo.Handler]
        void OnHandle(OdinBattleLineTauntResolveTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;

            var character = msg.From.Character;
            if (character == null)
                return;

            var cardName = character.Card.Name;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(msg.From, prefab["Start"]);
            });

            DelayedCall(timing["NoiseCharacterStartTime"], () =>
            {
                var noise = PlayPrefab(msg.From, prefab["NoiseCharacter"]);
                var noiseTarget = noise.GetComponent<MainTextureTargetContainer>();
                if (noiseTarget != null)
                    noiseTarget.Apply(AssetBundleManager.LoadCardAsset<Sprite>(cardName, "billboard"));

                PlayPrefab(msg.From, prefab["Dust"]);
            });

            DelayedCall(timing["OdinOnStartTime"], () =>
            {
                character.FigureImageTransform.SetActive(true);
                character.GaugeTransform.SetActive(true);
            });

            DelayedCall(timing["ChangeLeaderStartTime"], () =>
            {
                msg.LeaderTarget.InitializeImage(msg.LeaderTarget.Name);
            });

            DelayedCall(timing["NoiseLeaderStartTime"], () =>
            {
                var noise = PlayPrefab(msg.LeaderTarget, prefab["NoiseLeader"]);
                var noiseTarget = noise.GetComponent<MainTextureTargetContainer>();
                if (noiseTarget != null)
                    noiseTarget.Apply(AssetBundleManager.LoadCardAsset<Sprite>(msg.LeaderTarget.Name, "character"));
            });

            DelayedCall(timing["LeaderOutStartTime"], () =>
            {
                var p = msg.LeaderTarget.IsOpponent ? new Vector3(1.7f, 0, 0) : new Vector3(-1.7f, 0, 0);
                var i = msg.LeaderTarget.FigureImage;
                var t = i.GetComponent<RectTransform>();

                var moveBack = t.DOAnchoredMove(p, timing["LeaderOutDuration"], false).SetEase(easing["LeaderOutEasing"]);
                var move = t.DOAnchoredMove(new Vector3(0, 0, 0), timing["LeaderInDuration"], false).SetEase(easing["LeaderInEasing"]);

                DOTween.Sequence()
                    .Append(moveBack)
                    .Append(move);
            });

            DelayedCall(timing["ShakeStartTime"], () =>
            {
                PlayDamaged(character, msg.Trigger.HitData, null);
            });
        }
    }

    partial class TriggerShotModule
    {
        /// <summary>
        /// Hides each target's character at once, then sends one Start token per target from the
        /// caster across the XZ plane to that target. At GlowStartTime it plays Glow on each target
        /// and shows its character again, and after the trigger's Duration it plays Debuff once on
        /// the caster.
        /// </summary>
        [Melvezo.Handler]
        void OnHandle(AgamottoSummonTokenTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;

            //ANN: 시전대상의 실루엣 사라짐 연출
            foreach (var target in msg.Targets)
            {
                // Hiding happens at once rather than on a timer, and is undone per target at
                // GlowStartTime; slots without a character are skipped both times.
                if (target.Character != null)
                    target.Character.transform.SetActive(false);
            }

            //ANN: 시전자로부터 대상에게 토큰이 이동하는 연출을 소환
            DelayedCall(timing["EffectStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    var tp = target.transform.position;
                    var go = PlayPrefab(msg.From, prefab["Start"]);
                    var move = go.transform.DOMoveXZ(new Vector2(tp.x, tp.z), timing["MoveDuration"], false);
                    move.SetEase(easing["MoveEasing"]);
                }
            });

            DelayedCall(timing["GlowStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    PlayPrefab(target, prefab["Glow"]);
                    if (target.Character != null)
                        target.Character.transform.SetActive(true);
                }
            });

            // Debuff plays once on the caster, unlike the clone-combine handler, which plays
            // DebuffRecover on each target.
            DelayedCall(msg.Trigger.Duration, () =>
            {
                PlayPrefab(msg.From, prefab["Debuff"]);
            });
        }
    }
}
