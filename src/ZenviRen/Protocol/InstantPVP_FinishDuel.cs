using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// Reports the end of a random PVP duel with the duel's finish record.
	/// </summary>
	public class InstantPVP_FinishDuel
	{
		public class Arg : IJsonMessage
		{
			public DuelFinishRecord finishRecord;
			public Arg(DuelFinishRecord finishRecord)
			{
				this.finishRecord = finishRecord;
			}
		}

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
