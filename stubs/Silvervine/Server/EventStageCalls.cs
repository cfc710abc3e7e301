// Stand-in for the game's server: the event stages' duels (category "EventStage").
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class EventStageCalls
    {
        private const string DuelKind = "EventStage";

        /// <summary>
        /// By event stage id: how many plays it gives, and the gold price of a play bought with an
        /// entrance ticket once they are used (none: no play can be bought).
        /// </summary>
        public static string Json = @"{
            ""400001"": { ""maxClearCount"": 3, ""entranceTicketPrice"": 100 },
            ""400002"": { ""maxClearCount"": 3, ""entranceTicketPrice"": 100 },
            ""400101"": { ""maxClearCount"": 1 }
        }";

        public static void Register(GameServer server)
        {
            server.Handle("EventStage", "Start", Start);
            server.Handle("EventStage", "Finish", Finish);
            server.Handle("EventStage", "Cancel", Cancel);
        }

        /// <summary>
        /// {eventStageId, deckIndex, isUsingEntranceTicket} -> {userPatch}: the stage's duel
        /// starts, on a play left or on one bought with gold. NO_PLAY_LEFT, NOT_PURCHASABLE,
        /// NOT_ENOUGH_MONEY otherwise.
        /// </summary>
        private static JObject Start(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var stageId = (string)arg["eventStageId"];
            var stage = Stage(stageId);
            var deckIndex = (int)arg["deckIndex"];
            Decks.RequireUsable(user, deckIndex);

            if ((bool)arg["isUsingEntranceTicket"])
            {
                if (stage["entranceTicketPrice"] == null)
                {
                    throw new LogicException("NOT_PURCHASABLE");
                }
                ShopCalls.Pay(user, "Gold", (int)stage["entranceTicketPrice"]);
            }
            else if (ClearCount(user, stageId) >= (int)stage["maxClearCount"])
            {
                throw new LogicException("NO_PLAY_LEFT");
            }

            user.DuelKind = DuelKind;
            user.DuelDeckIndex = deckIndex;
            user.DuelStage = stageId;
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {eventStageId, finishRecord, stars} -> {userPatch}: ends the stage's duel. A win counts
        /// a clear of the stage and gives its rewards as a mail.
        /// </summary>
        private static JObject Finish(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var stageId = (string)arg["eventStageId"];
            if (user.DuelKind != DuelKind || user.DuelStage != stageId)
            {
                throw new LogicException("NOT_IN_DUEL");
            }
            user.DuelKind = null;
            user.DuelStage = null;

            var record = arg["finishRecord"] as JObject;
            if (record != null && (bool?)record["isWin"] == true)
            {
                var clearCount = ClearCount(user, stageId) + 1;
                user.Document.Write("eventStage", stageId, new JObject { ["eventStageId"] = stageId, ["clearCount"] = clearCount });
                StageRewards.GiveWin(user, "event", stageId, clearCount == 1);
                QuestCalls.Progress(user, "ClearStage", stageId);
            }
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        /// <summary>
        /// {finishRecord} -> {userPatch}: gives up the running event stage duel.
        /// </summary>
        private static JObject Cancel(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            if (user.DuelKind != DuelKind)
            {
                throw new LogicException("NOT_IN_DUEL");
            }
            user.DuelKind = null;
            user.DuelStage = null;
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }

        private static JObject Stage(string stageId)
        {
            var stage = stageId == null ? null : JObject.Parse(Json)[stageId] as JObject;
            if (stage == null)
            {
                throw new LogicException("INVALID_STAGE");
            }
            return stage;
        }

        private static int ClearCount(ServerUser user, string stageId)
        {
            var row = user.Document.Read("eventStage", stageId);
            return row == null ? 0 : (int)row["clearCount"];
        }
    }
}
