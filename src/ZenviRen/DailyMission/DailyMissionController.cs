/*
 * Turns daily-mission UI input into calls on the injected DailyMissionMainModule. Show and close
 * clicks are routed by handler path. The two message classes declared here carry a mission name
 * from a list row to the reward and move-to handlers. Showing is refused while the popup is
 * already up, or when the unlock query reports the feature as not yet available.
 */
using ZenviRen.Data;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using Melvezo;
using IxmeZa;
using static MVUIInputModule;
using SilvervineServerEngine;
using UnityEngine;

namespace ZenviRen.DailyMission
{
    public class OpenMissionRewards : Melvezo.MessageBase
    {
        public string Name;
    }
    public class MoveToMissionObjective : Melvezo.MessageBase
    {
        public string Name;
    }

    class DailyMissionController : Module
	{
        [Injection]
        private DailyMissionMainModule model;

        /// <summary>
        /// The mission popup of the main menu's scene; bound with the screen so it is there to
        /// show the missions.
        /// </summary>
        [SceneObject("DailyMissionPopup")]
        private DailyMissionPopup popup;

        [Handler("DailyMission/Show")]
        void OnTouchDailyMissionButton(MVUIClick msg)
        {
            // Ignores repeat taps while the popup is open, so the menu is not rebuilt and the
            // placement message is not sent again.
            if (DailyMissionPopup.IsShowing)
            {
                return;
            }

            new Melvezo.ToyModule.CreateTapjoyPlacement() { placementID = "EnterDailyQuest" }.Dispatch();

            var unlockCheck = new UnlockMessage.IsAvailableProgressQuery("DailyMission", true );
            // Blocks only when the query was answered and reports the feature locked; an
            // unanswered query lets the menu open.
            if (unlockCheck.Query() == true && !unlockCheck.IsAvailable)
            {
                return;
            }
            
            model.ShowMenu(false);
            SoundModule.PlayUISound(UISound.Click, this);
        }
        [Handler("DailyMission/Close")]
        void OnTouchDailyMissionCloseButton(MVUIClick msg)
        {
            model.CloseMenu();
            SoundModule.PlayUISound(UISound.Cancel, this);
        }
        [Handler]
        void Handler_OpenMissionRewards(OpenMissionRewards msg)
        {
            model.ShowRewards(msg.Name);
        }
        [Handler]
        void Handler_MoveToMissionObjective(MoveToMissionObjective msg)
        {
            model.MoveToObjective(msg.Name);
        }
    }
}
