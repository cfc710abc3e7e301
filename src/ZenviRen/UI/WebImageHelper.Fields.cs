using System.Collections;
using System.IO;
using Melvezo;
using UnityEngine;

namespace ZenviRen.UI
{
    public partial class WebImageHelper
    {
        /// <summary>
        /// The image's web address; its file name also names the cache file.
        /// </summary>
        [SerializeField] string imageUrl;
        /// <summary>
        /// Shown while loading (transparent) and, faded in, when the load fails.
        /// </summary>
        [SerializeField] Sprite defaultFallback;
        [SerializeField] bool usingFadeInAfterLoading = true;

        Coroutine loadingCoroutine;
        Chore loadingChore;
        /// <summary>
        /// The texture of the last load; null when it failed.
        /// </summary>
        Texture2D returnedTexture;

        /// <summary>
        /// Run as a chore, the image comes through HttpModule (web, else the cache). Run as a
        /// Unity coroutine (no GameSystem to answer requests), only the cached file is read.
        /// </summary>
        protected IEnumerator LoadingImageThroughUnityOnly(string url, string localPath, bool isChore)
        {
            if (isChore)
            {
                yield return this.LoadingImageThroughSuf(url, localPath);
                yield break;
            }
            this.returnedTexture = null;
            if (!localPath.IsNullOrEmpty() && File.Exists(localPath))
            {
                Texture2D texture2D = new Texture2D(0, 0, TextureFormat.RGBA32, false);
                if (texture2D.LoadImage(File.ReadAllBytes(localPath), true))
                {
                    this.returnedTexture = texture2D;
                }
            }
        }
    }
}
