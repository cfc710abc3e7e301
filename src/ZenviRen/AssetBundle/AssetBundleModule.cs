/*
 * Loads every asset of type T from a named asset bundle as a coroutine that ends with a
 * ChoreReturn carrying a T array. It checks that the bundle exists, settles the bundle if it is
 * not settled yet, and waits on LoadAllAssetsAsync before casting the results to T. Errors are
 * logged only when showErrorLog is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Melvezo;
using ZenviRen.Data;

namespace ZenviRen.AssetBundle
{
    public partial class AssetBundleModule : Module
    {
        public IEnumerator<ChoreReturn<T[]>> LoadAssetsAsync<T>(string bundleName, bool showErrorLog = true) where T : UnityEngine.Object
        {
            if (IsAssetBundleExists(bundleName) == false)
            {
                if (showErrorLog == true)
                {
                    Debug.LogErrorFormat("에셋번들 {0}이 존재하지 않습니다.", bundleName);
                }
                yield return ChoreReturn.ReturnNull<T[]>();
            }

            T[] assetList = null;

            AssetBundleInfo info;
            // If the name exists but is not found in bundles, assetList stays null and is returned
            // with no log message.
            if (bundles.TryGetValue(bundleName, out info))
            {
                // Settling happens before info.AssetBundle is read for the load request.
                if (info.IsSettled == false)
                {
                    SettleAssetBundle(bundleName);
                }
                AssetBundleRequest assetLoadRequest = info.AssetBundle.LoadAllAssetsAsync<T>();

                // Execution resumes only after the async request is done, so allAssets is ready to
                // read on the next line.
                yield return ChoreReturn.Control(WaitFor.Async(assetLoadRequest));

                UnityEngine.Object[] loadedAssets = assetLoadRequest.allAssets;
                // Using as T turns any asset that is not of type T into a null entry instead of
                // removing it, so the array length stays the same.
                assetList = loadedAssets == null ? null : Array.ConvertAll(loadedAssets, asset => asset as T);

                if (showErrorLog == true)
                {
                    // The log fires for a null or empty array, but not for an array that only
                    // contains null entries.
                    if (assetList == null || assetList.Length == 0)
                    {
                        Debug.LogErrorFormat("에셋번들 {0}가 로드되지 않았거나, 그 안에 에셋이 존재하지 않습니다.", bundleName);
                    }
                }
            }

            yield return ChoreReturn.Return<T[]>(assetList);
        }
    }
}
