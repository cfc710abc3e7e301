/*
 * Replaces this Image's UI/Default material with a normal-mapped copy through IMaterialModifier.
 * It keeps the copy's color, stencil and clip settings in step and points its light from
 * accelerometer input. OnEnable builds the copy and registers SyncMaterial for material changes.
 * Marking the Image dirty makes it call GetModifiedMaterial again.
 */
using UnityEngine.UI;
using UnityEngine;
using Melvezo;
using IxmeZa;

namespace ZenviRen.Presentation
{
	[RequireComponent(typeof(Image))]
	[ExecuteInEditMode]
	public partial class UIImageWithNormalMap : MonoBehaviour, IMaterialModifier
	{
		void SetMaterialDirty()
		{
			// The material is loaded if missing, before the Image is told to rebuild.
			if (replacingMaterial == null)
			{
				replacingMaterial = new Material(BundleResources.Load<Material>("Materials/UI_Default_Normal"));
			}
			GetComponent<Image>().SetMaterialDirty();
		}

		[Melvezo.UnityHandler]
		private void OnEnable()
		{
			spMainTex = Shader.PropertyToID("_MainTex");
			spNormalTex = Shader.PropertyToID("_NormalTex");
			spLightDirection = Shader.PropertyToID("_LightDirection");

			// new Material copies the loaded asset, so texture and light changes here do not touch
			// the shared asset.
			if (replacingMaterial == null)
			{
				replacingMaterial = new Material(BundleResources.Load<Material>("Materials/UI_Default_Normal"));
			}
			this.SyncMaterial();
			this.SetMaterialDirty();
			GetComponent<Image>().RegisterDirtyMaterialCallback(this.SyncMaterial);
		}

		[Melvezo.UnityHandler]
		private void OnDisable()
		{
			GetComponent<Image>().UnregisterDirtyMaterialCallback(this.SyncMaterial);
			// Marking dirty after unregistering lets the Image rebuild while disabled, when
			// GetModifiedMaterial returns the base material.
			this.SetMaterialDirty();
		}

		[Melvezo.UnityHandler]
		private void OnDestroy()
		{
			// DestroyImmediate is used outside play mode because the component also runs in edit
			// mode.
			if (Application.isPlaying)
				Destroy(replacingMaterial);
			else
				DestroyImmediate(replacingMaterial);
		}

		private void SyncMaterial()
		{
			Material mat = GetComponent<Image>().material ?? GetComponent<Image>().defaultMaterial;
			replacingMaterial.SetColor("_Color", mat.GetColor("_Color"));
			replacingMaterial.SetFloat("_StencilComp", mat.GetFloat("_StencilComp"));
			replacingMaterial.SetFloat("_Stencil", mat.GetFloat("_Stencil"));
			replacingMaterial.SetFloat("_StencilOp", mat.GetFloat("_StencilOp"));
			replacingMaterial.SetFloat("_StencilWriteMask", mat.GetFloat("_StencilWriteMask"));
			replacingMaterial.SetFloat("_StencilReadMask", mat.GetFloat("_StencilReadMask"));
			replacingMaterial.SetFloat("_ColorMask", mat.GetFloat("_ColorMask"));
			replacingMaterial.SetFloat("_UseUIAlphaClip", mat.GetFloat("_UseUIAlphaClip"));
		}

		public Material GetModifiedMaterial(Material baseMaterial)
		{
			// Only materials using UI/Default are replaced, and only while enabled. Any other shader passes through
			// unchanged.
			if (!isActiveAndEnabled || baseMaterial.shader.name != "UI/Default")
			{
				return baseMaterial;
			}

			// The main texture is copied from the base material on each call so the replacement
			// shows the Image's own texture; a missing normal sprite sets null.
			replacingMaterial.SetTexture(spMainTex, baseMaterial.GetTexture(spMainTex));
			replacingMaterial.SetTexture(spNormalTex, normalMapSprite ? normalMapSprite.texture : null);

			return replacingMaterial;
		}

		[Melvezo.UnityHandler]
		void Update()
		{
			Vector3 accel = Vector3.zero;
			int i;
			for (i = 0; i < Input.accelerationEventCount; i++)
			{
				var evt = Input.GetAccelerationEvent(i);
				// Each event's acceleration is weighted by its deltaTime and summed over this
				// frame's events.
				accel += evt.acceleration * evt.deltaTime;
			}
			if (i > 0 && accel.sqrMagnitude > 0)
			{
				// The light points against the summed acceleration.
				replacingMaterial.SetVector(spLightDirection, -accel);
			}
			else
			{
				// With no events or a zero sum, the direction circles the z axis once every 2π
				// seconds of real time.
				replacingMaterial.SetVector(spLightDirection, new Vector3(Mathf.Cos(Time.realtimeSinceStartup), Mathf.Sin(Time.realtimeSinceStartup), 1).normalized);
			}
		}
	}
}
