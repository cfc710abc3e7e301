// Stand-in for the game's server: the trial ladder's periods (categories "Story" and "Testing").
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class TrialCalls
    {
        /// <summary>
        /// The ladder's opponents, first to last: name, level and deck.
        /// </summary>
        public static string Json = @"[
                { ""userName"": ""Rookie"", ""level"": 5, ""deck"": {""DeckName"": ""Rookie"", ""LeaderCard"": ""SpiderManPeterParker"", ""Cards"": [{""CardName"": ""WaspJanetVanDyne"", ""Level"": 1}, {""CardName"": ""WarMachineJamesRhodes"", ""Level"": 1}, {""CardName"": ""SquirrelGirlDoreenAlleneGreen"", ""Level"": 1}, {""CardName"": ""RhinoAlekseiMikhailovichSytsevich"", ""Level"": 1}, {""CardName"": ""StarLordPeterQuill"", ""Level"": 1}, {""CardName"": ""VenomEdwardBrock"", ""Level"": 1}, {""CardName"": ""LokiLaufeyson"", ""Level"": 1}, {""CardName"": ""GhostRiderJohnathonBlaze"", ""Level"": 1}, {""CardName"": ""ThorThorOdinson"", ""Level"": 1}, {""CardName"": ""DoctorStrangeStephenVincentStrange"", ""Level"": 1}, {""CardName"": ""MassiveEarthquake"", ""Level"": 1}, {""CardName"": ""AsgardianHerbalMedicine"", ""Level"": 1}]} },
                { ""userName"": ""Veteran"", ""level"": 10, ""deck"": {""DeckName"": ""Veteran"", ""LeaderCard"": ""BlackPantherTChalla"", ""Cards"": [{""CardName"": ""WaspJanetVanDyne"", ""Level"": 1}, {""CardName"": ""WarMachineJamesRhodes"", ""Level"": 1}, {""CardName"": ""SquirrelGirlDoreenAlleneGreen"", ""Level"": 1}, {""CardName"": ""RhinoAlekseiMikhailovichSytsevich"", ""Level"": 1}, {""CardName"": ""StarLordPeterQuill"", ""Level"": 1}, {""CardName"": ""VenomEdwardBrock"", ""Level"": 1}, {""CardName"": ""LokiLaufeyson"", ""Level"": 1}, {""CardName"": ""GhostRiderJohnathonBlaze"", ""Level"": 1}, {""CardName"": ""ThorThorOdinson"", ""Level"": 1}, {""CardName"": ""DoctorStrangeStephenVincentStrange"", ""Level"": 1}, {""CardName"": ""MassiveEarthquake"", ""Level"": 1}, {""CardName"": ""AsgardianHerbalMedicine"", ""Level"": 1}]} },
                { ""userName"": ""Captain"", ""level"": 15, ""deck"": {""DeckName"": ""Captain"", ""LeaderCard"": ""SpiderManPeterParker"", ""Cards"": [{""CardName"": ""WaspJanetVanDyne"", ""Level"": 1}, {""CardName"": ""WarMachineJamesRhodes"", ""Level"": 1}, {""CardName"": ""SquirrelGirlDoreenAlleneGreen"", ""Level"": 1}, {""CardName"": ""RhinoAlekseiMikhailovichSytsevich"", ""Level"": 1}, {""CardName"": ""StarLordPeterQuill"", ""Level"": 1}, {""CardName"": ""VenomEdwardBrock"", ""Level"": 1}, {""CardName"": ""LokiLaufeyson"", ""Level"": 1}, {""CardName"": ""GhostRiderJohnathonBlaze"", ""Level"": 1}, {""CardName"": ""ThorThorOdinson"", ""Level"": 1}, {""CardName"": ""DoctorStrangeStephenVincentStrange"", ""Level"": 1}, {""CardName"": ""MassiveEarthquake"", ""Level"": 1}, {""CardName"": ""AsgardianHerbalMedicine"", ""Level"": 1}]} },
                { ""userName"": ""Commander"", ""level"": 20, ""deck"": {""DeckName"": ""Commander"", ""LeaderCard"": ""BlackPantherTChalla"", ""Cards"": [{""CardName"": ""WaspJanetVanDyne"", ""Level"": 1}, {""CardName"": ""WarMachineJamesRhodes"", ""Level"": 1}, {""CardName"": ""SquirrelGirlDoreenAlleneGreen"", ""Level"": 1}, {""CardName"": ""RhinoAlekseiMikhailovichSytsevich"", ""Level"": 1}, {""CardName"": ""StarLordPeterQuill"", ""Level"": 1}, {""CardName"": ""VenomEdwardBrock"", ""Level"": 1}, {""CardName"": ""LokiLaufeyson"", ""Level"": 1}, {""CardName"": ""GhostRiderJohnathonBlaze"", ""Level"": 1}, {""CardName"": ""ThorThorOdinson"", ""Level"": 1}, {""CardName"": ""DoctorStrangeStephenVincentStrange"", ""Level"": 1}, {""CardName"": ""MassiveEarthquake"", ""Level"": 1}, {""CardName"": ""AsgardianHerbalMedicine"", ""Level"": 1}]} },
                { ""userName"": ""Champion"", ""level"": 25, ""deck"": {""DeckName"": ""Champion"", ""LeaderCard"": ""SpiderManPeterParker"", ""Cards"": [{""CardName"": ""WaspJanetVanDyne"", ""Level"": 1}, {""CardName"": ""WarMachineJamesRhodes"", ""Level"": 1}, {""CardName"": ""SquirrelGirlDoreenAlleneGreen"", ""Level"": 1}, {""CardName"": ""RhinoAlekseiMikhailovichSytsevich"", ""Level"": 1}, {""CardName"": ""StarLordPeterQuill"", ""Level"": 1}, {""CardName"": ""VenomEdwardBrock"", ""Level"": 1}, {""CardName"": ""LokiLaufeyson"", ""Level"": 1}, {""CardName"": ""GhostRiderJohnathonBlaze"", ""Level"": 1}, {""CardName"": ""ThorThorOdinson"", ""Level"": 1}, {""CardName"": ""DoctorStrangeStephenVincentStrange"", ""Level"": 1}, {""CardName"": ""MassiveEarthquake"", ""Level"": 1}, {""CardName"": ""AsgardianHerbalMedicine"", ""Level"": 1}]} }
        ]";

        public static void Register(GameServer server)
        {
            server.Handle("Story", "ResetTrial", ResetTrial);
            server.Handle("Testing", "ForceResetTrial", ResetTrial);
        }

        /// <summary>
        /// {} -> {userPatch}: a new period of the trial begins today (in the user's timezone):
        /// the user's "trial" row gets the opponents (as JSON, their decks as JSON too) and the
        /// day, and the ladder's progress (story row "operation") starts over.
        /// </summary>
        private static JObject ResetTrial(ServerSession session, JObject arg)
        {
            var user = session.RequireUser();
            var opponents = JArray.Parse(Json);
            foreach (JObject opponent in opponents)
            {
                opponent["deck"] = opponent["deck"].ToString(Newtonsoft.Json.Formatting.None);
            }
            user.Document.Write("trial", "", new JObject
            {
                ["opponentDecks"] = opponents.ToString(Newtonsoft.Json.Formatting.None),
                ["resetDate"] = AccountCalls.Today(user),
            });
            user.Document.Remove("story", "operation");
            return new JObject { ["userPatch"] = JObject.FromObject(user.Document.TakePatch()) };
        }
    }
}
