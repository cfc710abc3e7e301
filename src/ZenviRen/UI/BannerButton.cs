/*
 * Wires the Button on the same GameObject to a click handler that, only when a MainMenuModule is
 * found, dispatches a UI click event chosen by ClickScene.
 */
using UnityEngine;
using UnityEngine.UI;


namespace ZenviRen.UI
{
    public partial class BannerButton : MonoBehaviour
    {
        private void Awake()
        {
            button = gameObject.GetComponent<Button>();

            // Without a Button component, no listener is added, so clicks are never handled.
            if (button == null)
            {
                return;
            }

            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            MainMenuModule mainMenuModule = Melvezo.GameSystem.FindModule<MainMenuModule>();

            // Outside the main menu, a click only logs an error.
            if (mainMenuModule == null)
            {
                Debug.LogError("메인메뉴가 아닙니다. 배너 버튼이 정상적으로 작동하지 않습니다.");
                return;
            }

            // Any ClickScene value other than these two cases dispatches nothing.
            switch (ClickScene)
            {
                case TargetScene.EventPortal:
                    new MVUIInputModule.MVUIClick().Dispatch("EventMode/Show");
                    break;
                case TargetScene.SpecialMission:
                    new MVUIInputModule.MVUIClick().Dispatch("GoSpecialMission");

                    break;
            }
        }
    }
}
