/*
 * Fits this RectTransform to a target size through the fitter: the size comes from the parent's
 * rect, or from its own rect when there is no parent. The fit runs from the inspector button, or
 * on enable when doFitOnEnable is set.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Melvezo;

[RequireComponent(typeof(RectTransform))]
[DisallowMultipleComponent]
public partial class ScaleFitterForHeight : MonoBehaviour
{
    private void Awake()
    {
        Initialize();
    }

    private void OnEnable()
    {
        if (doFitOnEnable)
        {
            DoFit(doWidthFit);
        }
    }

    [Button("TEST")]
    public void DoFit(bool doWidthFit)
    {
        // Initialization is repeated here so that a call made before Awake still has rectTransform
        // set.
        if (isInitialized == false)
        {
            Initialize();
        }
        var canvasScaler = !transform.parent ? null : transform.parent.GetComponent<RectTransform>();
        Vector2 targetSize = canvasScaler ? canvasScaler.rect.size : rectTransform.rect.size;
        // A target height near zero, such as a parent stretched to 0 high, is replaced by this
        // object's own height, and the width is kept.
        targetSize = targetSize.y.Approximately(0.0f) == false ? targetSize : targetSize.OverrideY(rectTransform.rect.height);
        Debug.Log("타겟사이즈 : " + targetSize);
        fitter.DoFit(rectTransform, targetSize, doWidthFit);
    }

    private void Initialize()
    {
        rectTransform = GetComponent<RectTransform>();
        isInitialized = true;
    }
}
