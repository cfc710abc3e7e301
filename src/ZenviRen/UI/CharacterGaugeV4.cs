/*
 * Displays a character's attack and health values, combat results, standby mark and synergy state,
 * mostly by setting named states on selectors. Awake registers the gauge with GameSystem, zeroes
 * the meters, hides the extras and builds CenterTransform. That child's RelativeLayout spans from
 * the attack text to the health text. OnDestroy unregisters only while GameSystem is initialized.
 * Each attack or health change schedules a layout refresh one second later, so the center tracks
 * the resized texts.
 */
using ZenviRen.Localization;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
	public partial class CharacterGaugeV4 : MonoBehaviour
	{
		public RectTransform CenterTransform { get; private set; }

		private void Awake()
		{
			GameSystem.RegisterObject(this);

			healthMeter.SetValueAndRange(0f, 0, 9999);
			attackMeter.SetValueAndRange(0f, 0, 9999);
			DisableCombatInfo();
			DisableStandbyMark();
			DisableSynergy();

			// A 1×1 rect at the gauge's local origin with no rotation or scale. Its layout anchors
			// it between the left middle of the attack text and the right middle of the health
			// text.
			CenterTransform = new GameObject("CenterTransform").AddComponent<RectTransform>();
			CenterTransform.SetParent(transform);
			CenterTransform.sizeDelta = Vector2.one;
			CenterTransform.anchoredPosition3D = Vector3.zero;
			CenterTransform.localRotation = Quaternion.identity;
			CenterTransform.localScale = Vector3.one;
			var layout = CenterTransform.gameObject.AddComponent<RelativeLayout>();
			layout.LeftAnchorTarget = attackText.transform;
			layout.LeftAnchorPoint = new Vector2(0, 0.5f);
			layout.RightAnchorTarget = healthText.transform;
			layout.RightAnchorPoint = new Vector2(1, 0.5f);
			// Refreshes the layout after a one-second delay.
			DOVirtualEx.DelayedCallFix(1f, () =>
			{
				layout.UpdateNow();
			});
		}

		public void ClearValues()
		{
			SetAttack(0);
			SetHP(0);
			DisableStandbyMark();
			DisableSynergy();
		}

		private void OnDestroy()
		{
			if (GameSystem.IsInitialized)
			{
				GameSystem.UnregisterObject(this);
			}
		}

		public int GetHP()
		{
			// The meter value is cast to int, which truncates any fraction.
			return (int) healthMeter.Value;
		}

		public int GetAttack()
		{
			return (int) attackMeter.Value;
		}

		public void SetHP(int value)
		{
			healthMeter.Value = value;
			var layout = CenterTransform.GetComponent<RelativeLayout>();
			DOVirtualEx.DelayedCallFix(1f, () =>
			{
				layout.UpdateNow();
			});
		}

		public void SetHPMax(int value)
		{
			healthMeter.SetValueAndRange(0f, 0, value);
		}

		public void SetAttack(int value)
		{
			attackMeter.Value = value;
			var layout = CenterTransform.GetComponent<RelativeLayout>();
			DOVirtualEx.DelayedCallFix(1f, () =>
			{
				layout.UpdateNow();
			});
		}

		// 전투 정보 세팅 (연출: 생존 여부, 받은 데미지 / 라인 공격: 라인 공격 여부, 공격력)
		public void SetCombatInfo(bool isP1Dead, int p1Damage, bool isP2Dead, int p2Damage, bool isBattleLIneAttack, int battleLineDamage)
		{
			// Switches to Show only when the selector is not already active. The values below are
			// updated on every call.
			if (!combatInfoStatusSelector.IsActive())
			{
				combatInfoStatusSelector.Set("Show");
			}

			if (isP1Dead)
			{
				killIconP1.SetActive(true);
				damageTextP1.SetActive(false);
			}
			else
			{
				killIconP1.SetActive(false);
				damageTextP1.SetActive(true);
				// A surviving side shows its damage with a minus sign, so 3 becomes "-3". A dead
				// side shows the kill icon instead. Line attack damage is shown without a sign.
				damageTextP1.CheckDefaultFont().text = $"-{p1Damage}";
			}

			if (isP2Dead)
			{
				killIconP2.SetActive(true);
				damageTextP2.SetActive(false);
			}
			else
			{
				killIconP2.SetActive(false);
				damageTextP2.SetActive(true);
				damageTextP2.CheckDefaultFont().text = $"-{p2Damage}";
			}

			if (isBattleLIneAttack)
			{
				lineAttackText.SetActive(true);
				lineAttackText.GetComponent<Text>().CheckDefaultFont().text = battleLineDamage.ToString();
			}
			else
			{
				lineAttackText.SetActive(false);
			}
		}

		public void DisableCombatInfo()
		{
			combatInfoStatusSelector.Set("Hide");
		}

		// 대기 마크 활성화
		public void EnableStandbyMark()
		{
			standbyStatusSelector.Set("Show");
		}

		// 대기 마크 비활성화
		public void DisableStandbyMark()
		{
			standbyStatusSelector.Set("Hide");
		}

		// 시너지 연출 비활성화
		public void DisableSynergy()
		{
			synergySelector.Set("NoSynergy");
		}

		// 시너지 연출 활성화
		public void SetSynergy(bool isMine, string collectionTeam)
		{
			if (isMine)
			{
				// Each side first passes through NoSynergy, so moving between the mine and
				// opponent states always starts from the cleared state.
				synergySelector.Set("NoSynergy");
				synergySelector.Set("SynergyOn_My");
			}
			else
			{
				synergySelector.Set("NoSynergy");
				synergySelector.Set("SynergyOn_Oppo");
			}

			// The icon selector's state is named by collectionTeam.
			synergyIconSelector.Set(collectionTeam);
		}
	}
}
