// Stand-in for the game's server: the events it announces and their quests (categories "Account" and "Quest").
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class QuestCalls
    {
        /// <summary>
        /// The events announced (news: texts, the event linked, the time window in ms since 1970
        /// UTC, no end for an open one); the quests by name (group, goals as [objective type,
        /// target, count], products given); the groups' final products.
        /// </summary>
        public static string Json = @"{
            ""news"": [
                { ""Title"": ""Weekend Stage"", ""Content"": ""A stage for the weekend."", ""LinkTarget"": ""Weekend"", ""StartTime"": 1577836800000, ""EndTime"": null },
                { ""Title"": ""Spring Quest"", ""Content"": ""Clear the event stages."", ""LinkTarget"": ""SpringQuest"", ""StartTime"": 1577836800000, ""EndTime"": null }
            ],
            ""quests"": {
                ""SpringQuest1"": { ""group"": ""SpringQuest"", ""goals"": [ [ ""ClearStage"", ""400101"", 1 ] ], ""products"": [ [ ""Money"", ""Gold"", 100 ] ] },
                ""SpringQuest2"": { ""group"": ""SpringQuest"", ""goals"": [ [ ""ClearStage"", ""400001"", 2 ] ], ""products"": [ [ ""Money"", ""Gold"", 200 ] ] }
            },
            ""groups"": {
                ""SpringQuest"": { ""products"": [ [ ""Money"", ""Gem"", 50 ] ] }
            }
        }";

        public static void Register(GameServer server)
        {
            server.Handle("Account", "ReadEventNews", ReadEventNews);
            server.Handle("Quest", "CompleteQuest", CompleteQuest);
            server.Handle("Quest", "CompleteQuestEvent", CompleteQuestEvent);
        }

        /// <summary>
        /// Counts one more of the objective on the target for every quest goal that takes it
        /// (table "quest": a count per goal).
        /// </summary>
        public static void Progress(ServerUser user, string objectiveType, string target)
        {
            foreach (var quest in ((JObject)JObject.Parse(Json)["quests"]).Properties())
            {
                var goals = (JArray)quest.Value["goals"];
                var row = user.Document.Read("quest", quest.Name) ?? new JObject { ["questName"] = quest.Name, ["progress"] = new JArray(goals.Select(goal => 0)), ["rewardedTime"] = null };
                var progress = (JArray)row["progress"];
                var counted = false;
                for (var i = 0; i < goals.Count; i++)
                {
                    if ((string)goals[i][0] == objectiveType && (string)goals[i][1] == target)
                    {
                        progress[i] = (int)progress[i] + 1;
                        counted = true;
                    }
                }
                if (counted)
                {
                    user.Document.Write("quest", quest.Name, row);
                }
            }
        }

        /// <summary>
        /// {} -> {eventNews}: the events announced.
        /// </summary>
        private static JObject ReadEventNews(ServerSession session, JObject arg)
        {
            session.RequireUser();
            return new JObject { ["eventNews"] = JObject.Parse(Json)["news"] };
        }

        /// <summary>
        /// {questName} -> {userPatch}: a quest whose goals are all reached gives its products, as
        /// a delivered EVENT_QUEST_REWARD mail, once. NO_QUEST, NOT_COMPLETED, ALREADY_REWARDED
        /// otherwise.
        /// </summary>
        private static JObject CompleteQuest(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var questName = (string)arg["questName"];
            var quest = questName == null ? null : JObject.Parse(Json)["quests"][questName];
            if (quest == null)
            {
                throw new LogicException("NO_QUEST");
            }
            var goals = (JArray)quest["goals"];
            var row = user.Document.Read("quest", questName);
            var progress = row == null ? new JArray() : (JArray)row["progress"];
            if (Enumerable.Range(0, goals.Count).Any(i => i >= progress.Count || (int)progress[i] < (int)goals[i][2]))
            {
                throw new LogicException("NOT_COMPLETED");
            }
            if (row["rewardedTime"].Type != JTokenType.Null)
            {
                throw new LogicException("ALREADY_REWARDED");
            }
            row["rewardedTime"] = ServerClock.Now.RawValue;
            user.Document.Write("quest", questName, row);
            MailCalls.Send(user, "EVENT_QUEST_REWARD", new[] { questName }, (JArray)quest["products"], true);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {questEventName} -> {userPatch}: a group whose quests all gave their products gives its
        /// own, as a delivered EVENT_QUEST_REWARD mail, once. NO_QUEST_EVENT, NOT_COMPLETED,
        /// ALREADY_REWARDED otherwise.
        /// </summary>
        private static JObject CompleteQuestEvent(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var group = (string)arg["questEventName"];
            var data = JObject.Parse(Json);
            var groupData = group == null ? null : data["groups"][group];
            if (groupData == null)
            {
                throw new LogicException("NO_QUEST_EVENT");
            }
            var quests = ((JObject)data["quests"]).Properties().Where(quest => (string)quest.Value["group"] == group);
            if (quests.Any(quest =>
                {
                    var row = user.Document.Read("quest", quest.Name);
                    return row == null || row["rewardedTime"].Type == JTokenType.Null;
                }))
            {
                throw new LogicException("NOT_COMPLETED");
            }
            if (user.Document.Read("questEvent", group) != null)
            {
                throw new LogicException("ALREADY_REWARDED");
            }
            user.Document.Write("questEvent", group, new JObject { ["questEventName"] = group, ["rewardedTime"] = ServerClock.Now.RawValue });
            MailCalls.Send(user, "EVENT_QUEST_REWARD", new[] { group }, (JArray)groupData["products"], true);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }
    }
}
