using UnityEngine;

namespace ZenviRen.UI
{
	public partial class EventStageUI
	{
		/// <summary>
		/// The event's days or dates, hidden for an event open at all times.
		/// </summary>
		[SerializeField] GameObject dateTimeGroup;
	}
}
