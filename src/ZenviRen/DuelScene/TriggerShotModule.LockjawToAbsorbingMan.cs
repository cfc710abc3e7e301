/*
 * Turns duel trigger messages into on-screen presentation, with one Melvezo handler per message
 * type. Each handler reads string-keyed dictionaries carried by the message (prefabs, timings,
 * easings) and schedules prefab spawns, projectiles, tweens and damage playback. It schedules work
 * either with independent DelayedCall timers, all measured from the moment the handler runs, or
 * with DOTween sequences that are often registered with Holder. Targets come from the message's
 * slots, and several handlers dereference a slot's Character without checking it, so those
 * messages must carry occupied slots.
 */
using UnityEngine;
using UnityEngine.UI;
using IxmeZa;
using Melvezo;
using DG.Tweening;
using Sirenix.Utilities;
using ZenviRen.Presentation;
using ZenviRen.Data;
using ZenviRen.AssetBundle;
using ZenviRen.Sound;
using ZenviRen.CommonTools;
using static ZenviRen.Data.DB;
using System;
using System.Linq;
using System.Collections.Generic;

namespace ZenviRen.DuelScene
{
	internal partial class TriggerShotModule : TriggerShotModuleBase
	{
		#region 레드헐크


        /// <summary>
        /// Plays the "Move" timeline with track 0 bound to the figure image, and removes the
        /// figure's material while it runs. The helper's "Start" and "End" actions spawn their
        /// prefabs at the "Pivot" prefab. helper.Resume is called only when a MoveCharacterMessage
        /// for the same card id arrives.
        /// </summary>
        [Melvezo.Handler]
        void OnHandle(LockjawMoveCharacterTriggerMessage msg)
        {
			Dictionary<string, TriggerPrefab> prefab = msg.Prefab;

			GameObject prefabInst = PlayPrefab (msg.From, prefab ["Move"]);
			Character character = msg.From.Character;
			Image figureImg = character.Figure.Image;
			// The card id is captured now because the one-time handler's filter compares against
			// it later, after the character may have changed state.
			int characterCardId = character.Card.CardId;

			// The material is saved before it is cleared so that the completion callback can put
			// back exactly this instance.
			var characterMat = figureImg.material;
			figureImg.material = null;

			PlayableDirectorHelper helper = prefabInst.GetComponent<PlayableDirectorHelper>();
			helper.SetGenericBinding(0, character.FigureImageTransform.gameObject);

			// The pool actions receive a duration argument, which both lambdas ignore; they only
			// place prefabs relative to the character.
			helper.ActionPool["Start"] = (
				duration =>
				{
					PlayPrefabAt (character, prefab ["Start"], prefab ["Pivot"]);
				});
			helper.ActionPool["End"] = (
				duration => 
				{
					PlayPrefabAt (character, prefab ["End"], prefab ["Pivot"]);
				});

			// The completion callback restores the material and unbinds track 0, so the timeline
			// no longer drives the figure once it ends.
			helper.AddOnComplete (() =>
			{
				figureImg.material = characterMat;
				helper.SetGenericBinding(0, null);
			});

			helper.Play ();

			// The filter keeps the handler from reacting to moves of other cards; the handler runs
			// once for the first matching message.
			DynamicHandler.SetOneTimeHandler<MoveCharacterMessage> (
				(mMsg) => characterCardId == mMsg.CardID,
				(mMsg) => helper.Resume ());
        }

        /// <summary>
        /// 레드헐크 이동
        /// </summary>
        /// <param name="msg"></param>
        [Melvezo.Handler]
        void OnHandle(RedHulkMoveCharacterTriggerMessage msg)
        {
            // Every DelayedCall below starts counting when the handler runs, so each timing value
            // is an absolute offset from now and not from the previous step.
            Dictionary<string, TriggerPrefab> prefab = msg.Prefab;
            Dictionary<string, float> timing = msg.Timing;
            Dictionary<string, Ease> easing = msg.Easing;

            // Only the first target is used, and Targets must not be empty or this index throws.
            Slot target = msg.Targets[0];
            Character targetCharacter = target.Character;
            Character character = msg.From.Character;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(msg.From, prefab["Start"]);
                GameObject prefabInstance = PlayPrefab(msg.From, prefab["Timeline"]);
                var helper = prefabInstance.GetComponent<PlayableDirectorHelper>();
                // The two named tracks are bound to the caster's billboard and figure, and both
                // are unbound when the timeline completes.
                helper.SetGenericBinding("ShakeCharacter", character.BillboardTransform.gameObject);
                helper.SetGenericBinding("JumpCharacter", character.Figure.Transform.gameObject);
                helper.AddOnComplete(() =>
                {
                    helper.SetGenericBinding("ShakeCharacter", null);
                    helper.SetGenericBinding("JumpCharacter", null);
                });

            });


            DelayedCall(timing["HulkMoveStartTime"], () =>
            {
                Vector3 fromPosition = msg.From.transform.position;
                Vector3 toPosition = target.transform.position;
                // The heading is a unit vector, so the move length comes entirely from
                // HulkMoveLength. For example, a slot at (0,0,0) aiming at (4,0,3) gives heading
                // (0.8,0,0.6), and a length of 2 moves the character to (1.6,0,1.2).
                Vector3 heading = (toPosition - fromPosition).normalized;
                character.transform.DOMove(fromPosition + heading * timing["HulkMoveLength"], timing["HulkMoveDuration"]);
            });

            DelayedCall(timing["HulkReturnStartTime"], () =>
            {
                // The return goes back to the caster's own slot position, read when this step
                // fires, with ReturnEasing applied.
                var tweenr = character.transform.DOMove(msg.From.transform.position, timing["ReturnDuration"]);
                tweenr.SetEase(easing["ReturnEasing"]);
            });

            DelayedCall(timing["TargetUpStartTime"], () =>
            {
                // SetRelative turns the end value into an offset, so the target rises 6 units
                // above wherever it stands when the tween starts.
                var tweenr = targetCharacter.transform.DOMove(Vector3.up * 6, timing["UpDuration"]);
                tweenr.SetEase(easing["UpEasing"]);
                tweenr.SetRelative();
            });

            DelayedCall(timing["TargetDownStartTime"], () =>
            {
                // The target is snapped 6 units above MoveTarget and then dropped onto it, so it
                // lands on the destination slot rather than the slot it rose from.
                var from = msg.MoveTarget.transform.position + Vector3.up * 6;
                var to = msg.MoveTarget.transform.position;
                targetCharacter.transform.position = from;
                var tweenr = targetCharacter.transform.DOMove(to, timing["DownDuration"]);
                tweenr.SetEase(easing["DownEasing"]);
            });

            DelayedCall(timing["SmokeStartTime"], () =>
            {
                PlayPrefab(targetCharacter, prefab["Smoke"]);
            });
        }
		#endregion 레드헐크


		#region 블라스터
        /// <summary>
        /// 블라스터
        /// </summary>
        [Melvezo.Handler]
        void OnHandle(BlasterSharpshootingEventTriggerMessage msg)
        {
            // For each target, a fire point is chosen by the target's column, a new projectile
            // flies there, and the Hit prefab plays on arrival.
            var prefab = msg.Trigger.TriggerPrefab;
            foreach (var to in msg.Targets)
            {
                var row = to.Column;
                GameObject firePivotObject=null;
                // Right uses RightPivot and Left uses LeftPivot. Center picks RightPivot when
                // CoinToss returns false and LeftPivot when it returns true. Any other column
                // value falls to LeftPivot.
                switch (row)
                {
                    case (int)Column.Type.Right:
                        firePivotObject = EffectPrefabPool.Spawn(prefab["RightPivot"].Prefab, Root);
                        break;
                    case (int)Column.Type.Center:
                        firePivotObject = EffectPrefabPool.Spawn(prefab[!RandomEx.CoinToss() ? "RightPivot" : "LeftPivot"].Prefab, Root);
                        break;
                    case (int)Column.Type.Left:
                    default:
                        firePivotObject = EffectPrefabPool.Spawn(prefab["LeftPivot"].Prefab, Root);
                        break;
                }

                // The pivot prefab is spawned only to read its world position under Root, and it
                // goes back to the pool at once.
                var firePos = firePivotObject.transform.position;
                EffectPrefabPool.Despawn(firePivotObject);
                var toCharacter = to.Character;

                BaseProjectile projectile = ProjectileFactory.CreateProjectile(msg.Trigger.ProjectileData);
                var targetPosition = toCharacter.CharacterCenterTransform.position;
                projectile.Fire(firePos, targetPosition, () => PlayDamaged(toCharacter,
                    msg.Trigger.HitData, prefab["Hit"]));
            }
        }
		#endregion 블라스터

		#region 에네르기 토스
        /// <summary>
        /// Reads the projectile data held by the shared presentation repository each time it is
        /// accessed.
        /// </summary>
        private ProjectileData DefaultProjectileData
        {
            get { return PresentationDataRepository.Data.ProjectileData; }
        }
		#endregion 에네르기 토스

		#region 심플히트 공용 이펙트
        /// <summary>
        /// Damages each occupied slot and plays the common hit effect on its billboard; for an
        /// empty slot, only the effect plays, at the slot itself.
        /// </summary>
        [Melvezo.Handler]
        void OnHandle(SimpleHitMessage msg)
        {
            CharacterHitData hitData = msg.Trigger.HitData;
            foreach (Slot target in msg.Targets)
            {
                Character ch = target.Character;
                if (ch != null)
                {
                    PlayDamaged(ch, hitData);
                    EffectTool.PlayOnce("Prefabs/FX/Eff_hit", ch.BillboardTransform, true);
                }
                else
                {
                    EffectTool.PlayOnce("Prefabs/FX/Eff_hit", target.transform, true);
                }
            }
        }
		#endregion 심플히트 공용 이펙트

		#region 심플 타격 유닛 : 타노스 마법

        //  타노스 마법 ( 노란 구슬 발사 )
        [Melvezo.Handler]
        void OnHandle(SimpleMagicMessage msg)
        {
            // The attack effect plays at once and the damage follows after msg.HitDelay. An empty
            // slot gets the effect only and no damage.
            CharacterHitData hitData = msg.Trigger.HitData;
            foreach (Slot target in msg.Targets)
            {
                Character ch = target.Character;
                if (ch != null)
                {
                    string eff = "Prefabs/FX/Fx_Duel_Thanos_Attack";
                    EffectTool.PlayOnce(eff, ch.BillboardTransform, true);
                    // ch is a fresh variable in each foreach pass, so every delayed callback
                    // damages its own character.
                    this.DelayedCall(msg.HitDelay, () =>
                    {
                        PlayDamaged(ch, hitData);
                    });
                }
                else
                {
                    string eff = "Prefabs/FX/Fx_Duel_Thanos_Attack";
                    EffectTool.PlayOnce(eff, target.transform, true);
                }
            }
        }

        [Melvezo.Handler]
        void OnHandle(SimpleSlashTriggerMessage msg)
        {
            // The target character is read now; the delayed hit later uses this reference.
            var hitData = msg.Trigger.HitData;
            var prefab = msg.Trigger.TriggerPrefab;
            var character = msg.Target.Character;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            // The slash faces 180 degrees when the attacker's column is lower than the target's,
            // otherwise 0. For example, From column 0 and Target column 2 gives 180.
            float SlashRotY = 0;
            if (msg.From.Column < msg.Target.Column)
            {
                SlashRotY = 180;
            }

            // The "Self" prefab is optional, but when present it must contain a child named
            // "Slash_Rot".
            if (prefab.ContainsKey("Self"))
            {
                var go = EffectTool.PlayOnce(prefab["Self"].Prefab, msg.From.Character.BillboardTransform, true);
                var goSlash = go.FindChildByName("Slash_Rot");
                Vector3 euler = goSlash.transform.localEulerAngles;
                // OverrideY replaces only the Y angle and keeps the prefab's X and Z rotation.
                goSlash.transform.localEulerAngles = euler.OverrideY(SlashRotY);
            }

            DelayedCall(timing["HitDelay"], () =>
            {
                // If ApplyingRate does not parse as a float, the hit always plays. If it parses,
                // RandomResult(rate) decides, and a false result skips the hit entirely.
                if (float.TryParse(msg.Trigger.ApplyingRate, out var rate)
                    && !RandomEx.RandomResult(rate)) return;

                PlayDamaged(character, hitData, prefab["Hit"]);
            });
        }

        [Melvezo.Handler]
        void OnHandle(SimpleMeleeAttackTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var hitData = msg.Trigger.HitData;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            var character = msg.Target.Character;

            // The "Self" prefab is optional here as well, while "Hit" is read without a check.
            if (prefab.ContainsKey("Self"))
                PlayPrefab(msg.From, prefab["Self"]);

            // HitDelay is read through GetOrDefault instead of the indexer that the other handlers
            // use for their timing keys.
            var hitDelay = timing.GetOrDefault("HitDelay");
            DelayedCall(hitDelay, () =>
            {
                if (float.TryParse(msg.Trigger.ApplyingRate, out var rate)
                    && !RandomEx.RandomResult(rate)) return;

                PlayDamaged(character, hitData, prefab["Hit"]);
            });
        }

		#endregion 심플 타격 유닛 : 타노스 마법

		#region 왕비 파동 나이트메어
        /// <summary>
        /// 나이트메어 구
        /// </summary>
        /// <param name="msg"></param>
        [Melvezo.Handler]
        void OnHandle(DarkElfSorcererTriggerMessage msg)
        {
            // Two clocks run side by side. A held sequence plays the start effect after
            // StartTriggerDelay, and an independent DelayedCall fires the projectile after
            // ProjectileFireDelay.
            Transform fromTransform = msg.From.Character.CharacterCenterTransform;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            var sequence = DOTween.Sequence();

            sequence.AppendIntervalFix(timing["StartTriggerDelay"]);
            sequence.AppendCallbackFix(() => { PlayPrefab(msg.From, prefab["EffectOnStart"]); });

            DelayedCall(timing["ProjectileFireDelay"], () =>
            {
                PlayPrefab(msg.From, prefab["FireEffectdOnProjectile"]);
                // Both positions are read when the fire delay elapses, not when the handler runs.
                // The projectile flies from the caster's center toward PopCharacterPosition of the
                // caster's own billboard position.
                Vector3 charPos = msg.From.Character.BillboardTransform.position;
                Vector3 genPos = fromTransform.position;
                BaseProjectile projectile = ProjectileFactory.CreateProjectile(msg.Trigger.ProjectileData);
                projectile.Fire(genPos, PopCharacterPosition(charPos), () => PlayHitEffect(prefab));
            });

            Holder.Add(sequence);
        }
		#endregion 왕비 파동 나이트메어

		#region 불 묻은 입김 
        /// <summary>
        /// Hits the targets one after another. A callback and an EachTargetDelay interval are
        /// appended for each target, so with a delay of 0.2 and three targets the hits are 0.2
        /// apart.
        /// </summary>
        [Melvezo.Handler]
        void OnHandle(BreatheFireMessage msg)
        {
            CharacterHitData hitData = msg.Trigger.HitData;
            var prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            Sequence seq = DOTween.Sequence();
            for (int i = 0; i < msg.Targets.Count; i++)
            {
                // The slot is copied into a loop-local variable because the callback runs later;
                // capturing i would see its final value.
                var to = msg.Targets[i];
                seq.AppendCallbackFix(() =>
                {
                    // to.Character is dereferenced without a check, so each target slot must be
                    // occupied.
                    PlayDamaged(to.Character, hitData);
                    EffectTool.PlayOnce(prefab["HitEffect"].Prefab, to.Character.BillboardTransform, true);
                });
                seq.AppendIntervalFix(timing["EachTargetDelay"]);
            }
        }
		#endregion 불 묻은 입김

		#region 슈리켄슛
        /// <summary>
        /// 슈리켄슛
        /// </summary>
        /// <param name="msg"></param>
        [Melvezo.Handler]
        void OnHandle(ShootArrowMessage msg)
        {
            // After a single ProjectileStartTime interval, one callback per target is appended
            // with no interval between them, so all projectiles leave at about the same time.
            Transform fromTransform = msg.From.Character.CharacterCenterTransform;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            var projData = msg.Trigger.ProjectileData;

            Sequence seq = DOTween.Sequence();
            seq.AppendIntervalFix(timing["ProjectileStartTime"]);
            for (int i = 0; i < msg.Targets.Count; i++)
            {
                var to = msg.Targets[i];
                seq.AppendCallbackFix(() =>
                {
                    PlayPrefab(msg.From, prefab["FireArrowEffectdOnProjectile"]);
                    // Both the target position and the caster's center position are read when the
                    // callback fires, so movement before firing is followed.
                    Vector3 targetPosition = PopCharacterPosition(to.Character.BillboardTransform.position);
                    BaseProjectile projectile = ProjectileFactory.CreateProjectile(projData);
                    projectile.Fire(fromTransform.position,
                        targetPosition,
                        () => PlayHitEffect(prefab, to));
                });
            }

            Holder.Add(seq);
        }
		#endregion 슈리켄슛

		#region 다이아몬드 방패
        /// <summary>
        /// Plays only the start effect, on the caster's character.
        /// </summary>
        [Melvezo.Handler]
        void OnHandle(DiamondBackTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            PlayPrefab(msg.From.Character, prefab ["OnStartEffect"]);
        }
		#endregion 다이아몬드 방패

		#region 단검투척
        [Melvezo.Handler]
        void OnHandle(ThrowKnifeMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            Transform fromTransform = msg.From.Character.CharacterCenterTransform;

            CharacterHitData hitData = msg.Trigger.HitData;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            // Also configures the new sequence and passes it on to Holder. Each knife launch is
            // followed by an EachTargetDelay interval, so knife i launches i delays after the
            // first.
            Holder.Add(DOTween.Sequence().Also(seq =>
            {
                for (int i = 0; i < msg.Targets.Count; i++)
                {
                    Slot to = msg.Targets[i];
                    // toTransform is taken now, while building the sequence, so every target slot
                    // must have a character at this point.
                    Transform toTransform = to.Character.CharacterCenterTransform;

                    seq.AppendCallbackFix(() => LaunchKnife(fromTransform, toTransform, to, hitData, msg.Trigger.Duration));
                    seq.AppendIntervalFix(timing["EachTargetDelay"]);
                }
            }));
        }
		#endregion 단검투척

		#region 빔 : 헐크
        /// <summary>
        /// 빔
        /// </summary>
        /// <param name="msg"></param>
        [Melvezo.Handler]
        void OnHandle(BeamToCharacterMessage msg)
        {
            // After BeamStartTime, the start effect plays and a single beam projectile is fired at
            // the target slot.
            TriggerPresentationData trigger = msg.Trigger;

            Dictionary<string, float> timing = trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;
            var projData = trigger.ProjectileData;

            DelayedCall(timing["BeamStartTime"], () =>
            {
                GameObject beamOnStart = PlayPrefab(msg.From, prefab["OnStartEffect"]);
                // The aim point comes from the slot transform, not from the character, so it does
                // not depend on the character's pose.
                var targetPosition = PopCharacterPosition(msg.Target.transform.position);

                ProjectileBaseData beamData = projData.GetData(ProjectileType.Beam);
                var beamProjectile = ProjectileFactory.CreateProjectile(projData);
                beamProjectile.Fire(msg.From.transform.position, targetPosition,
                    () => {
                        // On arrival, the SmokeBallPath2 particle child of the start effect is
                        // paused.
                        beamOnStart.FindChild("SmokeBallPath2").GetComponent<ParticleSystem>().Pause();
                        // The arrival callback requires the start effect to still have its
                        // SmokeBallPath2 child with a ParticleSystem.
                        PlayDamaged(msg.Target.Character, trigger.HitData, prefab["OnHitEffect"]);
                    });

                // RepeatUntil starts when the beam is fired, not when it arrives, so repeated
                // damage plays while the projectile is still travelling.
                RepeatUntil(timing["BeamDuration"], () =>
                {
                    PlayDamaged(msg.Target.Character, trigger.HitData, prefab["OnHitEffect"]);
                });
            });
        }
		#endregion 빔 : 헐크

		#region 미사일 콰이어트
         //미사일 가격
        [Melvezo.Handler]
        void OnHandle(MissileToCharacterMessage msg)
        {
            // Each target gets its own held sequence of missiles, fired from the caster's
            // billboard. When BounceUp is set, an extra sequence plays wall effects around the
            // floating phase.
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, Ease> easing = msg.Trigger.TriggerEasing;

            CharacterHitData hitData = msg.Trigger.HitData;
            Transform fromBillboard = msg.From.Character.BillboardTransform;

            var projData = msg.Trigger.ProjectileData;
            var missileData = projData.GetData(ProjectileType.Missile, false);

            Character fromCharacter = msg.From.Character;

            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;

            if (msg.BounceUp)
            {
                var sequence = DOTween.Sequence();
                sequence.AppendCallbackFix(() =>
                {
                    PlayPrefab(fromCharacter, prefab["WallAppearEffect"]);
                    PlayPrefab(msg.From, prefab["WallAppearSlotEffect"]);
                });

                // The wall is destroyed after FloatingDuration plus FloatingHoldDelay, while
                // missiles start after FloatingDuration. With 1.0 and 0.5, the wall goes at 1.5
                // and the first missile launches at about 1.0 plus its own jittered delay.
                sequence.AppendIntervalFix(timing["FloatingDuration"] + timing["FloatingHoldDelay"]);
                sequence.AppendCallbackFix(() => PlayPrefab(fromCharacter, prefab["WallDestroyEffect"]));
            }

            float missileDelay = timing["FloatingDuration"];
            for (int i = 0; i < msg.Targets.Count; i++)
            {
                var toSequence = DOTween.Sequence();
                toSequence.AppendIntervalFix(missileDelay);
                Slot to = msg.Targets[i];
                // An empty slot is aimed at through its own transform; an occupied one through the
                // character's center.
                var initTargetTransform = to.transform;
                if (to.Character != null)
                    initTargetTransform = to.Character.CharacterCenterTransform;

                // Count is a float, and the loop runs while j < Count. Count 3 fires missiles for
                // j = 0, 1 and 2, and a fractional Count such as 2.5 also fires three.
                float missileCount = missileData.FloatData["Count"];
                float eachMissileDelay = missileData.FloatData["Delay"];
                Transform targetTransform = initTargetTransform;
                for (int j = 0; j < missileCount; j++)
                {
                    // j is copied into sequenceNum so each delayed hit callback keeps its own
                    // index.
                    int sequenceNum = j;
                    // The spread is computed now, when the sequence is built, from the target's
                    // current position. X and Y are each drawn from plus to minus their
                    // RandomOffset value, and Z stays unchanged.
                    Vector3 targetPosition = targetTransform.position +
                        new Vector3(UnityEngine.Random.Range(-missileData.FloatData["RandomOffsetX"], missileData.FloatData["RandomOffsetX"]),
                                    UnityEngine.Random.Range(-missileData.FloatData["RandomOffsetY"], missileData.FloatData["RandomOffsetY"]),
                                    0);
                    Character character = to.Character;
                    bool isVibrate = j == 0;

                    // Each missile waits its own jittered delay after the previous one. A Delay of
                    // 0.2 gives waits between 0.18 and 0.22, and these add up along the target's
                    // sequence.
                    toSequence.AppendIntervalFix(eachMissileDelay * UnityEngine.Random.Range(0.9f, 1.1f));
                    toSequence.AppendCallbackFix(() =>
                    {
                        PlayPrefab(fromCharacter, prefab["CannonEffect"]);
                        PlayPrefab(fromCharacter, prefab["CannonSlotEffect"]);

                        // The sound depends on whether the target slot is the opponent's.
                        string soundName = (to.PlayerNo != DuelSceneMainModule.MyPlayerNo ? "_Dave_To_Dave_Pom° .wav" : "_Dave_To_Dave_Pang° Impact Attack.wav");
                        SoundModule.PlaySoundGroup(soundName);

                        BaseProjectile projectile = ProjectileFactory.CreateProjectile(projData);
                        projectile.Fire(fromBillboard.position,
                            targetPosition,
                            () =>
                            {
                                // character can be null for an empty slot. The hit prefabs still
                                // receive it, and only the shake is guarded by a null check.
                                PlayHitEffect(prefab, to);
                                PlayPrefabAt(character, prefab["MissileHit"], prefab["CannonSlotEffect"]);
                                PlayPrefab(character, prefab["HitDamageText"]);

                                //마지막 공격여부 검사후 진동처리
                                if (character != null && isVibrate && missileCount - 1 <= sequenceNum)
                                    ShakeCharacter(character, new Vector2(40f, 45f), missileData.FloatData["VibDur"], 0.5f);
                            });
                    });
                }

                Holder.Add(toSequence);
            }
        }

        /// <summary>
        /// Three independent delays, all measured from now: the aim effect and the shot effect play
        /// on CenterTarget, and then every target slot is damaged.
        /// </summary>
        [Melvezo.Handler]
        void TheOutlawOperationHandle(HeliCarrierStrikeTriggerMessage msg)
        {
            Slot centerTarget = msg.CenterTarget;

            CharacterHitData hitData = msg.Trigger.HitData;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            DelayedCall(timing["AimStartTime"], () =>
            {
                PlayPrefab(centerTarget, prefab["AimEffect"]);
            });
            DelayedCall(timing["ShotStartTime"], () =>
            {
                PlayPrefab(centerTarget, prefab["ShotEffect"]);
            });
            DelayedCall(timing["HitStartTime"], () =>
            {
                foreach (Slot to in msg.Targets)
                {
                    PlayDamaged(to.Character, msg.Trigger.HitData);
                }
            });
        }
		#endregion 미사일 콰이어트

		#region 차량 폭발
        [Melvezo.Handler]
        void ExplosionAndHit(CarImpactTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;

            // The car starts 6 units above the first target and falls onto that target in 0.5
            // seconds with an InQuart ease.
            var carStartPos = msg.Targets[0].transform.position + new Vector3(0f, 6f, 0f);
            CharacterHitData hitData = msg.Trigger.HitData;

            var carObject = EffectPrefabPool.Spawn(prefab["Car"].Prefab);
            carObject.transform.localPosition = carStartPos;
            carObject.transform.localRotation = Quaternion.identity;
            // The tag sound is attached to the car object so it plays from the spawned car.
            SoundModule.PlayTagSound(carObject);

            var sequence = DOTween.Sequence();
            Slot firstTarget = msg.Targets[0];
            var firstTargetPos = firstTarget.transform.position;
            sequence.Append(carObject.transform.DOMove(firstTargetPos, 0.5f).SetEase(Ease.InQuart).OnComplete(() =>
            {
                GameObject.Destroy(carObject);
            }));

            // The explosion, the first target's damage and the remaining targets' callbacks are
            // appended after the fall tween, so they only start once the car lands.
            sequence.AppendCallbackFix(()=>
            {
                EffectFactory.Explosion (firstTargetPos, Quaternion.identity);
            });

            sequence.AppendCallbackFix(() =>
            {
                PlayDamaged(firstTarget.Character, hitData);
                PlayPrefab(firstTarget, prefab["Hit"]);
            });
            // After a 0.08 second pause, all remaining targets are hit in consecutive callbacks
            // with no interval between them.
            sequence.AppendIntervalFix(0.08f);

            for (int i = 0; i < msg.Targets.Count; i++)
            {
                // Any entry with the same SlotEnum as the first target is skipped, so that slot is
                // never hit twice.
                if (firstTarget.SlotEnum == msg.Targets[i].SlotEnum)
                    continue;

                Slot to = msg.Targets[i];
                Character toCharacter = to.Character;
                sequence.AppendCallbackFix(() => 
                {
                    PlayPrefab(to, prefab["CarHit"]);
                    PlayPrefab(to, prefab["Hit"]);
                    PlayDamaged(toCharacter, hitData);
                });
            }

            Holder.Add(sequence);
        }
		#endregion 차량 폭발

		#region 광폭화
        [Melvezo.Handler]
        void HulkFrenzy(DraxFranzyTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            // The caster is added to the message's own Targets list before either delay runs, so
            // both loops below also include the caster.
            msg.Targets.AddIfNotNull(msg.From);

            DelayedCall(timing["FireStartTime"], () =>
            {
                foreach (var to in msg.Targets)
                {
                    var character = to.Character;
                    if (character != null)
                    {
                        // "FrenzyEffect" is optional. A Timeline type goes through
                        // EffectFactory.Frenzy with the card name, and a ParticleSystem type is
                        // spawned directly. Other types spawn nothing here, but the slot effect
                        // still plays.
                        if (prefab.ContainsKey("FrenzyEffect"))
                        {
                            TriggerPrefab effectData = prefab["FrenzyEffect"];
                            
                            if (effectData.EffectType == EffectType.Timeline)
                            {
                                EffectFactory.Frenzy(character.BillboardTransform, 
                                    character.Card.Name, 
                                    prefab["FrenzyEffect"].Prefab);
                            }
                            else if (effectData.EffectType == EffectType.ParticleSystem)
                            {
                                var effect = EffectTool.PlayOnce(effectData.Prefab,
                                GetEffectPositionTransform(to, effectData.EffectLocation, to.transform),
                                true,
                                go =>
                                {
                                    var fx = go.FindChild("Fx_BuffImage");
                                    UiParticles.UiParticles uiParticle = fx.GetComponent<UiParticles.UiParticles>();
                                    uiParticle.material.mainTexture = character.FigureImageTransform.GetComponent<Image>().sprite.texture;
                                });
                                ProcessColorVariation(effect, effectData);
                            }
                        }

                        PlayPrefab(to, prefab["FrenzySlotEffect"]);
                    }
                }
            });

            // Figures are shaken after ShakeStartTime, independently of the fire step.
            DelayedCall(timing["ShakeStartTime"], () =>
            {
                // Like the fire loop, this loop skips empty slots.
                foreach (var to in msg.Targets)
                {
                    var character = to.Character;
                    if (character == null)
                        continue;

                    // Arguments are duration, strength, vibrato rounded to the nearest integer
                    // (10.6 becomes 11), randomness 90, and no snapping.
                    character.FigureImageTransform.DOShakePosition(timing["ShakeDuration"],
                        timing["ShakeStrength"],
                        Mathf.RoundToInt(timing["ShakeVibrato"]), 90f, false);
                }
            });
        }
        #endregion 광폭화

		#region 두 얼굴의 남자
        [Melvezo.Handler]
        void OnHandle(AbsorbingManTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Character fromCharacter = msg.From.Character;

            // The damage plays at once, before any of the angle or mask work below.
            PlayDamaged(msg.Target.Character, msg.Trigger.HitData, prefab["Hit"]);

            //이펙트 각도 계산
            var maskVec = msg.Target.transform.position - msg.From.transform.position;
            // The angles come from the direction between the two slots measured against
            // Vector3.left. A target to the left gives a dot of 1 and a mask angle of 0, while a
            // target to the right gives a dot of -1, an angle of 180, and a helix angle of 180.
            var maskDistance = maskVec.normalized;
            float dot = Vector3.Dot(Vector3.left, maskDistance);
            // 마스크 회전각도
            float maskAngle = Mathf.Acos(dot) * Mathf.Rad2Deg;

            // 회오리 회전
            float helixAngle = maskAngle > 90 ? 180 : 0;

            // The tilt uses the unsigned angle to the left/right axis, with its sign taken from
            // the Y of the cross product. A target at (-1,0,1) from the caster gives an angle of
            // 45, a cross Y of +1 and a perspective of -45, while (-1,0,-1) gives +45.
            float absDot = Mathf.Abs(dot);
            // 원근
            Vector3 cross = Vector3.Cross(Vector3.left, maskDistance);

            // 마스크 원근각도
            float angle = Mathf.Acos(absDot) * Mathf.Rad2Deg;
            float perspective = angle * cross.normalized.y * -1;
            var absPer = Mathf.Abs(perspective);

            // Tilts whose size is strictly between 40 and 50 snap to exactly 45 with their sign
            // kept, so -43 becomes -45.
            if (40 < absPer && absPer < 50)
                perspective = 45 * Mathf.Sign(perspective);

            GameObject effInst = PlayPrefab(msg.From, prefab["Helix"]);
            effInst.transform.localEulerAngles = new Vector3(0, helixAngle, perspective);
            GameObject fromCharMask = PlayPrefab(msg.From, prefab["Mask"]);
            var img = fromCharMask.GetComponentInChildren<Image>();
            // Both masks load the "billboard" sprite by card name, for the caster here and for the
            // target below, so the target slot must hold a character.
            img.sprite = AssetBundleManager.LoadCardAsset<Sprite>(fromCharacter.Card.Name, "billboard");

            GameObject toCharMask = PlayPrefab(msg.Target, prefab["Mask"]);
            var timg = toCharMask.GetComponentInChildren<Image>();
            timg.sprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.Target.Character.Card.Name, "billboard");


            // The caster must have a child named "HealthText" with a RectTransform, because the
            // offset and the UI parent both come from it.
            Transform myUi = fromCharacter.transform.FindChildByName("HealthText");
            RectTransform rtTransform = myUi.GetComponent<RectTransform>();
            // The offset is the negative half of the rect size, computed now and applied later. A
            // 200 by 60 rect gives (-100,-30,0).
            Vector3 hpUiPosition = new Vector3(-rtTransform.rect.width / 2, -rtTransform.rect.height / 2, 0);


            DelayedCall(timing["UiDelay"], () =>
            {
                GameObject masteryTree = EffectTool.PlayOnce(prefab["Ui"].Prefab,
                    myUi);
                // The UI prefab is scaled uniformly by 100 and then placed at the half-size offset
                // under HealthText.
                masteryTree.transform.localScale = new Vector3(100f, 100f, 100f);
                masteryTree.transform.localPosition = hpUiPosition;
            });
        }
		#endregion 두 얼굴의 남자
    }
}
