/*
 * Drives a specular-light material on this UI Image from device rotation. OnEnable loads gyroscope
 * settings and a damping function. Each frame, Update asks GyroQuery for a new rotation. It then
 * passes the Image's rendering material the object's world matrix and the camera and light points,
 * each turned by that rotation, and damps the stored rotation for the next frame. When no rotation
 * arrives, the material is refreshed only after this object, the light or the camera has moved.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen;
using static ZenviRen.GyroModule;
using static ZenviRen.Data.DB;
using DamperFunction = System.Func<float, UnityEngine.Quaternion, UnityEngine.Quaternion>;

namespace ZenviRen.Presentation
{
	[AddComponentMenu("Presentation/UI Card BG Specular Reflection Supports")]
	[RequireComponent(typeof(UnityEngine.UI.Image))]
    public partial class UICardBGSpecularReflectionSupports : MonoBehaviour
	{
		[Melvezo.UnityHandler]
		void OnEnable()
		{
			var gyroscopeData = ZenviRen.Data.DB.PresentationDataRepository.Data.Gyroscope;
			this.speed = gyroscopeData.Speed;

			var max = gyroscopeData.DetailMax;
			var hardMax = gyroscopeData.DetailHardMax;
			var overMaxReturnSpeed = gyroscopeData.DetailOverMaxReturnSpeed;
			var returnSpeed = gyroscopeData.DetailReturnSpeed;
			this.rotation = Quaternion.identity;

			var waggleQuery = new DampFunctionQuery() { HardMax = hardMax, Max = max, OverMaxReturnSpeed = overMaxReturnSpeed, ReturnSpeed = returnSpeed };
			// dampFunc is replaced only when the query succeeds; otherwise the earlier function,
			// possibly none, is kept.
			if (waggleQuery.Query(null))
			{
				this.dampFunc = waggleQuery.DampFunction;
			}

			this.UpdateCahces();
			this.UpdateByRotation();
		}

		void UpdateCahces()
		{
			var myTransform = this.myTransform;
			if (myTransform == null)
			{
				myTransform = transform;
				this.myTransform = myTransform;
			}

			var lightTransform = this.lightTransform;
			if (lightTransform == null)
			{
				// The light is found by scene path while not yet cached. Because this runs every
				// frame, a light created later is picked up, and the search repeats each frame
				// until then.
				var lightObject = GameObject.Find("Root/Light");
				if (lightObject != null)
				{
					this.lightTransform = lightObject.transform;
				}
			}

			var target = this.target;
			if (target == null)
			{
				target = GetComponent<UnityEngine.UI.Image>();
				if (target == null)
				{
					Debug.LogError("Require Image component.");
				}
				this.target = target;
			}
			if (target == null)
			{
				return;
			}
			if (camTransform == null && target.canvas != null && target.canvas.worldCamera != null)
			{
				camTransform = target.canvas.worldCamera.transform;
			}
		}

		[Melvezo.UnityHandler]
		void Update()
		{
			UpdateCahces();

			var target = this.target;
			if (target == null)
			{
				return;
			}

			// speed is per second, so it is scaled by frame time before the query.
			var speed = this.speed * Time.deltaTime;
			var rotation = this.rotation;
			var updatedRotationQuery = new GyroQuery() { Rotation = rotation, Speed = speed };
			if (updatedRotationQuery.Query(null))
			{
				rotation = updatedRotationQuery.UpdatedRotation;
				rotation *= new Quaternion(0, 0, -rotation.z, 1);
				this.rotation = rotation;
				// The material is updated with the undamped rotation. The damped value only
				// becomes the starting point for the next frame's query.
				this.UpdateByRotation();
				var dampFunc = this.dampFunc;
				if (dampFunc != null)
				{
					rotation = dampFunc(speed, rotation);
					this.rotation = rotation;
				}
			}
			else if (myTransform.hasChanged || (lightTransform != null && lightTransform.hasChanged) || (camTransform != null && camTransform.hasChanged))
			{
				this.UpdateByRotation();
			}
		}

		void UpdateByRotation()
		{
			var target = this.target;
			if (target == null || target.canvas == null)
			{
				return;
			}

			var material = target.materialForRendering;
			// With an orthographic camera, the object's matrix is also scaled by orthographicSize.
			if (target.canvas.worldCamera != null && target.canvas.worldCamera.orthographic)
			{
				var scale = target.canvas.worldCamera.orthographicSize;
				var m = myTransform.localToWorldMatrix * Matrix4x4.Scale(Vector3.one * scale);
				material.SetMatrix("_UIObjectToWorld", m);
			}
			else
			{
				material.SetMatrix("_UIObjectToWorld", myTransform.localToWorldMatrix);
			}

			var position = myTransform.position;
			// Without a cached camera a fixed point is used. eyeDistance scales the camera's
			// offset from the object before rotation, so 1 gives the camera position and 0.5 the
			// midpoint.
			var camPosition = camTransform != null ? camTransform.position : new Vector3(0, 0, -1);
			var tmp = camPosition - position;
			material.SetVector("_CameraPosition", this.rotation * (position + tmp * this.eyeDistance));

			var lightPosition = lightTransform != null ? lightTransform.position : new Vector3(130, -30, -30);
			var lightCenter = (lightPosition - position).normalized;
			// The light point sits lightDistance along the unit direction toward the light and is
			// turned by the inverse rotation, the opposite of the camera point.
			material.SetVector("_LightPosition", Quaternion.Inverse(this.rotation) * (position + lightCenter * this.lightDistance));
		}
	}
}
