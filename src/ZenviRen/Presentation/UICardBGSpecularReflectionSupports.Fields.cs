using UnityEngine;
using DamperFunction = System.Func<float, UnityEngine.Quaternion, UnityEngine.Quaternion>;

namespace ZenviRen.Presentation
{
	public partial class UICardBGSpecularReflectionSupports
	{
		/// <summary>
		/// How far the eye point sits from the card toward the camera (0 at the card, 1 at the
		/// camera), and how far the light point sits from the card toward the light.
		/// </summary>
		[SerializeField] float eyeDistance = 1f;
		[SerializeField] float lightDistance = 1f;

		float speed;
		Quaternion rotation;
		DamperFunction dampFunc;

		UnityEngine.UI.Image target;
		Transform myTransform;
		Transform lightTransform;
		Transform camTransform;
	}
}
