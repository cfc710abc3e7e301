/*
 * Immutable log entry that pairs the acting player with the finished message; JsonConstructor lets
 * Json.NET fill the readonly fields through the constructor.
 */
using Newtonsoft.Json;

namespace ZenviRen
{
    public class DuelLogText
    {
        public readonly EvtaRel.PlayerNo PlayerNo;

        public readonly string LogMessage;

        [JsonConstructor]
        public DuelLogText(EvtaRel.PlayerNo playerNo, string logMessage)
        {
            this.PlayerNo = playerNo;
            this.LogMessage = logMessage;
        }

    }
}
