// Stand-in for the game's server: the account's attendance and its rewards, and its tutorial progress (category "Account").
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class AccountCalls
    {
        /// <summary>
        /// The attendance reward sheets by kind and name (the server's master data, in its
        /// plainest form): the days they are given, whether they start over once completed, and
        /// the reward of each day as [product type, name, count].
        /// </summary>
        public static string AttendanceJson = @"{""Weekly"":{""Weekly01"":{""startDate"":""2020-01-01"",""endDate"":""2099-12-31"",""repeat"":true,""dailyRewards"":[[""Money"",""Gold"",100],[""Money"",""Gold"",200],[""Money"",""Gold"",300],[""Money"",""Gold"",400],[""Money"",""Gold"",500],[""Money"",""Gold"",600],[""Money"",""Gem"",10]]}},""Monthly"":{""Monthly01"":{""startDate"":""2020-01-01"",""endDate"":""2099-12-31"",""repeat"":true,""dailyRewards"":[[""Money"",""Gold"",50],[""Money"",""Gold"",100],[""Money"",""Gold"",150],[""Money"",""Gold"",200],[""Money"",""Gold"",250],[""Money"",""Gold"",300],[""Money"",""Gem"",10],[""Money"",""Gold"",50],[""Money"",""Gold"",100],[""Money"",""Gold"",150],[""Money"",""Gold"",200],[""Money"",""Gold"",250],[""Money"",""Gold"",300],[""Money"",""Gem"",10],[""Money"",""Gold"",50],[""Money"",""Gold"",100],[""Money"",""Gold"",150],[""Money"",""Gold"",200],[""Money"",""Gold"",250],[""Money"",""Gold"",300],[""Money"",""Gem"",10],[""Money"",""Gold"",50],[""Money"",""Gold"",100],[""Money"",""Gold"",150],[""Money"",""Gold"",200],[""Money"",""Gold"",250],[""Money"",""Gold"",300],[""Money"",""Gem"",10]]}}}";

        /// <summary>
        /// The rewards of the attendance count reached, by count, as [product type, name, count].
        /// </summary>
        public static string CumulativeJson = @"{""5"":[[""Money"",""Gold"",500]],""10"":[[""Money"",""Gem"",20]],""20"":[[""Money"",""Gem"",30]],""30"":[[""Money"",""Gem"",50]]}";

        /// <summary>
        /// The exp that ends each level, from level 1; the last level has none.
        /// </summary>
        public static string LevelExpJson = "[100,150,200,250,300,350,400,450,500,550,600,650,700,750,800,850,900,950,1000,1050,1100,1150,1200,1250,1300,1350,1400,1450,1500]";

        /// <summary>
        /// The attendance kinds in the order the client numbers them.
        /// </summary>
        private static readonly string[] AttendanceTypes = { "Weekly", "Monthly" };

        /// <summary>
        /// Activity points that make one extra exp reward, and the exp it gives.
        /// </summary>
        public const int ExtraExpProgress = 100;
        public const int ExtraExpReward = 50;

        public static void Register(GameServer server)
        {
            server.Handle("Account", "Attend", Attend);
            server.Handle("Account", "ReceiveAttendanceReward", ReceiveAttendanceReward);
            server.Handle("Account", "ReceiveExtraExpReward", ReceiveExtraExpReward);
            server.Handle("Account", "SetTutorialProgress", SetTutorialProgress);
        }

        /// <summary>
        /// {progress} -> {userPatch}: the number of the tutorial's guides the user finished, kept
        /// on the account.
        /// </summary>
        private static JObject SetTutorialProgress(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var account = user.Document.Read("account", "");
            account["tutorialProgress"] = (int)arg["progress"];
            user.Document.Write("account", "", account);
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {} -> {userPatch}: the user is here today; the day is kept as the last attendance. The
        /// day's first attendance counts for the daily missions, and the attendance count that
        /// reaches a cumulative reward gives it, as a delivered CUMULATIVE_REWARD mail.
        /// </summary>
        private static JObject Attend(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var today = Today(user);
            var account = user.Document.Read("account", "");
            if ((int?)account["lastAttendDate"] != today)
            {
                var attendCount = ((int?)account["attendCount"] ?? 0) + 1;
                account["lastAttendDate"] = today;
                account["attendCount"] = attendCount;
                user.Document.Write("account", "", account);

                DailyMissionCalls.Progress(user, "CheckAttendance", "");
                var cumulative = JObject.Parse(CumulativeJson)[attendCount.ToString()] as JArray;
                if (cumulative != null)
                {
                    MailCalls.Send(user, "CUMULATIVE_REWARD", new[] { attendCount.ToString() }, cumulative, true);
                }
            }
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {type, rewardNameKey, index} -> {userPatch, parcel}: today's reward of the kind's
        /// running sheet. The sheet must be the running one (GROUP_MISMATCH) and the index the
        /// day after the last one taken, or the first when the sheet changed or starts over
        /// (INDEX_MISMATCH); one a day (ALREADY_RECEIVED).
        /// </summary>
        private static JObject ReceiveAttendanceReward(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var type = TypeName(arg["type"]);
            var sheetName = (string)arg["rewardNameKey"];
            var index = (int)arg["index"];
            var today = Today(user);

            var sheet = RunningSheet(type, today);
            if (sheet == null || sheet.Name != sheetName)
            {
                throw new LogicException("GROUP_MISMATCH");
            }
            var rewards = (JArray)sheet.Value["dailyRewards"];

            var row = user.Document.Read("attendanceReward", type);
            int expected = 0;
            if (row != null && (string)row["sheet"] == sheetName)
            {
                if ((int)row["date"] >= today)
                {
                    throw new LogicException("ALREADY_RECEIVED");
                }
                expected = (int)row["index"] + 1;
                if (expected >= rewards.Count)
                {
                    if ((bool?)sheet.Value["repeat"] != true)
                    {
                        throw new LogicException("NO_REWARD");
                    }
                    expected = 0;
                }
            }
            if (index != expected)
            {
                throw new LogicException("INDEX_MISMATCH");
            }

            user.Document.Write("attendanceReward", type, new JObject { ["sheet"] = sheetName, ["index"] = index, ["date"] = today });
            var parcel = new JArray { Give(user, (JArray)rewards[index]) };
            return new JObject
            {
                ["userPatch"] = JObject.FromObject(user.Document.TakePatch()),
                ["parcel"] = new JObject { ["Data"] = parcel },
            };
        }

        /// <summary>
        /// {} -> {userPatch, parcel}: the activity points gathered ("ExtraExp") make exp.
        /// </summary>
        private static JObject ReceiveExtraExpReward(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var progress = user.Document.Read("progressReward", "ExtraExp");
            if (progress == null || (int)progress["progress"] < ExtraExpProgress)
            {
                throw new LogicException("NOT_ENOUGH_PROGRESS");
            }
            progress["progress"] = (int)progress["progress"] - ExtraExpProgress;
            progress["lastReward"] = ((int?)progress["lastReward"] ?? 0) + 1;
            user.Document.Write("progressReward", "ExtraExp", progress);

            var parcel = new JArray { Give(user, new JArray { "Exp", "Exp", ExtraExpReward }) };
            return new JObject
            {
                ["userPatch"] = JObject.FromObject(user.Document.TakePatch()),
                ["parcel"] = new JObject { ["Data"] = parcel },
            };
        }

        /// <summary>
        /// Gives one product ([type, name, count]): money, a card, or exp. The parcel entry says
        /// what was given, as strings.
        /// </summary>
        internal static JArray Give(ServerUser user, JArray product)
        {
            var productType = (string)product[0];
            var name = (string)product[1];
            var count = (int)product[2];
            switch (productType)
            {
                case "Money":
                    var money = user.Document.Read("money", name) ?? new JObject { ["moneyType"] = name, ["cash"] = 0, ["free"] = 0 };
                    money["free"] = (int)money["free"] + count;
                    user.Document.Write("money", name, money);
                    break;
                case "Card":
                    var now = ServerClock.Now.RawValue;
                    var card = user.Document.Read("card", name);
                    if (card == null)
                    {
                        card = new JObject { ["cardName"] = name, ["level"] = 1, ["extra"] = count - 1, ["firstCreatedAt"] = now };
                    }
                    else
                    {
                        card["extra"] = (int)card["extra"] + count;
                    }
                    card["lastUpdatedAt"] = now;
                    user.Document.Write("card", name, card);
                    break;
                case "Exp":
                    AddExp(user, count);
                    break;
                default:
                    throw new LogicException("UNKNOWN_PRODUCT");
            }
            return new JArray { productType, name, count.ToString() };
        }

        /// <summary>
        /// Exp counts within the level: the exp that ends a level raises the user to the next one
        /// and the rest counts there; at the last level, which has no exp to end it, exp counts as
        /// activity points ("ExtraExp"), which the client shows there in its place.
        /// </summary>
        internal static void AddExp(ServerUser user, int count)
        {
            var levelExp = JArray.Parse(LevelExpJson);
            var row = user.Document.Read("levelAndExp", "");
            var level = (int)row["level"];
            var exp = (int)row["exp"] + count;
            while (level <= levelExp.Count && exp >= (int)levelExp[level - 1])
            {
                exp -= (int)levelExp[level - 1];
                level++;
            }
            if (level > levelExp.Count && exp > 0)
            {
                var progress = user.Document.Read("progressReward", "ExtraExp") ?? new JObject { ["progress"] = 0, ["lastReward"] = 0 };
                progress["progress"] = (int)progress["progress"] + exp;
                user.Document.Write("progressReward", "ExtraExp", progress);
                exp = 0;
            }
            row["level"] = level;
            row["exp"] = exp;
            user.Document.Write("levelAndExp", "", row);
        }

        /// <summary>
        /// The sheet given today: of those whose days hold today, the one that began last.
        /// </summary>
        private static JProperty RunningSheet(string type, int today)
        {
            var sheets = JObject.Parse(AttendanceJson)[type] as JObject;
            if (sheets == null)
            {
                return null;
            }
            return sheets.Properties()
                .Where(sheet => Day((string)sheet.Value["startDate"]) <= today && today <= Day((string)sheet.Value["endDate"]))
                .OrderBy(sheet => Day((string)sheet.Value["startDate"]))
                .LastOrDefault();
        }

        private static string TypeName(JToken type)
        {
            if (type != null && type.Type == JTokenType.Integer && (int)type >= 0 && (int)type < AttendanceTypes.Length)
            {
                return AttendanceTypes[(int)type];
            }
            var name = (string)type;
            if (!AttendanceTypes.Contains(name))
            {
                throw new LogicException("INVALID_ATTENDANCE_TYPE");
            }
            return name;
        }

        /// <summary>
        /// Days since 1970-01-01 in the user's timezone: the game's attendance day.
        /// </summary>
        internal static int Today(ServerUser user)
        {
            var account = user.Document.Read("account", "");
            var offset = TimeSpan.FromMinutes((int?)account["timezoneOffset"] ?? 0);
            return (int)Math.Floor((ServerClock.Now.ToDateTime(Timezone.UTC) + offset - new DateTime(1970, 1, 1)).TotalDays);
        }

        private static int Day(string date)
        {
            return (int)(DateTime.Parse(date, System.Globalization.CultureInfo.InvariantCulture) - new DateTime(1970, 1, 1)).TotalDays;
        }
    }
}
