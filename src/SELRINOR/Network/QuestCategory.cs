/*
 * Sends the Quest category's two completion calls through RPCCategory.Call, one keyed by a quest
 * name and one by a quest event name.
 */
using System;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class QuestCategory : RPCCategory
    {
        public QuestCategory(ISilvervineConnection connection) : base(connection, "Quest")
        {
        }

        public void CompleteQuestAsync(string questName, Action<Quest_CompleteQuest.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("CompleteQuest", new Quest_CompleteQuest.Arg(questName), callback, errorCallback);
        }

        /// <summary>
        /// The name is sent unchanged, so whether it exists is for the server to decide.
        /// </summary>
        public void CompleteQuestEventAsync(string questEventName, Action<Quest_CompleteQuestEvent.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("CompleteQuestEvent", new Quest_CompleteQuestEvent.Arg(questEventName), callback, errorCallback);
        }
    }
}
