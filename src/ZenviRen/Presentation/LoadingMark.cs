/*
 * Spins the object around the back axis, one full turn every duration seconds, keeping the angle
 * wrapped into [0,360).
 */
namespace ZenviRen.Presentation
{
	using Melvezo;
	using UnityEngine;

	public partial class LoadingMark : MonoBehaviour
	{
		[UnityHandler]
		void Start()
		{
			this.tm = this.transform;
		}

		[UnityHandler]
		void Update()
		{
			this.angle = this.angle + (360 / this.duration) * Time.deltaTime;
			this.angle = this.angle % 360;
			this.tm.localRotation = Quaternion.AngleAxis(this.angle, Vector3.back);
		}
	}
}
