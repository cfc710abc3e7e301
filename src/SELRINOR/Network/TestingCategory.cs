using System;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    /// <summary>
    /// The server's test calls, for the debug tools.
    /// </summary>
    public class TestingCategory : RPCCategory
    {
        public TestingCategory(ISilvervineConnection connection) : base(connection, "Testing")
        {
        }

        public void SetStoryProgressAsync(string stageType, string stageId, Action<Testing_SetStoryProgress.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("SetStoryProgress", new Testing_SetStoryProgress.Arg(stageType, stageId), callback, errorCallback);
        }

        public void ForceResetTrialAsync(Action<Testing_ForceResetTrial.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ForceResetTrial", new Testing_ForceResetTrial.Arg(), callback, errorCallback);
        }

        public void IncreaseRankingPVPWinAsync(Action<Testing_IncreaseRankingPVPWin.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("IncreaseRankingPVPWin", new Testing_IncreaseRankingPVPWin.Arg(), callback, errorCallback);
        }

        public void IncreaseRankingPVPLoseAsync(Action<Testing_IncreaseRankingPVPLose.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("IncreaseRankingPVPLose", new Testing_IncreaseRankingPVPLose.Arg(), callback, errorCallback);
        }

        public void ClearRankingPVPRecordAsync(Action<Testing_ClearRankingPVPRecord.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ClearRankingPVPRecord", new Testing_ClearRankingPVPRecord.Arg(), callback, errorCallback);
        }
    }
}
