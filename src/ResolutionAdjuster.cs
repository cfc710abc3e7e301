/*
 * Scales this RectTransform uniformly so it fits inside RootRect, and recomputes the scale on
 * Start and on each enable.
 */
using UnityEngine;
using Melvezo;

[RequireComponent(typeof(RectTransform))]
public partial class ResolutionAdjuster : MonoBehaviour {

	void Start () {
        AdjustRectScale();
	}

    private void OnEnable()
    {
        AdjustRectScale();
    }

    private void AdjustRectScale()
    {
        if (RootRect == null) return; // RootRect에 연결된 오브젝트가 삭제된 경우

        var rect = transform.GetComponent<RectTransform>();

        var rootSize = RootRect.rect.size;
        var rectSize = rect.rect.size;
        var widthScale = rootSize.x / rectSize.x;
        var heightScale = rootSize.y / rect.rect.size.y;
        // The smaller ratio keeps the whole rect inside the root: a 1920x1080 root and a 1280x1080
        // rect give 1.5 and 1.0, so the scale is 1.0.
        transform.localScale = ( widthScale > heightScale ? Vector3.one * heightScale : Vector3.one * widthScale);
    }
}
