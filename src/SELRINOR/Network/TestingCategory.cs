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
    }
}
