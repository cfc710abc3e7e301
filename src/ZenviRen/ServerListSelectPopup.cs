/*
 * Modal popup listing servers for the player to pick one before start-scene loading continues.
 * Init builds a row of data for each server, marks the row whose name matches the given name, and
 * passes the list to the scroll rect. Each row's click callback leads to OnClickItem, which sets
 * the selected state on the live rows by name and records the chosen row. The Select button
 * dispatches ResumeStartSceneLoadingAfterSelectServer with that row's Id, then asks for the popup
 * instance to be destroyed. Awake hides the popup, so Init has to run for it to appear.
 */
using ZenviRen;
using ZenviRen.Sound;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.Modal.ModalModule;
using Melvezo;
using IxmeZa;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Localization;

namespace ZenviRen
{
    namespace UI
    {
        namespace Modal
        {
            /// <summary>
            /// Row data. OnClick receives Name rather than Id, so rows are matched for selection by
            /// their name.
            /// </summary>
            public class ServerListScrollItemData : IScrollItemData
            {
                public string Name;
                public string Address;
                public bool Selected;
                public int Id;
                public System.Action<string> OnClick;
            }

            public class ServerListScrollItem : ScrollItem
            {
                [SceneObject("./")]
                Button button;

                [SceneObject("./ServerName")]
                Text serverName;

                [SceneObject("./DescriptionText")]
                Text description;

                [SceneObject("./Select")]
                StatusSelector statusSelector;

                ServerListScrollItemData itemData;
                System.Action<string> onClickButton;

                public bool Selected { get; private set; }

                protected override void Awake()
                {
                    base.Awake();

                    // Two listeners run in order on each click: the selection callback, then the
                    // click sound.
                    button.onClick.AddListener(OnSelect);

                    button.onClick.AddListener(() =>
                    {
                        SoundModule.PlayUISound(UISound.Click, button.gameObject);
                    });
                }

                public override void SetData(IScrollItemData data)
                {
                    // SetData expects a ServerListScrollItemData; for any other type the cast
                    // gives null and the lines below throw on itemData.
                    itemData = data as ServerListScrollItemData;

                    serverName.CheckDefaultFont().text = itemData.Name;
                    description.CheckDefaultFont().text = itemData.Address;
                    onClickButton = itemData.OnClick;
                    SetSelect(itemData.Selected);
                }

                public ServerListScrollItemData GetItemData()
                {
                    return itemData;
                }

                /// <summary>
                /// Changes only this row's flag and visual state; OnClickItem does the coordination
                /// across rows.
                /// </summary>
                public void SetSelect(bool selected)
                {
                    Selected = selected;
                    statusSelector.Set(Selected == false ? "UnSelect" : "Select");
                }

                void OnSelect()
                {
                    // A click on the row that is already selected is ignored, so the popup is not
                    // called back again for the same server.
                    if (Selected == false && onClickButton != null)
                        onClickButton(itemData.Name);
                }
            }

            public class ServerListSelectPopupMessage
            {
                public class SetServerList : MessageBase
                {
                    public List<ServerListScrollItemData> ServerList;
                }
            }

            public class ServerListData : MessageBase
            {
                public string SelectedServerName;
                public List<ServerListScrollItemData> ServerList;
            }

            /// <summary>
            /// Carries the Id of the server picked in the popup when Select is pressed.
            /// </summary>
            public class ResumeStartSceneLoadingAfterSelectServer : MessageBase
            {
                public int Id;
            }

            public class ServerListSelectPopup : MVUIPartBehaviour
            {
                [SceneObject("./")]
                StatusSelector statusSelector;

                [SceneObject("./ScrollRect")]
                MVScrollRect scrollRect;

                [SceneObject("./SelectButton")]
                Button selectButton;

                /// <summary>
                /// The row the Select button will commit; it stays null until a name matches in
                /// Init or a row is clicked.
                /// </summary>
                ServerListScrollItemData currentServerData;

                protected override void Awake()
                {
                    base.Awake();

                    statusSelector = GetComponent<StatusSelector>();
                    selectButton.onClick.AddListener(OnClickSelect);
                    // Hidden until Init is called.
                    gameObject.SetActive(false);

                    selectButton.onClick.AddListener(OnClickSelectButtonSound);
                }

                public void Init(List<OpenServerListPopupMessage.ServerData> serverList, string selectedServerName)
                {
                    gameObject.SetActive(true);
                    statusSelector.Set("Open");

                    var list = new List<ServerListScrollItemData>();

                    foreach (var serverData in serverList)
                    {
                        var itemDataForList = new ServerListScrollItemData
                        {
                            Name = serverData.ServerName,
                            Address = serverData.GameServer,
                            Selected = (serverData.ServerName == selectedServerName),
                            Id = serverData.Id,
                            OnClick = OnClickItem
                        };

                        list.Add(itemDataForList);

                        // If no server has the given name, currentServerData keeps its previous
                        // value, and on a first Init Select does nothing until a row is clicked.
                        if (selectedServerName == itemDataForList.Name)
                            currentServerData = itemDataForList;
                    }

                    // The scroll rect is initialised before it receives data.
                    scrollRect.Init();
                    scrollRect.SetData(list);
                }

                void OnClickItem(string serverName)
                {
                    // Walks the row views the scroll rect currently holds, skips rows without
                    // data, and selects those whose name matches while clearing the rest.
                    foreach (ServerListScrollItem item in scrollRect.GetItemList())
                    {
                        var itemData = item.GetItemData();

                        if (itemData == null)
                            continue;

                        if (serverName == itemData.Name)
                        {
                            item.SetSelect(true);
                            currentServerData = itemData;
                        }
                        else
                        {
                            item.SetSelect(false);
                        }
                    }
                }

                void OnClickSelect()
                {
                    if (currentServerData == null)
                        return;
                    // The resume message goes out before the popup destroys itself.
                    new ResumeStartSceneLoadingAfterSelectServer { Id = currentServerData.Id }.Dispatch();
                    new DestroyModalInstanceMessage { Target = gameObject }.Dispatch();
                }

                void OnClickSelectButtonSound()
                {
                    SoundModule.PlayUISound(UISound.Confirm);
                }
            }
        }
    }
}
