/*
 * Shows toast popups one at a time on a dedicated overlay canvas. OnRegistered builds a persistent
 * screen-space canvas with a notch-aware root and a stretched CommonLayer that receives popups.
 * Show messages are always queued, and ShowNextToastMessage creates a popup only when none is
 * current; the popup's OnComplete clears the current slot and pulls the next queued message. Hide
 * and update messages act only on the toast currently shown, matched by its text, so queued toasts
 * are not touched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
  public class MessagePopupModule : Melvezo.Module
  {
    //------------------------------------------------------------------------
    // Game Message
    //------------------------------------------------------------------------

    public class ShowToastMessagePopup : MessageBase
    {
      public string Message;
      public bool IsManual;
    }

    public class HideToastMessagePopup : MessageBase
    {
      public string Message;
    }

    public class UpdateToastMessagePopup : MessageBase
    {
      public string Message;
      public string UpdateMessage;
    }

    /// <summary>
    /// Notch-support object under the canvas; CommonLayer sits beneath it.
    /// </summary>
    Transform root;
    Canvas canvas;
    GameObject commonLayer;

    /// <summary>
    /// The toast on screen, or null; while set, queued toasts wait for its OnComplete.
    /// </summary>
    ToastMessagePopup currentToastMessagePopup;
    Queue<ShowToastMessagePopup> toastMessageQueue = new Queue<ShowToastMessagePopup>();

    //------------------------------------------------------------------------
    // implements
    //------------------------------------------------------------------------

    public override void OnRegistered()
    {
      base.OnRegistered();

      // 팝업 메시지가 메인 캔버스위에 떠야 하기 때문에 canvas 를 만들어서 자체적으로 띄움
      var canvasObj = new GameObject("MessagePopupCanvas");
      canvasObj.layer = LayerMask.NameToLayer("UI"); // BlurBackground 의 카메라에 잡혀야 하므로 이 레이어여야함
      // Kept across scene loads so the canvas and any queued toasts persist.
      UnityEngine.Object.DontDestroyOnLoad(canvasObj);

      canvas = canvasObj.AddComponent<Canvas>();
      canvas.renderMode = RenderMode.ScreenSpaceCamera;
      canvas.sortingOrder = 997;
      UpdateCanvasCamera();

      var canvasScaler = canvasObj.AddComponent<CanvasScaler>();
      canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
      canvasScaler.referenceResolution = ScreenEx.DEFAULT_SCREEN_SIZE;
      // Expand keeps the whole reference resolution visible, growing the canvas along whichever
      // axis the screen has extra room.
      canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;

      // Needed for popups on this canvas to receive pointer events.
      canvasObj.AddComponent<GraphicRaycaster>();

      var notchObj = new GameObject(nameof(NotchSupport));
      notchObj.transform.SetParent(canvasObj.transform, false);
      notchObj.AddComponent<NotchSupport>();

      root = notchObj.transform;

      commonLayer = new GameObject("CommonLayer");
      // SetParent keeps the world position here, which is why the local transform is reset below;
      // the anchors and offsets then stretch the layer over the whole root.
      commonLayer.transform.SetParent(root);
      var rectTransform = commonLayer.GetOrAddComponent<RectTransform>();
      rectTransform.localPosition = Vector3.zero;
      rectTransform.localRotation = Quaternion.identity;
      rectTransform.localScale = Vector3.one;
      rectTransform.anchorMin = Vector2.zero;
      rectTransform.anchorMax = Vector2.one;
      rectTransform.offsetMin = Vector2.zero;
      rectTransform.offsetMax = Vector2.zero;
    }

    /// <summary>
    /// Starts from the main camera, then takes the last camera found on the UI layer, so that one
    /// wins when several exist. It runs only from OnRegistered here, so cameras created later are
    /// not picked up.
    /// </summary>
    void UpdateCanvasCamera()
    {
      canvas.worldCamera = Camera.main;
      foreach (var cam in Camera.allCameras)
      {
        if (cam.gameObject.layer == LayerMask.NameToLayer("UI"))
        {
          canvas.worldCamera = cam;
        }
      }
    }
    
    //------------------------------------------------------------------------
    // toast messages
    //------------------------------------------------------------------------

    [Handler]
    void Handler(ShowToastMessagePopup msg)
    {
      // ShowNextToastMessage decides whether this appears now or waits its turn.
      toastMessageQueue.Enqueue(msg);
      ShowNextToastMessage();
    }

    [Handler]
    void Handler(HideToastMessagePopup msg)
    {
      // Matched by text, so a hide aimed at a toast still in the queue is ignored.
      if (currentToastMessagePopup != null && currentToastMessagePopup.Message == msg.Message)
      {
        currentToastMessagePopup.Hide();
      }
    }

    [Handler]
    void Handler(UpdateToastMessagePopup msg)
    {
      if (currentToastMessagePopup != null && currentToastMessagePopup.Message == msg.Message)
      {
        currentToastMessagePopup.UpdateMessage(msg.UpdateMessage);
      }
    }

    void ShowNextToastMessage()
    {
      // Nothing queued, or a toast already showing: the current one's OnComplete will call back
      // here.
      if (toastMessageQueue.Count < 1 || currentToastMessagePopup != null)
      {
        return;
      }

      ShowToastMessagePopup msg = toastMessageQueue.Dequeue();

      ToastMessagePopup prefab = BundleResources.Load<ToastMessagePopup>("Prefabs/UI/ToastMessagePopup");
      ToastMessagePopup popup = UnityEngine.Object.Instantiate(prefab, commonLayer.transform);
      // The slot is cleared before recursing; otherwise the recursive call would still see a
      // current popup and stop.
      popup.OnComplete.AddListener(() =>
      {
        currentToastMessagePopup = null;
        ShowNextToastMessage();
      });
      popup.Init(msg.Message, msg.IsManual);

      popup.Show();
      currentToastMessagePopup = popup;
    }
  }
}
