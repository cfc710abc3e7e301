/*
 * Plays the opening stage of the leader acquisition cutscene. Setup marks the presentation as
 * prepared, resets the timeline and gives the logo's character images random sprites from a
 * bundle, and StartPresentation then plays the timeline. When the director helper invokes
 * "StartEnd", EndPresentation reports success through a ChangeToEndSequence event and hides the
 * object. Destroying the object first reports an interruption instead.
 */
using IxmeZa;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Presentation;
using Melvezo;
using ZenviRen.AssetBundle;

public partial class LeaderGetStartPresentation : MonoBehaviour
{
    // Properties.

    public bool IsPlaying { get; private set; }

    // Unity API.

    void Awake() 
    {
        Init();
    }

    void OnDestroy() 
    {
        // OnDestroy reports an interruption only if the presentation was set up or still playing.
        SafeEnd(false);
    }

    // Methods.

    public void Setup() 
    {
        // Remember that this presentation was set up.
        isSetup = true;

        // Reset everything.
        Reset();

        // Scramble logo character imgs
        ScrambleCharacters();
    }

    public void StartPresentation() 
    {
        // Clearing isSetup routes later interruptions through the IsPlaying branch.
        isSetup = false;
        IsPlaying = true;

        directorHelper.Play();
    }

    public void SetCamera(bool isOn)
    {
        cam.gameObject.SetActive(isOn);
        gameObject.gameObject.SetActive(isOn);
    }

    // Internal methods.

    void Init() {
        cam = gameObject.GetComponentInChildren<Camera>();
        var rawDirectorHelper = gameObject.GetComponentInChildren<PlayableDirectorHelper>();
        directorHelper = rawDirectorHelper.GetOrAddComponent<PlayableDirectorHelper>();

        directorHelper.ActionPool.Add("StartEnd", (float f) => 
        {
            EndPresentation();
        });

        gameObject.SetActive(false);
    }

    void Reset() 
    {
        directorHelper.Reset();
    }

    void EndPresentation() 
    {
        // SafeEnd runs before the object is hidden, and its IsPlaying check keeps
        // ChangeToEndSequence to one dispatch.
        SafeEnd(true);

        gameObject.SetActive(false);
    }

    void SafeEnd(bool success) 
    {
        if (isSetup && !success) 
        {
            new ZenviRen.Presentation.LeaderGetPresentationHelper.PresentationInterrupted().Dispatch();
            return;
        }
        
        if (IsPlaying) 
        {
            IsPlaying = false;
            if (success) 
            {
                new ZenviRen.Presentation.LeaderGetPresentationHelper.ChangeToEndSequence().Dispatch();
            }
            else 
            {
                new ZenviRen.Presentation.LeaderGetPresentationHelper.PresentationInterrupted().Dispatch();
            }
        }
    }

    void ScrambleCharacters() 
    {
        GameObject otFilter = gameObject.FindChild("512_LEADER");

        AssetBundleModule assetBundleModule = GameSystem.FindModule<AssetBundleModule>();
        // Every asset name in the leaderget patch bundle is loaded as a sprite, and names that do
        // not load as sprites are skipped.
        var names = assetBundleModule.GetAllAssetNames("images/cutscene/leaderget" + AssetBundleModule.PATCH_BUNDLE_SUFFIX, true);
        var sprites = new List<Sprite>();

        foreach (var name in names)
        {
            var sprite = BundleResources.Load<Sprite>("images/cutscene/leaderget/" + name);

            if (sprite != null)
            {
                sprites.Add(sprite);
            }   
        }

        // Each child of "512_LEADER" is a mask whose first child's first child holds the image.
        for (int i = 0; i < otFilter.transform.childCount; i++)
        {
            Transform mask = otFilter.transform.GetChild(i);
            Transform imgTransform = mask.GetChild(0).GetChild(0);

            var image = imgTransform.GetComponent<Image>();

            if (sprites.Count < 1)
            {
                continue;
            }

            // Random.Range with ints excludes the upper bound, and the chosen sprite is removed,
            // so no sprite repeats. Once the list runs out, the remaining images keep their
            // current sprite.
            var rand = UnityEngine.Random.Range(0, sprites.Count);
            image.sprite = sprites[rand];
            sprites.RemoveAt(rand);
        }
    }
}
