/*
 * Shows or hides every direct child of this object according to the current graphics quality tier.
 * It registers with GameSystem while enabled, so the result is worked out again on enable and on
 * each graphics-config-changed broadcast.
 */
namespace ZenviRen
{
	using Melvezo;
	using UnityEngine;
	using UnityEngine.Rendering;

	[DisallowMultipleComponent]
	public partial class GraphicsConfigHelper : MonoBehaviour
	{
		[UnityHandler]
		void OnEnable()
		{
			GameSystem.RegisterObject(this);

			this.Refresh();
		}

		[UnityHandler]
		void OnDisable()
		{
			GameSystem.UnregisterObject(this);
		}

		void Refresh()
		{
			// Children stay shown when no tier flag is set. The checks run low, normal, then high,
			// so if several flags were set the last match would win.
			bool show = true;

			if (GraphicsConfig.IsLowQuality)
			{
				show = this.showChildrenWhenLowQuality;
			}

			if (GraphicsConfig.IsNormalQuality)
			{
				show = this.showChildrenWhenNormalQuality;
			}

			if (GraphicsConfig.IsHighQuality)
			{
				show = this.showChildrenWhenHighQuality;
			}

			for (int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				child.gameObject.SetActive(show);
			}
		}

		[Handler]
		void OnChangeConfig(GraphicsConfigModule.GraphicsConfigChangedBroadcast msg)
		{
			this.Refresh();
		}
	}
}
