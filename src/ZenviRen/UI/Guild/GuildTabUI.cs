/*
 * Runs the tab bar shown to guild members, turning tab selections into ChangeTab messages and
 * keeping two tab red-dots in step with GuildModule.Guild_State. JoiningGuild switches between
 * this bar and the search panel: joining shows the bar on its first tab and hides search, while
 * leaving shows search and hides the chat, info and level panels. inputBlock is raised in Awake
 * and lowered once a JoiningGuild message has been handled.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using Melvezo;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.ReddotIndicator;
using ZenviRen.UI.Tab;

namespace ZenviRen.UI.Guild
{
    public partial class GuildTabUI : MVUIPartBehaviour
    {
        public enum Tab
        {
            Chat,
            Info,
            Level,
        }

        [SceneObject("./TabUI")]
        TabUI tabUI;

        [SceneObject("./TabUI/TabMenu_Skyblue40_#0")]
        StatusSelector donateReddot;

        [SceneObject("./TabUI/TabMenu_Skyblue40_#1")]
        StatusSelector joinRequestReddot;

        protected override void Awake()
        {
            base.Awake();
            
            tabUI.onValueChange.AddListener( ( index ) =>
            {
                new GuildMessage.ChangeTab()
                {
                    // The tab index maps straight onto Tab, so the tab order must match Chat,
                    // Info, Level: index 1 selects Info.
                    Tab = ( Tab )index
                }.Dispatch();

                UpdateReddot();
            });

            inputBlock.SetActive( true );
        }

        [Handler]
        void OnJoinGuild( GuildMessage.JoiningGuild msg )
        {
            if( msg.IsJoin )
            {
                gameObject.SetActive( true );

                tabUI.ResetIndex();
                tabUI.SetIndex( 0, true );

                new GuildSearchUI.Hide().Dispatch();
                
                UpdateReddot();
            }
            else
            {
                new GuildSearchUI.Show().Dispatch();
                
                new GuildChatUI.Hide().Dispatch();
                new GuildInfoUI.Hide().Dispatch();
                new GuildLevelUI.Hide().Dispatch();

                gameObject.SetActive( false );
            }

            inputBlock.SetActive( false );
        }

        [Handler]
        void OnHandler( GuildMessage.UpdateJoinRequestReddotUI msg )
        {
            UpdateReddot();
        }

        void UpdateReddot()
        {
            // Guild_State index 0 drives the first tab's dot and index 1 drives the second tab's
            // dot.
            donateReddot.Set( GuildModule.Guild_State[0] ? 
                ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF );

            joinRequestReddot.Set( GuildModule.Guild_State[1] ?
                ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF );
        }
    } //class : GuildTabUI
} //namespace ZenviRen.UI.Guild
