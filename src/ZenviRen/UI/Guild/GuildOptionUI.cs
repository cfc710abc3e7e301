/*
 * Builds and drives the guild option form shared by guild creation and option editing, with the
 * mode chosen by the serialized state field. Awake builds every control once. SetData pushes a
 * GuildOptionData into the controls, GetData reads them back, and ResetOption returns them to
 * defaults. Toggle listeners keep the emblem, join limit and open type fields in step with the UI,
 * and muteSound silences their sounds while values are set from code. The single input field holds
 * the guild name in Create state and the notice in Option state.
 */
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class GuildOptionUI : MVUIPartBehaviour
    {
        /// <summary>
        /// Create makes the input field hold the guild name and Option makes it hold the notice;
        /// SetData, GetData and GetGuildName all switch on this.
        /// </summary>
        public enum State
        {
            Create,
            Option
        }

        #region Emblem Option        
        /// <summary>
        /// Set by the emblem toggle listeners and by SetData; GetData sends its name.
        /// </summary>
        Sprite selectedEmblem;
        List<Sprite> emblemList;
        List<Toggle> emblemToggleList;

        [SceneObject("./ToggleEmblem")]
        Toggle emblemToggleSample;

        [SceneObject("./SelectEmblem/ToggleRoot")]
        Transform emblemRoot;
        #endregion

        #region Notice Option
        [SceneObject("./InputField")]
        InputField inputField;
        #endregion

        #region Location Option
        [SceneObject("./Dropdown_Location")]
        Button locationButton;

        [SceneObject("./Dropdown_Location/Text")]
        Text locationText;

        [SceneObject("./LoccationPopupRoot")]
        Transform popupRoot;

        /// <summary>
        /// Starts as the label's text and is replaced by SetData, ResetOption or a SelectLocation
        /// message.
        /// </summary>
        string selectedLocation;
        #endregion

        #region Join Option
        [SceneObject("./SelectJoinLimitType")]
        Transform limitTypeRoot;

        LimitType limitType;
        List<Toggle> limitTypeToggleList;
        #endregion

        #region Open Type        
        [SceneObject("./SelectOpenType")]
        Transform openTypeRoot;

        OpenType openType;
        List<Toggle> openTypeToggleList;
        #endregion

        #region Level Limit Option        
        [SceneObject("./SelectLevelLimited/NumberText")]
        Text levelLimitText;

        [SceneObject("./SelectLevelLimited/DoubleSlider")]
        DoubleSlider levelLimitSlider;

        [SceneObject("./SelectLevelLimited/DoubleSlider/CurrentMinLevelText")]
        Text levelLimitMinText;

        [SceneObject("./SelectLevelLimited/DoubleSlider/CurrentMaxLevelText")]
        Text levelLimitMaxText;         

        #endregion

        [SerializeField]
        State state;

        string guildName;
        /// <summary>
        /// Set by InitContents; ResetOption does nothing until it is true.
        /// </summary>
        bool initialize;
        /// <summary>
        /// True while SetData or ResetOption changes toggles from code, so the toggle listeners
        /// skip their sounds.
        /// </summary>
        bool muteSound;

        protected override void Awake()
        {
            base.Awake();
            InitContents();            
        }

        [Handler]
        void OnSelectLocation(GuildMessage.SelectLocation msg)
        {
            selectedLocation = msg.SelectedLocation;
            locationText.CheckDefaultFont().text = msg.SelectedLocation;
        }

        public void SetData(GuildOptionData data, string guildName)
        {
            muteSound = true;

            #region Emblem
            var emblem = GuildEmblemDataTable.GetEmblem(data.EmblemName);
            // Looks for the table sprite among the created emblem toggles; an unknown name (index
            // -1) falls back to switching on the first toggle.
            var index = emblemList.FindIndex(sprite => sprite == emblem);
            if (index != -1)
            {
                emblemToggleList[index].isOn = true;
            }
            else
            {
                emblemToggleList[0].isOn = true;
            }
            // Assigned after the toggle because a toggle that is already on raises no change
            // event. The field ends as the table sprite for data.EmblemName, whichever toggle was
            // switched on.
            selectedEmblem = emblem;
            this.guildName = guildName;
            #endregion

            #region Notice
            switch (state)
            {
                case State.Create:
                    inputField.text = guildName;
                    break;
                case State.Option:
                    inputField.text = data.Notice;
                    break;
            }
            #endregion

            #region Location
            locationText.CheckDefaultFont().text = data.Location;
            selectedLocation = data.Location;
            #endregion

            #region JoinLimit
            // The enum value is used as a list position, while the listeners map a toggle's
            // sibling index back to the enum, so the toggles' child order must match the enum
            // order.
            limitTypeToggleList[(int)data.LimitType].isOn = true;
            #endregion

            #region OpenType
            openTypeToggleList[(int)data.OpenType].isOn = true;
            #endregion

            #region LevelLimit
            // The slider can be edited only for the Level join limit, but the saved range is
            // loaded either way.
            levelLimitSlider.interactable = data.LimitType == LimitType.Level;
            levelLimitSlider.LeftValue = data.MinLimitLevel;
            levelLimitSlider.RightValue = data.MaxLimitLevel;
            #endregion

            muteSound = false;
        }

        public GuildOptionData GetData()
        {
            // Notice is sent empty in Create state, where the input field holds the name instead;
            // the slider values are cast to int.
            return new GuildOptionData()
            {
                EmblemName = selectedEmblem.name,
                Notice = state == State.Option ? inputField.text : string.Empty,
                Location = selectedLocation,
                LimitType = limitType,
                OpenType = openType,
                MinLimitLevel = (int)levelLimitSlider.LeftValue,
                MaxLimitLevel = (int)levelLimitSlider.RightValue
            };
        }

        public string GetGuildName()
        {
            // In Create state the name is read from the input field; in Option state it is the
            // name that was given to SetData.
            return state == State.Create ? inputField.text : guildName;
        }


        // 옵션 초기화(최초 생성)
        public void ResetOption()
        {
            // Returns until InitContents, called from Awake, has built the toggle lists that the
            // steps below index into.
            if (!initialize) return;

            muteSound = true;

            inputField.text = null;

            #region Emblem
            emblemToggleList[0].isOn = true;
            #endregion

            #region Location
            var getLocationListReq = new GuildMessage.GetLocationList();
            // Defaults to the first entry of the queried location list; if the query fails, the
            // location is left unchanged.
            if(getLocationListReq.Query())
            {
                selectedLocation = getLocationListReq.LocationDataList[0].name;
                locationText.CheckDefaultFont().text = getLocationListReq.LocationDataList[0].name;
            }
            #endregion

            #region JoinLimit
            limitTypeToggleList[0].isOn = true;
            #endregion

            #region OpenType
            openTypeToggleList[0].isOn = true;
            #endregion

            #region LevelLimit
            // Reads the limitType field as the listeners last set it; the default range is levels
            // 1 to 20.
            levelLimitSlider.interactable = limitType == LimitType.Level;
                levelLimitSlider.LeftValue = 1;
            levelLimitSlider.RightValue = 20;
            #endregion

            muteSound = false;
        }

        void InitContents()
        {
            initialize = true;
            InitEmblemButton();            
            InitLocationButton();
            InitJoinLimitTypeToggle();
            InitLevelLimitSlider();
            InitOpenTypeToggle();
        }

        void InitEmblemButton()
        {
            emblemList = GuildEmblemDataTable.GuildEmblemList();
            emblemToggleList = new List<Toggle>();

            foreach (var sprite in emblemList)
            {
                // Creates one clone of the sample toggle per emblem sprite, placed under
                // emblemRoot.
                var instance = UnityEngine.Object.Instantiate(emblemToggleSample, emblemRoot);
                instance.SetActive(true);
                instance.transform.FindChildByName<Image>("Icon").sprite = sprite;
                instance.onValueChanged.AddListener((isOn) =>
                {
                    if (isOn)
                    {
                        // The clone's sibling index maps back into emblemList, so emblemRoot's
                        // children must be exactly these clones in creation order.
                        selectedEmblem = emblemList[instance.transform.GetSiblingIndex()];

                        if (muteSound == false) SoundModule.PlayToggleSound(isOn);
                    }
                });

                emblemToggleList.Add(instance);
            }

            emblemToggleList[0].interactable = true;
        }          

        void InitLocationButton()
        {
            // The label's text at start-up becomes the initial selection.
            selectedLocation = locationText.text;

            locationButton.onClick.AddListener(OnLocationButton);
            // A second listener adds the click sound after OnLocationButton opens the popup.
            locationButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, locationButton.gameObject);
            });
        }

        void InitJoinLimitTypeToggle()
        {
            // Each listener below captures its own toggle, because foreach gives a fresh variable
            // on each pass.
            limitTypeToggleList = new List<Toggle>(limitTypeRoot.GetComponentsInChildren<Toggle>());

            foreach (var toggle in limitTypeToggleList)
            {
                toggle.onValueChanged.AddListener((isOn) =>
                {
                    if (isOn)
                    {
                        limitType = (LimitType)toggle.transform.GetSiblingIndex();
                        levelLimitSlider.interactable = limitType == LimitType.Level;
                        // The range label is refreshed only when switching to Level.
                        if(limitType == LimitType.Level) levelLimitText.CheckDefaultFont().text = $"{levelLimitSlider.LeftValue}~{levelLimitSlider.RightValue}";
                        if (muteSound == false) SoundModule.PlayToggleSound(isOn);
                    }
                });
            }

            // Initial interactability follows whether the second join-limit toggle is on.
            levelLimitSlider.interactable = limitTypeToggleList[1].isOn;
        }

        void InitOpenTypeToggle()
        {
            openTypeToggleList = new List<Toggle>(openTypeRoot.GetComponentsInChildren<Toggle>());

            foreach(var toggle in openTypeToggleList)
            {
                toggle.onValueChanged.AddListener((isOn) =>
                {
                    if (isOn)
                    {
                        // Uses the same sibling-index-to-enum mapping as the join limit toggles.
                        openType = (OpenType)toggle.transform.GetSiblingIndex();
                        if (muteSound == false) SoundModule.PlayToggleSound(isOn);
                    }
                });
            }
        }

        void InitLevelLimitSlider()
        {
            levelLimitText.CheckDefaultFont().text = $"{levelLimitSlider.LeftValue}~{levelLimitSlider.RightValue}";

            levelLimitSlider.leftSlider.onValueChanged.AddListener((value) =>
            {
                // The min and max markers are hidden when the two ends are 3 or fewer levels
                // apart: 10 and 13 hide them, while 10 and 14 show them.
                if (Mathf.Abs(levelLimitSlider.LeftValue - levelLimitSlider.RightValue) <= 3)
                {
                    levelLimitMinText.SetActive(false);
                    levelLimitMaxText.SetActive(false);
                }
                else
                {
                    levelLimitMinText.SetActive(true);
                    levelLimitMaxText.SetActive(true);
                }

                levelLimitText.CheckDefaultFont().text = $"{levelLimitSlider.LeftValue}~{levelLimitSlider.RightValue}";
                levelLimitMinText.CheckDefaultFont().text = value.ToString();

                SoundModule.PlayUISound(UISound.Drag);
            });

            // Mirrors the left handler, but updates the max marker with the right value.
            levelLimitSlider.rightSlider.onValueChanged.AddListener((value) =>
            {
                if (Mathf.Abs(levelLimitSlider.LeftValue - levelLimitSlider.RightValue) <= 3)
                {
                    levelLimitMinText.SetActive(false);
                    levelLimitMaxText.SetActive(false);
                }
                else
                {
                    levelLimitMinText.SetActive(true);
                    levelLimitMaxText.SetActive(true);
                }

                levelLimitText.CheckDefaultFont().text = $"{levelLimitSlider.LeftValue}~{levelLimitSlider.RightValue}";
                levelLimitMaxText.CheckDefaultFont().text = value.ToString();

                SoundModule.PlayUISound(UISound.Drag);
            });
        }        

        void OnLocationButton()
        {
            // Opens the location popup under popupRoot, starting from the current selection.
            var req = new SelectLocationPopup.Show(){SelectedLocation = selectedLocation, PopupRoot = popupRoot};
            req.Dispatch();
        }
    }
}
