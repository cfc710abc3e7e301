/*
 * Plays the on-screen effects for individual trigger skills during a duel, with one handler per
 * skill or trigger message. Most handlers build a Chore, append steps that spawn effect prefabs on
 * the caster's slot (msg.From) or on each target slot, and then start it with Execute. Prefabs,
 * timings and easings come from string-keyed dictionaries, and each lookup throws
 * KeyNotFoundException if its key is absent. Targets are either damaged directly through
 * PlayDamaged or hit by projectiles whose hit callback applies damage. Per-target spacing uses
 * DOTween sequences, DelayedCall or chore intervals.
 */
using System;
using System.Collections.Generic;
using ZenviRen.CommonTools;
using ZenviRen.Cutscene;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene {
	partial class TriggerShotModule {
		/// <summary>
		/// The start position comes from the "Pivot" prefab on the caster and is computed once,
		/// before the chore runs. The start effect and every projectile use that same point, so all
		/// shots leave from where the start effect was placed.
		/// </summary>
		void PlayPrefab_LeiKung ( LeiKungTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab ) {
			// Start
			var startPos = this.GetPivotPositionAt( msg.From.Character, prefab[ "Pivot" ] );
			var chore = new Chore();
			chore.Append( () => {
				var obj = this.PlayPrefab( msg.From, prefab[ "Start" ] );
				obj.transform.position = startPos;
			} );

			chore.Append( () => {
				foreach ( var iSlot in msg.Targets ) {
					// Each callback captures its own copy of the slot, so every projectile's hit
					// callback refers to the slot it was fired at.
					var slot = iSlot;
					var character = slot.Character;
					// Empty slots have no character, so they get no projectile and no hit effect.
					if ( character == null )
						continue;

					var targetPosition = character.CharacterCenterTransform.position;
					var data = msg.Trigger.ProjectileData;
					var bullet = ProjectileFactory.CreateProjectile( data );

					// Damage and the "Hit" prefab wait for the projectile's arrival callback
					// instead of being scheduled as separate chore steps, so each target reacts
					// only when its own shot lands.
					bullet.Fire( startPos, targetPosition, () => {
						// while bullet hits target
						this.PlayDamaged( slot.Character, msg.Trigger.HitData );
						this.PlayPrefab( slot, prefab[ "Hit" ] );
					} );
				}
			} );

			chore.Execute();
		}
		void PlayPrefab_44( BlackDwarfTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab ) {
			var chore = new Chore();
			chore.Append( () => {
				// EFF:Start
				var start = this.PlayPrefab( msg.From, prefab[ "Start" ] );
				// The "Start" effect's texture is bound to the caster's character under the
				// "billboard" key. "Start2" is then played in the same step with no such binding.
				MainTextureTargetContainer.Apply(start, msg.From.Character, "billboard");

				// EFF:Start2
				this.PlayPrefab( msg.From, prefab[ "Start2" ] );
			} );
			chore.Execute();
		}
		void PlayPrefab_BlackMamba ( BlackMambaTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab ) {
			// Start
			var pivotPos = this.GetPivotPositionAt( msg.From.Character, prefab[ "Pivot" ] );
			var chore = new Chore();

			chore.Append( () => {
				var obj = this.PlayPrefab( msg.From, prefab[ "Start" ] );
				obj.transform.position = pivotPos;
			} );

			chore.Append( () => {
				foreach ( var iSlot in msg.Targets ) {
					var slot = iSlot;
					var character = slot.Character;
					if ( character == null )
						continue;

					var targetPosition = character.CharacterCenterTransform.position;

					var obj = this.PlayPrefab( msg.From, prefab[ "Shoot" ] );
					obj.transform.position = pivotPos;

					// The "Shoot" beam is stretched along local Y so its length matches the
					// caster-to-target distance, measured in slot heights and multiplied onto the
					// prefab's own Y scale. For example, a distance of 3 with a slot height of 1.5
					// gives a factor of 2, so a Y scale of 1 becomes 2.
					var scale = ( targetPosition - pivotPos ).magnitude / Slot.GetSize().y;
					obj.transform.localScale = obj.transform.localScale.OverrideY( obj.transform.localScale.y * scale );
					// LookAt points the beam's forward axis at the target. The X rotation is then
					// forced to 90 degrees so the stretched Y axis lies along the shot.
					obj.transform.LookAt( targetPosition );
					obj.transform.localEulerAngles = obj.transform.localEulerAngles.OverrideX( 90f );
				}
			} );

			chore.Append( () => {
				foreach ( var slot in msg.Targets ) {
					this.PlayPrefab( slot.Character, prefab[ "Debuff" ] );
					this.PlayPrefab( slot.Character, prefab[ "Debuff2" ] );
				}
			} );

			chore.Append( () => {
				foreach ( var slot in msg.Targets ) {
					this.PlayPrefab( slot.Character, prefab[ "CommonDebuff" ] );
				}
			} );

			chore.Execute();
		}
		void PlayPrefab_ShouLao ( ShouLaoTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing, CharacterHitData hitData ) {
			var chore = new Chore();

			// Start
			chore.Append( () => {
				this.PlayPrefab( msg.From, prefab[ "Start" ] );
			} );

			chore.Append( () => {
				// The sequence spaces the targets out: the callback comes first and the interval
				// second. With EachTargetDelay 0.3 and three targets, the fire effects start at 0,
				// 0.3 and 0.6 seconds.
				var seq = DOTween.Sequence();
				foreach ( var iSlot in msg.Targets ) {
					var slot = iSlot;

					seq.AppendCallbackFix( () => {
						this.PlayPrefab( slot, prefab[ "FireField" ] );
						var fire = this.PlayPrefab( slot, prefab[ "FireWall" ] );
						fire.transform.localScale = Vector3.one;
						// Unit scale and reparenting to Root move the fire wall out of the slot's
						// hierarchy.
						fire.transform.SetParent( this.Root );

						// Damage and the "Hit" prefab follow each target's fire wall by HitDelay.
						// They use the hitData argument rather than the trigger's own hit data.
						this.DelayedCall( timing[ "HitDelay" ], () => {
							this.PlayDamaged( slot.Character, hitData, prefab[ "Hit" ] );
						} );
					} );
					seq.AppendIntervalFix( timing[ "EachTargetDelay" ] );
				}
			} );

			chore.Execute();
		}
		void PlayPrefab_13 ( ThunderBallTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab ) {
			var chore = new Chore();

			chore.Append( () => {
				foreach ( var each in msg.Targets ) {
					// Every prefab whose key contains "Hit" is played on every target, in
					// dictionary enumeration order. The match is case-sensitive, so a key such as
					// "hit" is skipped, and a dictionary with no matching key plays nothing.
					foreach ( var prefabName in prefab.Keys ) {
						if ( prefabName.Contains( "Hit" ) ) {
							this.PlayPrefab( each, prefab[ prefabName ] );
						}
					}
				}
			} );

			chore.Execute();
		}
		/// <summary>
		/// The caster fades out, is moved onto the target, fades back in, and then both characters
		/// fade out together. Fades are driven through the supplied tween factory; its bool
		/// argument is passed true for the reappearance and false for each disappearance.
		/// </summary>
		void PlayPrefab_AppearBehind ( Character character, Slot target, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing, Material material, Func<bool, Image, float, Tween> createMaterialControlTween ) {
			var targetCharacter = target.Character;
			var myImage = character.FigureImageTransform.GetComponent<Image>();
			var targetImage = targetCharacter.FigureImageTransform.GetComponent<Image>();

			// Unit scale and reparenting to Root detach a spawned particle effect from the
			// character it was played on.
			Action<GameObject> setToRootPosition = obj => {
				obj.transform.localScale = Vector3.one;
				obj.transform.SetParent( this.Root );
			};

			var chore = new Chore();

			chore.Append( () => {
				var leftPos = this.GetPivotPositionAt( character, prefab[ "LeftPivot" ] );
				var rightPos = this.GetPivotPositionAt( character, prefab[ "RightPivot" ] );

				// One "Start" prefab is spawned twice, at the left and right pivots. Each copy
				// gets its own uniform size from the timing table.
				var left = this.PlayPrefab( character, prefab[ "Start" ] );
				left.transform.position = leftPos;
				left.transform.localScale = Vector3.one * timing[ "LeftSize" ];

				var right = this.PlayPrefab( character, prefab[ "Start" ] );
				right.transform.position = rightPos;
				right.transform.localScale = Vector3.one * timing[ "RightSize" ];
			} );

			chore.Append( () => {
				setToRootPosition( this.PlayPrefab( character, prefab[ "Particle" ] ) );
				// A fresh Material copy is assigned before each fade, so the tween changes only
				// this image's instance and not the shared source material.
				myImage.material = new Material( material );
				createMaterialControlTween( false, myImage, timing[ "FirstDisappearDuration" ] );
			} );

			chore.Append( () => {
				// The caster takes the target's position offset by +0.2 on Z, because subtracting
				// -0.2 adds it. A target at z = 1 puts the caster at z = 1.2.
				character.transform.position = targetCharacter.transform.position - new Vector3( 0f, 0f, -0.2f );
				createMaterialControlTween( true, myImage, timing[ "AppearBehindDuration" ] );
				this.PlayPrefab( target, prefab[ "OpponentStart" ] );
			} );

			chore.Append( () => {
				setToRootPosition( this.PlayPrefab( target, prefab[ "Particle" ] ) );
				// Both images get new material copies here. The caster's copy from the first fade
				// is replaced, so the second fade starts from a new copy of the source material.
				myImage.material = new Material( material );
				targetImage.material = new Material( material );
				createMaterialControlTween( false, myImage, timing[ "SecondDisappearDuration" ] );
				createMaterialControlTween( false, targetImage, timing[ "SecondDisappearDuration" ] );

				// The second effect spawns on the target slot but is positioned from a pivot
				// measured on the caster, who now stands at the target.
				var secondPos = this.GetPivotPositionAt( character, prefab[ "2ndPivot" ] );
				var second = this.PlayPrefab( target, prefab[ "2ndStart" ] );
				second.transform.position = secondPos;
			} );

			chore.Execute();
		}
		void PlayPrefab_Proxima ( ProximaTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab ) {
			var chore = new Chore();
			chore.Append( () => {
				var scan = this.PlayPrefab( msg.From, prefab[ "Scan1" ] );
				MainTextureTargetContainer.Apply(scan, msg.From.Character, "billboard");

				this.PlayPrefab( msg.From, prefab[ "Scan2" ] );
			} );
			chore.Execute();
		}
		void PlayPrefab_OutsideTheBox ( OutsideTheBoxTriggerMessage msg, PlayableDirectorHelper helper, SpeechBubble speechBubble, Dictionary<string, float> timing ) {
			var chore = new Chore();

			chore.Append( () => {
				// The director is paused in one step and resumed in the next, so the steps between
				// Pause and Play decide how long playback holds.
				helper.Pause();
			} );

			chore.Append( () => {
				helper.Play();
			} );

			chore.Append( () => {
				speechBubble.SetActive( true );
				// The bubble is parented to the director's object and placed at the configured X/Y
				// offset, with Z, rotation and scale reset, so it follows that object.
				speechBubble.transform.SetParent( helper.transform );
				speechBubble.transform.localPosition = new Vector3( timing[ "SpeechOffsetX" ], timing[ "SpeechOffsetY" ], 0f );
				speechBubble.transform.localScale = Vector3.one;
				speechBubble.transform.localEulerAngles = Vector3.zero;

				// A Canvas with overrideSorting and order 100 draws the bubble above UI whose
				// sorting order is lower.
				var canvas = speechBubble.GetOrAddComponent<Canvas>();
				canvas.overrideSorting = true;
				canvas.sortingOrder = 100;

				speechBubble.Initialize( SpeechBubbleType.Talk, string.Empty, msg.MsgText, helper.gameObject, 0.02f );
				speechBubble.PlayAppearance( true );
			} );

			chore.Append( () => {
				// Disappearance is a separate step after the appearance, so the bubble stays up
				// for the gap between the two steps.
				speechBubble.PlayDisappearance( true, null );
			} );

			chore.Execute();
		}
		void PlayPrefab_CardFlip ( GameObject cardObj, Dictionary<string, float> timing, Dictionary<string, Ease> easing ) {
			var chore = new Chore();

			chore.Append( () => {
				// The card turns 180 degrees around local Y, ending up showing its other face.
				var rotate = cardObj.transform.DOLocalRotate( new Vector3( 0f, 180f, 0f ), timing[ "RotateDuration" ] );
				Holder.Add( rotate );

				var move = cardObj.transform.DOLocalMoveY( timing[ "MoveYDistance" ], timing[ "MoveYDuration" ] );
				// SetRelative makes MoveYDistance an offset from the card's current height, not an
				// absolute Y.
				move.SetRelative();
				move.SetEase( easing[ "MoveYEasing" ] );
				// Both tweens are added to Holder so they are kept alongside the module's other
				// tracked tweens.
				Holder.Add( move );
			} );

			chore.Execute();
		}
		void PlayPrefab_UltronStyleDistributedProcessing ( UltronStyleDistributedProcessingTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing ) {
			var chore = new Chore();

			chore.Append( () => {
				var seq = DOTween.Sequence();
				foreach ( var iSlot in msg.Targets ) {
					var slot = iSlot;

					// Here the interval comes before each callback, so even the first beam waits.
					// With BeamDelay 0.2 and three targets, the beams fire at 0.2, 0.4 and 0.6
					// seconds, and each hit follows its beam by HitDelay.
					seq.AppendIntervalFix( timing[ "BeamDelay" ] );
					seq.AppendCallbackFix( () => {
						this.PlayPrefab( slot, prefab[ "Beam" ] );

						this.DelayedCall( timing[ "HitDelay" ], () => {
							this.PlayPrefab( slot, prefab[ "Hit1" ] );
							this.PlayPrefab( slot, prefab[ "Hit2" ] );
							this.PlayDamaged( slot.Character, msg.Trigger.HitData );
						} );
					} );
				}
			} );

			chore.Execute();
		}
		void PlayPrefab_Thunder_14 ( ThunderGodsDescentTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing, Material material ) {
			var chore = new Chore();

			chore.Append( () => {
				this.PlayPrefab( msg.From, prefab[ "Storm" ] );
			} );

			// A fixed 1.4-second interval is inserted before the "Thunder" prefab plays on the
			// caster.
			chore.InsertInterval( 1.4f, () => {
				this.PlayPrefab( msg.From, prefab[ "Thunder" ] );
			} );

			chore.Append( () => {
				var image = msg.From.Character.FigureImageTransform.GetComponent<Image>();
				image.material = new Material( material );
				// "_Slide" is tweened from 1.1 down to -0.1 on a fresh material copy, so only this
				// character's image is affected.
				IxmeZa.DOTweenEx.ToFloat( 1.1f, -0.1f, timing[ "DisappearDuration" ], t => image.material.SetFloat( "_Slide", t ) );
			} );

			chore.Append( () => {
				var target = this.PlayPrefab( msg.From, prefab[ "Particle" ] );
				target.transform.localScale = Vector3.one;
				target.transform.SetParent( this.Root );
			} );

			// A trailing interval of BeforeRecruitDelay is added before the chore is closed.
			chore.InsertInterval( timing[ "BeforeRecruitDelay" ] );

			// The chore is closed instead of executed. A completed-event handler for
			// RecruitCharacterMessage is attached that replays "Thunder" on the caster after
			// AfterRecruitThunderDelay.
			chore.Close();
			chore.AppendCompletedEvent( ( RecruitCharacterMessage recruitMsg ) => {
				this.DelayedCall( timing[ "AfterRecruitThunderDelay" ], () => {
					this.PlayPrefab( msg.From, prefab[ "Thunder" ] );
				} );
			} );
		}
		void PlayPrefab_Terror(MentalSubjugationChangeAttackHpTriggerMsg msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing ) {
			var chore = new Chore();

			chore.Append( () => {
				var helpers = new List< PlayableDirectorHelper >();

				foreach ( var each in msg.Targets ) {
					var effect = this.PlayPrefab( each, prefab[ "Slot" ] );
					// Only slot effects that carry a PlayableDirectorHelper are collected; the
					// rest play on unmanaged.
					helpers.AddIfNotNull(effect.GetComponent< PlayableDirectorHelper >());
				}

				// The wait is the length of the slot effect's window. For example, a start of 1.0
				// and an end of 2.5 wait 1.5 seconds before each collected helper hides its
				// timeline object and plays.
				this.DelayedCall( timing[ "SlotEffectEndTime" ] - timing[ "SlotEffectStartTime" ], () => {
					foreach(var helper in helpers) {
						helper.SetActiveTimelineObject( false );
						helper.Play();
					}
				} );
			} );

			chore.Append( () => {
				foreach ( var each in msg.Targets ) {
					this.PlayPrefab( each, prefab[ "Smoke" ] );
				}
			} );

			chore.Execute();
		}
		/// <summary>
		/// This overload handles the damage message for the same skill. It plays "Virus" on every
		/// target first, then applies the trigger's hit data to every target's character in a later
		/// step.
		/// </summary>
		void PlayPrefab_Terror ( MentalSubjugationDamageTriggerMsg msg, Dictionary<string, TriggerPrefab> prefab ) {
			var chore = new Chore();

			chore.Append( () => {
				foreach ( var each in msg.Targets ) {
					this.PlayPrefab( each, prefab[ "Virus" ] );
				}
			} );

			chore.Append( () => {
				foreach ( var each in msg.Targets ) {
					this.PlayDamaged( each.Character, msg.Trigger.HitData );
				}
			} );

			chore.Execute();
		}
		void PlayPrefab_RewindTime ( RewindTimeTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing, Material material ) {
			var chore = new Chore();

			chore.Append( () => {
				foreach ( var each in msg.Targets ) {
					this.PlayPrefab( each, prefab[ "MagicCircle" ] );
				}
			} );

			chore.Append( () => {
				foreach ( var each in msg.Targets ) {
					var character = each.Character;
					// Empty slots are skipped, so they get neither the reverse effect nor the
					// material fade.
					if ( character == null )
						continue;

					// "Reverse" is spawned at the character's world position with no rotation,
					// rather than through PlayPrefab on the slot.
					EffectTool.PlayOnce( prefab[ "Reverse" ].Prefab, character.transform.position, Quaternion.identity, true );

					var image = each.Character.FigureImageTransform.GetComponent<Image>();
					image.material = new Material( material );

					// The same 1.1 to -0.1 "_Slide" fade used by the thunder skill is run on each
					// target's own material copy.
					IxmeZa.DOTweenEx.ToFloat( 1.1f, -0.1f, timing[ "DisappearDuration" ], t => {
						image.material.SetFloat( "_Slide", t );
					} );
				}
			} );

			chore.Execute();
		}
		void PlayPrefab_BackInCryostasis ( BackInCryostasisTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing, Dictionary<string, Ease> easing ) {
			var chore = new Chore();

			chore.Append( () => {
				foreach ( var each in msg.Targets ) {
					this.PlayPrefab( each, prefab[ "Slot" ] );
				}
			} );

			chore.Append( () => {
				foreach ( var each in msg.Targets ) {
					var character = each.Character;
					if ( character == null )
						continue;

					// Scale-down and the drop to Y = -0.2 share ScaleDownDuration, so the figure
					// shrinks and sinks together, each with its own easing.
					character.FigureImageTransform.DOScale( Vector3.zero, timing[ "ScaleDownDuration" ] ).SetEase( easing[ "DownScaleEasing" ] );
					character.FigureImageTransform.DOMoveY( -0.2f, timing[ "ScaleDownDuration" ] ).SetEase( easing[ "DownMoveEasing" ] );
				}
			} );

			chore.Append( () => {
				foreach ( var each in msg.Targets ) {
					var effect = this.PlayPrefab( each, prefab[ "Particle" ] );
					effect.transform.localScale = Vector3.one;
					// Particles are reparented to FrontLayerCanvas instead of Root, so they follow
					// that canvas rather than the slot.
					effect.transform.SetParent( this.FrontLayerCanvas.transform );
				}
			} );

			chore.Append( () => {
				// Every resource in SetResources is fired toward the board from the first target's
				// slot position, so this step expects at least one target.
				var slot = msg.Targets[ 0 ];
				foreach ( var resourceMsg in msg.SetResources ) {
					this.FireResourceToBoard( resourceMsg, resourceMsg.PlayerNo, slot.transform.position );
				}
			} );

			chore.Append( () => {
				foreach ( var each in msg.Targets ) {
					this.PlayPrefab( each, prefab[ "LensEffect" ] );
				}
			} );

			chore.Execute();
		}
		void PlayPrefab_StartOnRoot ( Dictionary<string, TriggerPrefab> prefab ) {
			var chore = new Chore();
			chore.Append( () => {
				EffectTool.PlayOnce( prefab[ "Start" ].Prefab, this.Root );
			} );
			chore.Execute();
		}
		void PlayPrefab_TriggerShot_StunningVisualEffectsSlotBombTriggerMessage ( StunningVisualEffectsSlotBombMessage msg, Boolean showBomb, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing ) {
			// The first target alone receives the slot, lens flare, hit and damage effects.
			var target = msg.Targets[ 0 ];
			var chore = new Chore();

			chore.Append( () => {
				this.PlayPrefab( target, prefab[ "Slot" ] );
			} );
			chore.Append( () => {
				this.PlayPrefab( target, prefab[ "LensFlare" ] );
			} );

			// The bomb is created and placed as soon as the method runs, not inside a chore step.
			// It sits 0.3 above and 0.6 toward negative Z from the first target's face, and stays
			// inactive until shown.
			var bombObject = PrefabTool.Create( prefab["Bomb"].Prefab );
			{
				var pos = target.CharacterFace.transform.position;
				const Single bombHeight = 0.6f;
				bombObject.transform.localPosition = pos + new Vector3( 0f, 0.3f, -bombHeight );
				bombObject.SetActive( false );
			}
			if ( showBomb ) {
				// When showBomb is true, the bomb drops to creatureHeight over 0.6 seconds with
				// InSine easing and is activated only when the move starts. Its material slide
				// runs from 0.25 to 0 over 1.3 seconds on a copy of this.material.
				bombObject.transform.DOMove( new Vector3( bombObject.transform.localPosition.x, this.creatureHeight, bombObject.transform.localPosition.z ), 0.6f ).SetEase( Ease.InSine ).OnStart( () => {
					bombObject.SetActive( true );
				} );

				var image = bombObject.GetComponent<Image>();
				image.material = new Material( this.material );
				IxmeZa.DOTweenEx.ToFloat( 0.25f, 0f, 1.3f, t => image.material.SetFloat( "_Slide", t ) );
			}

			chore.Append( () => {
				// The null check returns early if the bomb object no longer exists as a Unity
				// object when this step runs.
				if ( bombObject == null )
					return;

				// Without the drop animation, the bomb simply appears at its placed position in
				// this step.
				if ( !showBomb )
					bombObject.SetActive( true );

				// Three timers start from this step: the blink on all targets, the "Hit" prefab,
				// and, at ShakeStartTime, damage on the first target plus destruction of the bomb.
				this.DelayedCall( timing[ "BombHitBlinkStartTime" ], () => {
					var hit = new TriggerStartEffect();
					hit.HitBlinkList = msg.Targets;
					hit.Dispatch( null );
				} );

				this.DelayedCall( timing[ "HitStartTime" ], () => {
					this.PlayPrefab( target, prefab[ "Hit" ] );
				} );

				this.DelayedCall( timing[ "ShakeStartTime" ], () => {
					this.PlayDamaged( target.Character, msg.Trigger.HitData );
					EffectTool.Destroy( bombObject );
				} );
			} );

			chore.Execute();
		}
		void PlayPrefab_MistressLifeFor3Days (LostPowerSourceTriggerMessage_Start msg, Dictionary<string, TriggerPrefab> prefab ) {
			var chore = new Chore();

			chore.Append( () => {
				var helpers = new List< PlayableDirectorHelper >();

				foreach ( var each in msg.Targets ) {
					var effect = this.PlayPrefab( each, prefab[ "Slot" ] );
					helpers.AddIfNotNull(effect.GetComponent< PlayableDirectorHelper >());
				}

				// The helper playback is handed to RemoveSlotChore through Chore.Execute instead
				// of a fixed delay as in the other slot handler.
				Chore.Execute<Action>( this.RemoveSlotChore, () => {
					foreach(var helper in helpers) {
						helper.SetActiveTimelineObject( false );
						helper.Play();
					}
				} );

				// Right after the slot effects are spawned, a slot use count change of 1 is
				// dispatched.
				new LostPowerSource_ChangeSlotUseCount() {
					Change = 1
				}.Dispatch( null );
			} );

			chore.Execute();
		}
		/// <summary>
		/// This overload handles the remove-trigger message. "Buff" plays on all targets first,
		/// then an "EnemyScan" effect whose texture is bound to each target's character.
		/// </summary>
		void PlayPrefab_MistressLifeFor3Days(LostPowerSourceTriggerMessage_RemoveTrigger msg, Dictionary<string, TriggerPrefab> prefab ) {
			var chore = new Chore();

			chore.Append( () => {
				foreach(var each in msg.Targets ) {
					this.PlayPrefab( each, prefab[ "Buff" ] );
				}
			} );

			chore.Append( () => {
				foreach ( var each in msg.Targets ) {
					var effect = this.PlayPrefab( each, prefab[ "EnemyScan" ] );
					MainTextureTargetContainer.Apply(effect, each.Character, "billboard");
				}
			} );

			chore.Execute();
		}
		/// <summary>
		/// Three passes run over the targets, each as its own step: "Buff", then "Buff2", then a
		/// "MyScan" effect bound to each character's texture under "billboard".
		/// </summary>
		void PlayPrefab_LostPowerSource_Buff ( LostPowerSourceTriggerMessage_Buff msg, Dictionary<string, TriggerPrefab> prefab ) {
			var chore = new Chore();

			chore.Append( () => {
				foreach ( var each in msg.Targets ) {
					this.PlayPrefab( each, prefab[ "Buff" ] );
				}
			} );

			chore.Append( () => {
				foreach ( var each in msg.Targets ) {
					this.PlayPrefab( each, prefab[ "Buff2" ] );
				}
			} );

			chore.Append( () => {
				foreach ( var each in msg.Targets ) {
					var effect = this.PlayPrefab( each, prefab[ "MyScan" ] );
					MainTextureTargetContainer.Apply(effect, each.Character, "billboard");
				}
			} );

			chore.Execute();
		}
		void PlayPrefab_Earthquake ( QuakeTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab ) {
			var chore = new Chore();

			chore.Append( () => {
				var effect = this.PlayPrefab( msg.From, prefab[ "Start" ] );
				// Unlike the handlers that precompute it, this one finds the pivot position inside
				// the step itself.
				effect.transform.position = this.GetPivotPositionAt( msg.From.Character, prefab["Pivot"] );
			} );

			chore.Append( () => {
				foreach ( var each in msg.Targets ) {
					var effect = this.PlayPrefab( each, prefab[ "Distortion" ] );
					MainTextureTargetContainer.Apply(effect, each.Character, "billboard");
				}
			} );

			chore.Execute();
		}
		void PlayPrefab_SpiderWoman ( SpiderWomanTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab ) {
			// Start
			var pivotPos = this.GetPivotPositionAt( msg.From.Character, prefab[ "Pivot" ] );
			var chore = new Chore();

			chore.Append( () => {
				var obj = this.PlayPrefab( msg.From, prefab[ "Start" ] );
				obj.transform.position = pivotPos;
			} );

			chore.Append( () => {
				// The shot effect is spawned on Root and its Y scale is replaced, not multiplied,
				// by distance over 1.5 slot heights. A distance of 3 with a slot height of 1 gives
				// a Y scale of 2.
				Action<Vector3, Vector3> showShootAction = ( Vector3 from, Vector3 to ) => {
					var obj = EffectTool.PlayOnce( prefab[ "Shoot" ].Prefab, this.Root );
					obj.transform.position = from;

					var scale = ( to - from ).magnitude / ( 1.5f * Slot.GetSize().y );
					obj.transform.localScale = obj.transform.localScale.OverrideY( scale );
					obj.transform.LookAt( to );
					obj.transform.localEulerAngles = obj.transform.localEulerAngles.OverrideX( 90f );
				};

				foreach ( var slot in msg.Targets ) {
					var targetPosition = slot.Character.CharacterCenterTransform.position;

					showShootAction( pivotPos, targetPosition );
				}
			} );

			// Damage and hit effects are a separate step after all beams are shown, so they are
			// not tied to any projectile arrival.
			chore.Append( () => {
				foreach ( var slot in msg.Targets ) {
					this.PlayDamaged( slot.Character, msg.Trigger.HitData );
					this.PlayPrefab( slot, prefab[ "Hit" ] );
				}
			} );

			chore.Append( () => {
				foreach ( var slot in msg.Targets ) {
					this.PlayPrefab( slot, prefab[ "Debuff" ] );
				}
			} );

			chore.Execute();
		}
		void PlayPrefab_TriggerShot_IronManBlackGold ( IronManBlackGoldTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, Single> timing ) {
			var pivotPos = this.GetPivotPositionAt( msg.From.Character, prefab[ "Pivot" ] );
			var chore = new Chore();

			chore.Append(delegate {
				var effect = this.PlayPrefab( msg.From, prefab[ "Start" ] );
				effect.transform.position = pivotPos;
			} );

			// FireDelay separates the start effect from the first shot.
			chore.InsertInterval( timing[ "FireDelay" ] );

			var messageCount = msg.SerialKeys.Length;
			// With exactly two serial keys, each target gets its own projectile step followed by
			// FireInterval. Three targets give three shots, each separated by one interval.
			if ( messageCount == 2 ) {
				foreach ( var iEach in msg.Targets ) {
					var each = iEach;

					chore.Append( () => {
						// init bullet with setting
						var data = msg.Trigger.ProjectileData;
						var bullet = ProjectileFactory.CreateProjectile( data );

						var bottomCenter = each.Character.CharacterCenterTransform.position;

						bullet.Fire( pivotPos, bottomCenter, () => {
							// while bullet hits target
							this.PlayDamaged( each.Character, msg.Trigger.HitData );
							this.PlayPrefab( each, prefab[ "Hit" ] );
						} );
					} );

					chore.InsertInterval( timing[ "FireInterval" ] );
				}
			} else {
				// define bubble for split messages
				var bubbles = new List<List<Slot>>();
				bubbles.Add( new List<Slot>() );

				foreach ( var iEach in msg.Targets ) {
					var each = iEach;
					// The group index comes from the first serial key alone, so every target goes
					// into the same list. Keys below 10 are multiplied by 10 first, so a key of 3
					// becomes 30 and lands in group 3, and a key of 25 lands in group 2. With no
					// keys, everything goes into group 0.
					if ( msg.SerialKeys.Length > 0 ) {
						var serialKey = msg.SerialKeys[0];

						if ( serialKey < 10 )
							serialKey *= 10; // normalize serialKey base

						var bubbleIndex = serialKey / 10;
						// Empty lists are added up to the needed index. Group 0 always exists, and
						// empty groups are skipped below.
						while ( bubbles.Count <= bubbleIndex )
							bubbles.Add( new List<Slot>() );
						bubbles[bubbleIndex].Add( each );
					}
					else {
						bubbles[0].Add( each );
					}
				}

				// Each group is ordered by slot X, so its first entry is the leftmost target. That
				// entry's position is used as the group's aim point.
				foreach ( var each in bubbles )
					each.Sort( ( left, right ) => left.X.CompareTo( right.X ) ); // sort each buble

				// merge bullets into one time
				var bullets = new Dictionary<Vector3, BaseProjectile>();
				foreach ( var iTargets in bubbles ) {
					var targets = iTargets;
					if ( targets.Count == 0 )
						continue;

					chore.Append( () => {
						var bottomCenter = targets [ 0 ].Character.CharacterCenterTransform.position;
						{
							// init bullet with setting
							var data = msg.Trigger.ProjectileData;
							var bullet = ProjectileFactory.CreateProjectile( data );
							bullets.Add( bottomCenter, bullet );
						}
					} );
				}

				foreach ( var iTargets in bubbles ) {
					var targets = iTargets;
					if ( targets.Count == 0 )
						continue;

					// The Synchronizer is finished by the projectile's hit callback, after every
					// slot in the group is damaged. Its Join is given to the FireInterval step
					// that follows the shot.
					var drill = new Synchronizer( targets );

					chore.Append( () => {
						var bottomCenter = targets [ 0 ].Character.CharacterCenterTransform.position;
						// The projectile is looked up by recomputing the same aim point, so it
						// must match the key stored when the projectile was created.
						bullets [ bottomCenter ].Fire( pivotPos, bottomCenter, () => {
							// while bullet hits target
							foreach ( var each in targets ) {
								this.PlayDamaged( each.Character, msg.Trigger.HitData );
								this.PlayPrefab( each, prefab[ "Hit" ] );
							}
							drill.Finish();
						} );
					} );
					chore.InsertInterval( timing[ "FireInterval" ], drill.Join );
				}
			}

			chore.Execute();
		}
	}
}
