/*
 * Saves an image to the device gallery when the attached Button is clicked. The click handler
 * checks platform and gallery permission, picks a filename, then either hands a save action to
 * ImageFileForSaving or captures the screen itself at end of frame. CaptureFileForSaving lets
 * callers hide and show objects only for the captured frame, restoring their earlier state in the
 * completion callback before passing the texture on.
 */
using ZenviRen.UI.Modal;
using static ZenviRen.Data.DB;
using Melvezo;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace ZenviRen.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Button))]
    public partial class SaveImageButtonHelper : MonoBehaviour
    {
        /// <summary>
        /// Receives the save action and must call it with a texture; textures passed this way are
        /// not destroyed by the helper.
        /// </summary>
        public Action<Action<Texture2D>> ImageFileForSaving { get; set; }
        public Func<string> GetFilenameForSaving { get; set; }

        private void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(OnButtonClicked);
        }

        private IEnumerator CaptureScreen(Action<Texture2D> onComplete)
        {
            // Waiting for end of frame lets the frame finish rendering before it is read;
            // supersize 1 keeps native resolution.
            yield return new WaitForEndOfFrame();

            Texture2D texture = ScreenCapture.CaptureScreenshotAsTexture(1);
            // HideAndDontSave keeps the texture out of scene saving and asset unloading, so the
            // receiver must destroy it; the default click path does so after saving.
            texture.hideFlags = HideFlags.HideAndDontSave;

            onComplete?.Invoke(texture);
        }

        private void DefaultCaptureForSaving(Action<Texture2D> onComplete)
        {
            StartCoroutine(CaptureScreen(onComplete));
        }

        public void CaptureFileForSaving(GameObject[] turnOffObjects, GameObject[] turnOnObjects, Action<Texture2D> onComplete)
        {
            // Null arrays are treated as empty, so the loops below need no null checks.
            if(turnOffObjects == null)
            {
                turnOffObjects = new GameObject[] { };
            }
            if(turnOnObjects == null)
            {
                turnOnObjects = new GameObject[] { };
            }

            bool[] lastTurnOffActiveStates = new bool[turnOffObjects.Length];
            bool[] lastTurnOnActiveStates = new bool[turnOnObjects.Length];

            Vector3 lastLocalScale = Vector3.one;
            for (int i = 0; i < turnOffObjects.Length; i++)
            {
                // This button's own object is shrunk to zero scale instead of deactivated, because
                // deactivating it would stop the capture coroutine started on this component.
                if (turnOffObjects[i] == gameObject)
                {
                    lastLocalScale = turnOffObjects[i].transform.localScale;
                    turnOffObjects[i].transform.localScale = Vector3.zero;
                }
                else
                {
                    lastTurnOffActiveStates[i] = turnOffObjects[i].activeSelf;
                    turnOffObjects[i].SetActive(false);
                }
            }

            // Objects to show are forced active, with their prior state recorded for restoring.
            for (int i = 0; i < turnOnObjects.Length; i++)
            {
                lastTurnOnActiveStates[i] = turnOnObjects[i].activeSelf;
                turnOnObjects[i].SetActive(true);
            }

            StartCoroutine(CaptureScreen((tex) =>
            {
                // Restoration runs inside the capture callback, after the screenshot, so the
                // captured frame reflects the temporary state.
                for (int i = 0; i < turnOffObjects.Length; i++)
                {
                    if (turnOffObjects[i] == gameObject)
                    {
                        turnOffObjects[i].transform.localScale = lastLocalScale;
                    }
                    else
                    {
                        turnOffObjects[i].SetActive(lastTurnOffActiveStates[i]);
                    }
                }

                for (int i = 0; i < turnOnObjects.Length; i++)
                {
                    turnOnObjects[i].SetActive(lastTurnOnActiveStates[i]);
                }

                onComplete?.Invoke(tex);
            }));
        }

        private void OnButtonClicked()
        {
            if (!(Melvezo.UnityPlatform.IsAndroid || Melvezo.UnityPlatform.IsIOS || Melvezo.UnityPlatform.IsEditor))
            {
                return;
            }

            // Requests permission only when the check fails; if either result is not Granted the
            // click does nothing.
            NativeGallery.Permission permission = NativeGallery.CheckPermission(false);
            if ((permission != NativeGallery.Permission.Granted) && 
                (NativeGallery.RequestPermission(false) != NativeGallery.Permission.Granted))
            {
                return;
            }

            button.interactable = false;

            string filename;
            // Without a filename provider, the name comes from the active scene name minus
            // extension, or "Capture" when empty, followed by " {0}.jpg".
            if (GetFilenameForSaving == null)
            {
                Scene scene = SceneManager.GetActiveScene();
                string prefix = scene.name.IsNullOrEmpty() ? "Capture" : Path.GetFileNameWithoutExtension(scene.name);
                filename = prefix + " {0}.jpg";
            }
            else
            {
                filename = GetFilenameForSaving();

                // Names lacking a .jpeg, .jpg or .png ending get ".jpg" appended, e.g. "card"
                // becomes "card.jpg"; the check is case-sensitive, so "card.PNG" becomes
                // "card.PNG.jpg".
                if(!filename.EndsWith(".jpeg") && !filename.EndsWith(".jpg") && !filename.EndsWith(".png"))
                {
                    filename = filename + ".jpg";
                }
            }

            Action<Texture2D> saveImageToGallery = (tex) => 
            {
                // Saves into a fixed gallery album, then shows a localized toast.
                NativeGallery.SaveImageToGallery(
                tex,
                "Marvel Battle Lines",
                filename,
                null);

                var message = new MessagePopupModule.ShowToastMessagePopup();
                message.Message = LocalizationDataRepository.TranslateText("Text/Card/DownloadImage/Downloaded");
                message.Dispatch(null);
            };

            if (ImageFileForSaving != null)
            {
                ImageFileForSaving(saveImageToGallery);
            }
            else
            {
                // The default path destroys the captured texture once it has been saved.
                DefaultCaptureForSaving((tex) =>
                {
                    saveImageToGallery(tex);
                    Destroy(tex);
                });
            }

            button.interactable = true;
        }
    }
}
