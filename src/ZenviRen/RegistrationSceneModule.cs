using Melvezo;
using SELRINOR.Network;
using UnityEngine.UI;
using ZenviRen.UI.Modal;

namespace ZenviRen
{
    /// <summary>
    /// The Registration state, reached in the first-run tutorial: the player not yet registered
    /// types a name. A name the server refuses (empty or taken) is said and another may be typed;
    /// an available one makes the user, who logs in, and the tutorial goes on.
    /// </summary>
    public class RegistrationSceneModule : Module
    {
        [SceneObject("RegistrationCanvas/InputField")]
        InputField nameInput;
        [SceneObject("RegistrationCanvas/Button_OK")]
        Button confirmButton;

        [Injection]
        RPCModule rpc;
        [Injection]
        LoginModule loginModule;

        public override void OnRegistered()
        {
            confirmButton.onClick.AddListener(() =>
            {
                var name = nameInput.text;
                rpc.Anonymous.IsAvailableNameAsync(name, ret =>
                {
                    if (ret.isAvailable)
                        loginModule.NewUser(name, e => Say(e.msg));
                    else
                        Say("UnavailableName");
                }, e => Say(e.msg));
            });
        }

        static void Say(string reason)
        {
            new ModalModule.ShowErrorPopupMessage { LocalizePath = "Text/Registration/", FailReason = reason }.Dispatch();
        }

        [Handler]
        void OnHandle(LoginModule.LoginSuccessMessage msg)
        {
            new JoinBattleLineModule.TutorialProceed().Dispatch();
        }
    }
}
