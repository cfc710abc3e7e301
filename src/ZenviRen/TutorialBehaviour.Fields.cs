using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ZenviRen.Cutscene;

namespace ZenviRen
{
	internal partial class TutorialBehaviour
	{
		// The parts of the tutorial canvas.

		[SerializeField] GameObject spotlightObj;
		[SerializeField] Spotlight spotlight;
		/// <summary>
		/// The highlighted object is moved under containerRoot, inside the spotlight.
		/// </summary>
		[SerializeField] GameObject containerObj;
		[SerializeField] Transform containerRoot;
		[SerializeField] GameObject messageBackgroundObj;
		[SerializeField] GameObject guideMessageObj;
		[SerializeField] Transform guideMessageRoot;
		[SerializeField] Text guideMessage;
		[SerializeField] GameObject messageSkipObj;
		[SerializeField] Button messageSkip;
		/// <summary>
		/// The block under the highlight, and the one over everything.
		/// </summary>
		[SerializeField] GameObject inputBlockObj;
		[SerializeField] Button inputBlock;
		[SerializeField] GameObject upperInputBlockObj;
		[SerializeField] Button upperInputBlock;
		[SerializeField] Button debugButton;

		Canvas uiTutorialCanvas;

		// The step running.

		string targetObject;
		string additionalTargetObject;
		GameObject originalObject;
		GameObject copiedObject;
		GameObject additionalOriginalObject;
		GameObject additionalCopiedObject;
		Dictionary<RaycastTarget, bool> raycastTargetOriginalStatus;
		bool? originalOverrideSorting;
		Action updatePosition;
		Tween messageTween;

		UnityAction waitClick;
		UnityAction skipMessage;
		GameObject waitActive;
		GameObject waitInactive;
		GameObject waitForDelete;
		bool isWaitForDelete;
	}
}
