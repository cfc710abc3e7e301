using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// Sends a duel action to the room, which runs it on its duel: the action's class name and its
	/// JSON. The executions it made come back, with what the duel changed in the user's data; the
	/// opponent gets them in a Duel inbox message.
	/// </summary>
	public class PVPRoom_ExecuteAction
	{
		public class Arg : IJsonMessage
		{
			public string actionName;
			public string actionData;
			public Arg(string actionName, string actionData)
			{
				this.actionName = actionName;
				this.actionData = actionData;
				Assert.IsNotNull(actionName, "must not be null: actionName string");
			}
		}

		public class Ret : IJsonMessage
		{
			public List<DuelExecutionItem> executions;
			public DocumentPatch userPatch;
			public Ret(List<DuelExecutionItem> executions, DocumentPatch userPatch)
			{
				this.executions = executions;
				this.userPatch = userPatch;
				Assert.IsNotNull(executions, "must not be null: executions List<DuelExecutionItem>");
			}
		}
	}
}
