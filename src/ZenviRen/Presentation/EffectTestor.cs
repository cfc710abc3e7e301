/*
 * Inspector test harness for effect prefabs. It loads or plays a prefab either directly through
 * BundleResources or through the pooled EffectTool.PlayOnce path. For each run it logs the
 * allocated-memory delta and the high-resolution timer delta.
 */
namespace ZenviRen.Presentation
{
	using ZenviRen.CommonTools;
	using Melvezo;
	using System;
	using AssetBundle;
	using DG.Tweening;
	using IxmeZa;
	using Sirenix.OdinInspector;
	using UnityEngine;
	using UnityEngine.Profiling;
	using Object = UnityEngine.Object;

	[ExecuteInEditMode]
	public partial class EffectTestor : MonoBehaviour
	{
		private void Start()
		{
			// 초당 프레임 수 측정을 하기 위한 설정
			QualitySettings.vSyncCount = 0;
			Application.targetFrameRate = -1;

			// The test buttons return immediately until Start has run and set this flag.
			started = true;
		}

		[Button(ButtonSizes.Large)]
		void Test1()
		{
			var img = this.GetOrAddComponent<UnityEngine.UI.Image>();
			tw = img.DOColor(Color.red, 1.0f).Pause();

			// Auto-kill is off so Test2 can restart this paused tween any number of times; Test2
			// needs Test1 to have run first.
			tw.SetAutoKill(false);
		}

		[Button(ButtonSizes.Large)]
		void Test2()
		{
			tw.Restart(true);
		}

		[Button(ButtonSizes.Large)]
		private void TestDirectly()
		{
			if (!started)
				return;

			//캐시 해제
			if (cleanMode)
			{
				// With cleanMode on, the pool is emptied first, so the measurement includes a cold
				// load.
				EffectPrefabPool.Cleanup();
			}

			var effectPath = effectPrefabPath;
			// The load path takes no extension, so "Effects/Boom.prefab" becomes "Effects/Boom".
			if (effectPath.EndsWith(".prefab"))
				effectPath = effectPath.Substring(0, effectPath.Length - ".prefab".Length);


			var mbefore = Profiler.GetTotalAllocatedMemoryLong();

			var start = hrTimer.GetTime();

			var effect = BundleResources.Load<GameObject>(effectPath);

			var go = Instantiate(effect, gameObject.transform);

			// Timing covers only the load and the instantiation, not the controller setup below.
			var elapsed = hrTimer.GetTime() - start;

			var effectController = go.GetOrAddComponent<EffectController>();

			effectController.OnComplete = () =>
			{
				// The instance removes itself once its effect controller reports completion.
				Destroy(go);
			};

			// This is the difference in total allocated memory, so any other allocation made
			// during the call is counted too.
			var memory = Profiler.GetTotalAllocatedMemoryLong() - mbefore;
			Debug.Log($"Effect Memory ({effectPath}): {memory:N0}");

			Debug.Log($"Effect Seconds ({effectPath}): {elapsed * 1000000:N3}");
		}

		[Button(ButtonSizes.Large)]
		private void TestPool()
		{
			if (!started)
				return;

			//캐시 해제
			if (cleanMode)
			{
				EffectPrefabPool.Cleanup();
			}

			var effectPath = effectPrefabPath;
			if (effectPath.EndsWith(".prefab"))
				effectPath = effectPath.Substring(0, effectPath.Length - ".prefab".Length);
			
			var mbefore = Profiler.GetTotalAllocatedMemoryLong();

			var start = hrTimer.GetTime();

			EffectTool.PlayOnce(effectPath, gameObject.transform);

			var elapsed = hrTimer.GetTime() - start;

			var memory = Profiler.GetTotalAllocatedMemoryLong() - mbefore;
			Debug.Log($"Effect Memory ({effectPath}): {memory:N0}");

			Debug.Log($"Effect Seconds ({effectPath}): {elapsed * 1000000:N3}");
		}
	}
}
