using System;
using Melvezo;
using UnityEngine;

public partial class ScaleFitterForHeight
{
    [SerializeField] private bool doFitOnEnable = true;
    [SerializeField] private bool doWidthFit;
    [SerializeField] private Fitter fitter = new Fitter();

    private RectTransform rectTransform;
    private bool isInitialized;

    /// <summary>
    /// Scales a rect evenly so that its height (or its width with doWidthFit) matches the target
    /// size. A rect of height 540 fitted to 1080 gets scale 2.
    /// </summary>
    [Serializable]
    private class Fitter
    {
        public void DoFit(RectTransform rectTransform, Vector2 targetSize, bool doWidthFit)
        {
            var size = rectTransform.rect.size;
            var current = doWidthFit ? size.x : size.y;
            var target = doWidthFit ? targetSize.x : targetSize.y;
            if (current.Approximately(0.0f))
            {
                return;
            }
            rectTransform.localScale = Vector3.one * (target / current);
        }
    }
}
