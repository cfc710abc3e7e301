/*
 * Each call adds a new overlay under this object. The overlay's alpha fades from 0 to
 * DimmerColor's alpha over half a second, and then the callback runs.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Worldmap
{
    /// <summary>
    /// Dims a region of the world map: a full-size overlay of DimmerColor fades in, then the
    /// callback runs.
    /// </summary>
    public class RegionDimmer : MonoBehaviour
    {
        const float DIM_DURATION = 0.5f;

        public Color DimmerColor = Color.black;

        public void StartRegionDimAction(Action onComplete)
        {
            var overlay = new GameObject("Dimmer");
            var rect = overlay.AddComponent<RectTransform>();
            rect.SetParent(transform, false);
            // Anchors of 0 and 1 with a zero sizeDelta stretch the overlay over the whole parent.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            var image = overlay.AddComponent<Image>();
            // Touches pass through the overlay to what lies beneath it.
            image.raycastTarget = false;
            image.color = new Color(DimmerColor.r, DimmerColor.g, DimmerColor.b, 0f);
            image.DOFade(DimmerColor.a, DIM_DURATION).OnComplete(() =>
            {
                // A null callback is skipped.
                if (onComplete != null)
                    onComplete();
            });
        }
    }
}
