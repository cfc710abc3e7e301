/*
 * Forwards the Account calls to the inherited Call. Each one passes a fixed call name (the
 * method's name without Async), an Arg built from its parameters in their order, and the success
 * and error callbacks unchanged.
 */
using System;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class AccountCategory : RPCCategory
    {
        /// <summary>
        /// Account is the category name given to the base with the connection, and it is also the
        /// prefix of the Arg and Ret types used here.
        /// </summary>
        public AccountCategory(ISilvervineConnection connection) : base(connection, "Account")
        {
        }

        /// <summary>
        /// Attend takes no input, so its Arg is built empty.
        /// </summary>
        public void AttendAsync(Action<Account_Attend.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Attend", new Account_Attend.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// The reward is picked by its type, a name key and an index, passed to the Arg in that
        /// order.
        /// </summary>
        public void ReceiveAttendanceRewardAsync(AttendanceRewardType type, string rewardNameKey, int index, Action<Account_ReceiveAttendanceReward.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReceiveAttendanceReward", new Account_ReceiveAttendanceReward.Arg(type, rewardNameKey, index), callback, errorCallback);
        }

        public void ReceiveExtraExpRewardAsync(Action<Account_ReceiveExtraExpReward.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReceiveExtraExpReward", new Account_ReceiveExtraExpReward.Arg(), callback, errorCallback);
        }

        public void SetTutorialProgressAsync(int progress, Action<Account_SetTutorialProgress.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("SetTutorialProgress", new Account_SetTutorialProgress.Arg(progress), callback, errorCallback);
        }

        public void ReceiveTenCouponItemAsync(string coupon, Action<Account_ReceiveTenCouponItem.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReceiveTenCouponItem", new Account_ReceiveTenCouponItem.Arg(coupon), callback, errorCallback);
        }

        public void ReadEventNewsAsync(Action<Account_ReadEventNews.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadEventNews", new Account_ReadEventNews.Arg(), callback, errorCallback);
        }
    }
}
