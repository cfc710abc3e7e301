/*
 * Turns trigger messages from the duel into on-screen presentation. Each handler reads the prefab,
 * timing and easing tables from the message's TriggerPresentationData and schedules effects,
 * projectiles, shakes and damage reactions. Most handlers queue callbacks and intervals onto
 * holder.Pipe, build a local DOTween Sequence handed to Holder.Add, or both; a few also start
 * effects at call time. Damage feedback goes through PlayDamaged, usually from a projectile's
 * arrival callback or a final queued step. Table lookups use the Dictionary indexer, so a key the
 * data lacks throws KeyNotFoundException unless ContainsKey is checked first.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using DG.Tweening;
using IxmeZa;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;
using ZenviRen.CommonTools;
using Melvezo;

namespace ZenviRen.DuelScene
{
	internal partial class TriggerShotModule : TriggerShotModuleBase
	{
		#region

		/// <summary>
		/// Fires one projectile per target in msg.Targets. Each shot is a callback in a local
		/// sequence followed by an EachTargetDelay interval, and the whole sequence goes to
		/// Holder.Add. The pivot position and the optional Start prefab are evaluated inside each
		/// callback, so they reflect the caster when that shot fires. Damage with the HitEffect
		/// prefab plays only when the projectile arrives. With three targets and EachTargetDelay
		/// 0.2, the shots are queued 0.2 apart.
		/// </summary>
		[CodeBehind("캐릭터 동작::시전::Nebula::전이포 사격::@(Start 라는 이름의 ActionPoint)::[Hit] 발동 조건 충족될 때마다")]
		private void PlayNebulaTile(BeamToCharacterMessage msg)
		{
			// 1. 파라미터를 가져온다.
			// trigger
			TriggerPresentationData trigger = msg.TriggerData;
			// prefab
			Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;
			// timing
			Dictionary<string, float> timing = trigger.TriggerTiming;
			// hitData
			CharacterHitData hitData = trigger.HitData;
			// projectileData
			ProjectileData projData = DefaultProjectileData.GetData(trigger.ProjectileType, false);
			// The HP gauge is added as a projectile target before any shot is created, and every
			// projectile in the callbacks below is created from this one projData.
			projData.AddTarget(HudRoot.HpGauge);

			// 파괴되는 캐릭터의 빔 하나당 projectile 발사
			Sequence seq = DOTween.Sequence();

			for (int i = 0; i < msg.Targets.Count; i++)
			{
				// to and transform are declared inside the loop body, so each callback closure
				// captures its own target rather than the last one.
				Slot to = msg.Targets[i];
				Transform transform = to.Character.CharacterCenterTransform;

				AppendCallbackFix(seq, () =>
				{

					BaseProjectile proj = ProjectileFactory.CreateProjectile(projData);

					Vector3 fromPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
					// The Start prefab is optional. Pivot and HitEffect are read without a check
					// and must exist.
					if (prefab.ContainsKey("Start"))
					{
						GameObject go = PlayPrefab(msg.From, prefab["Start"]);
						go.transform.position = fromPos;
					}
					
					// transform is the target's CharacterCenterTransform captured at queue time,
					// but its position is read when the callback runs.
					proj.Fire(fromPos, transform.position, delegate
					{
						// projectile이 날아가서 도착했을때
						PlayDamaged(to.Character, hitData, prefab["HitEffect"]);
					});
				});
				AppendIntervalFix(seq, timing["EachTargetDelay"]);
			}
			Holder.Add(seq);
		}

		/// <summary>
		/// Builds the same per-target projectile chain as PlayNebulaTile, but the sequence is built
		/// inside one callback on holder.Pipe. The pivot position and Start prefab are evaluated
		/// for every target at once when that outer callback runs. So all Start effects appear
		/// together, and each later shot fires from the position captured then, not from the
		/// caster's position at fire time.
		/// </summary>
		[CodeBehind("캐릭터 동작::시전::WarMachineJamesRhodes::전이포 사격::@(Start 라는 이름의 ActionPoint)::[Hit] 발동 조건 충족될 때마다")]
		private void PlayWarMachine(BeamToCharacterMessage msg)
		{
			// 1. 파라미터를 가져온다.
			// trigger
			TriggerPresentationData trigger = msg.TriggerData;
			// prefab
			Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;
			// timing
			Dictionary<string, float> timing = trigger.TriggerTiming;
			// projectileData
			ProjectileData projData = DefaultProjectileData.GetData(trigger.ProjectileType, false);
			projData.AddTarget(HudRoot.HpGauge);

			AppendCallbackFix(holder.Pipe, () =>
			{
				// 파괴되는 캐릭터의 빔 하나당 projectile 발사
				Sequence seq = DOTween.Sequence();

				for (int i = 0; i < msg.Targets.Count; i++)
				{
					Slot to = msg.Targets[i];
					Transform transform = to.Character.CharacterCenterTransform;

					Vector3 fromPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
					if (prefab.ContainsKey("Start"))
					{
						GameObject go = PlayPrefab(msg.From, prefab["Start"]);
						go.transform.position = fromPos;
					}

					AppendCallbackFix(seq, () =>
					{
						BaseProjectile proj = ProjectileFactory.CreateProjectile(projData);

						proj.Fire(fromPos, transform.position, delegate
						{
							// projectile이 날아가서 도착했을때
							PlayDamaged(to.Character, trigger.HitData, prefab["HitEffect"]);
						});
					});
					AppendIntervalFix(seq, timing["EachTargetDelay"]);
				}
				// Holder.Add runs inside the pipe callback, so the inner sequence is handed over
				// only when that callback is invoked.
				Holder.Add(seq);
			});
		}
		#endregion


		#region 미사일 사격
		/// <summary>
		/// Lifts the caster with BounceUp and fires ProjectileCount missiles at one target, spaced
		/// by ProjectileCreateInterval. It then lowers the caster by the same FloatingDistance, all
		/// in one sequence passed to Holder. The target's card name decides whether the target
		/// shakes and takes damage. The caster's card name decides where the missiles start.
		/// </summary>
		[CodeBehind("캐릭터 동작::시전::전술미사일::미사일 발사::@(Missile 라는 이름의 ActionPoint)::[Hit] 발동 조건 충족될 때마다")]
		private void PlayHawkMark2CaptainAmericaShield(MissileToCharacterMessage msg)
		{
			// 1. 파라미터를 가져온다.
			// trigger
			TriggerPresentationData trigger = msg.TriggerData;
			// prefab
			Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;
			// timing
			Dictionary<string, float> timing = trigger.TriggerTiming;
			// hitData
			CharacterHitData hitData = trigger.HitData;

			// projectileData
			ProjectileData projData = DefaultProjectileData.GetData(trigger.ProjectileType, false);
			projData.AddTarget(HudRoot.HpGauge);


			// 공격시전 캐릭터 찾기
			Character fromCharacter = msg.From.Character;

			// 타겟 계산
			Slot to = msg.To;
			Character character = to.Character;

			float duration = timing["SettingDuration"];
			Vector3 toPos = to.transform.position;

			// The cast to RectTransform throws InvalidCastException if the caster's billboard is a
			// plain Transform.
			RectTransform fromBillboard = (RectTransform)fromCharacter.BillboardTransform;

			Dictionary<string, Ease> easing = trigger.TriggerEasing;
			// 발사 타이밍
			Sequence seq = DOTween.Sequence();
			// 전략 타이밍 조절
			float floatingDuration = timing["FloatingDuration"];
			// The FloatingDuration interval after this callback lets the lift run before the first
			// missile is queued.
			AppendCallbackFix(seq, () =>
			{
				fromCharacter.BounceUp(timing["FloatingDuration"], timing["FloatingDistance"], easing["FloatingEase"]);
			});
			// FloatingDuration 만큼 소비한다.
			AppendIntervalFix(seq, floatingDuration);


			int missileCount = 0;
			Vector3 targetPosition;
			// isVibrate is checked on the target's card, not the caster's. Only when it is true
			// does a hit call PlayDamaged; otherwise a hit shows only the HitEffect prefab.
			bool isVibrate = character.Card.Name == "HawkMark2";

			if (isVibrate)
			{
				Transform modelTransform = character.FigureTransform;
				// This shake starts as soon as the method runs, outside seq, so it can play before
				// any missile arrives. The int cast truncates the vibrato, so 9.8 becomes 9.
				modelTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"], 90f, false, true);
				// A vibrating target is hit at its MissileHitTransform; any other target is hit at
				// its slot position.
				targetPosition = character.MissileHitTransform.position;
			}
			else
			{
				targetPosition = toPos;
			}

			// The int counter is compared with a float, so a fractional count rounds up:
			// ProjectileCount 3.5 runs i = 0 to 3 and gives four missiles.
			for (int i = 0; i < timing["ProjectileCount"]; i++)
			{
				// missileIndex copies the counter on each pass because the closure would otherwise
				// read missileCount after the loop has finished incrementing it.
				int missileIndex = missileCount;
				AppendCallbackFix(seq, () =>
				{
					if (msg.From.Character.Card.Name == "WarMachineJamesRhodes")
					{
						BaseProjectile proj = ProjectileFactory.CreateProjectile(projData);
						Vector3 stPos = fromBillboard.transform.position;

						// Even indices start at LeftPivot and odd ones at RightPivot, so four
						// missiles go left, right, left, right. The billboard position assigned
						// just above is always overwritten, because a non-negative index is either
						// even or odd.
						if(missileIndex % 2 == 0)
							stPos = GetPivotPositionAt(fromCharacter, prefab["LeftPivot"]);
						if (missileIndex % 2 == 1)
							stPos = GetPivotPositionAt(fromCharacter, prefab["RightPivot"]);

						proj.Fire(stPos, targetPosition, () => {
							PlayPrefab(to, prefab["HitEffect"]);
							if (isVibrate)
							{
								PlayPrefab(to, prefab["Distortion"]);
								PlayDamaged(character, hitData, null);
							}
						});
					}
					else
					{
						// For any other caster, the projectile is parented to the billboard and
						// launched from the billboard's position.
						BaseProjectile proj = ProjectileFactory.CreateProjectile(projData);
						proj.Transform.SetParent(fromBillboard);
						proj.Fire(fromBillboard.position, targetPosition, () =>
						{
							PlayPrefab(to, prefab["HitEffect"]);
							if (isVibrate)
							{
								PlayPrefab(to, prefab["Distortion"]);
								PlayDamaged(character, hitData, null);
							}
						});
					}
				});
				++missileCount;
				AppendIntervalFix(seq, timing["ProjectileCreateInterval"]);
			}
			// 발사시간 만큼 소비한다.
			AppendIntervalFix(seq, (timing["ProjectileCount"] - 1) * timing["ProjectileCreateInterval"]);
			float returnDuration = timing["ReturnDuration"];
			// The negated FloatingDistance brings the caster back by the amount it was lifted,
			// using ReturnDuration and ReturnEase.
			AppendCallbackFix(seq, () =>
			{
				fromCharacter.BounceUp(timing["ReturnDuration"], -timing["FloatingDistance"], easing["ReturnEase"]);
			});
			// 원상 복구시간 만큼 소비한다.
			AppendIntervalFix(seq, returnDuration);

			Holder.Add(seq);
		}
		#endregion


		#region 바이브라니움 방패
		#region Trigger10036 헬기대파괴포(전술 드론 발사 지점) 발사 Method
		/// <summary>
		/// Plays AimEffect on the main target's center through holder.Pipe. A separate sequence
		/// waits ShotStartDelay, plays ShotEffect at the same center, waits ShotDuration and then
		/// damages every slot in msg.Targets. Effects are shown only on msg.To, but damage goes to
		/// all targets. With ShotStartDelay 0.3 and ShotDuration 0.5, damage comes 0.8 after the
		/// sequence starts.
		/// </summary>
		[CodeBehind("캐릭터 동작::시전::H7맥심화포::전술드론 제거::[Fire] 발동시::구간이 끝날때::@(Base 라는 이름의 ActionPoint)::[Hit] 발동 조건 충족될 때마다 (피해를 입는 캐릭터마다")]
		private void PlayHeliCarrierStrike(HeliCarrierStrikeTriggerMessage msg)
		{
			// 1. 파라미터를 가져온다.
			// trigger
			TriggerPresentationData trigger = msg.Trigger;
			// prefab
			Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;
			// timing
			Dictionary<string, float> timing = trigger.TriggerTiming;

			Slot to = msg.To;

			#region ActionPoint AimEffect

			// The center GameObject is resolved when the method runs, and both effect callbacks
			// reuse it.
			GameObject centerTarget = to.Character.CenterTransform.gameObject;
			AppendCallbackFix(holder.Pipe, () =>
			{
				PlayPrefab(centerTarget, prefab["AimEffect"]);
			});

			#endregion
			#region ActionPoint ShotEffect
			
			Sequence seq = DOTween.Sequence();
			AppendIntervalFix(seq, timing["ShotStartDelay"]);
			AppendCallbackFix(seq, () =>
			{
				PlayPrefab(centerTarget, prefab["ShotEffect"]);
			});
			AppendIntervalFix(seq, timing["ShotDuration"]);
			AppendCallbackFix(seq, () =>
			{
				foreach (var slot in msg.Targets)
				{
					PlayDamaged(slot.Character, msg.Trigger.HitData, null);
				}
			});
			Holder.Add(seq);


			#endregion
		}


		#endregion
		#endregion


		#region Trigger10030 드락스 프랑지
		/// <summary>
		/// Runs two pipe steps over msg.Targets. The first plays the optional FrenzyEffect and the
		/// required FrenzySlotEffect on each slot. The second shakes each character's figure image.
		/// Slots whose Character is null are skipped in both steps.
		/// </summary>
		[CodeBehind("캐릭터 동작::시전::드락스::프랑지::[Fire] 발동시::@(Body 라는 이름의 ActionPoint)::[Frenzy] 발동 조건 충족될 때마다")]
		private void PlayDraxFranzy(DraxFranzyTriggerMessage msg)
		{
			// 1. 파라미터를 가져온다.
			// trigger
			TriggerPresentationData trigger = msg.Trigger;
			// prefab
			Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;
			// timing
			Dictionary<string, float> timing = trigger.TriggerTiming;

			#region ActionPoint Frenzy
			AppendCallbackFix(holder.Pipe, () =>
			{
				foreach (var slot in msg.Targets)
				{
					Character character = slot.Character;
					if (character != null)
					{
						if (prefab.ContainsKey("FrenzyEffect"))
						{
							TriggerPrefab effect = prefab["FrenzyEffect"];
							// Timeline effects go through EffectFactory.Frenzy with the card name.
							// Particle effects spawn at the slot's effect location. Any other
							// EffectType plays nothing here, though FrenzySlotEffect still plays.
							if (effect.EffectType == EffectType.Timeline)
							{
								EffectFactory.Frenzy(character.BillboardTransform, character.Card.Name, prefab["FrenzyEffect"].Prefab);
							}
							else if (effect.EffectType == EffectType.Particle)
							{
								Transform parent = GetEffectPositionTransform(slot, effect.EffectLocation, slot.transform);

								// The callback given to PlayOnce finds the Fx_BuffImage child and
								// puts the character's figure sprite texture on its UiParticles
								// material, so the particles draw that character's image. It
								// relies on that child and both components being present.
								GameObject particle = EffectTool.PlayOnce(effect.Prefab, parent, true, (go) =>
								{
									GameObject childObj = go.FindChild("Fx_BuffImage");
									UiParticles.UiParticles uiParticles = childObj.GetComponent< UiParticles.UiParticles>();
									Image image = character.FigureImageTransform.GetComponent<Image>();

									uiParticles.material.mainTexture = image.sprite.texture;
								}, null, false);

								ProcessColorVariation(particle, effect);
							}
						}

						PlayPrefab(slot, prefab["FrenzySlotEffect"]);
					}
				}
			});
			#endregion

			#region ActionPoint Shake
			AppendCallbackFix(holder.Pipe, () =>
			{
				foreach (var slot in msg.Targets)
				{
					Character character = slot.Character;
					if (character == null)
					{
						continue;
					}
					// Mathf.RoundToInt rounds the vibrato, so 9.6 becomes 10, where the int cast
					// in the missile handler would give 9.
					character.FigureImageTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], Mathf.RoundToInt(timing["ShakeVibrato"]), 90f, false, true);
				}
			});
			#endregion
		}
		#endregion


		#region 캡틴 아메리카(쉴드)
		/// <summary>
		/// Spawns the Ui shield prefab under the buff gauge image and flies it as an OnScreen
		/// projectile toward the first target. It swaps the caster's figure to AnotherFigureImage.
		/// After the scaled duration it completes the shield, restores the sprite and damages each
		/// target in order. msg.Targets must hold at least one slot, because Targets[0] is read
		/// unconditionally.
		/// </summary>
		[CodeBehind("캐릭터 동작::시전::캡틴아메리카::쉴드::Prefab[Shield] 발동시")]
		private void PlayCaptainAmericaShield(CaptainAmericaTriggerMessage msg)
		{
			// 1. 파라미터를 가져온다.
			// trigger
			TriggerPresentationData trigger = msg.Trigger;
			// prefab
			Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;
			// timing
			Dictionary<string, float> timing = trigger.TriggerTiming;

			Slot target =msg.Targets[0];
			
			#region ActionPoint Pipe
			ProcessCharacter(msg.From.Character);
			#endregion

			#region ActionPoint Ui
			Transform parent = HudRoot.BuffGauge.ImageTransform;
			// The shield is spawned immediately, not through the pipe, so it exists before the
			// queued steps run.
			GameObject shield = EffectTool.PlayOnce(prefab["Ui"].Prefab, parent, true, null);
			#endregion

			#region ActionPoint Shield
			ProcessCharacter(msg.From.Character);
			ProjectileData projData = DefaultProjectileData.GetData(ProjectileType.OnScreen, false);
			projData.AddTarget(target);
			// The default OnScreen duration is scaled: 0.6 with a ProjectileDurationScale of 1.5
			// gives 0.9. The same scaled value is the pipe wait below.
			projData.Duration = projData.Duration * timing["ProjectileDurationScale"];
			ProjectileController prog = shield.GetComponent<ProjectileController>();
			prog.Fire(projData);
			Image characterImage = msg.From.Character.FigureImageTransform.GetComponent<Image>();
			// The sprite is saved before ChangeImage so that the CompleteAction step can put it
			// back.
			Sprite originalSprite = characterImage.sprite;
			msg.From.Character.ChangeImage(prefab["AnotherFigureImage"].AssetPath);
			characterImage.SetNativeSize();
			#endregion

			#region ActionPoint CompleteAction
			// The projData.Duration wait on the pipe sits before the restore and damage steps, so
			// they are queued after the flight time.
			AppendIntervalFix(holder.Pipe, projData.Duration);

			AppendCallbackFix(holder.Pipe, () =>
			{
				ProjectileController controller = shield.GetComponent<ProjectileController>();
				controller.CompleteAction();
				characterImage.sprite = originalSprite;
			});
			#endregion
			#region ActionPoint Damaged
			foreach (Slot slot in msg.Targets)
			{
				Character targetCharacter = slot.Character;
				// targetCharacter is read while queuing, so each callback damages the character
				// that was in its slot at that point.
				AppendCallbackFix(holder.Pipe, () =>
				{
					PlayDamaged(targetCharacter, msg.Trigger.HitData, prefab["Hit"]);
				});
			}
			#endregion
		}
		#endregion


		#region 노바리드
		/// <summary>
		/// Plays Start on the caster, then draws one beam per target character stretched to reach
		/// it, then damages those characters. Each of the three parts is its own pipe step.
		/// </summary>
		[CodeBehind("캐릭터 동작::시전::노바리드::노바 빔::[Beam] 발동시")]
		private void PlayNovaRichard(NovaRichardTriggerMessage msg)
		{
			// 1. 파라미터를 가져온다.
			// trigger
			TriggerPresentationData trigger = msg.Trigger;
			// prefab
			Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;

			Slot fromSlot = msg.From;
			Character fromCharacter = fromSlot.Character;

			#region ActionPoint Start
			AppendCallbackFix(holder.Pipe, () =>
			{
				EffectTool.PlayOnce(prefab["Start"].Prefab, fromCharacter.BillboardTransform, true, null);
			});
			#endregion

			#region ActionPoint Beam
			AppendCallbackFix(holder.Pipe, () =>
			{
				foreach (Character character in GetCharacterFromTargetSlots(msg.Targets))
				{
					// size is the caster-to-target distance in slot heights. A distance of 3 with
					// a slot height of 1.5 gives 2, and this value stretches the beam's child
					// effects.
					float size = Vector3.Distance(character.transform.position, fromSlot.transform.position) / Slot.GetSize().y;

					// The beam spawns under the caster slot to take its position and has its scale
					// reset. SetParent without a second argument then moves it under Root while
					// keeping its world position.
					GameObject beam = EffectTool.PlayOnce(prefab["Beam"].Prefab, fromSlot.transform, true, null);
					beam.transform.localScale = Vector3.one;
					beam.transform.SetParent(Root);

					// These child names must match the prefab, and the results are used without
					// null checks.
					GameObject helix = beam.FindChildByName("Fx_Deul_NovaBeam_Helix");
					GameObject scale = beam.FindChildByName("Fx_Duel_NovaBeam_Scale");
					GameObject caustic = beam.FindChildByName("Fx_Deul_NovaBeam_Center_Caustic");
					// The helix stretches along local Z, while the scale and caustic children
					// stretch along local Y.
					helix.transform.localScale = helix.transform.localScale.OverrideZ(size);
					scale.transform.localScale = scale.transform.localScale.OverrideY(size);
					caustic.transform.localScale = caustic.transform.localScale.OverrideY(size);

					// LookAt points the beam's forward axis at the target, and then the local X
					// rotation is forced to 90 degrees.
					beam.transform.LookAt(character.transform);
					var angle = beam.transform.localEulerAngles;
					beam.transform.localEulerAngles = angle.OverrideX(90f);
				}
			});
			#endregion

			#region ActionPoint Hit
			AppendCallbackFix(holder.Pipe, () =>
			{
				foreach (Character character in GetCharacterFromTargetSlots(msg.Targets))
				{
					PlayDamaged(character, msg.Trigger.HitData, prefab["Hit"]);
				}
			});
			#endregion
		}
		#endregion


		#region icebase

		/// <summary>
		/// Plays a slash on the caster and spawns ground piercing at the target slot. It then waits
		/// ActionTime and damages the target with the Hit prefab.
		/// </summary>
		[CodeBehind("캐릭터 동작::시전::인피니트 겨울::서리 피어싱::@(Body 라는 이름의 ActionPoint)::[Frost] 발동 조건 충족될 때마다")]
		private void PlayFrostGiantBerserker(FrostGiantBerserkerTriggerMessage msg)
		{
			// 1. 파라미터를 가져온다.
			// trigger
			TriggerPresentationData trigger = msg.Trigger;
			// prefab
			Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;

			Character fromCharacter = msg.From.Character;

			#region ActionPoint Body
			AppendCallbackFix(holder.Pipe, () =>
			{
				// A target in a higher column gets RightSlash, and one in the same or a lower
				// column gets LeftSlash. For example, caster column 1 and target column 3 plays
				// RightSlash.
				if (msg.From.Column < msg.Target.Column)
				{
					PlayPrefab(fromCharacter, prefab["RightSlash"]);
				}
				else
				{
					PlayPrefab(fromCharacter, prefab["LeftSlash"]);
				}
			});
			#endregion

			// CreateAtSlot is called directly rather than queued, so the piercing effect appears
			// when the method runs, ahead of the pipe steps.
			CreateAtSlot(prefab["GroundPiercing"], msg.Target);

			AppendIntervalFix(holder.Pipe, trigger.TriggerTiming["ActionTime"]);
			AppendCallbackFix(holder.Pipe, () =>
			{
				PlayDamaged(msg.Target.Character, msg.Trigger.HitData, prefab["Hit"]); 
			});
		}
		/// <summary>
		/// Queues three pipe steps. First the Start effect plays on the caster's billboard. Next a
		/// Shoot effect is placed at the caster slot and aimed at the target slot. Last the target
		/// takes damage and the Hit prefab plays on its billboard.
		/// </summary>
		[CodeBehind("캐릭터 동작::시전::피에르::전격봉::@(Body 라는 이름의 ActionPoint)::[Shock] 발동 조건 충족될 때마다")]
		private void PlayEmmlenAttackShocker(ShockerTriggerMessage msg)
		{
			// 1. 파라미터를 가져온다.
			// trigger
			TriggerPresentationData trigger = msg.Trigger;
			// prefab
			Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;

			Slot from = msg.From;
			Slot target = msg.To;

			#region ActionPoint Body

			AppendCallbackFix(holder.Pipe, () =>
			{
				GameObject effect = EffectTool.PlayOnce(prefab["Start"].Prefab, from.Character.BillboardTransform, true, null);
				effect.SetActive(true);
			});

			#endregion


			AppendCallbackFix(holder.Pipe, () =>
			{
				GameObject shoot = EffectTool.PlayOnce(prefab["Shoot"].Prefab, Root, true, null);
				shoot.SetActive(true);
				shoot.transform.position = from.transform.position;
				// The shot uses this fixed non-uniform scale whatever the distance to the target.
				shoot.transform.localScale = new Vector3(0.85f, 0.8f, 0.6f);
				// As with the beams, LookAt aims at the target and the local X rotation is then
				// forced to 90 degrees.
				shoot.transform.LookAt(target.transform);
				var angle = shoot.transform.localEulerAngles;
				shoot.transform.localEulerAngles = angle.OverrideX(90f);
			});

			AppendCallbackFix(holder.Pipe, () =>
			{
				Character character = target.Character;
			
				Transform parent = character.CharacterCenterTransform;

				// PlayDamaged gets no prefab here; the Hit effect is spawned separately under the
				// billboard just after.
				PlayDamaged(target.Character, msg.Trigger.HitData, null);

				var damageEffect = EffectTool.PlayOnce(prefab["Hit"].Prefab, target.Character.BillboardTransform, true, null);
				damageEffect.SetActive(true);
			});
		}
		#endregion
		#region Electro 전격수리검
		/// <summary>
		/// The three CodeBehind entries share this handler, which queues three pipe steps. First
		/// come Start effects at the left and right pivots, then Shoot effects from both pivots
		/// toward the target, then damage and the Hit effect on the target.
		/// </summary>
		[CodeBehind("캐릭터 동작::시전::일렉트로::전격 수리검::@(Ready 라는 이름의 ActionPoint)::[Ready] 발동 조건 충족될 때마다")]
		[CodeBehind("캐릭터 동작::시전::일렉트로::전격 수리검::@(Throw 라는 이름의 ActionPoint)::[Throw] 발동 조건 충족될 때마다")]
		[CodeBehind("캐릭터 동작::시전::일렉트로::전격 수리검::@(Tag 라는 이름의 ActionPoint)::[Tag] 발동 조건 충족될 때마다")]
		private void PlayElectroThunderShuriken(ElectroTriggerMessage msg)
		{
			// 1. 파라미터를 가져온다.
			// trigger
			var trigger = msg.Trigger;
			// prefab
			var prefab = trigger.TriggerPrefab;

			Slot target = msg.To;

			#region ActionPoint Ready

			AppendCallbackFix(holder.Pipe, () =>
			{
				// Each pivot call takes that pivot prefab and the shared Start prefab, with the
				// caster slot as the origin.
				CreateAtPivot(prefab["LeftPivot"].Prefab, prefab["Start"].Prefab, msg.From);

				CreateAtPivot(prefab["RightPivot"].Prefab, prefab["Start"].Prefab, msg.From);
			});

			#endregion

			#region ActionPoint Throw

			AppendCallbackFix(holder.Pipe, () =>
			{
				ShootAtPivot(prefab["LeftPivot"].Prefab, prefab["Shoot"].Prefab, msg.From, target);

				ShootAtPivot(prefab["RightPivot"].Prefab, prefab["Shoot"].Prefab, msg.From, target);
			});

			#endregion

			#region ActionPoint Tag
			AppendCallbackFix(holder.Pipe, () =>
			{
				Character targetCharacter = target.Character;
				PlayDamaged(target.Character, msg.Trigger.HitData, null);

				GameObject damageEffect = EffectTool.PlayOnce(prefab["Hit"].Prefab, target.Character.BillboardTransform, true, null);
				damageEffect.SetActive(true);
			});
			#endregion
		}
		#endregion


		#region 라이노

		/// <summary>
		/// Queues two pipe steps. The first plays the Start effect and a figure shake on the
		/// caster. The second places two Speedline effects under the caster, angled from the caster
		/// toward FirstTarget.
		/// </summary>
		[CodeBehind("캐릭터 동작::시전::라이노::스파크 라이노 효과::[Prepare] (한자루의 스파크 라이노 효과당 타겟 수만큼  발동)")]
		[CodeBehind("캐릭터 동작::Activated 발동::Speedline 제거::[Prepare] (한자루의 스파크 라이노 효과당 타겟 수만큼  발동)")]
		private void PlayRhinoPrePresentation(RhinoPrePresentationTriggerMessage msg)
		{
			// 1. 파라미터를 가져온다.
			// trigger
			TriggerPresentationData trigger = msg.Trigger;
			// prefab
			Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;
			// timing
			Dictionary<string, float> timing = trigger.TriggerTiming;


			Character character = msg.From.Character;
			AppendCallbackFix(holder.Pipe, () =>
			{
				EffectTool.PlayOnce(prefab["Start"].Prefab, character.BillboardTransform, true, null);
				character.FigureTransform.DOShakePosition
				(
					timing["ShakeDuration"],
					timing["ShakeStrength"],
					(int) timing["ShakeVibrato"],
					90f, 
					false, 
					true
				);
			});

			AppendCallbackFix(holder.Pipe, () =>
			{
				Character target = msg.FirstTarget.Character;
				GameObject lineObject = EffectTool.PlayOnce(prefab["Speedline"].Prefab,
					character.transform, true, null);

				GameObject lineObject2 = EffectTool.PlayOnce(prefab["Speedline"].Prefab,
					character.transform, true, null);

				// diff runs in world space from the first speedline to the target.
				Vector3 diff = target.transform.position - lineObject.transform.position;
				// The angle comes from the normalized direction: (1,0,0) becomes (0.5,0,-0.5)
				// here, and (90,0,-90) degrees after the multiply by 180.
				diff = (diff.normalized / 2) - new Vector3(0, 0, 0.5f);

				var angle = diff * 180;
				lineObject.transform.localEulerAngles = angle;

				// The second line copies that angle with Y fixed at -44.65 and sits at a fixed
				// local X offset of -0.296 under the caster.
				lineObject2.transform.localEulerAngles = angle.OverrideY(-44.65f); 
				lineObject2.transform.localPosition = new Vector3(-0.296f, 0, 0);
			});
		}

		/// <summary>
		/// Damages each character from the target slots with the Hit prefab, in a single pipe step.
		/// </summary>
		[CodeBehind("캐릭터 동작::시전::라이노::돌진::@(Body 라는 이름의 ActionPoint)::[Damaged] (캐릭터 당)")]
		private void PlayRhinoTriggerDamagePresentation(RhinoTriggerMessage msg)
		{
			// 1. 파라미터를 가져온다.
			// trigger
			TriggerPresentationData trigger = msg.Trigger;
			// prefab
			Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;

			AppendCallbackFix(holder.Pipe, () =>
			{
				foreach (Character character in GetCharacterFromTargetSlots(msg.Targets))
				{
					PlayDamaged(character, msg.Trigger.HitData, prefab["Hit"]);
				}
			});
		}
		#endregion


		#region 블랙위도우
		/// <summary>
		/// Plays Start on the caster's center, then SlotEffect on every target slot. No damage is
		/// applied here.
		/// </summary>
		[CodeBehind("캐릭터 동작::시전::블랙위도우::강철 아라크네::[Create] 발동시")]
		private void PlayBlackwidow(NightmareTriggerMessage msg)
		{
			// 1. 파라미터를 가져온다.
			// trigger
			TriggerPresentationData trigger = msg.Trigger;
			// prefab
			Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;

			AppendCallbackFix(holder.Pipe, () =>
			{
				Character character = msg.From.Character;
				EffectTool.PlayOnce(prefab["Start"].Prefab, character.CharacterCenterTransform, true, null);
			});

			AppendCallbackFix(holder.Pipe, () =>
			{
				foreach (Slot slot in msg.Targets)
				{
					EffectTool.PlayOnce(prefab["SlotEffect"].Prefab, slot.transform, true, null);
				}
			});
		}
		#endregion

		#region 스파이더-우먼	
		/// <summary>
		/// Spawns hidden balloons on up to eight board slots and shows a web line from the caster
		/// to the resource GUI. After ActionTime it reveals the line's hit, lens glow and resource
		/// image. It then gathers shards into the HUD and sets the resource count.
		/// </summary>
		[CodeBehind("캐릭터 동작::시전::스파이더 젠::기폭의 도약::기폭의 도약 시작시 발동")]
		private void PlaySpiderGwenBomb(SpiderGwenTriggerMessage msg)
		{
			// 1. 파라미터를 가져온다.
			// trigger
			var trigger = msg.Trigger;
			// prefab
			var prefab = trigger.TriggerPrefab;
			Dictionary<string, float> timing = trigger.TriggerTiming;

			var caster = msg.TriggerCasterSlot;

			const int MaxSpiderBalloonCount = 8;
			const int column = 4;

			// Each i maps to a Point. column4Idx + 1 cycles through 1 to 4 in the second
			// coordinate, and 1 + rowIdx * 2 gives 1 or 3 in the first, so i 5 gives Point(3, 2).
			// Slots that FindSlot does not return are skipped.
			for (int i = 0; i < MaxSpiderBalloonCount; i++)
			{
				int column4Idx = i % column;
				int rowIdx = i / column;
				var bullonSlot =
					BattleBoard.FindSlot(new Point(1 + rowIdx * 2, column4Idx + 1));

				if (bullonSlot == null)
				{
				  continue;
				}
				// Balloons are created inactive with a small local Z offset, and nothing in this
				// method activates them.
				var balloon = CreateAtSlot(prefab["SpiderBalloon"], bullonSlot);
				balloon.transform.localPosition = new Vector3(0,0,0.015f);
				balloon.SetActive(false);
			}
			// caster 위치에 pool 의 WebLine 받아옴.
			var webLine = webLinePool.Spawn(HudRoot.BattlefieldBoard.EffectTransform);

			// The web line is spawned under the battlefield board's effect transform and moved to
			// this fixed local offset.
			Vector3 prefabOffsetPos = new Vector3(0f, 3.49f, 0.48f);
			webLine.transform.localPosition = prefabOffsetPos;

			Vector3 startPos = caster.transform.position;

			// LineFactory draws a line from the caster slot to the resource GUI image, using the
			// trigger's ProjectileType.
			LineFactory.Create(startPos, HudRoot.BattlefieldBoard.ResourceGui.ImageTransform.position, 
				trigger.ProjectileType);
			// The three parts start hidden and are switched on only in the step after ActionTime.
			webLine.WebHit.SetActive(false);
			webLine.LensGlow.SetActive(false);
			webLine.ResourceImage.SetActive(false);
			AppendIntervalFix(holder.Pipe, timing["ActionTime"]);
			AppendCallbackFix(holder.Pipe, () =>
			{
				webLine.WebHit.SetActive(true);

				// DelayedCall staggers the lens glow and the resource image after WebHit, counted
				// from this callback.
				DelayedCall(timing["OnHitLensFlareDelay"], () =>
				{
					webLine.LensGlow.SetActive(true);
				});

				DelayedCall(timing["OnHitResourceDelay"], () =>
				{
					webLine.ResourceImage.SetActive(true);
				});
			});

			// No interval separates this step from the previous one. It hides WebHit and the
			// resource image and plays the lens glow's ParticleSystem.
			AppendCallbackFix(holder.Pipe, () =>
			{
				webLine.WebHit.SetActive(false);
				webLine.LensGlow.GetComponent<ParticleSystem>().Play();
				webLine.ResourceImage.SetActive(false);
			});
			AppendIntervalFix(holder.Pipe, timing["ForDisplayingLineDuration"]);

			AppendCallbackFix(holder.Pipe, () =>
			{
				// The web line is returned with DespawnSelf three seconds after this step.
				DelayedCall(3f, () =>
				{
					webLine.DespawnSelf();	
				});

				var hud = msg.BattlefieldBoard;
			
				var sequence = DOTween.Sequence();
				// The gather and SetResource calls are separated by the default OnScreen
				// projectile duration, so the count is set after that flight time.
				var movingResource = DefaultProjectileData.GetData(ProjectileType.OnScreen, false);
				AppendCallbackFix(sequence, () =>
				{
					hud.GatherResource(startPos, msg.ShardCount, msg.ChangeShardCount, msg.IsBattleLineAttack);
				});
				AppendIntervalFix(sequence, movingResource.Duration);
				AppendCallbackFix(sequence , () =>
				{
					hud.SetResource(msg.ShardCount, msg.ChangeShardCount);
				});
			});
		}
		#endregion


		#region 토르
		/// <summary>
		/// Plays back and front effects on the caster. Then, for each target, it shakes the caster
		/// and plays a lightning effect stretched to reach that target. Finally it plays damage and
		/// HitEffect on each target.
		/// </summary>
		[CodeBehind("캐릭터 동작::시전::토르::천둥 공격::Prefab[Thunder] 발동시")]
		private void PlayThorThunder(ThorThunderMessage msg)
		{
			// 1. 파라미터를 가져온다.
			// trigger
			TriggerPresentationData trigger = msg.Trigger;
			// prefab
			Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;

			Slot fromSlot = msg.From;
			Character fromCharacter = fromSlot.Character;

			AppendCallbackFix(holder.Pipe, () =>
			{
				GameObject triggerReadyEffect = EffectTool.PlayOnce(prefab["BackEffect"].Prefab, fromCharacter.BillboardTransform, true, null);
				// Making the back effect the first sibling draws it behind the billboard's other
				// children in UI order. The front effect is added afterwards.
				triggerReadyEffect.transform.SetAsFirstSibling();
				EffectTool.PlayOnce(prefab["FrontEffect"].Prefab, fromCharacter.BillboardTransform, true, null);
			});

			AppendCallbackFix(holder.Pipe, () =>
			{
				foreach (Slot slot in msg.Targets)
				{

					Slot targetSlot = slot;
					Vector3 pos = targetSlot.transform.position;

					// size is the distance in slot heights, as in PlayNovaRichard, and it sets the
					// lightning child's Y scale.
					var size = Vector3.Distance(pos, msg.From.transform.position) / Slot.GetSize().y;

					Dictionary<string, float> triggerTiming = msg.Trigger.TriggerTiming;
					float duration = triggerTiming["ShakeDuration"];
					float strength = triggerTiming["ShakeStrength"];
					// The caster is shaken once per target, with a fixed vibrato of 60 instead of
					// a timing value.
					fromCharacter.FigureImageTransform.DOShakePosition(duration, strength, 60, 90f, false, true);

					GameObject effect = EffectTool.PlayOnce(prefab["Thunder"].Prefab, fromSlot.transform, true, null);
					effect.transform.localScale = Vector3.one;
					effect.transform.SetParent(Root);
					effect.transform.LookAt(targetSlot.transform);

					var angl = effect.transform.localEulerAngles;
					effect.transform.localEulerAngles = angl.OverrideX(90f);
					// 밑에 빔 
					var beamEffect = effect.transform.FindChildByName("Fx_Dule_Thor_Lightning_Default");
					beamEffect.localScale = new Vector3(1f, size, 1f);

				}
			});

			AppendCallbackFix(holder.Pipe, () =>
			{
				foreach (Slot slot in msg.Targets)
				{

					PlayDamaged(slot.Character, msg.Trigger.HitData, null);
					PlayPrefab(slot, prefab["HitEffect"]);
				}
			});
		}
		#endregion


		#region 그래비티 마인

		/// <summary>
		/// Handles each non-null target character. It starts a random tilt and a sequence that
		/// lifts the character through three heights, holds, and drops it. The sequence then resets
		/// the tilt and plays smoke, hit and damage.
		/// </summary>
		[CodeBehind("캐릭터 동작::시전::그래비티::중력변경::@(Body 라는 이름의 ActionPoint)::[Mine] 발동 조건 충족될 때마다")]
		private void PlayGravityMine(GravityMineMessage msg)
		{
			// 1. 파라미터를 가져온다.
			// trigger
			TriggerPresentationData trigger = msg.Trigger;
			// prefab
			Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;
			// timing
			Dictionary<string, float> timing = trigger.TriggerTiming;

			AppendCallbackFix(holder.Pipe, () =>
			{
				foreach (Slot slot in msg.Targets)
				{
					Character character = slot.Character;
					if (character == null)
					{
						continue;
					}


					// Each axis gets its own random tilt in the range -15 to 15 degrees.
					var randomAngles = new Vector3(Random.Range(-15f, 15f), Random.Range(-15f, 15f), Random.Range(-15f, 15f));
					var sequence = DOTween.Sequence();
					// This rotate tween is separate from the sequence and runs for FloatDuration
					// plus StayDuration.
					var rotateTween = character.transform.DOLocalRotate(randomAngles, msg.FloatDuration + msg.StayDuration);
					// DOMoveY moves to world Y values, so the heights are absolute positions, and
					// the final drop goes to world Y 0.
					sequence.Append(
						character.transform.DOMoveY(timing["FirstFloatHeight"], msg.FloatDuration).SetEase(msg.FloatEasing)
					);
					sequence.Append(
						character.transform.DOMoveY(timing["SecondFloatHeight"], msg.StayDuration).SetEase(msg.StayEasing)
					);
					sequence.Append(
						character.transform.DOMoveY(timing["LastFloatHeight"], msg.UpDuration).SetEase(msg.UpEasing)
					);
					AppendIntervalFix(sequence, timing["LastFloatHoldingTime"]);
					sequence.Append(
						character.transform.DOMoveY(0, msg.DownDuration).SetEase(msg.DownEasing)
					);
					// Join starts the 0.1 second reset to zero rotation together with the drop.
					sequence.Join(
						character.transform.DOLocalRotate(Vector3.zero, 0.1f)
					);
					// Damage plays only after the drop, so the impact lines up with the landing.
					AppendCallbackFix(sequence, () =>
					{
						PlayPrefab(slot, prefab["SmokeSlot"]);
						PlayPrefab(slot, prefab["Hit"]);
						PlayDamaged(character, msg.Trigger.HitData, null);
					});
				}
			});

		}
		#endregion


		#region 오딘슬레이어

		/// <summary>
		/// Plays only the Hit prefab on each target slot. No damage or timing is applied.
		/// </summary>
		[CodeBehind("캐릭터 동작::시전::오딘손가락 - 전격봉::전격봉 발사::@(Body 라는 이름의 ActionPoint)::\n[Hammer] 발동시")]
		private void PlayOdinSlayerPinger(OdinSlayerPingerTriggerMessage msg)
		{
			// 1. 파라미터를 가져온다.
			// trigger
			TriggerPresentationData trigger = msg.Trigger;
			// prefab
			Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;
			// timing
			Dictionary<string, float> timing = trigger.TriggerTiming;

			foreach (Slot slot in msg.Targets)
			{
				Transform transform = slot.CharacterTargetTransform;
				PlayPrefab(slot, prefab["Hit"]);
			}
		}

		#endregion
	}
}
