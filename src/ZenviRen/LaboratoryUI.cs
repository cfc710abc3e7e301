/*
 * Shows the laboratory mode buttons found under the scroll view. Awake collects every
 * LaboratoryContentsButton child and hides the list by setting its alpha to 0. The Initialize
 * handler activates and fills each button whose DuelType appears in the message and hides the
 * rest. It then applies the blitz feature option and reveals the list once the UI is displaying.
 */
using Melvezo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen
{
	public partial class LaboratoryUI : MVUIPartBehaviour
	{
		[SceneObject("./ScrollRect")]
		Transform scrollRect;

		List<LaboratoryContentsButton> contentsList;
		CanvasGroup canvasGroup;

		public class Initialize : MessageBase
		{
			public Dictionary<EvtaRel.Duel.DuelType, LaboratoryContentsData> ContentsDataDic;
		}

		protected override void Awake()
		{
			base.Awake();

			contentsList = new List<LaboratoryContentsButton>(scrollRect.GetComponentsInChildren<LaboratoryContentsButton>());
			canvasGroup = scrollRect.GetOrAddComponent<CanvasGroup>();
			// The list stays hidden until the handler has filled every button, so unfilled
			// placeholders are never visible.
			canvasGroup.alpha = 0;
		}

		[Handler]
		IEnumerator Handler(Initialize msg)
		{
			foreach (var button in contentsList)
			{
				if (msg.ContentsDataDic.ContainsKey(button.DuelType))
				{
					button.SetActive(true);
					button.SetData(msg.ContentsDataDic[button.DuelType]);
				}
				else
				{
					button.SetActive(false);
				}
			}

			// 번개 PvP 메뉴를 표시할 지 여부를 FeatureMatrix로 결정함
			Melvezo.FeatureOption showBlitzPvpMenu = Melvezo.FeatureMatrix.Get("ShowBlitzMenu");
			if (showBlitzPvpMenu == Melvezo.FeatureOption.Enable)
			{
				blitzPVP.SetActive(true);
			}
			else
			{
				blitzPVP.SetActive(false);
			}

			// Waits a frame and until display before setting alpha back to 1, so the list appears
			// only once it is fully laid out.
			yield return null;
			yield return WaitFor.OnDisplaying();
			canvasGroup.alpha = 1;
		}
	}
}
