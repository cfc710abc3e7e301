using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Testing_AddAttendance
	{
		/// <summary>
		/// The days of attendance added.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public int count;
			public Arg(int count)
			{
				this.count = count;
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
