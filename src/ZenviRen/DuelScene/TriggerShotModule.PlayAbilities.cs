/*
 * Plays the on-screen animation for each card ability trigger in a duel by building DOTween
 * sequences of callbacks and intervals. Each method turns the trigger's prefab, timing and easing
 * lists into dictionaries keyed by name, then appends steps that spawn effects on the source
 * character, its slot or each target slot, fire projectiles, shake transforms and show damage.
 * Some methods set _abilityManager.IsCancellable first, and three end with a DP update
 * (SetDpAfterBladeEric, SetDpAfterSkurge, SetDpAfterVenom) as the sequence's last callback.
 * Per-target staggering uses an inner sequence created inside a callback, so it starts at that
 * moment and runs alongside the outer sequence. A missing key throws when its step runs, and a
 * duplicate name throws in ToDictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using EvtaRel;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace ZenviRen.DuelScene
{
	internal partial class TriggerShotModule : TriggerShotModuleBase
	{
		#region Bladeと苈

		/// <summary>
		/// Red-blinks the source, plays the start effect, then sends a burst of energy pieces at
		/// each target, and updates DP after two PieceDur waits.
		/// </summary>
		private void PlayAbilityBladeEricBrooks(BladeEricBrooksTriggerMessage msg)
		{
			_abilityManager.IsCancellable = true;

			// ToDictionary throws ArgumentException if two prefabs share a Name; the same holds
			// for Timings on the next line and in every method below.
			Dictionary<string, TriggerPrefab> prefab = msg.Trigger.Prefabs.ToDictionary(p => p.Name, p => p);
			Dictionary<string, float> timing = msg.Trigger.Timings.ToDictionary(p => p.Name, p => p.Duration);
			Character fromCharacter = msg.From.Character;
			// Computed once at call time, so the start effect and every piece use where the pivot
			// was when the method ran. Without a "Pivot" entry it stays Vector3.zero and is never
			// used.
			Vector3 headPosition = prefab.ContainsKey("Pivot")
				                       ? GetPivotPositionAt(fromCharacter, prefab["Pivot"])
				                       : Vector3.zero;

			// エフェクト
			Sequence seq = DOTween.Sequence();

			seq.AppendCallback(() => { EffectFactory.RedBlink(fromCharacter); });

			seq.AppendCallback(() =>
				               {
					               // The start effect is parented to the billboard and, only when
					               // "Pivot" exists, moved to the head position; otherwise it
					               // keeps the billboard's placement.
					               GameObject effect = EffectTool.PlayOnce(prefab["Start"].Prefab,
					                                                       fromCharacter.BillboardTransform);
					               if (prefab.ContainsKey("Pivot"))
						               effect.transform.position = headPosition;
				               });
			// The target-side step waits DelayEyeDur after the start effect.
			seq.AppendInterval(timing["DelayEyeDur"]);

			seq.AppendCallback(() =>
				               {
					               foreach (Slot targetSlot in msg.Targets)
					               {
						               Character targetChara = targetSlot.Character;
						               Transform targetCharPos = targetSlot.Character.CharacterCenterTransform;
						               Transform fromCharPos = fromCharacter.CharacterCenterTransform;
						               EffectFactory.RedBlink(targetChara);
						               // Pieces leave from the head position when a pivot is
						               // defined, else from the source's character center.
						               Vector3 firePosition = !prefab.ContainsKey("Pivot")
							                                      ? fromCharPos.position
							                                      : headPosition;
						               // i is an int compared with a float timing, so a PieceCount
						               // of 3.0 gives 3 pieces (0, 1, 2), and 2.5 also gives 3
						               // because 2 < 2.5.
						               for (int i = 0; i < timing["PieceCount"]; i++)
						               {
							               var proj = ProjectileFactory.CreateProjectile(
								               ProjectileType.EnergyPiece,
								               prefab["Piece"].Prefab
							               );
							               proj.Fire(targetCharPos.position, firePosition);
						               }
					               }
				               });
			seq.AppendInterval(timing["PieceDur"]);
			
			// This check runs at call time, outside the sequence, so the upgrade effect on each
			// target starts before any sequence step, including the start effect.
			if (msg.Tag == TagType.Skurge.ToString())
			{
				// スロトラの特殊処理
				foreach (Slot targetSlot in msg.Targets)
				{
					targetSlot.PlayUpgradeEffect(false);
				}
			}
			
			// With the interval above, DP is updated 2 × PieceDur after the pieces fire; for
			// PieceDur 0.3 that is 0.6s later.
			seq.AppendInterval(timing["PieceDur"]);

			// DP消し
			seq.AppendCallback(SetDpAfterBladeEric);
		}

		#endregion

		#region スカージエクスキューショナーのアビリティアニメーション処理

		/// <summary>
		/// Cancellable ability: start effect and a shake on the source, then a staggered hit and
		/// damage display on each target, then the DP update.
		/// </summary>
		private void PlayAbilitySkurgeExecutioner(SkurgeExecutionerTriggerMessage msg)
		{
			_abilityManager.IsCancellable = true;

			Dictionary<string, TriggerPrefab> prefab = msg.Trigger.Prefabs.ToDictionary(p => p.Name, p => p);
			Dictionary<string, float> timing = msg.Trigger.Timings.ToDictionary(p => p.Name, p => p.Duration);
			Character fromCharater = msg.From.Character;

			Sequence seq = DOTween.Sequence();

			// 始まりの二角錐エフェクト
			seq.AppendCallback(() => { PlayPrefab(fromCharater, prefab["Start"]); });

			// 手がシェーキングする
			seq.AppendCallback(() => {
				// DOShakePosition arguments are duration, strength, vibrato (rounded to int),
				// randomness 90, no snapping, and fade-out enabled.
				fromCharater.transform.DOShakePosition(
					timing["ShakeDuration"],
					timing["ShakeStrength"],
					Mathf.RoundToInt(timing["ShakeVibrato"]),
					90,
					false,
					true);
			});

			// 敵スロットの人数分存在する三角錐エフェクトとポートレイトのシェイク
			seq.AppendCallback(() =>
			{
				// Created inside the callback so it starts when this step is reached. The outer
				// sequence does not wait for it; only HitDuration below sets when DP changes.
				var slotSeq = DOTween.Sequence();
				foreach (Slot targetSlot in msg.Targets)
				{
					Character character = targetSlot.Character;
					Transform targetCharPos = character.CharacterCenterTransform;
					RectTransform billboard = character.BillboardTransform;

					// Each target gets a hit effect and damage, then HitDelay before the next, so
					// 3 targets with HitDelay 0.2 are hit at 0s, 0.2s and 0.4s.
					slotSeq.AppendCallbackFix(() =>
					{
						EffectTool.PlayOnce(prefab["Hit"].Prefab, billboard);
						PlayDamaged(character, msg.Trigger.HitData);
					});

					slotSeq.AppendIntervalFix(timing["HitDelay"]);
				}
			});
			// If HitDuration is shorter than the staggered hits (0.3 against the 0.4s above), the
			// last hit lands after SetDpAfterSkurge has run.
			seq.AppendInterval(timing["HitDuration"]);

			// ダメージ
			seq.AppendCallback(SetDpAfterSkurge);
			// Keeps the sequence alive for one more ShakeDuration after the DP update.
			seq.AppendInterval(timing["ShakeDuration"]);
		}

		#endregion

		#region 宗滴・G眄亂書

		/// <summary>
		/// Not cancellable: self effect and source shake, then a staggered slash and damage display
		/// on each target character.
		/// </summary>
		private void PlayAbilityShituro(SifTriggerMessage msg)
		{
			_abilityManager.IsCancellable = false;

			Dictionary<string, TriggerPrefab> prefab = msg.Trigger.Prefabs.ToDictionary(p => p.Name, p => p);
			Dictionary<string, float> timing = msg.Trigger.Timings.ToDictionary(p => p.Name, p => p.Duration);
			Character fromCharater = msg.From.Character;

			// エフェクト
			Sequence seq = DOTween.Sequence();

			// 始まりの二角錐エフェクト

			seq.AppendCallback(() =>
			{
				EffectTool.PlayOnce(prefab["Self"].Prefab, fromCharater.BillboardTransform);
			});

			// 手がシェーキングする
			seq.AppendCallback(() =>
			{
				fromCharater.transform.DOShakePosition(
					timing["ShakeDuration"],
					timing["ShakeStrength"],
					Mathf.RoundToInt(timing["ShakeVibrato"]),
					90,
					false,
					true);
			});
			// 敵スロットの人数分存在する三角錐エフェクトとポートレイトのシェイク
			seq.AppendCallback(() =>
			{
				var slotSeq = DOTween.Sequence();

				foreach (Character targetChara in GetCharacterFromTargetSlots(msg.Targets))
				{
					// Local copy captured by the callback so each queued step damages its own
					// character.
					var ch = targetChara;
					slotSeq.AppendCallbackFix(() =>
					{
						PlayDamaged(ch, msg.Trigger.HitData);
						EffectFactory.Slash(ch.BillboardTransform);
					});

					// HitDelay spaces the targets exactly as in the Skurge handler: target n is
					// hit at n × HitDelay.
					slotSeq.AppendIntervalFix(timing["HitDelay"]);
				}
			});
			// The outer sequence only waits HitDuration and then ShakeDuration; it makes no DP
			// call.
			seq.AppendInterval(timing["HitDuration"]);

			// ダメージ
			seq.AppendInterval(timing["ShakeDuration"]);
		}

		#endregion

		#region ロキ

		/// <summary>
		/// Not cancellable: green-blinks the source and all targets, then replays an appearance on
		/// each target with noise and slot effects and swaps its figure sprite to the source card's
		/// billboard.
		/// </summary>
		private void PlayAbilityLoki(LokiTriggerMessage msg)
		{
			_abilityManager.IsCancellable = false;

			var prefab = msg.Trigger.Prefabs.ToDictionary(p => p.Name, p => p);
			Character fromCharacter = msg.From.Character;

			DOTween.Sequence()
			       .AppendCallback(() =>
			                       {
				                       // 緑色の色彩変化
				                       EffectFactory.GreenBlink(fromCharacter);

				                       foreach (var targetSlot in msg.Targets)
				                       {
					                       EffectFactory.GreenBlink(targetSlot.Character);
				                       }
			                       })
			       // 待機モーション
			       // 姿が変わる etc
			       .AppendCallback(() =>
			                       {
				                       // The "Default" presentation data supplies the appearance
				                       // that is cloned and played on each target.
				                       var appear = CardDataRepository.GetCardPresentationData("Default").Common.Appear;
				                       // 現在のロキのスロットに紐づくキャラクター
				                       var appearSelf = appear.GetClone();
				                       // The Effect property is found by reflection and set on the
				                       // clone; the same clone is then passed to every target.
				                       var propEffect = appearSelf.GetType().GetProperty("Effect");
				                       MemberInfoExtMethod.SetValue(propEffect, appearSelf, string.Empty);

				                       foreach (Slot targetSlot in msg.Targets)
				                       {
					                       Slot slot = targetSlot;

					                       // 入れ替え先のキャラクター
					                       Character targetCharacter = targetSlot.Character;

					                       targetCharacter.PlayAppearance(appearSelf);

					                       // A looping noise effect on the figure is registered
					                       // with the target character via AddDespawnObject.
					                       GameObject noiseEffect = EffectTool.PlayLoop(
						                       prefab["Noise"].Prefab,
						                       targetCharacter.FigureTransform
					                       );
					                       targetCharacter.AddDespawnObject(noiseEffect);
					                       GameObject slotEffect = EffectTool.PlayOnce(
						                                                  prefab["SlotEffect"].Prefab,
						                                                  slot.transform
					                                                  );
					                       // Scale is reset while still under the slot. SetParent
					                       // keeps world position by default, so the effect stays
					                       // over the slot after moving under Root.
					                       slotEffect.transform.localScale = Vector3.one;
					                       slotEffect.transform.SetParent(Root);

					                       // The sprite comes from the source card (msg.From), not
					                       // the target, so every target shows the source's
					                       // billboard image; each slot is then set to Epic
					                       // rarity.
					                       Sprite sprite = AssetBundleManager.LoadCardAsset<Sprite>(
						                       msg.From.Character.Card.Name,
						                       "billboard");
					                       targetCharacter.FigureImageTransform.GetComponent<Image>().sprite = sprite;
					                       slot.SetRarityState(CardRarity.Epic);
				                       }
			                       });
		}
		#endregion

		#region ウルトロン

		/// <summary>
		/// Does not touch IsCancellable, so the value left by the previous ability stays in force.
		/// Plays the start effect with a red blink, then shakes the source.
		/// </summary>
		private void PlayAbilityUltron(UltronUltimateTriggerMessage msg)
		{
			Dictionary<string, TriggerPrefab> prefab = msg.Trigger.Prefabs.ToDictionary(p => p.Name, p => p);
			Dictionary<string, float> timing = msg.Trigger.Timings.ToDictionary(p => p.Name, p => p.Duration);
			Character character = msg.From.Character;

			// エフェクト
			Sequence seq = DOTween.Sequence();

			// 始まりの二角錐エフェクト

			seq.AppendCallback(() =>
			                   {
				                   EffectFactory.RedBlink(character);
				                   EffectTool.PlayOnce(prefab["Start"].Prefab, character.BillboardTransform);
			                   });


			// 手がシェーキングする
			seq.AppendCallback(() =>
			                   {
				                   // Shakes FigureTransform instead of the character's root
				                   // transform, which the Skurge and Shituro handlers use.
				                   character.FigureTransform.DOShakePosition(
				                                                             timing["ShakeDuration"],
				                                                             timing["ShakeStrength"],
				                                                             Mathf.RoundToInt(timing["ShakeVibrato"]),
				                                                             90,
				                                                             false,
				                                                             true);
			                   });
		}

		#endregion

		#region タイフォイドメアリー

		/// <summary>
		/// Not cancellable: a start effect at the hand pivot, then one firearm projectile per
		/// target, each showing damage on its own arrival.
		/// </summary>
		private void PlayAbilityTyphoidMary(TyphoidMaryTriggerMessage msg)
		{
			_abilityManager.IsCancellable = false;

			Dictionary<string, TriggerPrefab> prefab = msg.Trigger.Prefabs.ToDictionary(p => p.Name, p => p);
			Dictionary<string, float> timing = msg.Trigger.Timings.ToDictionary(p => p.Name, p => p.Duration);
			Character fromCharacter = msg.From.Character;
			// Reads prefab["Pivot"] at call time, so a missing pivot throws before the sequence is
			// even built.
			Vector3 handPosition = GetPivotPositionAt(fromCharacter, prefab["Pivot"]);

			// メアリーから現在処理対象の敵キャラに赤い三角錐エフェクト

			Sequence seq = DOTween.Sequence();

			// 始まりの二角錐エフェクト
			seq.AppendCallback(() =>
			                   {
				                   GameObject effect = EffectTool.PlayOnce(prefab["Start"].Prefab,
				                                                           fromCharacter.BillboardTransform);
				                   effect.transform.position = handPosition;
			                   });

			// 発射エフェクト
			seq.AppendCallback(() =>
			                   {
				                   foreach (Character ch in GetCharacterFromTargetSlots(msg.Targets))
				                   {
					                   BaseProjectile bal = ProjectileFactory.CreateProjectile(
						                   ProjectileType.Firearm,
						                   prefab["Projectile"].Prefab
					                   );
					                   // Duration is set before Fire so the flight time comes from
					                   // ProjectileDuration.
					                   bal.Duration = timing["ProjectileDuration"];
					                   bal.Fire(handPosition, ch.CharacterCenterTransform.position,
					                            () =>
					                            {
						                            // Damage, with the Hit prefab, appears in the
						                            // projectile's completion callback, so each target's
						                            // damage lines up with that projectile's arrival.
						                            PlayDamaged(ch, msg.Trigger.HitData, prefab["Hit"]);
					                            });
				                   }
			                   });
		}
		#endregion
		

		#region パープルマン

		private void PlayAbilityPurpleMan(PurpleManTriggerMessage msg)
		{
			Dictionary<string, TriggerPrefab> prefab = msg.Trigger.Prefabs.ToDictionary(p => p.Name, p => p);
			Character character = msg.From.Character;

			var seq = DOTween.Sequence();

			seq.AppendCallback(() =>
			                   {
				                   // The pivot is read when this step runs, unlike the Typhoid
				                   // Mary and Black Widow handlers, which read it at call time.
				                   var pivot = GetPivotPositionAt(character, prefab["Pivot"]);

				                   // 掌に光の集束
				                   var effect = EffectTool.PlayOnce(prefab["Start"].Prefab, character.BillboardTransform);
				                   effect.transform.position = pivot;

			                   });

			seq.AppendCallback(() =>
			                   {
				                   foreach (Slot tg in msg.Targets)
				                   {
					                   // Debuff and CommonDebuff play in two separate callbacks,
					                   // so every target gets its Debuff before any target gets
					                   // CommonDebuff.
					                   PlayPrefab(tg.Character, prefab["Debuff"]);
				                   }
			                   });

			seq.AppendCallback(() =>
			                   {
				                   foreach (Slot tg in msg.Targets)
				                   {
					                   PlayPrefab(tg.Character, prefab["CommonDebuff"]);
				                   }
			                   });

			// The sequence is passed in so the debuff voice can be scheduled relative to it.
			PlayDebuffVoiceDelayed(seq, msg, msg.Targets, character);
		}

		#endregion

		#region サンドマン

		private void PlayAbilitySandman(SandmanTriggerMessage msg)
		{
			Dictionary<string, TriggerPrefab> prefab = msg.Trigger.Prefabs.ToDictionary(p => p.Name, p => p);
			Character fromCharacter = msg.From.Character;

			Sequence seq = DOTween.Sequence();


			// 見え方の話
			// ∇  ∇  ∇
			// ↓  ↓  ↓
			// ☆  ☆  ☆
			// ★  ★  ★
			// ◎  ◎  ◎

			seq.AppendCallback(() =>
			                   {
				                   //「★」の色が変わる
				                   PlayPrefab(fromCharacter, prefab["Start"]);
			                   });

			// 「◎」

			seq.AppendCallback(() =>
			                   {
				                   // The Slot overload of PlayPrefab places both attack effects on
				                   // each target slot rather than on its character; damage display
				                   // is left to separate timing.
				                   foreach (Slot ts2 in msg.Targets)
				                   {
					                   // ∇
					                   PlayPrefab(ts2, prefab["Attack"]);
					                   // ↓
					                   PlayPrefab(ts2, prefab["AttackSlot"]);
				                   }
			                   });

			// ダメージ表示これは個別のタイミングになるため別適用	
		}

		#endregion

		#region ブラックウィドウ

		/// <summary>
		/// ブラックウィドウの技の処理
		/// </summary>
		private void PlayAbilityBlackWidow(BlackWidowTriggerMessage msg)
		{
			// 早押し系
			//まずこちらが発令した場合にどうなるか考えるところから
			//表示はこう
			//①「Fireピッ」
			//②「☆」に光の集束
			//③「★」に向かって弾丸がでる
			//④「◎」に爆発
			//⑤「DP」の値が変わる

			//「☆」ポジションの算出
			Dictionary<string, TriggerPrefab> prefab = msg.Trigger.Prefabs.ToDictionary(p => p.Name, p => p);
			// Hand position is fixed at call time and used both for the start effect and as the
			// resource flight target.
			Vector3 handPosition = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);

			Sequence seq = DOTween.Sequence();

			// ①「Fireピッ」？


			// ②「☆」に光の集束

			seq.AppendCallback(() =>
			                   {
				                   // The start effect is spawned through the Slot overload, then
				                   // moved to the hand pivot.
				                   var eff = PlayPrefab(msg.From, prefab["Start"]);
				                   eff.transform.position = handPosition;
			                   });

			// ③「★」に向かって弾丸がでる
			// ④「◎」に爆発

			seq.AppendCallback(() =>
			                   {
				                   // The projectile data's Duration sets how long the HUD waits
				                   // between launching the resource and updating the count.
				                   ProjectileBaseData param = msg.ProjectileData;

				                   Sequence seq2 = DOTween.Sequence();

				                   // Seq：□△▲☆◎

				                   seq2.AppendCallbackFix(() =>
				                                          {
					                                          // The resource flies from the HUD's resource icon to
					                                          // a point 0.23 units above the hand.
					                                          hud.FireResourceOnScreen(
						                                          hud.ResourcesIcon.position,
						                                          handPosition.OverrideY(handPosition.y + 0.23f));

					                                          var isBattleLineAttack = msg.IsBattleLineAttack;

					                                          // The resource voice plays only for attacks that are
					                                          // not battle-line attacks.
					                                          if (!isBattleLineAttack)
					                                          {
						                                          hud.PlayResourcesVoice(msg.ShardCount, msg.ChangeShardCount);
					                                          }
				                                          });

				                   seq2.AppendIntervalFix(param.Duration);

				                   // The count is set param.Duration after the launch; for
				                   // Duration 0.5 it updates 0.5s after the icon starts moving.
				                   seq2.AppendCallbackFix(() => { hud.SetResource(msg.ShardCount, msg.ChangeShardCount); }
					                                         );
			                   });
		}

		#endregion

		#region ジェシカジョーンズ

		/// <summary>
		/// マイティーパンチの処理
		/// </summary>
		private void PlayAbilityJessicaJones(JessicaJonesTriggerMessage msg)
		{
			// Plays the gathering effect under the hand, fires the resource from each target slot
			// toward the hand, and plays a voice three times in parallel.
			Dictionary<string, TriggerPrefab> prefab = msg.Trigger.Prefabs.ToDictionary(p => p.Name, p => p);
			Character fromCharacter = msg.From.Character;


			// 待ちの場合
			// 相手の待ち使用によって、発動
			// 促しを見るかの昨日が必要
			bool isAwait = msg.AwaitingUseOfEffects;

			// 自分の使用によって発動
			// 即発動しない可能性があるので、ここで後で実装
			//  → キャンセルをオフにする

			//―「UnderHand」に集束エフェクト
			//　そこから「hold」にゲージが発射される
			//	| （複数ダメージを受けていると順番に挙動）
			//　ゲージ到着時に、ダメージ表記（「damage500」に固定）

			//	↑ここから下が受け

			//―発動が確定した段階で「When Held」からも
			//　（Underhand始まりと同じ）
			//	「UnderHand」に集束エフェクト
			//	そこから「When held」にゲージが発射される
			//	（複数ダメージを受けていると順番に挙動）
			//	ゲージ到着時に、ダメージ表記（「damage500」に固定）
			//
			//	↑攻め


			//　共通処理
			// ――（ここは完全に共通処理で対応します）―――――
			//|Seq：以下
			//	――（ここは完全に共通処理で対応します）―――――

			Sequence seq = DOTween.Sequence();

			//始まりのエフェクト
			//―「UnderHand」に集束エフェクト

			seq.AppendCallback(() =>
			                   {
				                   // The start effect is spawned through the Slot overload and
				                   // moved to the UnderHandPivot position read at step time.
				                   var pivot = GetPivotPositionAt(fromCharacter, prefab["UnderHandPivot"]);
				                   GameObject effect = PlayPrefab(msg.From, prefab["Start"]);
				                   effect.transform.position = pivot;
			                   });


			// ゲージが発射される

			seq.AppendCallback(() =>
			                   {
				                   Vector3 handPosition = GetPivotPositionAt(fromCharacter, prefab["Pivot"]);


				                   // One HUD resource flight per target, each running from the
				                   // slot's position to the hand.
				                   foreach (Slot slot in msg.Targets)
				                   {
					                   hud.FireResourceOnScreen(slot.transform.position, handPosition);
				                   }
			                   });


			// A separate sequence started at the same moment as seq, not chained to it, so the
			// voices play at 0s, 0.2s and 0.4s regardless of the effect steps.
			DOTween.Sequence()
			       .AppendCallback(delegate()
			                       {
				                       PlayVoiceFromCharacter();
			                       })
			       .AppendInterval(0.2f)
			       .AppendCallback(delegate()
			                       {
				                       PlayVoiceFromCharacter();
			                       })
			       .AppendInterval(0.2f)
			       .AppendCallback(delegate()
			                       {
				                       PlayVoiceFromCharacter();
			                       });
		}

		/// <summary>
		/// 促しの処理
		/// ※待ち用
		/// </summary>
		private void PlayAbilityJessicaJonesPrompting(JessicaJonesTriggerMessage msg)
		{
			// Shares the start step with PlayAbilityJessicaJones, but gathers resource toward the
			// hand and then sets the count after the projectile duration.
			Dictionary<string, TriggerPrefab> prefab = msg.Trigger.Prefabs.ToDictionary(p => p.Name, p => p);
			Character fromCharacter = msg.From.Character;


			Sequence seq = DOTween.Sequence();

			seq.AppendCallback(() =>
			                   {
				                   Vector3 pivot = GetPivotPositionAt(fromCharacter, prefab["UnderHandPivot"]);
				                   GameObject effect = PlayPrefab(msg.From, prefab["Start"]);
				                   effect.transform.position = pivot;
			                   });


			// ゲージが発射される

			seq.AppendCallback(() =>
			                   {
				                   Vector3 handPosition = GetPivotPositionAt(fromCharacter, prefab["Pivot"]);
				                   ProjectileBaseData param = msg.ProjectileData;


				                   Sequence seq2 = DOTween.Sequence();

				                   seq2.AppendCallbackFix(
				                                          () =>
				                                          {
					                                          // Gathers at the hand position with the shard counts
					                                          // and battle-line flag from the message.
					                                          hud.GatherResource(
						                                          handPosition,
						                                          msg.ShardCount,
						                                          msg.ChangeShardCount,
						                                          msg.IsBattleLineAttack);
				                                          });

				                   // The count update below waits param.Duration after the gather
				                   // starts, matching the Black Widow handler.
				                   seq2.AppendIntervalFix(param.Duration);


				                   seq2.AppendCallbackFix(() => { hud.SetResource(msg.ShardCount, msg.ChangeShardCount); }
					                                         );
			                   });
		}

		#endregion

		#region サノス

		/// <summary>
		/// Plays the start and slot effects on the source, then hits targets in shuffled order,
		/// with each target's damage shown one second after its hit effect.
		/// </summary>
		private void PlayAbilityThanos(ThanosTriggerMessage msg)
		{
			Dictionary<string, TriggerPrefab> prefab = msg.Trigger.Prefabs.ToDictionary(p => p.Name, p => p);
			Dictionary<string, float> timing = msg.Trigger.Timings.ToDictionary(p => p.Name, p => p.Duration);

			DOTween.Sequence()
			       .AppendCallback(() =>
			                       {
				                       // ポートレイト手前に五角形エフェクト
				                       PlayPrefab(msg.From.Character, prefab["Start"]);
			                       })
			       .AppendCallback(() =>
			                       {
				                       // 五角形の後ろに、五角形のスロットエフェクト
				                       GameObject thanosSlotEffect = PlayPrefab(msg.From, prefab["Slot"]);
				                       // The slot effect gets scale one under the slot and is
				                       // moved under Root with its world position kept.
				                       thanosSlotEffect.transform.localScale = Vector3.one;
				                       thanosSlotEffect.transform.SetParent(Root);
			                       })
			       .AppendCallback(() =>
			                       {
				                       Sequence hitSeq = DOTween.Sequence();
				                       // The list is shuffled before it is walked, so the hits
				                       // follow msg.Targets' order after ListEx.Shuffle.
				                       ListEx.Shuffle(msg.Targets);

				                       foreach (Character character in
					                                GetCharacterFromTargetSlots(msg.Targets))
				                       {
					                       // Per-iteration copy captured by both the hit callback
					                       // and the delayed damage callback.
					                       var characterForAnimation = character;
					                       hitSeq.AppendCallbackFix(() =>
					                                                {
						                                                // 敵スロットエフェクト
						                                                PlayPrefab(characterForAnimation, prefab["Hit"]);
						                                                // The damage delay is fixed at 1.0s from each hit,
						                                                // independent of EachEffectDelay; with
						                                                // EachEffectDelay 0.3, damage shows at 1.0s, 1.3s,
						                                                // 1.6s and so on.
						                                                DelayedCall(1.0f, () =>
						                                                                  {
						                                                                  Character ch= characterForAnimation;
						                                                                  PlayDamaged(ch, msg.Trigger.HitData);});
					                                                });
					                       hitSeq.AppendIntervalFix(timing["EachEffectDelay"]);
				                       }
			                       }
				                  );
		}

		#endregion

		#region ドクターオクトパス

		/// <summary>
		/// Not cancellable: a start effect, then in shuffled order one attack effect per target
		/// slot, rotated to face it, with hit and damage after HitDelay.
		/// </summary>
		private void PlayAbilityDoctor(DoctorOctopusTriggerMessage msg)
		{
			_abilityManager.IsCancellable = false;
			
			Dictionary<string, float> timing = msg.Trigger.Timings.ToDictionary(p => p.Name, p => p.Duration);
			Character fromCharacter = msg.From.Character;

			DOTween.Sequence()
			       .AppendCallback(() =>
			                       {
				                       // 自分の遅延。この子供が敵スロットの数だけバラバラと分かれて飛んでいく
				                       EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_DoctorOctopus_Start", fromCharacter.BillboardTransform);
			                       })
			       .AppendCallback(() =>
			                       {
				                       // 角度計算に必要となる
				                       Vector3 axis = Vector3.forward;
				                       // The source slot position is read once when this step runs
				                       // and shared by every target's angle calculation.
				                       Vector3 fromPos = msg.From.transform.position;
				                       msg.Targets.Shuffle(); // これがないと、同時に見える謎の挙動をする

				                       // ターゲットにそれぞれ移動させる
				                       var moveSeq = DOTween.Sequence();
				                       foreach (Slot targetSlot in msg.Targets)
				                       {
					                       moveSeq.AppendCallbackFix(() =>
					                                                 {
						                                                 // 角度計算のために必要となる
						                                                 Vector3 to = targetSlot.transform.position;
						                                                 // Direction from the source slot to the target slot,
						                                                 // normalized for the angle calculation below.
						                                                 Vector3 aim = to - fromPos;
						                                                 Vector3 dist = aim.normalized;
						                                                 
						                                                 // ローテーションの計算
						                                                 float deg = Mathf.Acos(Vector3.Dot(axis, dist)) *
						                                                             Mathf.Rad2Deg;
						                                                 Vector3 cross = Vector3.Cross(axis, dist);
						                                                 // The y component of the cross product picks the
						                                                 // side. With forward (0,0,1), a direction (1,0,0)
						                                                 // gives 90° and cross (0,1,0), so y is 1 and deg
						                                                 // becomes 270; (-1,0,0) gives cross (0,-1,0) and
						                                                 // stays 90.
						                                                 float d = cross.normalized.y;
						                                                 // A direction parallel to forward has a zero cross
						                                                 // product, so y is 0 and takes the first branch:
						                                                 // straight ahead gives 360 and straight behind gives
						                                                 // 180.
						                                                 deg = d >= 0 ? 360 - deg : deg;
						                                                 
						                                                 // 中身のプレハブを挿入する
						                                                 GameObject effect = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Duel_DoctorOctopus_Attack",
						                                                                                            msg.From.transform);
						                                                 effect.transform.localScale =
							                                                 Vector3.one;
						                                                 effect.transform.SetParent(Root);
						                                                 // The rotation is set in Root's local space: 90 on X
						                                                 // and the computed angle on Z.
						                                                 effect.transform.localEulerAngles =
							                                                 new Vector3(90, 0, deg);
						                                                 
						                                                 SoundModule.PlayTagSound(effect);
						                                                 
						                                                 // 相手に当たった後に表示される表示------------
						                                                 DelayedCall(timing["HitDelay"], () =>
						                                                 {
							                                                 // The slot is read again after HitDelay; if it has
							                                                 // no character by then, the despawn, damage and hit
							                                                 // effect are all skipped.
							                                                 Character ch = targetSlot.Character;
							                                                 if (ch == null)
							                                                 {
								                                                 return;
							                                                 }
							                                                 
							                                                 EffectPrefabPool.Despawn(effect.gameObject);
							                                                 PlayDamaged(ch, msg.Trigger.HitData);
							                                                 EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_DoctorOctopus_Hit", ch.BillboardTransform);
						                                                 });
					                                                 });
						                                 
					                       // ちょっと遅延させる
					                       moveSeq.AppendIntervalFix(timing["EachHitDelay"]);
				                       }
			                       });
		}
		
		#endregion

		#region ヴェノム 周囲のクリスタルが降る

		/// <summary>
		/// Plays the start effect on the source slot, a hit on each target (or on its slot when
		/// empty), sends pieces between each target and the source, then after 0.5s updates DP and
		/// blinks the source.
		/// </summary>
		private void PlayAbilityVenomEdwardBrock(VenomEdwardBrockTriggerMessage msg)
		{
			Dictionary<string, TriggerPrefab> prefab = msg.Trigger.Prefabs.ToDictionary(p => p.Name, p => p);
			Character fromCharacter = msg.From.Character;


			//周囲のクリスタルが降り、エリアが物理的に瑕疵になったようなアクションを起こす
			//「DP：+1」と復唱される
			//・「発動条件」の欄はあくまでAI用の使用であるため
			//・①の指定が無いように見受ける
			//①再生箇所
			Sequence seq = DOTween.Sequence();
			
			//---
			// シュッ↓　と
			//Start
			//自身にエフェクトを生成
			seq.AppendCallback(delegate ()
			{
				PlayPrefab(msg.From, prefab["Start"]);
			});
			//--
			// グワッシャン！！
			//エフェクトは来ているキャラクターの下にのみ生成するとして
			//生成の仕方は
			seq.AppendCallback(delegate ()
			{
				foreach (Slot targetSlot in msg.Targets)
				{
					// Falls back to the slot's own transform when the slot has no character; the
					// "Hit" effect is optional and skipped when no such prefab exists.
					Transform target = targetSlot.transform;
					if (targetSlot.Character != null)
					{
						//さらにいるならキャラ下にも
						Character targetChara = targetSlot.Character;
						target = targetChara.BillboardTransform;

					}
					if (prefab.ContainsKey("Hit"))
					{
						EffectTool.PlayOnce( prefab["Hit"].Prefab,target);
					}
				}
			});
			seq.AppendCallback(delegate ()
			{
				foreach (Slot targetSlot in msg.Targets)
				{
					Transform target = targetSlot.transform;
					if (targetSlot.Character != null)
					{
						//さらにいるならキャラ下にも
						Character targetChara = targetSlot.Character;
						// For occupied slots the piece uses the character center and the character
						// blinks navy; for empty slots it uses the slot position.
						target = targetChara.CharacterCenterTransform;
						EffectFactory.NavyBlink(targetChara);

					}

					// The "Piece" prefab is required here; unlike "Hit", a missing entry throws.
					var proj = ProjectileFactory.CreateProjectile(ProjectileType.EnergyPiece, prefab["Piece"].Prefab);
					proj.Fire(target.position, fromCharacter.CharacterCenterTransform.position);
					
				}
			});
			
			// Fixed 0.5s wait between the pieces and the DP update, not taken from the trigger's
			// timings.
			seq.AppendInterval(0.5f);
			// Key望んだ方に対してDP加算
			seq.AppendCallback(SetDpAfterVenom);
			// The source blinks navy only after SetDpAfterVenom has run.
			seq.AppendCallback(delegate ()
			{
				EffectFactory.NavyBlink(fromCharacter);
			});

		}

		#endregion

		#region ドーマムゥ四角錐と六角錐の生成のみ

		/// <summary>
		/// Plays a start effect on the source slot, then a back effect and a front effect on each
		/// target slot in two passes.
		/// </summary>
		private void PlayAbilityDormammu(DormammuTriggerMessage msg)
		{
			Dictionary<string, TriggerPrefab> prefabs = msg.Trigger.Prefabs.ToDictionary(p => p.Name, p => p);

			Sequence seq = DOTween.Sequence();

			seq.AppendCallback(() =>
			                   {
				                   PlayPrefab(msg.From, prefabs["Start"]);
			                   });


			// ポートレイト背面にエフェクト
			seq.AppendCallback(() =>
			                   {
				                   foreach (Slot targetSlot in msg.Targets)
				                   {
					                   // ポートレイトのバックエフェクト
					                   GameObject start = PlayPrefab(targetSlot, prefabs["SlotStart"]);
					                   // Sibling index 1 places the back effect second among the
					                   // slot's children, so UI children after it draw over it.
					                   start.transform.SetSiblingIndex(1);
				                   }
			                   });
			
			// ポートレイト手前にエフェクト
			seq.AppendCallback(() =>
			                   {
				                   foreach (Slot targetSlot in msg.Targets)
				                   {
					                   // The front effect is added after all back effects and is
					                   // not reordered, so it draws above them.
					                   PlayPrefab(targetSlot, prefabs["SlotFront"]);
				                   }
			                   });
		}

		#endregion

		#region パニッシャー

		/// <summary>
		/// Fires a pooled bullet from the source to each target in turn; each bullet shows its hit
		/// effect and damage when its move tween finishes.
		/// </summary>
		private void PlayAbilityPunisher(PunisherTriggerMessage msg)
		{
			Dictionary<string, float> timing = msg.Trigger.Timings.ToDictionary(p => p.Name, p => p.Duration);
			// Easing curves come from the trigger by name, like the prefabs and timings.
			Dictionary<string, Ease> easing = msg.Trigger.Easings.ToDictionary(p => p.Name, p => p.Ease);
			Character fromCharacter = msg.From.Character;

			DOTween.Sequence()
			       .AppendCallback(() =>
			                       {
				                       Sequence effectSeq = DOTween.Sequence();

				                       foreach (Slot targetSlot in msg.Targets)
				                       {
					                       // Per-iteration copy so the queued callback reads its
					                       // own slot.
					                       var targetSlotForAnimation = targetSlot;

					                       effectSeq.AppendCallbackFix(() =>
					                                                   {

						                                                   Transform from = msg.From.Character.CharacterCenterTransform;
						                                                   Transform to = targetSlotForAnimation.Character.CharacterCenterTransform;
						                                                   Character toCharacter = targetSlotForAnimation.Character;

						                                                   // 自身の色が光り、弾丸を発射
						                                                   EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Punisher_MuzzleFlash",
						                                                                       fromCharacter.BillboardTransform);

						                                                   //弾丸を撃っているところ
						                                                   //相手に向かって飛んでいくやつ
						                                                   GameObject eff = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Duel_Punisher_bullet");
						                                                   // The bullet starts at the source center and is
						                                                   // turned to face the target before moving.
						                                                   eff.transform.position = from.position;
						                                                   eff.transform.LookAt(to);
						                                                   SoundModule.PlayTagSound(eff);
						                                                   // DOMove takes the target position when the tween is
						                                                   // created, so the bullet flies to where the target
						                                                   // was at launch, over BulletDuration.
						                                                   Tweener tweener = eff.transform.DOMove(
							                                                   to.position,
							                                                   timing["BulletDuration"]);
						                                                   tweener.SetEase(easing["BulletEasing"]);
						                                                   tweener.OnComplete(() =>
						                                                                      {
							                                                                      // On arrival the bullet returns to the pool, then
							                                                                      // the hit effect and damage play on that target.
							                                                                      EffectPrefabPool.Despawn(eff);
							                                                                      EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Punisher_Hit",
							                                                                                          toCharacter.BillboardTransform);

							                                                                      // 立ち絵の方にエフェクトを生成
							                                                                      // ダメージ表記
							                                                                      PlayDamaged(toCharacter, msg.Trigger.HitData);
						                                                                      });

					                                                   });
					                       // Unlike the other timings, EachTargetDelay is read
					                       // through GetOrDefault rather than the indexer.
					                       effectSeq.AppendIntervalFix(Melvezo.DictionaryExtMethod.GetOrDefault(timing, "EachTargetDelay"));
				                       }
			                       });
		}

		#endregion

		#region キックアウトアビリティ

		/// <summary>
		/// Shows damage and a simple hit on each target character, then plays the slot-break
		/// director and the slot-break effect on every target slot.
		/// </summary>
		private void PlayAbilityKickedOut(KickedOutTriggeMessage msg)
		{
			Dictionary<string, TriggerPrefab> prefab = msg.Trigger.Prefabs.ToDictionary(p => p.Name, p => p);

			Sequence seq = DOTween.Sequence();

			// ダメージエフェクトを出す
			seq.AppendCallback(() =>
			                   {
				                   foreach (Character ch in GetCharacterFromTargetSlots(msg.Targets))
				                   {
					                   // This PlayDamaged overload also takes the "Hit" prefab;
					                   // SimpleHit adds a second hit at the character center.
					                   PlayDamaged(ch, msg.Trigger.HitData, prefab["Hit"]);
					                   EffectFactory.SimpleHit(ch.CharacterCenterTransform);
				                   }
			                   });

			// スロットのブレイクを再生
			seq.AppendCallback(() =>
			                   {
				                   foreach (Slot targetSlot in msg.Targets)
				                   {
					                   var director =
						                   DirectorTool.PlayOnce(prefab["SlotBreakStart"].Prefab, targetSlot.transform);
					                   // Moved to first sibling so it sits behind the slot's other
					                   // UI children.
					                   director.transform.SetAsFirstSibling();
				                   }
			                   });

			seq.AppendCallback(() =>
			                   {
				                   foreach (Slot targetSlot in msg.Targets)
				                   {
					                   GameObject effect =
						                   EffectTool.PlayOnce(prefab["SlotBreak"].Prefab, targetSlot.transform);
					                   // Added after the director and also moved to first sibling,
					                   // so it ends up behind the director.
					                   effect.transform.SetAsFirstSibling();
				                   }
			                   });
		}

		#endregion

		#region レイドアンドキャプチャーの再生

		/// <summary>
		/// For each target slot that has no character, plays the hit effect under Root at the
		/// slot's position and rotation and destroys the slot's resources; occupied slots get
		/// nothing.
		/// </summary>
		private void PlayRaidandCapture(RaidandCaptureTriggerMessage msg)
		{
			Dictionary<string, TriggerPrefab> prefab = msg.Trigger.Prefabs.ToDictionary(p => p.Name, p => p);

			DOTween.Sequence()
			       .AppendCallback(() =>
			                       {
				                       foreach (Slot targetSlot in msg.Targets)
				                       {
					                       // スロットが空だったら
					                       if (targetSlot.Character == null)
					                       {
						                       // スロットが暴発する
						                       EffectTool.PlayOnce(prefab["HitEffect"].Prefab,
						                                           Root,
						                                           targetSlot.transform.position,
						                                           targetSlot.transform.rotation);
						                       // The message's IsSpikeBroken flag is passed through
						                       // to DestroyResources.
						                       targetSlot.DestroyResources(msg.IsSpikeBroken);
					                       }
				                       }
			                       });
		}

		#endregion

	}
}
