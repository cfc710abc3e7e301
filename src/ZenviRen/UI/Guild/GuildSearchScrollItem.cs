/*
 * Renders one guild row in the search list from a GuildSearchScrollData and opens that guild's
 * info popup when tapped. SetData stores the entry's detail data, which the click listener added
 * in Awake reads at click time, so the popup shows the guild the row currently holds. Entries with
 * no detail data become disabled empty slots.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using Melvezo;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using ZenviRen.Localization;

namespace ZenviRen.UI.Guild
{
    public class GuildSearchScrollItem : ScrollItem
    {
        [SceneObject("./")]
        StatusSelector statusSelector;
        
        [SceneObject("./")]
        Button button;

        [SceneObject("./Emblem")]
        Image emblem;

        [SceneObject("./GuildNameText")]
        Text guildNameText;

        [SceneObject("./Text_LV")]
        Text levelText;

        [SceneObject("./Text_Member")]
        Text memberCountText;

        GuildDetailData data;

        protected override void Awake()
        {
            base.Awake();
            
            button.onClick.AddListener(() =>
            {
                new GuildInfoPopup.Show()
                {
                    DetailData = this.data
                }.Dispatch();
                
                SoundModule.PlayUISound(Sound.UISound.Click, this.button);
            });
        }

        /// <summary>
        /// scrollData must be a GuildSearchScrollData; a null DetailData, as in the placeholder
        /// rows the search panel builds, takes the empty branch.
        /// </summary>
        public override void SetData( IScrollItemData scrollData )
        {
            data = (scrollData as GuildSearchScrollData).DetailData;
            
            if( data != null )
            {
                emblem.sprite = GuildEmblemDataTable.GetEmblem( data.OptionData.EmblemName );

                guildNameText.CheckDefaultFont().text = data.BasicData.GuildName;
                levelText.CheckDefaultFont().text = data.GuildLevel.ToString();
                memberCountText.CheckDefaultFont().text
                    = string.Format( "{0}/{1}", data.MemberCount, data.MaxMember );

                // Status is chosen by exact equality: 30/30 selects MaxMember, while 29/30 selects
                // Default.
                statusSelector.Set( data.MemberCount != data.MaxMember ?
                    "Default" : "MaxMember" );

                button.interactable = true;
            }
            else
            {
                statusSelector.Set( "EmptyGuild" );

                // Disabling the button keeps the click listener from opening a popup with null
                // data.
                button.interactable = false;
            }
            
        }
    } //class : GuildSearchScrollItem
} //namespace ZenviRen.UI.Guild
