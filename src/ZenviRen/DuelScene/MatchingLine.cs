using UnityEngine;
using Melvezo;
using UnityEngine.UI;
using ZenviRen.UI;
using EvtaRel;
using System.Collections.Generic;
using ZenviRen.Sound;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// <seealso cref="BattlefieldModule"/>
	/// 전장에서 <seealso cref="MatchingLine"/>의 상태는 MatchingLineModule에서 다룹니다.
	/// </summary>
	public partial class MatchingLine : MonoBehaviour
	{
		public bool ReservedDespawn { get; set; }

		void Awake()
		{
			this.statusSelector = this.GetComponent<StatusSelector>();
			// Requires a child named "Slot_MatchingLine"; without it this throws.
			this.actualLine = this.transform.Find("Slot_MatchingLine").GetComponent<RectTransform>();
		}

		/// <summary>
		/// 슬롯 라인을 가져옵니다.
		/// </summary>
		/// <returns>슬롯 라인</returns>
		public List<SlotEnum> GetSlots()
		{
			return this.slots;
		}

		/// <summary>
		/// 매칭 라인을 설정합니다.
		/// </summary>
		/// <param name="line">설정할 매칭 라인</param>
		/// <param name="battlefield">전장 모듈</param>
		/// <param name="state">라인 상태</param>
		/// <returns>매칭 라인 자기 참조</returns>
		public MatchingLine SetLine(List<SlotEnum> line, BattlefieldModule battlefield, MatchingLineModule.LineState state)
		{
			// Keeps the caller's list by reference, not a copy.
			this.slots = line;

			var first = line[0];
			var firstRect = battlefield.GetSlot(first).GetComponent<RectTransform>();
			var last = line.LastElement();
			var lastRect = battlefield.GetSlot(last).GetComponent<RectTransform>();

			var averagePos = (firstRect.anchoredPosition + lastRect.anchoredPosition) / 2f;

			var direction = (firstRect.anchoredPosition - lastRect.anchoredPosition).normalized;
			// Converts to degrees and adds 90 so the line's local y axis, which carries its
			// length, runs between the end slots.
			var angle = Mathf.Atan2(direction.y, direction.x) * 180f / 3.1415926535897932f + 90;

			// Needs at least two slots, since with one, 2f / 0 is infinite. Example: 3 slots 200
			// apart give 200 * (1.3 + 1) = 460, so a sizeDelta height of 46000.
			var lineLength = Vector2.Distance(firstRect.anchoredPosition, lastRect.anchoredPosition) * (1.3f + 2f / (line.Count - 1));

			actualLine.sizeDelta = new Vector2(actualLine.rect.width, lineLength * 100);

			this.transform.GetComponent<RectTransform>().anchoredPosition = averagePos;
			this.transform.localRotation = Quaternion.Euler(0, 0, angle);

			this.statusSelector.Set(state.ToString());

			this.ReservedDespawn = false;

			return this;
		}

		/// <summary>
		/// 슬롯 라인을 삭제합니다. 풀로 돌아갑니다.
		/// </summary>
		public void Despawn()
		{
			var module = GameSystem.FindModule<MatchingLineModule>();
			var stack = module.Pool;

			// A new list instead of Clear(), so the list handed to SetLine is left untouched.
			this.slots = new List<SlotEnum>();

			this.gameObject.SetActive(false);
			stack.Push(this);

			SoundModule.PlaySoundGroup("Bf_Stage_3Line_cancel");
		}
	}
}
