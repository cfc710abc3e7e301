/*
 * Builds a persistent screen-space UI canvas at registration, holding a loading icon and a
 * full-screen input-blocking layer. Show and Hide messages drive them. Show starts a coroutine
 * that turns the icon on after msg.Delay seconds and sets input blocking as requested. Hide
 * cancels that coroutine and turns both off. showChore stays set until Hide, so a second Show is
 * ignored, along with its InputBlock value, even after the icon is visible.
 */
using Melvezo;
using IxmeZa;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public partial class WaitingIndicatorModule : Module
    {
        Transform root;
        Canvas canvas;
        RaycastTarget inputBlockRaycast;
        Chore showChore = null;

        public class Show : MessageBase
        {
            public float Delay;
            public bool InputBlock;
        }

        public class Hide : MessageBase { }

        public override void OnRegistered()
        {
            base.OnRegistered();

            GameObject layerObject = new GameObject("WaitingIndicatorCanvas");
            layerObject.layer = LayerMask.NameToLayer("UI");
            // The canvas survives scene loads, so the indicator is built once per registration.
            GameObject.DontDestroyOnLoad(layerObject);

            canvas = layerObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            // The high sorting order draws the indicator above canvases with lower orders.
            canvas.sortingOrder = 999;
            UpdateCanvasCamera();

            CanvasScaler canvasScaler = layerObject.AddComponent<CanvasScaler>();
            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            canvasScaler.referenceResolution = ScreenEx.DEFAULT_SCREEN_SIZE;
            canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            layerObject.AddComponent<GraphicRaycaster>();

            // 노치 지원
            GameObject notchObject = new GameObject("NotchSupport");
            notchObject.transform.SetParent(layerObject.transform, false);
            notchObject.AddComponent<NotchSupport>();
            root = notchObject.transform;

            GameObject indicatorObject = Resources.Load<GameObject>($"Prefabs/UI/LoadingIcon");
            loadingIcon = GameObject.Instantiate(indicatorObject, root);
            loadingIcon.SetActive(false);

            GameObject commonLayer = new GameObject("CommonLayer");
            commonLayer.transform.SetParent(root);
            // Anchors from 0 to 1 with zero offsets stretch the layer over its whole parent.
            RectTransform rt = commonLayer.GetOrAddComponent<RectTransform>();
            rt.localPosition = Vector3.zero;
            rt.localRotation = Quaternion.identity;
            rt.localScale = Vector3.one;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;

            // The input block is a copy of that stretched layer; its RaycastTarget stays disabled
            // until a Show asks for blocking.
            GameObject lockRaycastLayer = GameObject.Instantiate(commonLayer, root);
            lockRaycastLayer.name = "InputBlock";
            inputBlockRaycast = lockRaycastLayer.AddComponent<RaycastTarget>();
            inputBlockRaycast.enabled = false;

            showChore = null;
        }

        public override void OnUnregistering()
        {
            base.OnUnregistering();
        }

        public void UpdateCanvasCamera()
        {
            // Starts from the main camera, but any camera on the UI layer replaces it; with
            // several, the last one in allCameras wins.
            canvas.worldCamera = Camera.main;
            var cameras = Camera.allCameras;
            foreach (var item in cameras)
            {
                if (item.gameObject.layer == LayerMask.NameToLayer("UI"))
                {
                    canvas.worldCamera = item;
                }
            }
        }

        [Handler]
        void OnHandler(Show msg)
        {
            if (showChore == null)
            {
                showChore = Chore.Execute<float>(ShowWithDelay, msg.Delay);
                // Blocking takes effect at once, while the icon waits for the delay.
                inputBlockRaycast.enabled = msg.InputBlock;
            }
        }

        [Handler]
        void OnHandler(Hide msg)
        {
            if (showChore != null)
            {
                showChore.Cancel();
                showChore = null;
            }
            // Runs even when no Show is pending, so Hide always leaves the icon and blocking off.
            loadingIcon.SetActive(false);
            inputBlockRaycast.enabled = false;
        }

        IEnumerator ShowWithDelay(float delay)
        {
            // A delay of zero or less shows the icon without waiting.
            if (delay > 0f)
                yield return Melvezo.WaitFor.Seconds(delay);
            loadingIcon.SetActive(true);
        }
    }
}
