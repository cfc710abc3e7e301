/*
 * An invisible Graphic that stretches its RectTransform over its parent and, when enabled, insets
 * it by a device's safe-area margins, scaled from device pixels to canvas units. The device table
 * and the enable flag are static, loaded lazily and shared by all instances. Instances are kept as
 * weak references so that static calls can refresh every live one. A single shared coroutine,
 * started on the first OnEnable, polls orientation and swaps the top and bottom margins for
 * upside-down portrait.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IxmeZa;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

using Melvezo;

namespace ZenviRen.UI
{
    [ExecuteInEditMode]
    public class NotchSupport : Graphic
    {
        [System.Serializable]
        public class NotchDeviceData
        {
            public string Name;

            public int ScreenWidth;
            public int ScreenHeight;
            public int CornerRadius;

            public bool HasNotch;
            public int NotchWidth;
            public int NotchHeight;

            /// <summary>
            /// Margins are in device pixels for a screen ScreenWidth wide. Refresh converts them
            /// using the canvas width divided by ScreenWidth.
            /// </summary>
            public int SafetyMarginLeftRight;
            public int SafetyMarginTop;
            public int SafetyMarginBottom;

            /// <summary>
            /// Compared exactly against SystemInfo.deviceModel; one entry can list several model
            /// strings.
            /// </summary>
            public List<string> DeviceModels = new List<string>();
        }

        static Color safetyAreaColor = new Color(1f, 0f, 0f, 0.2f);

        static List<NotchDeviceData> devices;
        /// <summary>
        /// Stays null until Enabled is first read, then caches the config value until
        /// ReloadDeviceData resets it.
        /// </summary>
        static bool? enable = null;

        static List<WeakReference<NotchSupport>> instances = new List<WeakReference<NotchSupport>>();
        static Chore flipTracker = null;

        /// <summary>
        /// Loads the JSON once on first access. After ReloadDeviceData sets devices to null, the
        /// next access loads it again.
        /// </summary>
        private static List<NotchDeviceData> Devices { get => devices ?? (devices = BundleResources.LoadJson<List<NotchDeviceData>>("Data/NotchSupportData")); }

        int Selected { get; set; }

        /// <summary>
        /// notch 보정을 사용할 것인가?
        /// </summary>
        public static bool Enabled { get => (bool)(enable ?? (enable = GameSystem.Config.GetBool("UseNotchSupport", FindMatchedDevice() != -1))); }

        /// <summary>
        /// In upside-down portrait the physical top edge is at the bottom of the screen, so the top
        /// and bottom margins swap.
        /// </summary>
        public float MarginTop => flipPortrait ? Devices[Selected].SafetyMarginBottom : Devices[Selected].SafetyMarginTop;
        public float MarginBottom => flipPortrait ? Devices[Selected].SafetyMarginTop : Devices[Selected].SafetyMarginBottom;
        public float MarginLeft => Devices[Selected].SafetyMarginLeftRight;
        public float MarginRight => Devices[Selected].SafetyMarginLeftRight;

        /// <summary>
        /// Example: a rect 750 wide on a device with ScreenWidth 1125 gives 0.667.
        /// </summary>
        public float MarginRatio => rectTransform.rect.width / Devices[Selected].ScreenWidth;

        DrivenRectTransformTracker tracker;

        /// <summary>
        /// Dead entries are removed during the walk. The index is stepped back so that slot i is
        /// examined again after a removal.
        /// </summary>
        static void ForEachInstance(System.Action<NotchSupport> action)
        {
            for (int i = 0; i < instances.Count; i++)
            {
                if (!instances[i].IsAlive)
                {
                    instances.SwitchingRemoveAt(i--);
                }
                else
                {
                    action(instances[i].Target);
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();


            // Not a raycast target and black; OnPopulateMesh draws nothing, so the component only
            // shapes layout.
            raycastTarget = false;
            material = null;
            color = Color.black;

            // Awake starts from entry 0. OnEnable later tries the matched device, and SetData
            // ignores -1, so an unknown model keeps entry 0.
            Selected = 0;

            SetData(Selected);

            // When Enabled is false the component switches itself off here, and OnEnable work
            // waits until something enables it.
            enabled = Enabled;

            instances.Add(new WeakReference<NotchSupport>(this));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // This removes this instance's entry and entries already reported dead.
            for (int i = 0; i < instances.Count; i++)
            {
                if (!instances[i].IsAlive || ReferenceEquals(instances[i].Target, this))
                {
                    instances.SwitchingRemoveAt(i--);
                }
            }
        }

        /// <summary>
        /// The loop ends once no instances remain, then clears flipTracker so that a later OnEnable
        /// starts a new coroutine. 333/1000f polls about every 0.333 s.
        /// </summary>
        IEnumerator FlipTrack()
        {
            while (instances.Any())
            {
                yield return WaitFor.Seconds(333 / 1000f);

                SetPortrait(Input.deviceOrientation);
            }

            flipTracker = null;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // 최초 켜질때까지 코루틴을 미룸. 꺼둔 채로 만들때도 있음. 
            if (flipTracker == null)
            {
                // flipTracker is static, so one coroutine serves all instances.
                flipTracker = Chore.Execute(FlipTrack);
            }

            SetData(FindMatchedDevice());

            // Self manage for reset
            tracker = new DrivenRectTransformTracker();
            // Marks every RectTransform property as driven by this component while it is enabled.
            tracker.Add(this, rectTransform, DrivenTransformProperties.All);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // After the tracker is cleared, Refresh runs with enabled false, leaving a
            // full-stretch rect with zero offsets that is no longer driven.
            tracker.Clear();

            Refresh();

            SetVerticesDirty();
        }

        /// <summary>
        /// Returns the first table index whose model list contains the exact device model, or -1
        /// when none match or the table is empty.
        /// </summary>
        private static int FindMatchedDevice()
        {
            Debug.Log("DEVICE MODEL:" + SystemInfo.deviceModel);

            for (int i = 0; i < Devices.Count; i++) // For each known devices.
            {
                foreach (string model in Devices[i].DeviceModels) // For each known device models, we can have multiply models for same device.
                {
                    if (SystemInfo.deviceModel == model) // If we have match, time to get out.
                    {
                        return i;
                    }
                }
            }

            return -1; // Otherwise return -1.
        }

        /// <summary>
        /// Clears both caches and re-matches the device. Each live instance's enabled state is
        /// recomputed from config, while the static enable cache refills only on the next Enabled
        /// read.
        /// </summary>
        public static void ReloadDeviceData()
        {
            devices = null;
            enable = null;

            var matchedDeviceIdx = FindMatchedDevice();

            ForEachInstance(instance =>
            {
                instance.enabled = GameSystem.Config.GetBool("UseNotchSupport", matchedDeviceIdx != -1);

                instance.SetData(matchedDeviceIdx);
            });
        }

        //Runtime value change and refresh
        public void SetData(int index)
        {
            // Out-of-range indexes, including -1 from a failed match, are ignored and the previous
            // selection stays.
            if (index < 0 || index >= Devices.Count)
            {
                return;
            }

            Selected = index;

            FillInternal();

            Refresh();

            SetVerticesDirty();
        }

        static bool flipPortrait = false;
        static System.Action<NotchSupport> mpb;

        /// <summary>
        /// Only the two portrait orientations change the flag; landscape, face-up, face-down and
        /// unknown leave it as it was. Instances are refreshed only on a change, and the delegate
        /// is cached in mpb so it is created once.
        /// </summary>
        public static void SetPortrait(DeviceOrientation orientation)
        {
            var prevValue = flipPortrait;

            if (orientation == DeviceOrientation.PortraitUpsideDown) flipPortrait = true;
            else if (orientation == DeviceOrientation.Portrait) flipPortrait = false;

            if (prevValue != flipPortrait)
                ForEachInstance(mpb ?? (mpb = instance =>
                {
                    instance.Refresh();
                }));
        }

        void Refresh()
        {
            if (Selected < 0 || Selected >= Devices.Count)
                return;

            // Without a parent canvas, nothing is changed.
            if (canvas == null)
            {                
                return;
            }

            // Driving is released before the properties are rewritten and added again after the
            // offsets are set.
            if (enabled)
            {
                tracker.Clear();
            }

            // Resetting object.
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchoredPosition3D = Vector3.zero;
            rectTransform.pivot = Vector2.one * 0.5f;
            rectTransform.sizeDelta = Vector2.zero;

            if (enabled) // Apply padding depending on notch presence in portrait and landscape modes.
            {
                NotchDeviceData device = Devices[Selected];
                var canvasRT = canvas.GetComponent<RectTransform>();
                var referenceResolution = canvasRT.rect;

                // The scale uses the canvas width. Example with the iPhone X entry on a 750-wide
                // canvas: 750/1125 = 0.667, top 132 becomes 88 and bottom 102 becomes 68. That
                // gives offsetMin.y 68 and offsetMax.y -88, and the two swap when flipped.
                float rect = referenceResolution.width / device.ScreenWidth;
                rectTransform.offsetMin = new Vector2(device.SafetyMarginLeftRight, flipPortrait ? device.SafetyMarginTop : device.SafetyMarginBottom) * rect;
                rectTransform.offsetMax = new Vector2(-device.SafetyMarginLeftRight, flipPortrait ? -device.SafetyMarginBottom : -device.SafetyMarginTop) * rect;
            }
            else // Reset position and padding.
            {
                rectTransform.offsetMin = Vector2.zero;
                rectTransform.offsetMax = Vector2.zero;
            }

            if (enabled)
            {
                tracker.Add(this, rectTransform, DrivenTransformProperties.All);
            }

            // GetComponentsInChildren also returns helpers on this object itself. Each helper
            // refreshes after this rect has been set.
            NotchSupportHelper[] helpers = GetComponentsInChildren<NotchSupportHelper>();

            if (helpers != null)
            {
                foreach (NotchSupportHelper helper in helpers)
                {
                    helper.Refresh();
                }
            }
        }

        void AddDefaultData()
        {
            // Inserts the built-in entry only when the loaded table is empty, changing the shared
            // cached list for every instance.
            if (!Devices.Any())
            {
                Devices.Insert(
                    index: 0,
                    item: new NotchDeviceData()
                    {
                        Name = "iPhone X",
                        DeviceModels = new List<string> { "iPhone10,3", "iPhone10,6" },
                        ScreenWidth = 1125,
                        ScreenHeight = 2436,
                        CornerRadius = 120,
                        HasNotch = true,
                        NotchWidth = 627,
                        NotchHeight = 90,
                        SafetyMarginLeftRight = 0,
                        SafetyMarginTop = 132,
                        SafetyMarginBottom = 102
                    }
                    );
            }
        }

        Material MyMaterial => null;

        void FillInternal()
        {
        }

        /// <summary>
        /// Clearing the vertex helper means no geometry is ever drawn.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }

        /// <summary>
        /// Left empty, so material changes never mark the graphic for a rebuild.
        /// </summary>
        public override void SetMaterialDirty()
        {
        }
    }
}
