// Stand-in for the game's server: the test calls the debug tools make (categories "Testing" and "TestingCard"; the guild's are in GuildCalls).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class TestingCalls
    {
        public static void Register(GameServer server)
        {
            server.Handle("Testing", "SetStoryProgress", SetStoryProgress);
            server.Handle("TestingCard", "AddMany", AddMany);
            server.Handle("TestingCard", "SetLevel", SetLevel);
            server.Handle("Testing", "AddMoney", AddMoney);
            server.Handle("Testing", "ConsumeMoney", ConsumeMoney);
            server.Handle("Testing", "AddExp", AddExp);
            server.Handle("Testing", "EnforceSetLevelAndExp", EnforceSetLevelAndExp);
            server.Handle("Testing", "AddLeader", AddLeader);
            server.Handle("Testing", "ClearCardGrind", ClearCardGrind);
            server.Handle("Testing", "ForceResetInfinity", ForceResetInfinity);
            server.Handle("Testing", "ResetEventStage", ResetEventStage);
            server.Handle("Testing", "ResetEventQuest", ResetEventQuest);
            server.Handle("Testing", "AddQuestObjectiveCount", AddQuestObjectiveCount);
            server.Handle("Testing", "AddDailyMissionObjectiveCount", AddDailyMissionObjectiveCount);
            server.Handle("Testing", "ResetDailyMission", ResetDailyMission);
            server.Handle("Testing", "ForceReceiveDailyReward", ForceReceiveDailyReward);
            server.Handle("Testing", "ResetAttendance", ResetAttendance);
            server.Handle("Testing", "AddAttendance", AddAttendance);
            server.Handle("Testing", "ResetRecentMatch", ResetRecentMatch);
            server.Handle("Testing", "IncreaseRankingArenaWin", IncreaseRankingArenaWin);
            server.Handle("Testing", "SetRankingPVPTier", SetRankingPVPTier);
            server.Handle("Testing", "SetChallengeScore", SetChallengeScore);
            server.Handle("Testing", "SetChallengeDailyWinCount", SetChallengeDailyWinCount);
            server.Handle("Testing", "SetDailyCardDonationCount", SetDailyCardDonationCount);
            server.Handle("Testing", "ForceRefreshShop", ForceRefreshShop);
            server.Handle("Testing", "ClearShopPurchaseRecord", ClearShopPurchaseRecord);
        }

        /// <summary>
        /// {stageType, stageId} -> {userPatch}: the stage type's furthest cleared stage becomes
        /// stageId.
        /// </summary>
        private static JObject SetStoryProgress(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var stageType = (string)arg["stageType"];
            var stageId = (string)arg["stageId"];
            int stageNumber;
            if (string.IsNullOrEmpty(stageType) || !int.TryParse(stageId, out stageNumber))
            {
                throw new LogicException("INVALID_STAGE");
            }
            var story = user.Document.Read("story", stageType) ?? new JObject { ["stageType"] = stageType };
            story["maxFinished"] = stageId;
            story["lifetimeMaxFinished"] = stageId;
            story["lastUpdateTime"] = ServerClock.Now.RawValue;
            user.Document.Write("story", stageType, story);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {cardNames, count} -> {userPatch}: count of each card; a card the user has gets them as
        /// extra copies.
        /// </summary>
        private static JObject AddMany(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var count = (int)arg["count"];
            var cardNames = arg["cardNames"] as JArray;
            if (cardNames == null || count <= 0)
            {
                throw new LogicException("INVALID_ARGUMENT");
            }
            var now = ServerClock.Now.RawValue;
            foreach (var name in cardNames)
            {
                var card = user.Document.Read("card", (string)name);
                if (card == null)
                {
                    card = new JObject { ["cardName"] = name, ["level"] = 1, ["extra"] = count - 1, ["firstCreatedAt"] = now };
                }
                else
                {
                    card["extra"] = (int)card["extra"] + count;
                }
                card["lastUpdatedAt"] = now;
                user.Document.Write("card", (string)name, card);
            }
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {cardName, level} -> {userPatch}: the user's card is at the level (NO_CARD,
        /// INVALID_LEVEL below 1).
        /// </summary>
        private static JObject SetLevel(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var cardName = (string)arg["cardName"];
            var level = (int)arg["level"];
            var card = cardName == null ? null : user.Document.Read("card", cardName);
            if (card == null)
            {
                throw new LogicException("NO_CARD");
            }
            if (level < 1)
            {
                throw new LogicException("INVALID_LEVEL");
            }
            card["level"] = level;
            card["lastUpdatedAt"] = ServerClock.Now.RawValue;
            user.Document.Write("card", cardName, card);
            return Patch(user);
        }

        /// <summary>
        /// {moneyType, amount} -> {userPatch}: amount more of the money, free (INVALID_ARGUMENT
        /// for no type or a negative amount).
        /// </summary>
        private static JObject AddMoney(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var moneyType = (string)arg["moneyType"];
            var amount = (int)arg["amount"];
            if (string.IsNullOrEmpty(moneyType) || amount < 0)
            {
                throw new LogicException("INVALID_ARGUMENT");
            }
            AccountCalls.Give(user, new JArray { "Money", moneyType, amount });
            return Patch(user);
        }

        /// <summary>
        /// {moneyType, amount} -> {userPatch}: amount of the money taken, the free part first
        /// (NOT_ENOUGH_MONEY when the user holds less).
        /// </summary>
        private static JObject ConsumeMoney(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var moneyType = (string)arg["moneyType"];
            var amount = (int)arg["amount"];
            if (string.IsNullOrEmpty(moneyType) || amount < 0)
            {
                throw new LogicException("INVALID_ARGUMENT");
            }
            ShopCalls.Pay(user, moneyType, amount);
            return Patch(user);
        }

        /// <summary>
        /// {exp} -> {userPatch}: the exp counts as earned, the level rising with it.
        /// </summary>
        private static JObject AddExp(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var exp = (int)arg["exp"];
            if (exp < 0)
            {
                throw new LogicException("INVALID_ARGUMENT");
            }
            AccountCalls.AddExp(user, exp);
            return Patch(user);
        }

        /// <summary>
        /// {level, exp} -> {userPatch}: the user is at the level with the exp in it, up to the
        /// last level (INVALID_LEVEL).
        /// </summary>
        private static JObject EnforceSetLevelAndExp(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var level = (int)arg["level"];
            var exp = (int)arg["exp"];
            if (level < 1 || level > JArray.Parse(AccountCalls.LevelExpJson).Count + 1 || exp < 0)
            {
                throw new LogicException("INVALID_LEVEL");
            }
            user.Document.Write("levelAndExp", "", new JObject { ["level"] = level, ["exp"] = exp });
            return Patch(user);
        }

        /// <summary>
        /// {leaderName} -> {userPatch}: the leader is the user's.
        /// </summary>
        private static JObject AddLeader(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var leaderName = (string)arg["leaderName"];
            if (string.IsNullOrEmpty(leaderName))
            {
                throw new LogicException("INVALID_ARGUMENT");
            }
            user.Document.Write("leader", leaderName, new JObject { ["leaderName"] = leaderName });
            return Patch(user);
        }

        /// <summary>
        /// {} -> {userPatch}: the server keeps no record of the grinding of reworked cards (a
        /// ground card's rework row goes), so there is none to clear.
        /// </summary>
        private static JObject ClearCardGrind(ServerSession session, JObject arg)
        {
            return Patch(session.RequireUser());
        }

        /// <summary>
        /// {} -> {userPatch}: the server keeps no opponents met lately (matches are made from
        /// those waiting), so there are none to forget.
        /// </summary>
        private static JObject ResetRecentMatch(ServerSession session, JObject arg)
        {
            return Patch(session.RequireUser());
        }

        /// <summary>
        /// {} -> {userPatch}: infinity mode begins a new run from the first floor, without a
        /// ticket.
        /// </summary>
        private static JObject ForceResetInfinity(ServerSession session, JObject arg)
        {
            return session.Server.Call(session.RequireUser(), "Story", "ResetInfinity", new JObject { ["isUseTicket"] = false });
        }

        /// <summary>
        /// {} -> {userPatch}: no event stage was played yet.
        /// </summary>
        private static JObject ResetEventStage(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            foreach (var row in user.Document.ReadAll("eventStage"))
            {
                user.Document.Remove("eventStage", (string)row["eventStageId"]);
            }
            return Patch(user);
        }

        /// <summary>
        /// {} -> {userPatch}: no event quest was counted or rewarded yet.
        /// </summary>
        private static JObject ResetEventQuest(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            foreach (var row in user.Document.ReadAll("quest"))
            {
                user.Document.Remove("quest", (string)row["questName"]);
            }
            foreach (var row in user.Document.ReadAll("questEvent"))
            {
                user.Document.Remove("questEvent", (string)row["questEventName"]);
            }
            return Patch(user);
        }

        /// <summary>
        /// {questEventName, questName, objectiveType, target, count} -> {userPatch}: count more of
        /// the quest's goals of the objective and target (NO_QUEST for a quest not of the group,
        /// NO_OBJECTIVE when no goal matches).
        /// </summary>
        private static JObject AddQuestObjectiveCount(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var questName = (string)arg["questName"];
            var quest = questName == null ? null : JObject.Parse(QuestCalls.Json)["quests"][questName];
            if (quest == null || (string)quest["group"] != (string)arg["questEventName"])
            {
                throw new LogicException("NO_QUEST");
            }
            var goals = (JArray)quest["goals"];
            var row = user.Document.Read("quest", questName) ?? new JObject { ["questName"] = questName, ["progress"] = new JArray(goals.Select(goal => 0)), ["rewardedTime"] = null };
            var progress = (JArray)row["progress"];
            var counted = false;
            for (var i = 0; i < goals.Count; i++)
            {
                if ((string)goals[i][0] == (string)arg["objectiveType"] && ((string)goals[i][1] ?? "") == ((string)arg["target"] ?? ""))
                {
                    progress[i] = (int)progress[i] + (int)arg["count"];
                    counted = true;
                }
            }
            if (!counted)
            {
                throw new LogicException("NO_OBJECTIVE");
            }
            user.Document.Write("quest", questName, row);
            return Patch(user);
        }

        /// <summary>
        /// {missionName, count} -> {userPatch}: count more of today's mission (NO_MISSION).
        /// </summary>
        private static JObject AddDailyMissionObjectiveCount(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            DailyMissionCalls.Refresh(user);
            var missionName = (string)arg["missionName"];
            var row = missionName == null ? null : user.Document.Read("dailyMission", missionName);
            if (row == null)
            {
                throw new LogicException("NO_MISSION");
            }
            row["progress"] = (int)row["progress"] + (int)arg["count"];
            user.Document.Write("dailyMission", missionName, row);
            return Patch(user);
        }

        /// <summary>
        /// {} -> {userPatch}: today's missions start over, as on a new day.
        /// </summary>
        private static JObject ResetDailyMission(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var account = user.Document.Read("account", "");
            account.Remove("dailyMissionDay");
            user.Document.Write("account", "", account);
            DailyMissionCalls.Refresh(user);
            return Patch(user);
        }

        /// <summary>
        /// {} -> {userPatch}: every mission of today whose reward was not taken gives it, reached
        /// or not, as a delivered DAILYMISSION_REWARD mail.
        /// </summary>
        private static JObject ForceReceiveDailyReward(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            DailyMissionCalls.Refresh(user);
            foreach (var mission in JObject.Parse(DailyMissionCalls.Json).Properties())
            {
                var row = user.Document.Read("dailyMission", mission.Name);
                if (row == null || row["rewardedTime"].Type != JTokenType.Null)
                {
                    continue;
                }
                row["rewardedTime"] = ServerClock.Now.RawValue;
                user.Document.Write("dailyMission", mission.Name, row);
                MailCalls.Send(user, "DAILYMISSION_REWARD", new[] { mission.Name }, (JArray)mission.Value["products"], true);
            }
            return Patch(user);
        }

        /// <summary>
        /// {isAll} -> {userPatch}: the user did not attend today and took none of today's
        /// attendance rewards; with isAll, never attended and took none at all.
        /// </summary>
        private static JObject ResetAttendance(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var today = AccountCalls.Today(user);
            var account = user.Document.Read("account", "");
            if ((bool)arg["isAll"])
            {
                account.Remove("attendCount");
            }
            else if ((int?)account["lastAttendDate"] == today)
            {
                account["attendCount"] = (int)account["attendCount"] - 1;
            }
            account.Remove("lastAttendDate");
            user.Document.Write("account", "", account);
            foreach (var type in new[] { "Weekly", "Monthly" })
            {
                var row = user.Document.Read("attendanceReward", type);
                if (row == null)
                {
                    continue;
                }
                if ((bool)arg["isAll"] || ((int)row["date"] >= today && (int)row["index"] == 0))
                {
                    user.Document.Remove("attendanceReward", type);
                }
                else if ((int)row["date"] >= today)
                {
                    row["index"] = (int)row["index"] - 1;
                    row["date"] = today - 1;
                    user.Document.Write("attendanceReward", type, row);
                }
            }
            return Patch(user);
        }

        /// <summary>
        /// {count} -> {userPatch}: count more days of attendance: the attendance count, and the
        /// reward days taken of each sheet, to its last day.
        /// </summary>
        private static JObject AddAttendance(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var count = (int)arg["count"];
            var account = user.Document.Read("account", "");
            account["attendCount"] = ((int?)account["attendCount"] ?? 0) + count;
            user.Document.Write("account", "", account);
            foreach (var type in new[] { "Weekly", "Monthly" })
            {
                var row = user.Document.Read("attendanceReward", type);
                if (row == null)
                {
                    continue;
                }
                var sheet = JObject.Parse(AccountCalls.AttendanceJson)[type][(string)row["sheet"]];
                if (sheet == null)
                {
                    continue;
                }
                row["index"] = Math.Min((int)row["index"] + count, ((JArray)sheet["dailyRewards"]).Count - 1);
                user.Document.Write("attendanceReward", type, row);
            }
            return Patch(user);
        }

        /// <summary>
        /// {} -> {userPatch}: one win more in the running ranking arena season, its score kept.
        /// </summary>
        private static JObject IncreaseRankingArenaWin(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var record = PVPSeasons.RunningRecord(user, "rankingArena");
            record["win"] = (int)record["win"] + 1;
            record["lastWin"] = true;
            PVPSeasons.WriteRecord(user, record);
            return Patch(user);
        }

        /// <summary>
        /// {tier, tierScore} -> {userPatch}: the ranked PVP record is at the tier with the
        /// trophies (INVALID_TIER).
        /// </summary>
        private static JObject SetRankingPVPTier(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var tier = (string)arg["tier"];
            if (Array.IndexOf(PVPSeasons.PVPTiers, tier) < 0)
            {
                throw new LogicException("INVALID_TIER");
            }
            var record = user.Document.Read("seasonRecord", PVPSeasons.RankingPVP) ?? PVPSeasons.NewRecord(PVPSeasons.RankingPVP, tier);
            record["tier"] = tier;
            record["tierScore"] = Math.Max(0, (int)arg["tierScore"]);
            user.Document.Write("seasonRecord", PVPSeasons.RankingPVP, record);
            return Patch(user);
        }

        /// <summary>
        /// {score} -> {userPatch}: the score of the running advanced arena season.
        /// </summary>
        private static JObject SetChallengeScore(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var record = ChallengeRecord(session);
            record["tierScore"] = (int)arg["score"];
            user.Document.Write("challengeRecord", (string)record["seasonKey"], record);
            return Patch(user);
        }

        /// <summary>
        /// {count} -> {userPatch}: the wins of today in the running advanced arena season.
        /// </summary>
        private static JObject SetChallengeDailyWinCount(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var record = ChallengeRecord(session);
            record["dailyWinCount"] = (int)arg["count"];
            record["dailyWinDate"] = AccountCalls.Today(user);
            user.Document.Write("challengeRecord", (string)record["seasonKey"], record);
            return Patch(user);
        }

        /// <summary>
        /// The user's record of the running advanced arena season; a new one when there is none.
        /// </summary>
        private static JObject ChallengeRecord(ServerSession session)
        {
            var seasonKey = "Advanced:" + ChallengeCalls.SeasonNumber(session.Server, ServerClock.Now);
            return session.User.Document.Read("challengeRecord", seasonKey) ?? new JObject
            {
                ["seasonKey"] = seasonKey,
                ["tier"] = null,
                ["tierScore"] = 0,
                ["win"] = 0,
                ["lose"] = 0,
                ["concede"] = 0,
                ["rewarded"] = false,
            };
        }

        /// <summary>
        /// {count} -> {userPatch}: the cards the user gave the guild today (achievement record
        /// CardDonationCount).
        /// </summary>
        private static JObject SetDailyCardDonationCount(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            user.Document.Write("achievementRecord", "CardDonationCount", new JObject { ["name"] = "CardDonationCount", ["value"] = (int)arg["count"] });
            return Patch(user);
        }

        /// <summary>
        /// {} -> {userPatch}: every shop starts a new day: its items are on sale again.
        /// </summary>
        private static JObject ForceRefreshShop(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            foreach (var row in user.Document.ReadAll("shop"))
            {
                row["startDate"] = -1;
                user.Document.Write("shop", (string)row["shopName"], row);
            }
            ShopCalls.Stock(user);
            return Patch(user);
        }

        /// <summary>
        /// {shopItemName} -> {userPatch}: the item is on sale as if never bought; nothing for an
        /// item the shops don't sell.
        /// </summary>
        private static JObject ClearShopPurchaseRecord(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var name = (string)arg["shopItemName"];
            var item = name == null ? null : JObject.Parse(ShopCalls.Json)["items"][name];
            if (item != null)
            {
                var sellingType = (string)item["sellingType"];
                var row = user.Document.Read("shopItem", name) ?? new JObject { ["itemName"] = name };
                row["nextAvailableTime"] = ServerClock.Now.RawValue;
                row["availableCount"] = sellingType == "Fixed" || sellingType == "Once" ? 1 : (int)item["count"];
                user.Document.Write("shopItem", name, row);
            }
            return Patch(user);
        }

        private static JObject Patch(ServerUser user)
        {
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }
    }
}
