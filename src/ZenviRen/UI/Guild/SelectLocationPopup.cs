/*
 * Location picker popup. Show opens it, builds the location buttons once from the GetLocationList
 * query, moves the content to the caller's PopupRoot and marks the selected location's button. A
 * button click dispatches SelectLocation only when the chosen name differs from the current one,
 * then closes.
 */
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public partial class SelectLocationPopup : BasePopup
    {
        public class Show : MessageBase
        {
            public string SelectedLocation;
            public Transform PopupRoot;
        }

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./Content")]
        private Transform content;

        private List<StatusSelector> selectorList;

        private List<GuildLocationData> locationDataList;

        /// <summary>
        /// Guards the one-time button build in Initialize.
        /// </summary>
        private bool init;

        /// <summary>
        /// Location from the latest Show. Click handlers compare against it.
        /// </summary>
        private string location;

        protected override void Awake()
        {
            base.Awake();
            bgTrigger.AddListener(delegate
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
            });
            gameObject.SetActive(value: false);
        }

        [Handler]
        private void OnHandler(Show msg)
        {
            Open();
            Initialize();
            content.position = msg.PopupRoot.position;
            location = msg.SelectedLocation;
            for (int i = 0; i < selectorList.Count; i++)
            {
                // Relies on selectorList and locationDataList sharing order, which Initialize
                // builds together.
                selectorList[i].Set((!(location == locationDataList[i].name)) ? "UnSelected" : "Selected");
            }
        }

        private void Initialize()
        {
            if (init)
            {
                return;
            }
            GuildMessage.GetLocationList getLocationList = new GuildMessage.GetLocationList();
            // locationDataList is assigned only when the query succeeds.
            if (getLocationList.Query())
            {
                locationDataList = getLocationList.LocationDataList;
            }
            selectorList = new List<StatusSelector>();
            for (int i = 0; i < locationDataList.Count; i++)
            {
                // The first location reuses buttonSample itself, and the others are clones
                // appended to content. Click lookups use sibling index, which maps to the list
                // only if buttonSample is content's first child.
                GameObject button = (i == 0) ? buttonSample : Instantiate(buttonSample, content);
                button.GetComponentInChildren<Text>().CheckDefaultFont().text = locationDataList[i].name;
                button.GetComponent<Button>().onClick.AddListener(delegate
                {
                    string name = locationDataList[button.transform.GetSiblingIndex()].name;
                    if (name != location)
                    {
                        new GuildMessage.SelectLocation
                        {
                            SelectedLocation = name
                        }.Dispatch();
                    }
                    Close();
                    SoundModule.PlayUISound(UISound.Click, button.gameObject);
                });
                selectorList.Add(button.GetComponent<StatusSelector>());
            }
            // An empty location list makes this index -1 and throws.
            selectorList[selectorList.Count - 1].Set("Last");
            init = true;
        }
    }
}
