/*
 * Hooks the child button named Button_Exit, so that a click finds the duel scene main module and
 * calls ExitDuel with false.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Melvezo;
using ZenviRen.DuelScene;

namespace ZenviRen.UI
{
    public class QuickExitButton : MonoBehaviour
    {
        void Awake()
        {
            Button button = gameObject.FindChildByName<Button>("Button_Exit");
            button.onClick.AddListener(OnClickButton);
        }

        void OnClickButton()
        {
            DuelSceneMainModule mainModule = GameSystem.FindModule<DuelSceneMainModule>();
            mainModule.ExitDuel(false);
        }
    }
}
