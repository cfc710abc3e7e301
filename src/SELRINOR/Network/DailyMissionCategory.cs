/*
 * Forwards DailyMission's Complete call to the inherited Call, its Arg holding the mission name
 * string, with both callbacks passed unchanged.
 */
using System;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class DailyMissionCategory : RPCCategory
    {
        public DailyMissionCategory(ISilvervineConnection connection) : base(connection, "DailyMission")
        {
        }

        public void CompleteAsync(string missionName, Action<DailyMission_Complete.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Complete", new DailyMission_Complete.Arg(missionName), callback, errorCallback);
        }
    }
}
