/*
 * Lets the player search for other players by name. Ending an edit in the input field dispatches a
 * search request, shows the searched name and clears the field. The FindedFriendList handler turns
 * each returned user cache into a Recommend-tab row. It then replaces the scroll contents and
 * shows the empty indicator when nothing matched.
 */
using System.Collections.Generic;
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using UnityEngine.UI;

namespace ZenviRen.UI.Friend
{
    public partial class FriendSearchPopup : BasePopup
    {
        [SceneObject("./Button_Back")] private Button backButton;
        [SceneObject("./FriendsSearchInputField")] private InputField inputField;
        [SceneObject("./ScrollRect")] private MVScrollRect scrollRect;
        [SceneObject("./SearchedNameText")] private Text searcedNameText;
        protected override void Awake()
        {
            base.Awake();
            
            backButton.onClick.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel,backButton.gameObject);
            });

            // Searches when editing ends, for example on submit, not on every keystroke.
            inputField.onEndEdit.AddListener(Search);

            // Initialized once here, before the handler fills it with data.
            scrollRect.Init();
        }

        public void Initialize()
        {
            Open();
        }

        [Handler]
        private void Handler(FriendUIModule.FindedFriendList msg)
        {
            var datas = new List<FriendScrollData>();

            foreach (var userCache in msg.UserCacheList)
            {
                // Rows carry only the tab and the cache; FriendType and OnlineFriend keep their
                // default values.
                datas.Add(new FriendScrollData()
                {
                    FriendTab = FriendListType.Recommend,
                    UserCache = userCache
                });
            }

            scrollRect.SetData(datas, 0f, 0);
            // An empty result list shows the empty-search indicator; any result hides it.
            emtpySearch.SetActive(datas.Count == 0);
        }

        private void Search(string text)
        {
            // Ending an edit without typing anything sends no request.
            if (text == string.Empty)
                return;

            var request = new FriendUIModule.RequestSearchFriend();
            request.FriendName = text;
            request.Dispatch(null);

            // The searched name shows at once, before results arrive, and the field is cleared for
            // the next search.
            searcedNameText.CheckDefaultFont().text = text;
            inputField.text = string.Empty;
        }
    }
}
