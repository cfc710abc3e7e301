/*
 * On Awake, activates every ComicsPage under this object, including inactive ones, then refreshes
 * the global comics page property values.
 */
using UnityEngine;
using UnityEngine.Timeline;

using Melvezo;

using ZenviRen.AssetBundle;
using ZenviRen.Data;


using ZenviRen.Sound;

public class ComicsBookHelper : MonoBehaviour
{
	private void Awake()
	{
		foreach (var page in GetComponentsInChildren<ZenviRen.Cutscene.ComicsPage>(true))
		{
			page.SetActive(true);
		}

		ZenviRen.Cutscene.GlobalComicsPageProperties.UpdatePropertyValues();
	}

};
