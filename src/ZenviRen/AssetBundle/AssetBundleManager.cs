/*
 * Static coroutine wrappers that load bundle assets through Module and hand the result back as
 * ChoreReturn values. Each method wraps an inner loader with WaitFor.Return, yields it as a
 * Control so the chore runs it, and then yields a Return carrying control.Value. Card assets use a
 * high-quality or default-resolution bundle depending on CardDataImageInfo.CurrentImageResolution.
 * If that load gives null, they retry at default resolution, and finally try the card name
 * returned by CardDataRepository.GetDefaultCardName.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Melvezo;
using ZenviRen;
using ZenviRen.Data;
using static ZenviRen.Data.DB;

namespace ZenviRen.AssetBundle
{
    public static partial class AssetBundleManager
    {
        public static IEnumerator<ChoreReturn<T>> LoadAssetAsync<T>(string bundleName, string assetName, bool showErrorLog = true) where T : UnityEngine.Object
        {
            // When there is no Module, a null Return is yielded.
            if (Module == null)
            {
                yield return ChoreReturn.Return<T>(null);
            }

            // The module's own coroutine is wrapped, so its loaded asset lands in control.Value
            // for the Return that follows.
            var control = WaitFor.Return<T>(Module.LoadAssetAsync<T>(bundleName, assetName, showErrorLog));
            yield return ChoreReturn.Control(control);
            yield return ChoreReturn.Return<T>(control.Value);
        }

        public static IEnumerator<ChoreReturn<T>> LoadCardAssetAsync<T>(string cardName, string assetName, bool showErrorLog = true) where T : UnityEngine.Object
        {
            IEnumerator<ChoreReturn<T>> loader;
            // viewData and billboard are always loaded at default resolution, whatever the image
            // resolution setting is.
            if (assetName == "viewData" || assetName == "billboard")
            {
                loader = LoadDefaultResolutionCardAssetAsync<T>(cardName, assetName, showErrorLog);
            }
            else
            {
                CardDataImageResolution res = CardDataImageInfo.CurrentImageResolution;
                // Only High resolution uses the HQ bundle; every other resolution value goes to
                // the default loader.
                switch (res)
                {
                    case CardDataImageResolution.High:
                        {
                            loader = LoadHQCardAssetAsync<T>(cardName, assetName, showErrorLog);
                            break;
                        }
                    default:
                        {
                            loader = LoadDefaultResolutionCardAssetAsync<T>(cardName, assetName, showErrorLog);
                            break;
                        }
                }
            }
            var control = WaitFor.Return<T>(loader);
            yield return ChoreReturn.Control(control);
            // If the first load gives null, whether it came from the HQ or the default loader, the
            // asset is requested again from the default-resolution bundle.
            if (control.Value == null)
            {
                control = WaitFor.Return<T>(LoadDefaultResolutionCardAssetAsync<T>(cardName, assetName, showErrorLog));
                yield return ChoreReturn.Control(control);
            }
            if (control.Value == null)
            {
                // Last fallback: the same asset name is loaded from the card named by
                // GetDefaultCardName. If that also gives null, null is returned.
                string defaultName = CardDataRepository.GetDefaultCardName(cardName);
                control = WaitFor.Return<T>(LoadDefaultResolutionCardAssetAsync<T>(defaultName, assetName, showErrorLog));
                yield return ChoreReturn.Control(control);
            }
            // Each control is yielded and run before its value is read.
            yield return ChoreReturn.Return<T>(control.Value);
        }

        public static IEnumerator<ChoreReturn<T>> LoadDefaultResolutionCardAssetAsync<T>(string cardName, string assetName, bool showErrorLog = true) where T : UnityEngine.Object
        {
            // The bundle name is derived from the card name, and the asset name is passed through
            // unchanged.
            string bundleName = BundleNameOfCardData(cardName, false);

            var control = WaitFor.Return<T>(LoadAssetAsync<T>(bundleName, assetName, showErrorLog));
            yield return ChoreReturn.Control(control);
            yield return ChoreReturn.Return<T>(control.Value);
        }

        public static IEnumerator<ChoreReturn<T>> LoadHQCardAssetAsync<T>(string cardName, string assetName, bool showErrorLog = true) where T : UnityEngine.Object
        {
            string bundleName = BundleNameOfHQCardData(cardName, false);

            // HQ assets are requested under a prefixed name; an asset named image is looked up as
            // HQCardAssetPrefix followed by image.
            var control = WaitFor.Return<T>(LoadAssetAsync<T>(bundleName, HQCardAssetPrefix + assetName, showErrorLog));
            yield return ChoreReturn.Control(control);
            yield return ChoreReturn.Return<T>(control.Value);
        }
    }
}
