/*
 * Shows a full-screen waiting screen while asset bundles load, using an overlay that fades in,
 * swaps the contents and fades back out. OnRegistered binds the scene objects, moves the canvas
 * onto the main camera and registers a download-confirm controller. Show and Hide run as
 * coroutines that wait on a private SignalMessage sent from the tween callback. OnUnregistering
 * restores the canvas and unregisters whichever controllers are still registered, and the show
 * flag turns a repeated Show or Hide into a no-op.
 */
using System;
using System.Collections;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using static IxmeZa.InjectionHelper;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Localization;

namespace ZenviRen
{
    [Prefab("Prefabs/UI/AssetBundleWaiting", "AssetBundleWaiting")]
    class AssetBundleWaitingModule : Module
    {
        /// <summary>
        /// Dispatched from inside the fade-in callbacks so the coroutines in Show and Hide know the
        /// contents have been switched.
        /// </summary>
        private class SignalMessage : MessageBase
        {
        }

        [SceneObject("AssetBundleWaiting")]
        private GameObject root;
        [SceneObject("AssetBundleWaiting")]
        private Canvas canvas;
        [SceneObject("AssetBundleWaiting/Contents")]
        private GameObject contents;

        [SceneObject("AssetBundleWaiting/Overlay")]
        private Image overlayImage;
        [SceneObject("AssetBundleWaiting/VersionText")]
        private Text versionText;

        private InjectionHelper injection = new InjectionHelper();
        private bool show;
        private RenderMode preservedCanvasRenderMode;
        private int preservedCanvasSortingOrder;

        /// <summary>
        /// Registered only while the contents are visible: created in Show and unregistered in Hide
        /// or OnUnregistering.
        /// </summary>
        private LoadingProgressController progressController = null;
        private DownloadConfirmWindowController downloadController = null;

        public override void OnRegistered()
        {
            // Binds the SceneObject fields before any of them are used below.
            injection.Fill(this);

            preservedCanvasRenderMode = canvas.renderMode;
            preservedCanvasSortingOrder = canvas.sortingOrder;
            // Without a main camera the canvas keeps its original render mode.
            if (Camera.main != null)
            {
                canvas.renderMode = RenderMode.ScreenSpaceCamera;
                canvas.worldCamera = Camera.main;
            }

            // Keeps the screen alive across scene loads until root.DestroySelf in OnUnregistering.
            UnityEngine.Object.DontDestroyOnLoad(root);

            overlayImage.gameObject.SetActive(true);
            overlayImage.color = overlayImage.color.OverrideAlpha(0);

            FontManager.CheckDefaultFont(versionText).text =
                $"CLIENT VERSION {Application.version}";

            downloadController = new DownloadConfirmWindowController();
            GameSystem.RegisterModule(downloadController);

            ChangeSplashArt();
        }

        public override void OnUnregistering()
        {
            canvas.renderMode = preservedCanvasRenderMode;
            canvas.sortingOrder = preservedCanvasSortingOrder;

            // progressController is null when Show never ran or Hide already unregistered it.
            if (progressController != null)
            {
                GameSystem.UnregisterModule(progressController);
            }

            GameSystem.UnregisterModule(downloadController);
            downloadController = null;

            root.DestroySelf();
            injection.Clear(this);
            
            UnityEngine.Debug.Log($"AssetBundleWaiting Destroyed");
        }

        public IEnumerator Show(bool skipFade = false)
        {
            // While already shown, the call returns at once without yielding.
            if (!show)
            {
                show = true;
                // With skipFade the contents appear at once and the coroutine ends without waiting
                // for a signal.
                if (skipFade)
                {
                    contents.SetActive(true);
                    new ToyModule.RequestGetCountryCode().Request(this);
                
                    progressController = new LoadingProgressController();
                    GameSystem.RegisterModule(progressController);
                }
                else
                {
                    overlayImage.DOFade(1.0f, 0.25f).OnComplete(() => {
                        contents.SetActive(true);
                        new ToyModule.RequestGetCountryCode().Request(this);
                        progressController = new LoadingProgressController();
                        GameSystem.RegisterModule(progressController);
                        new SignalMessage().Dispatch();
                        overlayImage.DOFade(0.0f, 0.25f);
                    });

                    // Resumes when the overlay reaches full opacity and the contents are switched,
                    // not after the 0.25-second fade-out that follows.
                    yield return WaitFor.Message<SignalMessage>();
                }
            }
        }

        public IEnumerator Hide(Action onComplete)
        {
            if (show)
            {
                show = false;
                overlayImage.DOFade(1.0f, 0.25f).OnComplete(() => {
                    GameSystem.UnregisterModule(progressController);
                    progressController = null;
                    contents.SetActive(false);
                    new SignalMessage().Dispatch();
                    overlayImage.DOFade(0.0f, 0.25f);
                });

                // onComplete runs once the overlay is opaque and the contents are hidden, while
                // the fade-out may still be running.
                yield return WaitFor.Message<SignalMessage>();
                
                if (onComplete != null)
                    onComplete();
            }
        }

        public void SetSortingOrder(int sortingOrder)
        {
            canvas.sortingOrder = sortingOrder;
        }
        
        [ReplyHandler]
        void OnRequestGetCountryCode(ToyModule.RequestGetCountryCode msg)
        {
            new DownloadConfirmWindowController.ShowClassifyLogoGroup()
            {
                CountryCode = msg.CountryCode
            }.Dispatch();
        }

        private void ChangeSplashArt()
        {
            // Returns early when the seasonal check fails, leaving the prefab's own background.
            if (false == SeasonalControlModule.VerifyDatesBeforeBundleSettle())
            {
                return;
            }
            
            Sprite sprite = UnityEngine.Resources.Load<Sprite>("Seasonal/Images/splash_image");
            // A missing splash sprite in Resources also leaves the background unchanged.
            if (sprite != null)
            {
                var target = contents.FindChild("Background/Image");
                target.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
            }
        }
    }
}
