/*
 * A testing call's message pair that sets the user's furthest cleared stage: Arg names the stage
 * type and stage, both asserted non-null as Arg is built, and Ret returns a patch of the user's
 * data.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Testing_SetStoryProgress
	{
		/// <summary>
		/// The stage type ("story", "special", ...) and the stage to count as the furthest cleared.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string stageType;
			public string stageId;
			public Arg(string stageType, string stageId)
			{
				this.stageType = stageType;
				this.stageId = stageId;
				Assert.IsNotNull(stageType, "must not be null: stageType string");
				Assert.IsNotNull(stageId, "must not be null: stageId string");
			}
		}

		/// <summary>
		/// The reply, carrying the patch of the user's updated data.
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
