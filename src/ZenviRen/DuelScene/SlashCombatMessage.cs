using UnityEngine;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// 캡틴아메리카 전투에서 참조하는 기본 메시지.
	/// 일반화 방식에서 단순하게 쓰여서 내부구현이 늘어가지 않도록 하기 위해서 여기에.
	/// </summary>
	public class SlashCombatMessage : PresentationMessageBase
	{
		public Slot From;
		/// <summary>
		/// Slash data and the defender point the slash travels toward.
		/// </summary>
		public CombatPresentationData Data;
		public Vector3 TargetPosition;
	}
}
