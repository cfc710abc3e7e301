/*
 * A comics panel that adds a black overlay child named Fade on Awake, sized to the panel's rect at
 * that moment. FadeOut darkens the overlay to 80% opacity and FadeIn clears it, each over 0.3
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

using Melvezo;

using DG.Tweening;

using IxmeZa;

namespace ZenviRen.Cutscene
{
	public partial class ComicsCut : MonoBehaviour
	{
		public float Width => rectTransform.rect.width;
		public float Height => rectTransform.rect.height;
		public Vector3 Position => rectTransform.position;

		public void Awake()
		{
			rectTransform = GetComponent<RectTransform>();
			image = gameObject.AddChild("Fade").AddComponent<Image>();
			// The overlay starts fully transparent, so the cut stays visible until FadeOut is
			// called.
			image.color = Color.black.OverrideAlpha(0f);
			image.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Width);
			image.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Height);
		}

		public void FadeIn()
		{
			image.DOFade(0f, 0.3f);
		}

		public void FadeOut()
		{
			image.DOFade(0.8f, 0.3f);
		}
	}
}
