/*
 * Shares a captured image file plus text through the native share sheet when the attached Button
 * is clicked. A capture is JPEG-encoded into a fixed temporary-cache path and passed on as a file
 * path; callers can supply their own file through ImageFileForSharing, or hide and show objects
 * just for the capture through CaptureFileForSharing, which restores their state afterward.
 */
using Melvezo;
using IxmeZa;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Button))]
    public partial class ShareButtonHelper : MonoBehaviour
    {
        /// <summary>
        /// Receives the share action and must call it with a file path.
        /// </summary>
        public Action<Action<string>> ImageFileForSharing { get; set; }
        public Func<string> GetTextForSharing { get; set; }

        private void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(OnButtonClicked);
        }

        private IEnumerator CaptureScreen(Action<string> onComplete)
        {
            yield return new WaitForEndOfFrame();

            Texture2D texture = ScreenCapture.CaptureScreenshotAsTexture(1);
            texture.hideFlags = HideFlags.HideAndDontSave;
            // The texture is encoded and then destroyed, so only the file path leaves this
            // coroutine.
            byte[] image = texture.EncodeToJPG();

            // Every capture uses this one path, and an existing file is deleted first, so each
            // share overwrites the previous screenshot.
            string filePath = Application.temporaryCachePath + "/Share/ScreenShot.jpg";

            PathEx.AssurePath(filePath);

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            File.WriteAllBytes(filePath, image);

            texture.DestroySelf();

            onComplete?.Invoke(filePath);
        }

        private void DefaultCaptureForSharing(Action<string> onComplete)
        {
            StartCoroutine(CaptureScreen(onComplete));
        }

        public void CaptureFileForSharing(GameObject[] turnOffObjects, GameObject[] turnOnObjects, Action<string> onComplete)
        {
            // Null arrays are treated as empty.
            if (turnOffObjects == null)
            {
                turnOffObjects = new GameObject[] { };
            }
            if (turnOnObjects == null)
            {
                turnOnObjects = new GameObject[] { };
            }

            bool[] lastTurnOffActiveStates = new bool[turnOffObjects.Length];
            bool[] lastTurnOnActiveStates = new bool[turnOnObjects.Length];

            Vector3 lastLocalScale = Vector3.one;
            for (int i = 0; i < turnOffObjects.Length; i++)
            {
                // Shrinking rather than deactivating this button's object keeps the capture
                // coroutine running.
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

            for (int i = 0; i < turnOnObjects.Length; i++)
            {
                lastTurnOnActiveStates[i] = turnOnObjects[i].activeSelf;
                turnOnObjects[i].SetActive(true);
            }

            StartCoroutine(CaptureScreen((path) =>
            {
                // Prior active states and scale are restored only after the file is written.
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

                onComplete?.Invoke(path);
            }));
        }

        /// <summary>
        /// Default text joins a link and a hashtag with a CRLF, dash, CRLF separator.
        /// </summary>
        private static string DefaultTextForSharing()
        {
            return "https://studio.example/marvelbattlelines" + "\r\n-\r\n" + "#MarvelBattleLines";
        }

        private void OnButtonClicked()
        {
            if (!(UnityPlatform.IsAndroid || UnityPlatform.IsIOS || UnityPlatform.IsEditor))
            {
                return;
            }

            button.interactable = false;

            string text;
            if (GetTextForSharing != null)
            {
                text = GetTextForSharing();
            }
            else
            {
                text = DefaultTextForSharing();
            }

            Action<string> shareImageAction = (path) =>
            {
                // The same text serves as title, subject and body of the share.
                new NativeShare().AddFile(path, null).SetTitle(text)
                    .SetSubject(text).SetText(text).Share();
            };

            if (ImageFileForSharing != null)
            {
                ImageFileForSharing(shareImageAction);
            }
            else
            {
                DefaultCaptureForSharing(shareImageAction);
            }

            button.interactable = true;
        }
    }
}
