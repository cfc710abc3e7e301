/*
 * Drives one stage marker on the world map. It switches between locked, unlocked and current child
 * objects, shows the stage number, and turns the connecting line pieces on or off. Initialize must
 * run after Awake has found the children. It calls SetEnable before SetAsCurrent, because
 * SetEnable resets the current and light objects and SetAsCurrent reads the IsEnabled state that
 * SetEnable stores.
 */
using ZenviRen.Data;
using ZenviRen.Localization;
using Melvezo;
using IxmeZa;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Worldmap
{
	internal partial class StageMarker : MonoBehaviour
	{
		public bool IsEnabled { get; private set; }
		public int StageNum { get; private set; }

		private void Awake()
		{
			// The prefab must contain children named Current, Locked, Unlocked and Light; if one
			// is missing, the call to .gameObject on the lookup result fails.
			this.currentObj = base.transform.FindChildByName("Current").gameObject;
			this.lockedObj = base.transform.FindChildByName("Locked").gameObject;
			this.unlockedObj = base.transform.FindChildByName("Unlocked").gameObject;
			this.lightObj = base.transform.FindChildByName("Light").gameObject;
		}

		public void Initialize(bool isOn, bool isCurrent, CampaignStageData data, List<Transform> lineList)
		{
			this.stageData = data;
			this.StageNum = data.ID;
			InitNames(data.Number);
			InitLines(lineList);
			SetEnable(isOn);
			SetAsCurrent(isCurrent);
		}

		private void InitNames(int number)
		{
			// Stage numbers of zero or below are shown as "INTRO" at font size 24 instead of a
			// number.
			if(number > 0)
			{
				FontManager.CheckDefaultFont(currentObj.FindChildByName<Text>("Name")).text = number.ToString();
				FontManager.CheckDefaultFont(lockedObj.FindChildByName<Text>("Name")).text = number.ToString();
				FontManager.CheckDefaultFont(unlockedObj.FindChildByName<Text>("Name")).text = number.ToString();
			}
			else
			{
				var intro = "INTRO";
				FontManager.CheckDefaultFont(currentObj.FindChildByName<Text>("Name")).text = intro;
				FontManager.CheckDefaultFont(lockedObj.FindChildByName<Text>("Name")).text = intro;
				FontManager.CheckDefaultFont(unlockedObj.FindChildByName<Text>("Name")).text = intro;
				currentObj.FindChildByName<Text>("Name").fontSize = 24;
				lockedObj.FindChildByName<Text>("Name").fontSize = 24;
				unlockedObj.FindChildByName<Text>("Name").fontSize = 24;
			}
		}

		private void InitLines(List<Transform> lineList)
		{
			this.lineOns = new List<GameObject>();
			this.lineOffs = new List<GameObject>();

			// Each line transform adds two objects to each list, a straight piece and a corner, so
			// both lists always have twice as many entries as lineList.
			foreach (Transform target in lineList)
			{
				// 비활성화됐을 경우(OFF)
				GameObject lineOff = target.FindChildByName("LineHorizontal_Off").gameObject;
				GameObject cornerOff = target.FindChildByName("Corner_Off").gameObject;
				this.lineOffs.Add(lineOff);
				this.lineOffs.Add(cornerOff);

				// 활성화됐을 경우(On)
				GameObject lineOn = target.FindChildByName("LineHorizontal_On").gameObject;
				GameObject cornerOn = target.FindChildByName("Corner_On").gameObject;
				this.lineOns.Add(lineOn);
				this.lineOns.Add(cornerOn);
			}
		}

		// 활성화된 상태일 경우
		public void SetAsCurrent(bool value)
		{
			// When current, only the current and light objects show. Otherwise exactly one of
			// locked or unlocked shows, depending on IsEnabled.
			lockedObj.SetActive(!value && !IsEnabled);
			unlockedObj.SetActive(!value && IsEnabled);
			lightObj.SetActive(value);
			currentObj.SetActive(value);
		}

		/// <summary>
		/// Resets the current look and sets all line pieces: on-pieces are shown when enabled and
		/// off-pieces otherwise. Call SetAsCurrent afterwards to restore the current state.
		/// </summary>
		public void SetEnable(bool value)
		{
			IsEnabled = value;
			lockedObj.SetActive(!value);
			unlockedObj.SetActive(value);
			lightObj.SetActive(false);
			currentObj.SetActive(false);

			foreach (GameObject lineOn in lineOns)
			{
				lineOn.SetActive(value);
			}
			foreach (GameObject lineOff in lineOffs)
			{
				lineOff.SetActive(!value);
			}
		}

		public int GetStageID()
		{
			// Reads the stored stage data, so Initialize must have run first; the value equals
			// StageNum.
			return stageData.ID;
		}
	}
}
