/*
 * Player message with a timer end time, a show flag and a stop callback.
 */
using System;

namespace ZenviRen.Presentation {
	public class StartSlotTimerMessage : PlayerMessageBase {
		public DateTime EndTime;
		public bool ShowTimer;
		public System.Action StopAction;
	}
}
