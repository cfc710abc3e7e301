/*
 * Shows the create-guild entry panel only while the player is not in a guild: it starts hidden and
 * each JoiningGuild message sets its visibility to the opposite of IsJoin. Its button plays a
 * click and dispatches the message that opens the create-guild popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using Melvezo;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using static ZenviRen.UI.Guild.GuildMessage;

namespace ZenviRen.UI.Guild
{
    public class GuildStartUI : MVUIPartBehaviour
    {
        [SceneObject("./CreateGuildButton")]
        Button createGuildButton;

        protected override void Awake()
        {
            base.Awake();

            createGuildButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound( Sound.UISound.Click, createGuildButton.gameObject );

                new Call_CreateGuildPopup().Dispatch();
            }); 

            gameObject.SetActive( false );
        }

        [Handler]
        void OnJoinGuild( JoiningGuild msg )
        {
            gameObject.SetActive( !msg.IsJoin );
        }
    } //class : GuildStartUI
} //namespace ZenviRen.UI.Guild
