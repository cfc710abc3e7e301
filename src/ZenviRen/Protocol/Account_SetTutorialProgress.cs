using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Account_SetTutorialProgress
	{
		/// <summary>
		/// The number of the tutorial's guides finished.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public int progress;
			public Arg(int progress)
			{
				this.progress = progress;
			}
		}

		/// <summary>
		/// The account with its progress.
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
