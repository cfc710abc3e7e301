/*
 * Keeps a title image in a local file whose path is stored in PlayerPrefs under
 * TitleImageFilepath. DownloadTitleImage fetches the URL through HttpModule into the
 * persistent-data cache, falling back to the cached copy, and records the path only on success; an
 * empty URL or a failed request deletes the key. Load runs from Awake on the attached Image. It
 * decodes that file into a non-readable RGB24 texture, wraps it in a sprite and shows it. It then
 * destroys the previously loaded sprite and texture held in a static field, so only one stays
 * alive across instances.
 */
using System;
using System.Collections;
using System.IO;
using ZenviRen.Data;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    /// <summary>웹으로부터 타이틀 이미지를 받아온다.</summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Image))]
    public class TitleWebImageHelper : MonoBehaviour
    {
        private static Sprite cachedSprite;

        private void Awake()
        {
            Load(GetComponent<Image>());
        }

        /// <summary>캐시에 이미지가 있다면 로딩한다.</summary>
        public static void Load(Image titleImage)
        {
            if (PlayerPrefs.HasKey("TitleImageFilepath"))
            {
                var path = PlayerPrefs.GetString("TitleImageFilepath");
                // LoadImage resizes the texture to the decoded image's dimensions, so the initial
                // 0x0 size does not limit the result.
                Texture2D cachedTexture = new Texture2D(0, 0, TextureFormat.RGB24, false);
                if (File.Exists(path) && ImageConversion.LoadImage(cachedTexture, File.ReadAllBytes(path), true))
                {
                    cachedTexture.filterMode = FilterMode.Bilinear;
                    cachedTexture.mipMapBias = -2;
                    cachedTexture.hideFlags = HideFlags.HideAndDontSave;
                    try
                    {
                        // Updating the access time marks the file as recently used, and any
                        // failure here is ignored so the image still loads.
                        File.SetLastAccessTimeUtc(path, DateTime.UtcNow);
                    }
                    catch (Exception)
                    {
                    }

                    var sprite = Sprite.Create(cachedTexture,
                                               Rect.MinMaxRect(0, 0, cachedTexture.width, cachedTexture.height),
                                               Vector2.one * 0.5f);
                    sprite.name = "<web>";
                    sprite.hideFlags = HideFlags.HideAndDontSave;

                    if (cachedSprite != null)
                    {
                        // The old texture must be destroyed explicitly as well, because
                        // HideAndDontSave objects are not unloaded automatically.
                        Destroy(cachedSprite.texture);
                        Destroy(cachedSprite);
                    }
                    cachedSprite = sprite;

                    titleImage.sprite = sprite;
                    titleImage.color = Color.white;
                    titleImage.enabled = true;
                }
                else
                {
                    // If the file is missing or cannot be decoded, the empty texture is released
                    // and the Image is left unchanged.
                    cachedTexture.DestroySelf();
                }
            }
        }

        /// <summary>타이틀 이미지를 캐시에 다운로드한다.</summary>
        public static IEnumerator DownloadTitleImage(string url)
        {
            // 타이틀 이미지를 로컬 캐시에 다운로드한다.
            if (url.IsNullOrEmpty())
            {
                PlayerPrefs.DeleteKey("TitleImageFilepath");
                PlayerPrefs.Save();
                yield break;
            }

            var localPath = Application.persistentDataPath + "/TitleImageCache/titleImage";
            localPath.AssurePath();
            var req = new HttpModule.LoadRequest
            {
                WebPath = url,
                LocalCachePath = localPath,
                FallbackToCache = true
            };
            yield return WaitFor.Reply(req);

            if (req.Success && req.Data != null)
            {
                PlayerPrefs.SetString("TitleImageFilepath", localPath);
                PlayerPrefs.Save();
            }
            else
            {
                PlayerPrefs.DeleteKey("TitleImageFilepath");
                PlayerPrefs.Save();
            }
        }
    }
}
