/*
 * Image component that sets a normal-map material's light direction each frame, from device
 * acceleration when any is reported and otherwise from a circling default.
 */
using UnityEngine;
using IxmeZa;
using UnityEngine.UI;
using Melvezo;

namespace ZenviRen.Presentation
{
	//UI에 움직이는 노멀맵을 적용하기 위한 Image상속 컴포넌트
	[ExecuteInEditMode]
	public class UINormalMap : Image {
		protected override void OnEnable() {
			base.OnEnable();

			// Only a missing or default material is replaced, so a custom material is kept.
			if (this.material == null || this.material == this.defaultMaterial) {
				this.material = BundleResources.Load<Material>("Materials/UI_Default_Normal");
			}

			this.spLightDirection = Shader.PropertyToID("_LightDirection");
		}

		[UnityHandler]
		private void Update() {
			Vector3 accel = Vector3.zero;

			int i = 0;
			for (; i < Input.accelerationEventCount; i++) {
				var accelEvent = Input.GetAccelerationEvent(i);

				accel += (accelEvent.acceleration * accelEvent.deltaTime);
			}

			// The negated sum of acceleration times delta sets the light. With no events or a zero
			// sum, the light circles once every 2π real seconds, z fixed at 1 before normalizing.
			if (i > 0 && accel.sqrMagnitude > 0.0f) {
				this.material.SetVector(this.spLightDirection, -accel);
			} else {
				this.material.SetVector(this.spLightDirection, new Vector3(Mathf.Cos(Time.realtimeSinceStartup), Mathf.Sin(Time.realtimeSinceStartup), 1).normalized);
			}
		}

		private int spLightDirection;
	}
}
