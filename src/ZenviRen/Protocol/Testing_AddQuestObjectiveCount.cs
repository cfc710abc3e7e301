using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Testing_AddQuestObjectiveCount
	{
		/// <summary>
		/// The quest (its group and name), the goal (objective type and target, null for none) and
		/// the count added to it.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string questEventName;
			public string questName;
			public string objectiveType;
			public string target;
			public int count;
			public Arg(string questEventName, string questName, string objectiveType, string target, int count)
			{
				this.questEventName = questEventName;
				this.questName = questName;
				this.objectiveType = objectiveType;
				this.target = target;
				this.count = count;
				Assert.IsNotNull(questEventName, "must not be null: questEventName string");
				Assert.IsNotNull(questName, "must not be null: questName string");
				Assert.IsNotNull(objectiveType, "must not be null: objectiveType string");
			}
		}

		/// <summary>
		/// The user's quests as they are after the call.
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
