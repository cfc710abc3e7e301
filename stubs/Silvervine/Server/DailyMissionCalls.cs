// Stand-in for the game's server: the daily missions, their progress and rewards (category "DailyMission").
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class DailyMissionCalls
    {
        /// <summary>
        /// The daily missions by name (the server's master data, in its plainest form): the goal
        /// as [objective type, target ("" for any), count], the products given, and whether the
        /// mission is given once only rather than every day.
        /// </summary>
        public static string Json = @"{
            ""DailyAttendance"": { ""goal"": [ ""CheckAttendance"", """", 1 ], ""products"": [ [ ""Money"", ""Gold"", 100 ] ], ""unique"": false },
            ""DailyWinStage"": { ""goal"": [ ""WinStage"", """", 1 ], ""products"": [ [ ""Money"", ""Gold"", 200 ], [ ""Exp"", ""Exp"", 100 ] ], ""unique"": false },
            ""DailyMissionComplete"": { ""goal"": [ ""CompleteDailyMission"", """", 2 ], ""products"": [ [ ""Money"", ""Gem"", 10 ] ], ""unique"": false }
        }";

        public static void Register(GameServer server)
        {
            server.Handle("DailyMission", "Complete", Complete);
        }

        /// <summary>
        /// Today's missions (table "dailyMission": progress and the time the reward was taken):
        /// on the user's first call of a day every mission starts over, but a unique one whose
        /// reward was taken.
        /// </summary>
        public static void Refresh(ServerUser user)
        {
            var today = AccountCalls.Today(user);
            var account = user.Document.Read("account", "");
            if ((int?)account["dailyMissionDay"] == today)
            {
                return;
            }
            account["dailyMissionDay"] = today;
            user.Document.Write("account", "", account);

            foreach (var mission in JObject.Parse(Json).Properties())
            {
                var row = user.Document.Read("dailyMission", mission.Name);
                if ((bool)mission.Value["unique"] && row != null && row["rewardedTime"].Type != JTokenType.Null)
                {
                    continue;
                }
                user.Document.Write("dailyMission", mission.Name, new JObject { ["missionName"] = mission.Name, ["progress"] = 0, ["rewardedTime"] = null });
            }
        }

        /// <summary>
        /// Counts one more of the objective on the target for every mission of today that takes
        /// it and whose reward was not taken.
        /// </summary>
        public static void Progress(ServerUser user, string objectiveType, string target)
        {
            Refresh(user);
            foreach (var mission in JObject.Parse(Json).Properties())
            {
                var goal = (JArray)mission.Value["goal"];
                if ((string)goal[0] != objectiveType || ((string)goal[1] != "" && (string)goal[1] != target))
                {
                    continue;
                }
                var row = user.Document.Read("dailyMission", mission.Name);
                if (row == null || row["rewardedTime"].Type != JTokenType.Null)
                {
                    continue;
                }
                row["progress"] = (int)row["progress"] + 1;
                user.Document.Write("dailyMission", mission.Name, row);
            }
        }

        /// <summary>
        /// {missionName} -> {userPatch}: a mission whose goal is reached gives its products, as a
        /// delivered DAILYMISSION_REWARD mail, once; that counts toward CompleteDailyMission.
        /// NO_MISSION, NOT_COMPLETED, ALREADY_REWARDED otherwise.
        /// </summary>
        private static JObject Complete(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            Refresh(user);
            var missionName = (string)arg["missionName"];
            var mission = missionName == null ? null : JObject.Parse(Json)[missionName];
            var row = mission == null ? null : user.Document.Read("dailyMission", missionName);
            if (row == null)
            {
                throw new LogicException("NO_MISSION");
            }
            if (row["rewardedTime"].Type != JTokenType.Null)
            {
                throw new LogicException("ALREADY_REWARDED");
            }
            if ((int)row["progress"] < (int)mission["goal"][2])
            {
                throw new LogicException("NOT_COMPLETED");
            }
            row["rewardedTime"] = ServerClock.Now.RawValue;
            user.Document.Write("dailyMission", missionName, row);
            MailCalls.Send(user, "DAILYMISSION_REWARD", new[] { missionName }, (JArray)mission["products"], true);
            Progress(user, "CompleteDailyMission", missionName);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }
    }
}
