/*
 * Drives the guild search panel, which lists either recommended guilds or the results of a name
 * search in one scroll view. Join state arrives through JoiningGuild and is kept in isJoin, which
 * Show reads to pick the layout: joined players get a search-only view with an empty list, others
 * get the comment group and an immediate recommendation request. Requests go out as GuildMessage
 * objects and their replies come back to the ReplyHandler methods, which fill the scroll view and
 * set isRecommend. isRecommend then decides whether dragging the list down asks for fresh
 * recommendations.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using Melvezo;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using static ZenviRen.UI.Guild.GuildMessage;
using ZenviRen.Localization;

namespace ZenviRen.UI.Guild
{
    public partial class GuildSearchUI : MVUIPartBehaviour
    {
        /// <summary>
        /// Messages dispatched elsewhere to open and close this panel.
        /// </summary>
        public class Show : MessageBase {}
        public class Hide : MessageBase {}
        
        [SceneObject("./SearchGroup")]
        RectTransform searchGroup;

        [SceneObject("./GuildSearchInputField")]
        InputField searchInputField;

        [SceneObject("./GuildSearchInputField")]
        EventTrigger inputFieldTrigger;

        [SceneObject("./SearchButton")]
        Button searchButton;

        [SceneObject("./SearchCancelButton")]
        Button searchCancelButton;

        [SceneObject("./ScrollRect")]
        MVScrollRect scrollRect;

        [SceneObject("./ScrollRect/Content")]
        VerticalLayoutGroup scrollLayout;

        [SceneObject("./RecommandGuildTitle")]
        Text titleText;

        [SceneObject("./CommentGroup/CommentText")]
        Text commentText;

        [SceneObject("./EmtpySearch/InputText")]
        Text emptySearchText;

        /// <summary>
        /// Search group height and list bottom padding are kept per join state, and Show applies
        /// one pair: with the defaults, 310 and 0 when joined, 250 and 230 when not.
        /// </summary>
        [TitleGroup("Join")]
        [SerializeField]
        int joinSearchGroupHeight = 310;

        [TitleGroup("Join")]
        [SerializeField]
        int joinScrollBottomPadding;

        [TitleGroup("UnJoin")]
        [SerializeField]
        int unJoinSearchGroupHeight = 250;

        [TitleGroup("UnJoin")]
        [SerializeField]
        int unJoinScrollBottomPadding = 230;

        
        /// <summary>
        /// Last value received from JoiningGuild; read by Show and by the search reply.
        /// </summary>
        bool isJoin;
        /// <summary>
        /// True after a recommendation reply and false after a search reply; gates the pull-down
        /// refresh in OnEndDrag.
        /// </summary>
        bool isRecommend;

        protected override void Awake()
        {
            base.Awake();

            // Tapping the input field puts the buttons back into search mode, so a query left in
            // the field after a search, with the cancel button up, can be edited and sent again.
            var continueEvent = new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerClick,
            };
            continueEvent.callback.AddListener( (data) =>
            {
                searchButton.SetActive( true );
                searchCancelButton.SetActive( false );
            });
            inputFieldTrigger.triggers.Add( continueEvent );

            searchButton.onClick.AddListener( OnClickedSearchButton );
            // Cancel returns to recommendations: it requests them again, restores the search
            // button and clears the query.
            searchCancelButton.onClick.AddListener( () =>
            {
                new RequestRecommendGuild()
                    .Request( this, null );
                
                searchButton.SetActive( true );
                searchCancelButton.SetActive( false );
                
                searchInputField.text = string.Empty;
                
                SoundModule.PlayUISound( Sound.UISound.Click, searchCancelButton.gameObject );
            });
            
            scrollRect.Init();
            scrollRect.onEndDrag = OnEndDrag;

            commentText.SetTextTranslator( "Text/Guild/Title/GuildGuide" );
            emptySearchText.CheckDefaultFont().text = string.Empty;
            emptySearch.SetActive( false );

            // Starts hidden; the Show handler activates it.
            gameObject.SetActive( false );
        }

        [Handler]
        void OnHandler( Show msg )
        {
            gameObject.SetActive( true );

            searchButton.SetActive( true );
            searchCancelButton.SetActive( false );
            emptySearch.SetActive( false );

            searchInputField.text = string.Empty;

            // Joined players get no recommendations here; the list stays empty until a search
            // reply fills it.
            if( isJoin == true )
            {
                titleText.SetTextTranslator( "Text/Guild/Title/SearchResult" );
                scrollLayout.padding.bottom = joinScrollBottomPadding;
                searchGroup.sizeDelta = searchGroup.sizeDelta.OverrideY( joinSearchGroupHeight );

                commentGruop.SetActive( false );

                scrollRect.SetData<IScrollItemData>( new List<IScrollItemData>() );
            }
            else
            {
                titleText.SetTextTranslator( "Text/Guild/Title/RecommandResult" );
                scrollLayout.padding.bottom = unJoinScrollBottomPadding;
                searchGroup.sizeDelta = searchGroup.sizeDelta.OverrideY( unJoinSearchGroupHeight );

                commentGruop.SetActive( true );

                new RequestRecommendGuild()
                    .Request( this, null );
            }

            // Dispatched on every Show, whichever join state is active.
            new ToyModule.CreateTapjoyPlacement()
            {
                placementID = "EnterGuildSearch"
            }.Dispatch();
        }

        [Handler]
        void OnHandler( Hide msg )
        {
            gameObject.SetActive( false );
        }
        
        [ReplyHandler]
        void OnHandler( RequestSearchedGuildList msg )
        {
            // Clearing this stops pull-down refreshes from replacing search results with
            // recommendations.
            isRecommend = false;

            titleText.SetTextTranslator( "Text/Guild/Title/SearchResult" );
            
            if( msg.SearchedDataList.Count > 0 )
            {
                emptySearch.SetActive( false );

                var scrollData = new List<IScrollItemData>();
                foreach( var data in msg.SearchedDataList )
                    scrollData.Add( new GuildSearchScrollData{ DetailData = data } );

                scrollRect.SetData<IScrollItemData>( scrollData );
            }
            else
            {
                // No match: the empty-search panel appears with the typed query echoed in it.
                emptySearch.SetActive( true );

                emptySearchText.CheckDefaultFont().text = searchInputField.text;
                scrollRect.SetData<IScrollItemData>( new List<IScrollItemData>() );
            }

            // Only players without a guild can return to recommendations, so only they get the
            // cancel button.
            if( !this.isJoin )
            {
                searchButton.SetActive( false );
                searchCancelButton.SetActive( true );

                return;
            }
        }
        
        [ReplyHandler]
        void OnHandler( RequestRecommendGuild msg )
        {
            isRecommend = true;

            titleText.SetTextTranslator( "Text/Guild/Title/RecommandResult" );
            
            if( msg.RecommendDataList.Count > 0 )
            {
                emptySearch.SetActive( false );

                var scrollData = new List<IScrollItemData>();
                foreach( var data in msg.RecommendDataList )
                    scrollData.Add( new GuildSearchScrollData{ DetailData = data } );
                
                scrollRect.SetData<IScrollItemData>( scrollData );
            }
            else
            {
                // An empty recommendation reply still fills the list with five entries that have
                // no DetailData, which the items draw as disabled empty slots.
                var scrollData = new List<IScrollItemData>();
                for( int i = 0; i < 5; ++i )
                    scrollData.Add( new GuildSearchScrollData() );

                scrollRect.SetData<IScrollItemData>( scrollData );
            }
        }
        
        [Handler]
        void OnHandler( JoiningGuild msg )
        {
            isJoin = msg.IsJoin;
        }
        
        void OnEndDrag()
        {
            // Example: releasing the drag with the content at y -120 while recommendations are
            // shown sends a new request; -80, or any position while search results are shown, does
            // not.
            if( scrollRect.content.anchoredPosition.y < -100f
                && isRecommend == true )
            {
                new GuildMessage.RequestRecommendGuild()
                    .Request( this, null );
            }
        }

        void OnClickedSearchButton()
        {
            // An empty query sends nothing, but the click sound still plays.
            if( !searchInputField.text.IsNullOrEmpty() )
                new GuildMessage.RequestSearchedGuildList()
                {
                    GuildName = searchInputField.text
                }.Request( this, null );
            
            SoundModule.PlayUISound( Sound.UISound.Click, searchButton.gameObject );
        }
    } //class : GuildSearchUI
} //namespace ZenviRen.UI.Guild
