/*
 * Loads a comics image from a web server into this object's Image, falling back to a local cache,
 * and swaps it in as a runtime sprite. Each enabled instance is tracked in a static weak-reference
 * list and starts its own load as a Chore. One shared ChangeLanguageMessage handler, registered
 * while any instance is enabled, calls Refresh, which clears the shared server URL so it is
 * rebuilt for the new language and reloads every live instance. In the editor outside play mode
 * the image is read straight from disk instead. SetServer, ClearAll and DoneLoading let other code
 * steer or poll all instances at once.
 */
#define INFO
#define WARNING
#define ERROR

using DG.Tweening;

using Melvezo;

using IxmeZa;

using static ZenviRen.Data.DB;

using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    using Localization;

    [DisallowMultipleComponent]
    [RequireComponent(typeof(Image))]
    [ExecuteInEditMode]
    public partial class ComicsWebImageHelper : MonoBehaviour
    {
        /// <summary>
        /// Counts enabled instances so the language handler is registered on the first enable and
        /// unregistered on the last disable.
        /// </summary>
        private static int handlerRefCount = 0;
        private static List<WeakReference<ComicsWebImageHelper>> instances = new List<WeakReference<ComicsWebImageHelper>>();

        public bool IsLoading
        {
            get
            {
                // True both before any load has started and while a started load is neither done
                // nor canceled.
                return loadingChore == null || (loadingChore != null && !loadingChore.IsDone && !loadingChore.IsCanceled);
            }
        }
        private string ServerUrl
        {
            get
            {
                // Built lazily from the default base and the current target language; because it
                // is shared by all instances, SetServer, ClearAll and Refresh replace or reset it
                // for everyone.
                if (serverUrl.IsNullOrEmpty())
                {
                    serverUrl = UnityPath.WebCombine(
                        "http://comics-patch.example/CM/Comics/1/",
                        LocalizationDataRepository.TargetLanguage.ToString());
                }
                return serverUrl;
            }
        }
        private string ImageUrl
        {
            get
            {
                if (imageUrl.IsNullOrEmpty())
                {
                    return string.Empty;
                }
                return imageUrl;
            }
        }

        public static void SetServer(string serverAddress, Language language)
        {
            serverUrl = UnityPath.WebCombine(serverAddress, language.ToString());
        }
        public static bool DoneLoading()
        {
            foreach (var wImageHelper in instances)
            {
                // Dead weak references are skipped; a single live instance whose load is not done
                // makes the whole check false.
                if (!wImageHelper.IsAlive) continue;

                if (!wImageHelper.Target.loadingChore.IsDone)
                {
                    return false;
                }
            }
            return true;
        }
        public static void ClearAll()
        {
            serverUrl = null;
            instances.Clear();
        }
        public static void Refresh()
        {
            serverUrl = null;
            foreach (var wImageHelper in instances)
            {
                if (!wImageHelper.IsAlive) continue;
                // Instances without an Image are skipped, since LoadingImage needs one.
                if (wImageHelper.Target.GetComponent<Image>() == null) continue;

                wImageHelper.Target.StartLoadingImage(true);
            }
        }

        private void OnEnable()
        {
            instances.Add(new WeakReference<ComicsWebImageHelper>(this));
            StartLoadingImage();

            // The handler is registered only when the count is zero and GameSystem is ready, but
            // the count rises either way.
            if (handlerRefCount == 0 && GameSystem.IsInitialized)
            {
                GameSystem.Dispatcher.RegisterHandler<ChangeLanguageMessage>(OnLanguageChanged);
            }
            handlerRefCount++;
        }
        private void OnDisable()
        {
            handlerRefCount--;
            if (handlerRefCount == 0 && GameSystem.IsInitialized)
            {
                GameSystem.Dispatcher.UnregisterHandler<ChangeLanguageMessage>(OnLanguageChanged);
            }

            // Also prunes references to collected instances while removing this one.
            instances.RemoveAll(item => !item.IsAlive || item.Target == this);
            // Canceling and clearing the chore lets the next OnEnable start a fresh load, since
            // StartLoadingImage returns early while a chore exists.
            if (loadingChore != null)
            {
                loadingChore.Cancel();
                loadingChore = null;
            }
        }
        [Handler]
        static void OnLanguageChanged(ChangeLanguageMessage msg)
        {
            Refresh();
        }

        IEnumerator LoadingImage()
        {
            Texture2D webImageTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
            bool useDownloadedImage = false;
            Image targetSpriteImage = GetComponent<Image>();
            // The image is made fully transparent while the download runs and is faded to white
            // once a sprite is ready.
            targetSpriteImage.color = new Color(0f, 0f, 0f, 0f);

            string uri = UnityPath.WebCombine(ServerUrl, ImageUrl);
            // Takes the text after the last slash of ServerUrl, so a ServerUrl ending in /English
            // caches under ComicsCache/English/ followed by ImageUrl.
            string comicsCacheSubFolder = ServerUrl.Substring(ServerUrl.LastIndexOf("/") + 1);
            string comicsCacheFilePath = $"{Application.persistentDataPath}/ComicsCache/{comicsCacheSubFolder}/{ImageUrl}";
            PathEx.AssurePath(comicsCacheFilePath);
            var loadRequest = new HttpModule.LoadRequest()
            {
                WebPath = uri,
                LocalCachePath = comicsCacheFilePath,
                FallbackToCache = true // 실패했을 때 캐시 이미지 사용
            };
            // Suspends this coroutine until the request has its reply.
            yield return WaitFor.Reply(loadRequest);
            if (loadRequest.Success && loadRequest.Data != null)
            {
                webImageTexture.LoadImage(loadRequest.Data);
                webImageTexture.filterMode = FilterMode.Bilinear;
                webImageTexture.mipMapBias = -2f;
                webImageTexture.hideFlags = HideFlags.DontSave;
                useDownloadedImage = true;
            }
            else
            {
                // With no data the empty texture is destroyed and the Image is hidden rather than
                // showing a blank sprite.
                UnityObjectEx.DestroySelf(webImageTexture);
                targetSpriteImage.enabled = false;
            }

            // The component can be destroyed during the wait, so the sprite is only touched if it
            // still exists.
            if (UnityObjectEx.IsDestroyed(this) == false)
            {
                if (useDownloadedImage)
                {
                    Image spriteImage = GetComponent<Image>();
                    // Only sprites named with the <web> prefix were created here, so only those
                    // and their textures are destroyed; a sprite assigned in the scene is left
                    // alone.
                    if (spriteImage.sprite != null && spriteImage.sprite.name.StartsWith("<web>"))
                    {
                        UnityObjectEx.DestroySelf(spriteImage.sprite.texture);
                        spriteImage.sprite.DestroySelf();
                    }
                    spriteImage.enabled = true;
                    spriteImage.DOColor(Color.white, 0.1f);
                    // The rect covers the whole texture with a centered pivot, and SetNativeSize
                    // then sizes the Image to the texture's pixel size; DontSave keeps these
                    // runtime objects out of saved scenes.
                    Sprite sprite = Sprite.Create(webImageTexture, Rect.MinMaxRect(0f, 0f, webImageTexture.width, webImageTexture.height), Vector2.one * 0.5f);
                    sprite.name = "<web>" + ImageUrl;
                    sprite.hideFlags = HideFlags.DontSave;
                    spriteImage.sprite = sprite;
                    spriteImage.SetNativeSize();
                }
            }
        }

        private void LoadingImageInEditor()
        {
            Texture2D webImageTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
            string comicsCacheSubFolder = ServerUrl.Substring(ServerUrl.LastIndexOf("/") + 1);
            // Reads a relative Comics folder with the same subfolder and file name layout as the
            // runtime cache; if the file is missing, the 0x0 texture still becomes the sprite.
            string comicsCachePDPath = UnityPath.Combine("Comics", UnityPath.Combine(comicsCacheSubFolder, ImageUrl));
            if (File.Exists(comicsCachePDPath))
            {
                var fileData = File.ReadAllBytes(comicsCachePDPath);
                webImageTexture.LoadImage(fileData);
                webImageTexture.filterMode = FilterMode.Bilinear;
                webImageTexture.mipMapBias = -2f;
                webImageTexture.hideFlags = HideFlags.DontSave;
            }

            Image spriteImage = GetComponent<Image>();
            if (spriteImage.sprite != null && spriteImage.sprite.name.StartsWith("<web>"))
            {
                spriteImage.sprite.DestroySelf();
            }
            spriteImage.DOColor(Color.white, 0.1f);
            Sprite sprite = Sprite.Create(webImageTexture, Rect.MinMaxRect(0f, 0f, webImageTexture.width, webImageTexture.height), Vector2.one * 0.5f);
            sprite.name = "<web>" + ImageUrl;
            sprite.hideFlags = HideFlags.DontSave;
            spriteImage.sprite = sprite;
            spriteImage.SetNativeSize();
        }

        public void StartLoadingImage(bool reload = false)
        {
            // Edit mode loads synchronously from disk and starts no chore.
            if (Application.isEditor && !Application.isPlaying)
            {
                LoadingImageInEditor();
                return;
            }

            // An existing chore blocks a second load unless reload is set, in which case it is
            // canceled and replaced; Refresh passes reload to force a fresh download.
            if (loadingChore != null)
            {
                if (!reload) return;
                loadingChore.Cancel();
            }
            loadingChore = Chore.Execute(LoadingImage());
        }
    }
}
