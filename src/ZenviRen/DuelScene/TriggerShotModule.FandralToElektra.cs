/*
 * Turns trigger messages into staged presentation on the duel board: sprite swaps, tweens,
 * particle prefabs, damage reactions and resource transfers. Each handler reads its delays,
 * easings and prefabs from the message's Trigger by string key. Most schedule work with
 * DelayedCall, and every delay is measured from when the handler runs, so stages overlap freely
 * rather than chaining. The longer chains are built as a DOTween Sequence or as a running delay
 * total instead. Two pairs of handlers depend on each other: the Cloak position message, and the
 * Elektra pre and post messages, which share a named overlay object.
 */
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
	partial class TriggerShotModule : TriggerShotModuleBase
	{
		#region 마블
		/// <summary>
		/// After EffectStartTime, each target slot gets the frenzy effect on its billboard and the
		/// slot prefab, and its figure shakes. ShakeVibrato is rounded because the timing table
		/// holds floats and DOShakePosition takes an int vibrato.
		/// </summary>
		[Handler]void OnHandle(FandralTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;
			var prefab = msg.Trigger.TriggerPrefab;

			DelayedCall(timing["EffectStartTime"], () =>
			{
				foreach (Slot slot in msg.Targets)
				{
					var ch = slot.Character;
					EffectFactory.Frenzy(ch.BillboardTransform, ch.Card.Name);
					EffectTool.PlayOnce(prefab["Slot"].Prefab, slot.transform);
					ch.FigureTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], Mathf.RoundToInt(timing["ShakeVibrato"]));
				}
			});
		}

		/// <summary>
		/// Three independent delays, each counted from this call: the start prefab at the pivot,
		/// the attack prefabs on every target leader, then the hit prefab and damage reaction on
		/// the same leaders.
		/// </summary>
		[Handler]void OnHadle(HelaTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;
			var prefab = msg.Trigger.TriggerPrefab;

			DelayedCall(timing["EffectStartTime"], () =>
			{
				Vector3 pivot = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
				// The prefab is spawned first and then moved onto the pivot computed just above
				// it.
				GameObject start = PlayPrefab(msg.From, prefab["Start"]);
				start.transform.position = pivot;
			});

			DelayedCall(timing["AttackStartTime"], () =>
			{
				foreach (Leader target in msg.LeaderTargets)
				{
					EffectTool.PlayOnce(prefab["Attack"].Prefab, target.FigureTransform);
				}
			});

			DelayedCall(timing["LeaderHitStartTime"], () =>
			{
				foreach (Leader target in msg.LeaderTargets)
				{
					EffectTool.PlayOnce(prefab["Hit"].Prefab, target.FigureTransform);
					target.PlayDamaged(string.Empty);
				}
			});
		}
		#endregion

		#region 마블2
		/// <summary>
		/// Fire field and wall spawn on the origin slot, then each target is hit after a delay that
		/// grows with its row distance from the origin.
		/// </summary>
		[Handler]void OnHandle(GhostRiderTriggerMessage msg)
		{
			var prefab = msg.Trigger.TriggerPrefab;
			var hitData = msg.Trigger.HitData;
			var timing = msg.Trigger.TriggerTiming;

			DelayedCall(timing["EffectStartTime"], () =>
			{
				GameObject firefield = EffectTool.PlayOnce(prefab["Firefield"].Prefab, msg.OriginSlot.transform);
				GameObject firewall = EffectTool.PlayOnce(prefab["Firewall"].Prefab, msg.OriginSlot.transform);

				// With Reverse set, both effects are turned 180 degrees about z so they face the
				// other way.
				if (msg.Reverse)
				{
					firefield.transform.localEulerAngles = firefield.transform.localEulerAngles.OverrideZ(180f);
					firewall.transform.localEulerAngles = firewall.transform.localEulerAngles.OverrideZ(180f);
				}

				// 벽이 대미지입은 캐릭터평면에 붙지 않도록 월드공간으로 보냄.
				firewall.transform.localScale = Vector3.one;
				firewall.transform.SetParent(Root);
			});

			DelayedCall(timing["HitStartTime"], () =>
			{
				foreach (Slot slot in msg.Targets)
				{
					// For example, origin row 1, target row 3 and HitGap 0.1 give a rowDiff of 2,
					// so the hit lands 0.2 s after HitStartTime; targets in the origin row are hit
					// at once.
					int rowDiff = Mathf.Abs(slot.Row - msg.OriginSlot.Row);
					float delayTime = timing["HitGap"] * rowDiff;
					// Copies the loop variable so each nested delayed callback keeps its own slot.
					Slot slot2 = slot;
					DelayedCall(delayTime, () =>
					{
						PlayDamaged(slot2.Character, hitData, prefab["Hit"]);
					});
				}
			});
		}
		#endregion

		#region 마블3
		/// <summary>
		/// Grows the attacker's figure image, lifts and drops the character, damages all targets on
		/// landing, then shrinks back and restores the original sprite. Apart from the first
		/// effect, every step sits in one Sequence, so its durations add up in order.
		/// </summary>
		[Handler]void OnHandle(AntManTriggerMessage msg)
		{
			var prefab = msg.Trigger.TriggerPrefab;
			var timing = msg.Trigger.TriggerTiming;
			var easing = msg.Trigger.TriggerEasing;

			Character fromCharacter = msg.From.Character;
			string charaName = fromCharacter.Card.Name;
			CharacterHitData hitData = msg.Trigger.HitData;

			float duration = hitData.Duration;
			float strength = hitData.ShakeStrength;
			int vibrato = hitData.ShakeVibrato;

			Transform image = fromCharacter.FigureImageTransform;
			var anchorMove = image.GetComponent<RectTransform>();
			// The scale is captured before any tween runs, so the shrink at the end returns to the
			// true starting size.
			Vector3 originScale = image.localScale;
			// Both loop effects start as null and are set only when their callbacks run; the
			// despawn steps check for null.
			GameObject scaleUp = null;
			GameObject scaleDown = null;

			#region 사이즈 업 연출
			// This effect runs on its own delay, outside the Sequence, so SizeUpEffectStartTime is
			// not tied to EffectStartTime.
			DelayedCall(timing["SizeUpEffectStartTime"], () =>
			{
				scaleUp = EffectTool.PlayLoop(prefab["ScaleUp"].Prefab, fromCharacter.FigureTransform);
				Presentation.MainTextureTargetContainer.Apply(scaleUp, fromCharacter, "billboard");
			});

			Sequence sizeUpSeq = DOTween.Sequence();
			sizeUpSeq.AppendIntervalFix(timing["EffectStartTime"]);
			sizeUpSeq.AppendCallbackFix(() =>
			{
				Image myImage = image.GetComponent<Image>();
				Sprite sprite = BundleResources.Load<Sprite>("Images/Battlefield/LeaderAlpha");
				myImage.sprite = AssetBundleManager.LoadCardAsset<Sprite>(charaName, "character");
				myImage.material.SetTexture("_MaskTex", sprite.texture);
			});
			sizeUpSeq.Append(image.DOScale(Vector3.one * timing["ScaleSize"], timing["ScaleDuration"]).SetEase(easing["ScaleUpEasing"]));
			// Joined to the scale tween so the image rises by 0.64 while it grows, and both use
			// the same duration and easing.
			sizeUpSeq.Join(anchorMove.DOAnchoredMove(new Vector3(0, 0.64f, 0), timing["ScaleDuration"]).SetEase(easing["ScaleUpEasing"]));
			sizeUpSeq.AppendIntervalFix(timing["ScaleHoldTime"]);
			sizeUpSeq.AppendCallbackFix(() =>
			{
				if (scaleUp != null)
				{
					EffectPrefabPool.Despawn(scaleUp);
				}
			});
			#endregion

			#region 업 다운 연출
			var upTween = fromCharacter.transform.DOMove(Vector3.up * timing["UpDistance"], timing["UpDuration"]);
			// SetRelative makes the move an offset of UpDistance from wherever the character is,
			// and the down tween below cancels it with the same distance.
			upTween.SetRelative();
			upTween.SetEase(easing["UpEasing"]);
			sizeUpSeq.Append(upTween);
			sizeUpSeq.AppendIntervalFix(timing["UpHoldTime"]);

			var downTween = fromCharacter.transform.DOMove(Vector3.down * timing["UpDistance"], timing["DownDuration"]);
			downTween.SetRelative();
			downTween.SetEase(easing["DownEasing"]);
			sizeUpSeq.Append(downTween);
			#endregion

			#region 업다운 끝난 후 연출
			// Runs once the drop finishes: the attacker and every target shake with the hit data's
			// values, the attack prefab plays on the attacker, and each target gets damage and the
			// hit prefab.
			sizeUpSeq.AppendCallbackFix(() =>
			{
				msg.From.transform.DOShakePosition(duration, strength, vibrato);
				PlayPrefab(msg.From, prefab["Attack"]);

				foreach (Slot slot in msg.Targets)
				{
					slot.transform.DOShakePosition(duration, strength, vibrato);
					PlayDamaged(slot.Character, hitData);
					PlayPrefab(slot, prefab["Hit"]);
				}
			});
			#endregion

			#region 사이즈 다운 연출
			sizeUpSeq.AppendIntervalFix(timing["DownHoldTime"]);
			sizeUpSeq.AppendCallbackFix(() =>
			{
				scaleDown = EffectTool.PlayLoop(prefab["ScaleDown"].Prefab, fromCharacter.FigureTransform);
				Presentation.MainTextureTargetContainer.Apply(scaleDown, fromCharacter, "billboard");
			});
			sizeUpSeq.Append(image.DOScale(originScale, timing["ReturnScaleDuration"]).SetEase(easing["ScaleDownEasing"]));
			// The anchored position goes back to zero, not to a stored start value.
			sizeUpSeq.Join(anchorMove.DOAnchoredMove(Vector3.zero, timing["ReturnScaleDuration"]).SetEase(easing["ScaleDownEasing"]));
			sizeUpSeq.AppendCallbackFix(() =>
			{
				Image myImage = image.GetComponent<Image>();
				myImage.sprite = AssetBundleManager.LoadCardAsset<Sprite>(charaName, "billboard");
				myImage.material.SetTexture("_MaskTex", null);
			});
			sizeUpSeq.AppendIntervalFix(timing["ScaleDownDestroyDelay"]);
			sizeUpSeq.AppendCallbackFix(() =>
			{
				if (scaleDown != null)
				{
					EffectPrefabPool.Despawn(scaleDown);
				}
			});
			#endregion
		}
		#endregion

		#region 마블4
		/// <summary>
		/// Only the first target is used, so an empty Targets list fails here. The attacker's
		/// figure flies in, shrinks and strikes, then returns to its stored position and scale.
		/// </summary>
		[Handler]void OnHandle(WaspTriggerMessage msg)
		{
			var prefab = msg.Trigger.TriggerPrefab;
			var timing = msg.Trigger.TriggerTiming;
			var easing = msg.Trigger.TriggerEasing;
			Slot target = msg.Targets[0];
			Character character = msg.From.Character;
			Vector3 originalPosition = character.FigureTransform.position;
			Vector3 originalScale = character.FigureImageTransform.localScale;

			DelayedCall(timing["EffectStartTime"], () =>
			{
				PlayPrefab(msg.From, prefab["Size"]);
				PlayPrefab(target, prefab["Size"]);
			});

			// wholeDelay sums the stage durations, so each stage starts when the previous one
			// ends. For example, MoveStartTime 1, InDuration 0.3, InHoldDuration 0.5, OutDuration
			// 0.2 and ScaleUpDuration 0.4 give stages at 1, 1.3, 1.8 and 2.4 s.
			float wholeDelay = timing["MoveStartTime"];
			DelayedCall(wholeDelay, () =>
			{
				Vector3 movePosition = target.Character.transform.position;
				// The approach target is offset from the target character: up 0.4 and back 0.35
				// along z.
				movePosition.Set(movePosition.x, movePosition.y + 0.4f, movePosition.z - 0.35f);
				character.FigureTransform.DOMove(movePosition, timing["InDuration"]).SetEase(easing["InEasing"]);
				character.FigureImageTransform.DOScale(Vector3.one * 0.7f, timing["InDuration"]);
				PlayPrefab(msg.From, prefab["Particle"]);
				PlayPrefab(target, prefab["Particle"]);
			});

			wholeDelay += timing["InDuration"];
			DelayedCall(wholeDelay, () =>
			{
				Vector3 movePosition = target.Character.transform.position;
				movePosition.Set(movePosition.x, movePosition.y + 0.3f, movePosition.z - 0.35f);
				character.FigureTransform.DOMove(movePosition, timing["InHoldDuration"]).SetEase(easing["InHoldEasing"]);
				// Scales to 0.45 over half of InHoldDuration while the move uses the full
				// duration.
				character.FigureImageTransform.DOScale(Vector3.one * 0.45f, timing["InHoldDuration"] * 1f / 2);
				PlayDamaged(target.Character, msg.Trigger.HitData);
				PlayPrefab(target, prefab["Hit"], effectRootShake: true);
				PlayPrefab(msg.From, prefab["Particle"]);
				PlayPrefab(target, prefab["Particle"]);
			});

			wholeDelay += timing["InHoldDuration"];
			DelayedCall(wholeDelay, () =>
			{
				// Returns to the position and scale captured when the handler ran.
				character.FigureTransform.DOMove(originalPosition, timing["OutDuration"]).SetEase(easing["OutEasing"]);
				character.FigureImageTransform.DOScale(originalScale, timing["OutDuration"]);
			});

			wholeDelay += timing["OutDuration"] + timing["ScaleUpDuration"];
			DelayedCall(wholeDelay, () =>
			{
				PlayPrefab(msg.From, prefab["Size"]);
				PlayPrefab(target, prefab["Size"]);
			});
		}
		#endregion

		#region 인비저블 우먼
		/// <summary>
		/// The attacker fades out through a sliding material, reappears at the first target, and
		/// both figures then rise together.
		/// </summary>
		[Handler]void OnHandle(ShroudTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;
			var prefab = msg.Trigger.TriggerPrefab;
			Character character = msg.From.Character;
			var easing = msg.Trigger.TriggerEasing;

			Image myImage = character.FigureImageTransform.GetComponent<Image>();
			Slot target = msg.Targets[0];
			Material material = BundleResources.Load<Material>("Materials/Ch_slot_Invert");

			// Drives the material's _Slide value from 1.1 to -0.1 to hide, or from -0.1 to 1.1 to
			// show, running slightly past both ends of the 0 to 1 range.
			var createMaterialControlTween = new Func<bool, Image, float, Tween>((isAppear, image, duration) => {
				float from = (isAppear) ? -0.1f : 1.1f;
				float to = (isAppear) ? 1.1f : -0.1f;
				Tween tween = DOTweenEx.ToFloat(from, to, duration, t =>
				{
					image.material.SetFloat("_Slide", t);
				});
				return tween;
			});

			// Resets the spawned effect's scale and reparents it to Root, so it no longer follows
			// the character it spawned on.
			var setToRootPosition = new Action<GameObject>((obj) =>
			{
				obj.transform.localScale = Vector3.one;
				obj.transform.SetParent(Root);
			});

			DelayedCall(timing["EffectStartTime"], () =>
			{
				Vector3 left = GetPivotPositionAt(character, prefab["LeftPivot"]);
				Vector3 right = GetPivotPositionAt(character, prefab["RightPivot"]);
				// The same Start prefab is spawned twice and then placed at the left and right
				// pivots with separate sizes.
				GameObject start1 = PlayPrefab(character, prefab["Start"]);
				start1.transform.position = left;
				start1.transform.localScale = Vector3.one * timing["LeftSize"];
				GameObject start2 = PlayPrefab(character, prefab["Start"]);
				start2.transform.position = right;
				start2.transform.localScale = Vector3.one * timing["RightSize"];
			});

			DelayedCall(timing["FirstDisappearStartTime"], () =>
			{
				setToRootPosition(PlayPrefab(character, prefab["Particle"]));

				// A new Material instance is made so changing _Slide affects only this image and
				// not the shared asset.
				myImage.material = new Material(material);
				createMaterialControlTween(false, myImage, timing["FirstDisappearDuration"]);
			});

			DelayedCall(timing["AppearBehindStartTime"], () =>
			{
				// 상대방 캐릭터 앞으로 이동.
				character.transform.position
					= GetCharacterFromTargetSlots(msg.Targets)[0].transform.position
					- new Vector3(0, 0, -0.2f);

				createMaterialControlTween(true, myImage, timing["AppearBehindDuration"]);

				PlayPrefab(target, prefab["OpponentStart"]);
			});

			DelayedCall(timing["UpStartTime"], () =>
			{
				// OverrideY sets an absolute height of UpDistance, not an offset, and both
				// characters move to the same point.
				Vector3 pos = target.Character.transform.position.OverrideY(timing["UpDistance"]);

				target.Character.transform.DOMove(pos, timing["UpDuration"])
					.SetEase(easing["UpEasing"]);
				character.transform.DOMove(pos, timing["UpDuration"])
					.SetEase(easing["UpEasing"]);

				PlayPrefab(msg.From, prefab["Bottom"]);
			});
		}
		#endregion

		#region 샥스
		/// <summary>
		/// Same slide-material fade as the handler above, but the attacker moves to the target only
		/// after it is fully hidden, and the target fades out with it at the end.
		/// </summary>
		[Handler]void OnHandle(CloakTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;
			var prefab = msg.Trigger.TriggerPrefab;
			Character character = msg.From.Character;
			Image myImage = character.FigureImageTransform.GetComponent<Image>();
			Slot target = msg.Targets[0];
			Material material = BundleResources.Load<Material>("Materials/Ch_slot_Invert");

			var createMaterialControlTween = new Func<bool, Image, float, Tween>((isAppear, image, duration) => {
				float from = (isAppear) ? -0.1f : 1.1f;
				float to = (isAppear) ? 1.1f : -0.1f;
				Tween tween = DOTweenEx.ToFloat(from, to, duration, t =>
				{
					image.material.SetFloat("_Slide", t);
				});
				return tween;
			});

			var setToRootPosition = new Action<GameObject>((obj) =>
			{
				obj.transform.localScale = Vector3.one;
				obj.transform.SetParent(Root);
			});

			DelayedCall(timing["EffectStartTime"], () =>
			{
				setToRootPosition(PlayPrefab(msg.From, prefab["Start"]));
			});

			DelayedCall(timing["FirstDisappearStartTime"], () =>
			{
				setToRootPosition(PlayPrefab(msg.From, prefab["Particle"]));
				myImage.material = new Material(material);
				Tween t = createMaterialControlTween(false, myImage, timing["FirstDisappearDuration"]);
				// The move is placed in onComplete so it happens after the fade ends, while the
				// figure is hidden.
				t.onComplete = () =>
				{
					character.transform.position = target.Character.transform.position - new Vector3(0, 0, -0.1f);
				};
			});

			DelayedCall(timing["AppearBehindStartTime"], () =>
			{
				createMaterialControlTween(true, myImage, timing["AppearBehindDuration"]);

				PlayPrefab(msg.From, prefab["BackStart"]);
			});

			DelayedCall(timing["EnemyEffectStartTime"], () =>
			{
				setToRootPosition(PlayPrefab(target, prefab["Start"]));
			});

			DelayedCall(timing["DisappearAllStartTime"], () =>
			{
				createMaterialControlTween(false, myImage, timing["DisappearAllDuration"]);

				Image targetImage = target.Character.FigureImageTransform.GetComponent<Image>();
				// The target gets its own Material copy before its fade starts.
				targetImage.material = new Material(material);
				createMaterialControlTween(false, targetImage, timing["DisappearAllDuration"]);
			});
		}
		#endregion

		/// <summary>
		/// Moves the source character and every target character to the fixed point (0, 10, 0).
		/// </summary>
		[Handler]void OnHandle(CloakSetCharacterPosition msg)
		{
			msg.From.Character.transform.position = new Vector3(0, 10, 0);
			foreach (Slot slot in msg.Targets)
			{
				Character chara = slot.Character;
				chara.transform.position = new Vector3(0, 10, 0);
			}
		}

		#region 헤임달
		/// <summary>
		/// Takes resources from every target slot and flies them to a pivot on the source, then
		/// updates the board count.
		/// </summary>
		[Handler]void OnHandle(HeimdallTriggerMessage msg)
		{
			Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
			Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
			BattlefieldBoard hud = msg.BattlefieldBoard;
			RectTransform cardTr = msg.From.Character.BillboardTransform;

			// The pivot is computed once, when the handler runs, and every later stage reuses it.
			Vector3 resourcePos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);

			DelayedCall(timing["EffectStartTime"], () =>
			{
				PlayPrefab(msg.From, prefab["Start"]);
			});

			DelayedCall(timing["GatherStartTime"], () =>
			{
				foreach (Slot slot in msg.Targets)
				{
					// Each slot loses its resources, and a projectile is fired on screen from that
					// slot to the pivot.
					slot.RemoveResources(msg.IsSpikeBroken);
					hud.FireResourceOnScreen(slot.transform.position, resourcePos);
				}
			});

			DelayedCall(timing["GetResourceStartTime"], () =>
			{
				ProjectileBaseData projectileBaseData = DefaultProjectileData.GetData(ProjectileType.OnScreen);
				// SetResource waits for the on-screen projectile's duration, so the displayed
				// count changes only after the gather animation has had that long to play.
				Sequence seq = DOTween.Sequence();
				seq.AppendCallbackFix(() =>
				{
					hud.GatherResource(resourcePos, msg.ShardCount, msg.ChangeShardCount, msg.IsBattleLineAttack);
				});
				seq.AppendIntervalFix(projectileBaseData.Duration);
				seq.AppendCallbackFix(() =>
				{
					hud.SetResource(msg.ShardCount, msg.ChangeShardCount);
				});
			});
		}
		#endregion

		#region 윈터 솔저
		/// <summary>
		/// Same gather-then-set sequence as the previous handler, started immediately with no
		/// trigger timing, using the source slot's own position.
		/// </summary>
		[Handler]void OnHandle(TacticalRetrievalTriggerMessage msg)
		{
			BattlefieldBoard hud = msg.BattlefieldBoard;

			Vector3 resourcePos = msg.From.transform.position;
			ProjectileBaseData projectileBaseData = DefaultProjectileData.GetData(ProjectileType.OnScreen);

			Sequence seq = DOTween.Sequence();
			seq.AppendCallbackFix(() =>
			{
				hud.GatherResource(resourcePos, msg.ShardCount, msg.ChangeShardCount, msg.IsBattleLineAttack);
			});
			seq.AppendIntervalFix(projectileBaseData.Duration);
			seq.AppendCallbackFix(() =>
			{
				hud.SetResource(msg.ShardCount, msg.ChangeShardCount);
			});
		}
		#endregion

		#region 일렉트라 (발동전)
		/// <summary>
		/// Clones the figure's "Image" child under the figure and tints the clone toward black,
		/// making an overlay that the post-trigger handler later finds by name.
		/// </summary>
		[Handler]void OnHandle(ElecktraPreTriggerMessage msg)
		{
			Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
			Character chara = msg.From.Character;

			//일러스트 복사
			Transform imgTransform = chara.FigureTransform;
			Transform imgTransform_copy = imgTransform.FindChildByName("Image");

			Transform imgTs_copy =  UnityEngine.Object.Instantiate(imgTransform_copy, imgTransform);
			// Removes every child of the clone so only the image itself is duplicated.
			for(int i = imgTs_copy.transform.childCount - 1; i >= 0; --i)
			{
				Transform tempTs = imgTs_copy.transform.GetChild(i);
				UnityEngine.Object.Destroy(tempTs.gameObject);
			}
			// The post-trigger handler looks the overlay up by exactly this name, so both must
			// match.
			imgTs_copy.name = "Image_BlackOveray";

			Image image_copy = imgTs_copy.GetComponent<Image>();
			// Clearing the material gives the clone the default UI material, so the color tween
			// tints it directly.
			image_copy.material = null;

			// 페이드 아웃
			Color targetColor = new Color(0f, 0f, 0f, timing["TargetAlpha"]);
			image_copy.DOColor(targetColor, timing["BlackDuration"]);
		}
		#endregion

		#region 일렉트라 (발동후)
		/// <summary>
		/// Needs the overlay made by the pre-trigger handler: it tints it to opaque white over
		/// BlackDuration and then destroys it.
		/// </summary>
		[Handler]void OnHandle(ElecktraPostTriggerMessage msg)
		{
			Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
			Character chara = msg.From.Character;

			Transform imgTransform = chara.FigureTransform;
			Transform imgTransform_copy = imgTransform.FindChildByName("Image_BlackOveray");
			
			Image copy_Image = imgTransform_copy.GetComponent<Image>();
			
			//일렉트라 본래 이미지로 재조정
			Color targetColor = new Color(1f, 1f, 1f, 1f);
            
			var tween = copy_Image.DOColor(targetColor, timing["BlackDuration"]);
			// The overlay is destroyed only after the tween finishes.
			tween.OnComplete(() =>
				{
					UnityEngine.Object.Destroy(imgTransform_copy.gameObject);
				});
		}
        #endregion
    }
}
