using ZenviRen.Sound;
using Melvezo;
using IxmeZa;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenviRen
{
    namespace UI
    {
        namespace Tab
        {
            /// <summary>
            /// A ToggleGroup that builds a row of tab toggles and reports the chosen index through
            /// onValueChange. Awake rebuilds the tabs from toggleNames when forced or when the
            /// counts differ, adds one listener per toggle, and clears the selection. A listener
            /// ignores off-changes and reselection of currentIndex; otherwise it stores the index,
            /// raises the event, and plays a sound unless MuteCount is above zero. SetIndex changes
            /// the tab from code with the sound muted.
            /// </summary>
            public class TabUI : ToggleGroup
            {
                public class TabUIEvent : UnityEvent<int> { }
                public enum Type
                {
                    Number,
                    String,
                }

                [SerializeField]
                [FoldoutGroup("버튼 생성기")]
                List<string>    toggleNames = new List<string>();
                [SerializeField]
                [HideInInspector]
                List<Toggle>    toggles = new List<Toggle>();

                [SerializeField]
                [FoldoutGroup("버튼 생성기")]
                Type            type = Type.Number;

                [SerializeField]
                [LabelText("초기화시 강제로 새로 생성")]
                bool            isForcedInit = false;

                const string    PREFAB_PATH = "Prefabs/UI/";
                const string    PREFAB_NAME_N = "TabMenu_Skyblue40_Number";
                const string    PREFAB_NAME_S = "TabMenu_Skyblue40";

                /// <summary>
                /// -1 means no tab is selected, as after ResetIndex.
                /// </summary>
                int             currentIndex;

                [NonSerialized]
                public TabUIEvent   onValueChange = new TabUIEvent();

                public int  Count
                {
                    get { return toggles.Count; }
                }
                /// <summary>
                /// Nonzero while SetIndex is changing a toggle from code; the listener checks it to
                /// suppress the toggle sound.
                /// </summary>
                public int  MuteCount { get; private set; }

                protected override void Awake()
                {
                    base.Awake();

                    // Toggles are serialized, so tabs built earlier are kept unless a rebuild is
                    // forced or toggleNames has a different count.
                    if (isForcedInit || toggleNames.Count != toggles.Count)
                    {
                        InitToggles();
                    }
                    InitEvent();

                    ResetIndex();
                }

                public void ResetIndex()
                {
                    currentIndex = -1;
                    SetAllTogglesOff();
                }

                public void SetIndex(int index, bool useEvent = false)
                {
                    // Without useEvent, currentIndex is set first, so the listener sees the same
                    // index and returns: no onValueChange and no sound. With useEvent, the
                    // listener raises the event while MuteCount keeps it silent.
                    if (!useEvent)
                        currentIndex = index;

                    ++MuteCount;

                    var toggle = toggles[index];
                    toggle.GetComponent<Toggle>().isOn = true;

                    --MuteCount;
                }

                public Toggle GetToggleByIndex(int index)
                {
                    return toggles[index];
                }

                public void SetInteractable(int index, bool interactable)
                {
                    var toggle = toggles[index];
                    toggle.GetComponent<Toggle>().interactable = interactable;
                }

                void InitToggles()
                {
                    // Removes every child of this object, not only toggles made here.
                    transform.ClearChildren();
                    toggles.Clear();

                    for (var i = 0; i < toggleNames.Count; ++i)
                    {
                        var name = toggleNames[i];

                        string prefabName = (type == Type.Number ? PREFAB_NAME_N : PREFAB_NAME_S);
                        string prefabPath = PREFAB_PATH + prefabName;

                        var toggleObject = Instantiate(BundleResources.Load<Toggle>(prefabPath), transform);
                        toggleObject.group = this;
                        // Example: the third numbered tab is named "TabMenu_Skyblue40_Number_#2".
                        toggleObject.name = prefabName + "_#" + i;

                        var tabToggle = toggleObject.GetOrAddComponent<TabToggle>();
                        // An empty name falls back to the 1-based position, so index 0 shows "1";
                        // only the last tab hides its divider line.
                        tabToggle.Set(name.Length > 0 ? name : (i + 1).ToString(), i == toggleNames.Count - 1);

                        toggles.Add(toggleObject);
                    }

                    SetAllTogglesOff();
                }

                void InitEvent()
                {
                    for (var i = 0; i < toggles.Count; ++i)
                    {
                        // Copied per iteration so each listener captures its own index rather than
                        // the shared loop variable.
                        var index = i;

                        Toggle toggle = toggles[i];
                        toggle.onValueChanged.AddListener((value) =>
                        {
                            if (!value || index == currentIndex)
                                return;

                            currentIndex = index;

                            onValueChange.Invoke(index);

                            if (MuteCount < 1)
                            {
                                SoundModule.PlayToggleSound(value);
                            }

                        });
                    }
                }
            }
        }
    }
}
