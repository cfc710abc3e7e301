using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Testing_ResetAttendance
	{
		/// <summary>
		/// All of the attendance (true), or only today's.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public bool isAll;
			public Arg(bool isAll)
			{
				this.isAll = isAll;
			}
		}

		/// <summary>
		/// The user's attendance as it is after the call.
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentPatch userPatch;
			public Ret(DocumentPatch userPatch)
			{
				this.userPatch = userPatch;
				Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
			}
		}
	}
}
