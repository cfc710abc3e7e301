using System;
using EvtaRel;

namespace Program.Tests.Daily
{
    /// <summary>
    /// The program at the main menu, past the attendance popup of the new day's login.
    /// </summary>
    public abstract class DailyTestBase : TestHost
    {
        protected DailyTestBase()
        {
            CloseAttendancePopup();
        }

        protected int Money(MoneyType type)
        {
            return ServerData.User.Money.ReadByKey(type).free;
        }

        /// <summary>
        /// A button's act, as the engine runs it for a click: an exception in it is logged and
        /// the frame goes on. (A blank prefab's tab bar holds no tabs, so a popup that shows its
        /// first tab last fails there, open and wired.)
        /// </summary>
        protected static void AsClick(Action act)
        {
            try
            {
                act();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }
}
