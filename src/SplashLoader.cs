/*
 * Drives the splash screen's hand-off. Awake finds and hides the StartSceneCanvas under the root,
 * optionally swaps in seasonal splash art, and initializes the resolution module. Update counts
 * frames, shows the canvas at frame 2, and at frame 15 spawns a FirstAwake object next to itself
 * and destroys its own GameObject.
 */
using ZenviRen;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

public partial class SplashLoader : MonoBehaviour
{
    void Awake()
    {
        startSceneCanvas = transform.root.FindChildByName("StartSceneCanvas").gameObject;
        startSceneCanvas.gameObject.SetActive(false);
        ChangeSplashArt();

        ResolutionModule.StaticInit();
    }
    void Update()
    {
        switch (frameNum)
        {
            case 2:
                startSceneCanvas.SetActive(true);
                break;
            case 15:
                GameObject obj = new GameObject("FirstAwake", typeof(FirstAwake));
                obj.transform.SetParent(transform.parent);
                Destroy(gameObject);
                break;
            default:
                break;
        }
        // The counter advances after the switch, so each case fires on a single frame only.
        frameNum++;
    }

    void ChangeSplashArt()
    {
        // Seasonal art is applied only when this check passes; otherwise the canvas keeps its
        // existing image.
        if (!SeasonalControlModule.VerifyDatesBeforeBundleSettle())
        {
            return;
        }
        Sprite pic = Resources.Load<Sprite>("Seasonal/Images/splash_image");

        // A missing resource leaves the default image in place.
        if (pic != null)
        {
            GameObject go = startSceneCanvas.FindChild("Contents/Background/Image");
            go.GetComponent<Image>().sprite = pic;
        }
    }
}
