/*
 * A Meter that shows its value as the fill amount of an Image on the same object. It maps the
 * value's position between ValueMin and ValueMax into fillAmountRange, and OnEnable makes sure
 * that Image exists and is Filled before base enabling runs.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.OdinInspector;

namespace ZenviRen.UI
{
	[RequireComponent(typeof(Image))]
	[ExecuteInEditMode]
	public class FillMeter : Meter
	{
		[SerializeField]
		private Image image = null;

		[SerializeField]
		[MinMaxSlider(0, 1, true)]
		private Vector2 fillAmountRange = new Vector2(0, 1);

		protected override void OnEnable()
		{
			InitImage();

			base.OnEnable();
		}

		protected override void OnApply()
		{
			// Example: min 0, max 200, value 50 gives t = 0.25, and a range of (0.2, 1) gives a
			// fill of 0.4. InverseLerp clamps, so out-of-range values pin to the ends.
			var t = Mathf.InverseLerp(ValueMin, ValueMax, ApplyValue);
			image.fillAmount = Mathf.Lerp(fillAmountRange.x, fillAmountRange.y, t);
		}

		private void InitImage()
		{
			// A serialized Image that sits on another object is replaced with this object's own.
			if (image == null || image.transform != transform)
			{
				image = this.GetOrAddComponent<Image>();
			}
			image.type = Image.Type.Filled;
		}
	}
}
