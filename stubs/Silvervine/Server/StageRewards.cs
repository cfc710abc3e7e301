// Stand-in for the game's server: what winning a stage gives (the server's own master data, in its plainest form).
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class StageRewards
    {
        /// <summary>
        /// By stage id: the products ([type, name, count]) of the first win and of every later
        /// one.
        /// </summary>
        public static string Json = @"{
            ""100001"": { ""first"": [ [ ""Money"", ""Gold"", 100 ], [ ""Exp"", ""Exp"", 50 ] ], ""repeat"": [ [ ""Money"", ""Gold"", 50 ], [ ""Exp"", ""Exp"", 20 ] ] },
            ""100002"": { ""first"": [ [ ""Money"", ""Gold"", 150 ], [ ""Exp"", ""Exp"", 50 ] ], ""repeat"": [ [ ""Money"", ""Gold"", 50 ], [ ""Exp"", ""Exp"", 20 ] ] },
            ""200001"": { ""first"": [ [ ""Money"", ""Gold"", 200 ], [ ""Exp"", ""Exp"", 100 ], [ ""Money"", ""InstantCompleteTicket"", 1 ] ], ""repeat"": [ [ ""Money"", ""Gold"", 100 ], [ ""Exp"", ""Exp"", 50 ] ] },
            ""200002"": { ""first"": [ [ ""Money"", ""Gold"", 200 ], [ ""Exp"", ""Exp"", 100 ], [ ""Money"", ""InstantCompleteTicket"", 1 ] ], ""repeat"": [ [ ""Money"", ""Gold"", 100 ], [ ""Exp"", ""Exp"", 50 ] ] },
            ""200003"": { ""first"": [ [ ""Money"", ""Gold"", 200 ], [ ""Exp"", ""Exp"", 100 ], [ ""Money"", ""InstantCompleteTicket"", 1 ] ], ""repeat"": [ [ ""Money"", ""Gold"", 100 ], [ ""Exp"", ""Exp"", 50 ] ] },
            ""400001"": { ""first"": [ [ ""Money"", ""Gold"", 300 ], [ ""Exp"", ""Exp"", 100 ] ], ""repeat"": [ [ ""Money"", ""Gold"", 300 ], [ ""Exp"", ""Exp"", 100 ] ] },
            ""400002"": { ""first"": [ [ ""Money"", ""Gold"", 300 ], [ ""Exp"", ""Exp"", 100 ] ], ""repeat"": [ [ ""Money"", ""Gold"", 300 ], [ ""Exp"", ""Exp"", 100 ] ] },
            ""400101"": { ""first"": [ [ ""Money"", ""Gold"", 300 ], [ ""Exp"", ""Exp"", 100 ] ], ""repeat"": [ [ ""Money"", ""Gold"", 300 ], [ ""Exp"", ""Exp"", 100 ] ] },
            ""300001"": { ""first"": [ [ ""Money"", ""Gold"", 100 ], [ ""Exp"", ""Exp"", 50 ], [ ""Money"", ""Trial"", 10 ] ], ""repeat"": [ [ ""Money"", ""Gold"", 100 ], [ ""Exp"", ""Exp"", 50 ], [ ""Money"", ""Trial"", 10 ] ] },
            ""300002"": { ""first"": [ [ ""Money"", ""Gold"", 200 ], [ ""Exp"", ""Exp"", 50 ], [ ""Money"", ""Trial"", 10 ] ], ""repeat"": [ [ ""Money"", ""Gold"", 200 ], [ ""Exp"", ""Exp"", 50 ], [ ""Money"", ""Trial"", 10 ] ] },
            ""300003"": { ""first"": [ [ ""Money"", ""Gold"", 300 ], [ ""Exp"", ""Exp"", 50 ], [ ""Money"", ""Trial"", 10 ] ], ""repeat"": [ [ ""Money"", ""Gold"", 300 ], [ ""Exp"", ""Exp"", 50 ], [ ""Money"", ""Trial"", 10 ] ] },
            ""300004"": { ""first"": [ [ ""Money"", ""Gold"", 400 ], [ ""Exp"", ""Exp"", 50 ], [ ""Money"", ""Trial"", 10 ] ], ""repeat"": [ [ ""Money"", ""Gold"", 400 ], [ ""Exp"", ""Exp"", 50 ], [ ""Money"", ""Trial"", 10 ] ] },
            ""300005"": { ""first"": [ [ ""Money"", ""Gold"", 500 ], [ ""Exp"", ""Exp"", 50 ], [ ""Money"", ""Trial"", 10 ] ], ""repeat"": [ [ ""Money"", ""Gold"", 500 ], [ ""Exp"", ""Exp"", 50 ], [ ""Money"", ""Trial"", 10 ] ] },
            ""600001"": { ""first"": [ [ ""Money"", ""Gold"", 50 ], [ ""Exp"", ""Exp"", 20 ] ], ""repeat"": [ [ ""Money"", ""Gold"", 50 ], [ ""Exp"", ""Exp"", 20 ] ] },
            ""600002"": { ""first"": [ [ ""Money"", ""Gold"", 100 ], [ ""Exp"", ""Exp"", 20 ] ], ""repeat"": [ [ ""Money"", ""Gold"", 100 ], [ ""Exp"", ""Exp"", 20 ] ] },
            ""600003"": { ""first"": [ [ ""Money"", ""Gold"", 150 ], [ ""Exp"", ""Exp"", 20 ] ], ""repeat"": [ [ ""Money"", ""Gold"", 150 ], [ ""Exp"", ""Exp"", 20 ] ] }
        }";

        /// <summary>
        /// Gives the win's products as a delivered STAGE_WIN_REWARD mail of the stage (args:
        /// stage type, stage id), which the result screen pops; a stage with no rewards gives
        /// none.
        /// </summary>
        public static void GiveWin(ServerUser user, string stageType, string stageId, bool firstWin)
        {
            var rewards = JObject.Parse(Json)[stageId];
            if (rewards == null)
            {
                return;
            }
            var products = (JArray)rewards[firstWin ? "first" : "repeat"];
            MailCalls.Send(user, "STAGE_WIN_REWARD", new[] { stageType, stageId }, products, true);
        }
    }
}
