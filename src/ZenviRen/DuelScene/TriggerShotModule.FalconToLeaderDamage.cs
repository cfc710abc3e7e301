/*
 * Plays the visual side of several duel trigger messages. Each handler reads timing, easing and
 * prefab tables off the message's trigger by string key, then schedules effects, tweens and
 * delayed callbacks. The falcon handler chains one DOTween sequence that lifts the attacker, moves
 * it above the target, drops it, then sends both figures away. The moon dragon handler runs two
 * separate timers, one for a start effect and one for a beam. Other handlers place one-shot
 * effects on HUD icons, leader images or billboards, and some return early when a module,
 * transform, prefab key or leader is not found. Static helpers at the end cover angle bucketing,
 * 45-degree interpolation, line intersection and slide-material tweens.
 */
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using IxmeZa;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
	internal partial class TriggerShotModule : TriggerShotModuleBase
	{
		#region DuelTriggerHandlers

		/// <summary>
		/// The falcon sequence runs in this order: wait, smoke, lift, hold, move above the target,
		/// descend, hold, then move both figures away. Each step starts only after the previous one
		/// ends, so the total length is the sum of the timing entries.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle(FalconTriggerMessage msg)
		{
			var prefab = msg.Trigger.TriggerPrefab;
			var timing = msg.Trigger.TriggerTiming;
			var easing = msg.Trigger.TriggerEasing;

			var character = msg.From.Character;
			// Only the first target is animated, and indexing an empty Targets collection throws
			// before any sequence is built.
			var target = msg.Targets[0];

			var sequence = DOTween.Sequence();

			// Wait
			sequence.AppendIntervalFix(timing["UpStartTime"]);

			// Smoke
			{
				// Callbacks run when the sequence reaches them, so the smoke and speed line start
				// after UpStartTime.
				sequence.AppendCallbackFix(() =>
				{
					// Ground effect
					EffectTool.PlayOnce(prefab["Smoke"].Prefab, msg.From.transform);

					// Loop effect
					var speedLineEffect = EffectTool.PlayLoop(prefab["SpeedLine"].Prefab, msg.From.Character.FigureTransform);

					// Register to character
					msg.From.Character.AddDespawnObject(speedLineEffect);
				});
			}

			// SetRelative turns this vector into an offset rather than a destination; with
			// UpDistance 3, a figure at y 0 ends at y 3.
			var appendUpTween = new Vector3(0, timing["UpDistance"], 0);
			var upTween = character.transform
				.DOMove(appendUpTween, timing["UpDuration"])
				.SetEase(easing["UpEasing"])
				.SetRelative();

			sequence.Append(upTween);

			// Wait
			sequence.AppendIntervalFix(timing["UpHoldDuration"]);


			// The landing point is read when the handler runs, not when the sequence gets there,
			// so a target that moves during the lift is not followed.
			var endPos = target.transform.position + new Vector3(0f, -0.1f, 0f);

			// The attacker is put UpDistance above the landing point, the same height it was
			// lifted to, so the descent covers exactly UpDistance; a target at (2,0,5) with
			// UpDistance 3 gives (2,2.9,5), then a drop to (2,-0.1,5).
			sequence.AppendCallbackFix(() =>
			{
				var offset = new Vector3(0f, timing["UpDistance"], 0f);
				var newPos = endPos + offset;
				character.transform.position = newPos;
			});

			var downTween = character.transform
				.DOMove(endPos, timing["DownDuration"])
				.SetEase(easing["DownEasing"]);

			{
				// The hit effect is timed from a callback placed just before the descent, so
				// DownEffectStartTime counts from the start of the drop and runs outside the
				// sequence.
				sequence.AppendCallbackFix(() =>
				{
					DelayedCall(timing["DownEffectStartTime"], () =>
					{
						EffectTool.PlayOnce(prefab["Hit"].Prefab, target.Character.BillboardTransform);
					});
				});
			}

			sequence.Append(downTween);

			// Wait
			sequence.AppendIntervalFix(timing["DownHoldDuration"]);

			// Despawn
			{
				// The two disappear tweens are not appended, so the sequence ends while they run;
				// after DisappearDuration each figure is put at world (0,10,0).
				sequence.AppendCallbackFix(() =>
				{
					// Smoke
					{
						EffectTool.PlayOnce(prefab["Smoke"].Prefab, target.transform);

						// The attacker and the defender share one offset, so both rise by the same
						// DisappearDistance over the same duration and easing.
						var offset = new Vector3(0f, timing["DisappearDistance"], 0f);
						var attackerMove = character.transform
							.DOMove(offset, timing["DisappearDuration"])
							.SetEase(easing["DisappearEasing"])
							.SetRelative();
						attackerMove.OnComplete(
							() => { character.transform.position = new Vector3(0f, 10f, 0f); });

						var defenderMove = target.Character.transform
							.DOMove(offset, timing["DisappearDuration"])
							.SetEase(easing["DisappearEasing"])
							.SetRelative();
						defenderMove.OnComplete(
							() => { target.Character.transform.position = new Vector3(0f, 10f, 0f); });
					}
				});
			}
		}

		/// <summary>
		/// Two timers start when the handler runs: EffectStartTime for the magic circle and start
		/// effect, BeamStartTime for the beam. Neither waits for the other. Whether a "Start"
		/// prefab key exists picks the path, and only the StartBack path gets the later timeline
		/// handling.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle(MoonDragonTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;
			var easing = msg.Trigger.TriggerEasing;
			var prefab = msg.Trigger.TriggerPrefab;
			var fromCharacter = msg.From.Character;

			// Declared out here so the nested pause timer can read the director that the
			// back-effect callback finds later.
			PlayableDirectorHelper startTimeline = null;
			DelayedCall(timing["EffectStartTime"], () =>
			{
				// Ground effect
				EffectTool.PlayOnce(prefab["MagicCircle"].Prefab, fromCharacter.FigureTransform);

				// Pivot
				var pivot = GetPivotPositionAt(fromCharacter, prefab["Pivot"]);

				// Start effect
				GameObject backEffect = null;
				if (prefab.ContainsKey("Start"))
				{
					var startEffect = PlayPrefab(fromCharacter, prefab["Start"]);
					startEffect.transform.position = pivot;
				}
				else
				{
					backEffect = PlayPrefab(fromCharacter, prefab["StartBack"]);
					backEffect.transform.position = pivot;
				}

				// PlayBackEffectDelay counts from the start effect; the nested HidePivotG and
				// PlayBackEffectDelay2 timers then count from this callback.
				DelayedCall(timing["PlayBackEffectDelay"], () =>
				{
					// End Effect
					if (backEffect != null)
					{
						var alreadyDone = false;
		
						DelayedCall(timing["HidePivotG"], () =>
						{
							// 끝날 때까지 루프 (렌더링 이슈)
							DelayedCall(0.5f, () =>
							{
								// The pause and despawn fire HidePivotG plus 0.5 seconds after the
								// back-effect callback; with HidePivotG 1.0 that is 1.5 seconds,
								// and nothing happens if no director was found.
								if (startTimeline != null && !alreadyDone)
								{
									startTimeline.Pause();
									EffectPrefabPool.Despawn(backEffect, true);
								}
							});
						});

						DelayedCall(timing["PlayBackEffectDelay2"], () =>
						{
							// Bug: Post Processing 켜져 있으면 DisableMaskEffect를 할 수 없다. 
							EffectTool.DisableMaskEffect(backEffect);
							backEffect.SetLayerToChildren(MDVC.DisplayOrder.MODEL_NONBLEND);

							FrontOfTheCharacterReplacer.TurnOn(backEffect, fromCharacter);
							DynamicCullingLayerController.Create(backEffect, 2.1f);
						});

						var backEffectSmallLoop = backEffect.FindChildByName("Loop_Director");
						backEffectSmallLoop.SetLayerToChildren(MDVC.DisplayOrder.MODEL);
						
						var pivotFrontCamFitter = backEffect.FindChildByName("Pivot_F").GetComponentDeep<SpreadFitter>();
						pivotFrontCamFitter.ForceRefreshByChangeTarget(Camera.main.gameObject);
						
						// This is assigned in the same callback that starts both nested timers, so
						// it is set before either of them fires.
						startTimeline = backEffect.GetComponentInChildren<PlayableDirectorHelper>();
						startTimeline.Reset();
						startTimeline.Play();
					}
				});
			});

			// The beam is built inactive, its pivots are found by composed child names, the front
			// fitters are pointed at the main camera, and the controllers are initialised; only
			// then is it activated.
			DelayedCall(timing["BeamStartTime"], () =>
			{

				// Variables
				Transform startPivot = null;
				Transform endPivot = null;
				var pivotPos = Vector3.zero;

				Vector3 startPos = Vector3.zero;
				Vector3 endPos = Vector3.zero;

				// Prepare beam
				var beam = fromCharacter.CreatePrefabObject(prefab["Beam"], Character.PREFAB_TRIGGER_KEY);
				beam.gameObject.SetActive(false);

				// Beam start/end pivot
				{
					// The names join the trigger key, the second-pivot key and an index, 0 for the
					// start and 1 for the end, plus "_F" for the front variants; all four children
					// are used without a null check.
					startPivot = beam.transform.FindChildByName(Character.PREFAB_TRIGGER_KEY + Character.PREFAB_KEY_2ND_PIVOT + 0);
					var startPivotFront = beam.transform.FindChildByName(Character.PREFAB_TRIGGER_KEY + Character.PREFAB_KEY_2ND_PIVOT + 0 + "_F");
					endPivot = beam.transform.FindChildByName(Character.PREFAB_TRIGGER_KEY + Character.PREFAB_KEY_2ND_PIVOT + 1);
					var endPivotFront = beam.transform.FindChildByName(Character.PREFAB_TRIGGER_KEY + Character.PREFAB_KEY_2ND_PIVOT + 1 + "_F");
					pivotPos = GetPivotPositionAt(fromCharacter, prefab["Pivot"]);

					startPos = pivotPos;
					endPos = msg.TargetPosition;

					// FixSpreadSkillEffectDistance, CharacterEffectRotationHelper, 
					var startPivotFrontCamFitter = startPivotFront.gameObject.GetComponentDeep<SpreadFitter>();
					startPivotFrontCamFitter.ForceRefreshByChangeTarget(Camera.main.gameObject);
					var startPivotFrontCamController = startPivotFront.GetComponentInChildren<FxPrefabController>();
					var endPivotFrontCamFitter = endPivotFront.gameObject.GetComponentDeep<SpreadFitter>();
					endPivotFrontCamFitter.ForceRefreshByChangeTarget(Camera.main.gameObject);
					var endPivotFrontCamController = endPivotFront.GetComponentInChildren<FxPrefabController>();

					startPivotFrontCamController.OnInit();
					endPivotFrontCamController.OnInit();

					beam.gameObject.SetActive(true);
					// Both pivots sit at the character pivot; msg.TargetPosition is used only for
					// the laser's destination.
					startPivot.transform.position = pivotPos;
					endPivot.transform.position = pivotPos;

					var sequence = DOTween.Sequence();

					// The laser is a separate pooled prefab. It starts at the character's root
					// position, not the pivot, moves to the target over MoveDuration, waits
					// AfterArriveDuration, then goes back to the pool.
					var laser = EffectPrefabPool.Spawn("Prefabs/Character/Common/LaserBeam");
					laser.transform.position = fromCharacter.transform.position;
					laser.AddComponent<AllwaysFaceCamera>();
					var endBeamTween = laser.transform
						.DOMove(endPos, timing["MoveDuration"])
						.SetEase(easing["MoveEasing"]);

					sequence.Append(endBeamTween);

					sequence.AppendIntervalFix(timing["AfterArriveDuration"]);

					sequence.AppendCallbackFix(() =>
					{
						// Remove beam
						EffectPrefabPool.Despawn(laser, true);
					});
				}

				// MaterialChanger
				StartCoroutine(Coroutine());
				// The local coroutine raises the beam material's shine to 3, waits 2 seconds, then
				// sets it back to 1.
				IEnumerator<OnceUtil.Coroutine> Coroutine()
				{
					const float defaultShine = 1f;
					const float maxShine = 3f;
					const float changeDuration = 2f;

					var changer = beam.ActivateMaterialChanger();

					changer.SetShine(maxShine);
					yield return new OnceUtil.WaitForSeconds(changeDuration);
					changer.SetShine(defaultShine);
				}
			});
		}

		/// <summary>
		/// Both outcomes wait EffectStartTime and play the HUD resource-icon effect for the chosen
		/// side. Success then chains the impact onto the particle's completion, and failure plays
		/// the Fail prefab with its configured offset.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle(TheCollectorTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;
			var prefab = msg.Trigger.TriggerPrefab;
			var hud = msg.BattlefieldBoard;
			var iconEffect = msg.IsMyPlayer ? prefab["UiMy"].Prefab : prefab["UiOpponent"].Prefab;

			var fromBillboard = msg.From.Character.BillboardTransform;
			if (msg.IsSuccess)
			{
				DelayedCall(timing["EffectStartTime"], () =>
				{
					PlayOnce(iconEffect, hud.ResourcesIcon);
					EffectTool.PlayOnce(prefab["CharacterParticle"].Prefab, fromBillboard,
						onComplete: () =>
						{
							EffectTool.PlayOnce(prefab["CharacterImpact"].Prefab, fromBillboard);
						});
				});
			}
			else
			{
				DelayedCall(timing["EffectStartTime"], () =>
				{
					PlayOnce(iconEffect, hud.ResourcesIcon);
					PlayOnce(prefab["Fail"].Prefab, fromBillboard, offset: prefab["Fail"].Offset);
				});
			}
		}

		/// <summary>
		/// Plays only the "Start" prefab on the source, after EffectStartTime.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle(SurturTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;
			var prefab = msg.Trigger.TriggerPrefab;
			DelayedCall(timing["EffectStartTime"], () =>
			{
				PlayPrefab(msg.From, prefab["Start"]);
			});
		}

		/// <summary>
		/// Rotates the self effect toward the target, then plays damage on the target after
		/// HitDelay, counted from when the handler runs.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle(StickTriggerMessage msg)
		{
			var prefab = msg.Trigger.TriggerPrefab;
			var timing = msg.Trigger.TriggerTiming;
			var hitData = msg.Trigger.HitData;

			// 회전각 계산
			var fromPos = msg.From.transform.position;
			var toPos = msg.Target.transform.position;
			var dir = (toPos - fromPos).normalized;
			var dot = Vector3.Dot(dir, Vector3.forward);
			// The dot with world forward, which lies in [-1,1], is mapped to [0,180]: a target
			// straight ahead gives 180, straight behind gives 0, and a dot of 0.5 gives 135. Left
			// and right give the same value, and height differences shrink the dot because the
			// direction keeps its y.
			var angle = (dot + 1) / 2 * 180;

			// FX
			var effect = EffectTool.PlayOnce(prefab["Self"].Prefab, msg.From.Character.BillboardTransform);
			var angleE1 = effect.transform.localEulerAngles;
			// Only the local Y angle is replaced; the prefab's X and Z rotation are kept.
			effect.transform.localEulerAngles = angleE1.OverrideY(angle);

			DelayedCall(timing["HitDelay"], () =>
			{
				PlayDamaged(msg.Target.Character, hitData, prefab["Hit"]);
			});
		}
		#endregion

		/// <summary>
		/// Player1 maps to the MyPlayerHUD icon and Player2 to the OpponentPlayerHUD icon; any
		/// other value leaves transform null and the handler returns.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle(PlayResourceGlowEffectMessage msg)
		{
			var dsmm = GameSystem.FindModule<DuelSceneMainModule>();
			if (dsmm == null)
			{
				return;
			}

			// Find target transform
			Transform transform = null;
			switch (msg.TargetPlayer)
			{
				case PlayerNo.Player1:
					transform = dsmm.MyPlayerHUD.ResourcesIcon;
					break;
				case PlayerNo.Player2:
					transform = dsmm.OpponentPlayerHUD.ResourcesIcon;
					break;
			}

			// Fallback. 여기로 들어오면 안됨.
			if (transform == null)
			{
				return;
			}

			var prefabPath =
				"Prefabs/Fx/Fx_Duel_TheCollector_UIMyStart";

			EffectTool.PlayOnce(prefabPath, transform);
		}

		/// <summary>
		/// The prefab key and leader are chosen by comparing TargetPlayer with the battlefield
		/// module's own player numbers. If neither matches, leader stays null and the handler
		/// returns.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle(PlayCommonLeaderSkillEffectMessage msg)
		{
			var bm = GameSystem.FindModule<BattlefieldModule>();
			if (bm == null)
			{
				return;
			}

			var prefabs = msg.Trigger.TriggerPrefab;

			var player = msg.TargetPlayer;
			TriggerPrefab prefab = null;
			Leader leader = null;
			var prefabKey = string.Empty;

			if (player == bm.MyPlayerNo)
			{
				prefabKey = "LeaderSkillEffect_MyLeader";
				leader = bm.MyLeader;
			}
			else if (player == bm.OpponentPlayerNo)
			{
				prefabKey = "LeaderSkillEffect_OpponentLeader";
				leader = bm.OpponentLeader;
			}

			if (!prefabs.TryGetValue(prefabKey, out prefab) || leader == null)
			{
				return;
			}

			var parentTransform = leader.FigureImage.transform;

			var rectTransform = leader.FigureImage.rectTransform;
			var texture = leader.FigureImage.mainTexture;

			// Play
			var effect = PlayOnceInternal(prefab.Prefab, parentTransform, () =>
			{
			}, EffectType.ParticleSystem, EffectPosition.FigureImage);

			ProcessColorVariation(effect, prefab);

			// Apply
			var matSetter = effect.GetComponentsInChildren<MaterialTextureSetter>();
			foreach (var setter in matSetter)
			{
				setter.ApplyMainTexture(texture, MaterialTextureSetter.TextureSoruce.LeaderImage);
				var particleSystem = setter.GetComponent<ParticleSystem>();
				if (particleSystem != null)
				{
					// ParticleSystem modules are struct handles whose setters write through to the
					// system, so no reassignment is needed.
					var main = particleSystem.main;
					main.startSizeXMultiplier = rectTransform.sizeDelta.x;
					main.startSizeYMultiplier = rectTransform.sizeDelta.y;
				}
			}
		}

		/// <summary>
		/// Plays the "Start" prefab once under Root.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle(LeaderDamageWhenCharacterLeaveMessage_Start msg)
		{
			var prefabs = msg.Trigger.TriggerPrefab;

			EffectTool.PlayOnce(prefabs["Start"].Prefab, Root);
		}

		/// <summary>
		/// Plays slot effects at the leaving character, stretches a shot effect from the slot to
		/// the leader, then plays the leader hit effect and damage motion.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle(LeaderDamageWhenCharacterLeaveMessage_OnDamage msg)
		{
			var prefabs = msg.Trigger.TriggerPrefab;
			var startPos = msg.From.transform.position;
			var leader = msg.Leader;

			// Fx_Slot
			PlayPrefab(msg.From, prefabs["Slot"]);
			PlayPrefab(msg.From, prefabs["SlotFront"]);

			// Fx_Ground
			var effect = PlayPrefab(msg.From, prefabs["Shoot"]);

			// Setup target effect settings
			effect.transform.localScale = Vector3.one;
			// SetParent keeps the world pose by default, so the effect stays where PlayPrefab put
			// it while its local values are worked out again relative to Root.
			effect.transform.SetParent(Root);

			// Align rotation and scale to leader pos
			{
				var rotationHelper = effect.GetComponentInChildren<Presentation.EffectRotationHelper>();
				if (rotationHelper != null)
				{
					var targetPos = leader.BillboardTransform.transform.position;
					rotationHelper.Process(startPos, targetPos);

					var distance = (targetPos - startPos).magnitude;
					var slotHeight = Slot.GetSize().y;
					// The Y scale is the distance measured in slot heights; a distance of 6 with a
					// slot height of 2 gives 3.
					var scaleValue = distance / slotHeight;
					rotationHelper.transform.localScale = new Vector3(1, scaleValue, 1);
				}
			}

			// Play Leader Hit (Damage motion and effect)
			DirectorTool.PlayOnce(prefabs["LeaderHit"].Prefab, leader.FigureTransform);
			leader.PlayDamaged();
		}

		#region func

		static void dummy()
		{}

		/// <summary>
		/// Returns 180 only for angles strictly between 30 and 170; for example 100 gives 180,
		/// while 30 and 170 give 0.
		/// </summary>
		static float CalculateAngle(float angle)
		{
			if ((angle > 30f) && (angle < 170f))
			{
				return 180f;
			}
			
			return 0f;
		}

		/// <summary>
		/// Returns 0 above 160 and 180 otherwise, so 160 itself gives 180.
		/// </summary>
		static float CalculateAngle2(float angle)
		{
			if ((angle > 160f))
			{
				return 0f;
			}
			
			return 180f;
		}

		/// <summary>
		/// Same 160-degree threshold as CalculateAngle2.
		/// </summary>
		static float CalculateAngle3(float angle)
		{
			if ((angle > 160f))
			{
				return 0f;
			}
			
			return 180f;
		}

		/// <summary>
		/// Shifts the angle by a quarter turn; 45 gives 135.
		/// </summary>
		static float CalculateAngle4(float angle)
		{
			return angle + 90f;
		}

		/// <summary>
		/// Finds the 45-degree segment holding the angle in [0,360) and lerps between the
		/// dictionary values at its two ends. For 100 the segment is 90 to 135, the fraction is
		/// 1-(135-100)/45, about 0.22, and the result is Lerp(d[90], d[135], 0.22). Angles outside
		/// [0,360) return -1.
		/// </summary>
		static float CalculateValue(float origAngle, Dictionary<int, float> dictionary)
		{
			for (int i = 0; i < 8; i++)
			{
				int startPoint = 45 * i;
				int endPoint = 45 * (i + 1);
				if (startPoint <= origAngle && origAngle < endPoint)
				{
					var range = 45f;
					var parcentage = 1f - (endPoint - origAngle) / range;
					
					return Mathf.Lerp(dictionary[startPoint], dictionary[endPoint], parcentage);
				}
			}

			return -1;
		}

		/// <summary>
		/// Same segment interpolation as CalculateValue.
		/// </summary>
		static float CalculateValue2(float origAngle, Dictionary<int, float> dictionary)
		{
			for (int i = 0; i < 8; i++)
			{
				int startPoint = 45 * i;
				int endPoint = 45 * (i + 1);
				if (startPoint <= origAngle && origAngle < endPoint)
				{
					var range = 45f;
					var parcentage = 1f - (endPoint - origAngle) / range;
					
					return Mathf.Lerp(dictionary[startPoint], dictionary[endPoint], parcentage);
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns true for every message of this type.
		/// </summary>
		static bool TriggerMessageTest(BlackPantherReflectAttackTriggerMessage bMsg)
		{
			return true;
		}

		/// <summary>
		/// Erases the trail points already drawn by each TrailRenderer on the object and its active
		/// children.
		/// </summary>
		static void ClearRenderers(GameObject obj)
		{
			var renderers = obj.GetComponentsInChildren<TrailRenderer>();
			foreach (var r in renderers)
			{
				r.Clear();
			}
		}

		/// <summary>
		/// Same 160-degree threshold as CalculateAngle2.
		/// </summary>
		static float CalculateAngle5(float angle)
		{
			if ((angle > 160f))
			{
				return 0f;
			}
			
			return 180f;
		}

		/// <summary>
		/// Exactly one of the L and R children is left active: L when isFirst is true, R otherwise.
		/// </summary>
		static void InitializeMetorRendering(GameObject obj, bool isFirst)
		{
			var left = obj.FindChildByName("L");
			var right = obj.FindChildByName("R");

			left.SetActive(isFirst);
			right.SetActive(!isFirst);
		}

		static bool TriggerMessageTest(PlayReuseableCardPresentation pMsg)
		{
			return true;
		}

		/// <summary>
		/// Each tween step writes the current value into the material's "_Slide" float; isAppear
		/// swaps which of 1.1 and -0.1 is passed as from and which as to.
		/// </summary>
		static Tween GetTransition(bool isAppear, Image image, float duration)
		{
			var from = isAppear ? 1.1f : -0.1f;
			var to = isAppear ? -0.1f : 1.1f;
			var tween = to.ToFloat(from, duration, (t) =>
			{
				image.material.SetFloat("_Slide", t);
			});

			return tween;
		}

		static bool TriggerMessageTest(Presentation.RecruitCharacterMessage rMsg)
		{
			return true;
		}

		/// <summary>
		/// In UI hierarchies the last sibling draws on top of its siblings.
		/// </summary>
		static void SetSiblingToLast(GameObject obj)
		{
			obj.transform.SetAsLastSibling();
		}

		// Gets straight line from two points
		static Vector2 GetStraightLine(Vector3 p1, Vector3 p2)
		{
			// Treats the points as lying on the XZ plane and returns slope a and intercept b of z
			// = a·x + b; points (0,1) and (2,5) give a = 2 and b = 1.
			var a = (p2.z - p1.z) / (p2.x - p1.x);
			var b = -a * p1.x + p1.z;

			return new Vector2(a, b);
		}

		// Returns intersection of two points
		static float? GetIntersection(Vector2 line1, Vector2 line2)
		{
			// Solves a1·x + b1 = a2·x + b2 for x and returns only that x; lines (2,1) and (-1,4)
			// give 1. Nearly equal slopes are treated as parallel and give null.
			var value = (line1.x - line2.x);
			if (value.Approximately(0f))
			{
				return null;
			}
			
			var x = -(line1.y - line2.y) / value;
			return x;
		}

		/// <summary>
		/// Passes only when the phase being set is TurnEndPhase.
		/// </summary>
		static bool TriggerMessageTest(Presentation.SetPhaseMessage sMsg)
		{
			return sMsg.PhaseToSet == Phase.TurnEndPhase;
		}
		#endregion

		static void deb2()
		{}

		/// <summary>
		/// Returns the slot's Column value.
		/// </summary>
		static int deb23(Slot slot)
		{
			return slot.Column;
		}

		/// <summary>
		/// Same slide tween as GetTransition.
		/// </summary>
		static Tween GetTransition2(bool isAppear, Image image, float duration)
		{
			var from = isAppear ? 1.1f : -0.1f;
			var to = isAppear ? -0.1f : 1.1f;
			var tween = to.ToFloat(from, duration, (t) =>
			{
				image.material.SetFloat("_Slide", t);
			});

			return tween;
		}

		/// <summary>
		/// Same slide tween as GetTransition.
		/// </summary>
		static Tween GetTransition2t(bool isAppear, Image image, float duration)
		{
			var from = isAppear ? 1.1f : -0.1f;
			var to = isAppear ? -0.1f : 1.1f;
			var tween = to.ToFloat(from, duration, (t) =>
			{
				image.material.SetFloat("_Slide", t);
			});

			return tween;
		}

		static void deb3()
		{}
	}
}
