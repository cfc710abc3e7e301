/*
 * Runs the tutorial overlay. Highlighting moves a target UI object into the tutorial container and
 * leaves a clone in its old place. It then shows a spotlight and a message and waits for one of
 * several conditions: a click on a target, any click, an object turning active or inactive, or an
 * object being destroyed. Every wait ends by calling waitClick, which dispatches a ProgressCall to
 * advance the tutorial. Update polls the object-state waits each frame and keeps the moved
 * original on its clone. ResetObjects undoes a step's moves, listeners and raycast changes, so it
 * has to run between steps.
 */
using ZenviRen;
using ZenviRen.Localization;
using ZenviRen.Sound;
using static ZenviRen.TutorialModule;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using DG.Tweening;
using Melvezo;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using StateSelector = ZenviRen.UI.StateSelector;

namespace ZenviRen
{
	internal partial class TutorialBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Records each toggle together with the listener added to it. ResetObjects can then remove
		/// exactly those listeners and leave the toggle's own handlers in place.
		/// </summary>
		private readonly List<(Toggle, UnityAction<bool>)> toggleWaitListeners = new List<(Toggle, UnityAction<bool>)>();

		// Life Cycle

		private void Awake()
		{
			GameSystem.RegisterObject(this);

			uiTutorialCanvas = gameObject.GetComponentInParent<Canvas>();
			raycastTargetOriginalStatus = new Dictionary<RaycastTarget, bool>();
			originalOverrideSorting = null;

			// Every overlay part starts hidden. IsPlaying reports false until a command shows one.
			spotlightObj.SetActive(false);
			containerObj.SetActive(false);
			messageBackgroundObj.SetActive(false);
			guideMessageObj.SetActive(false);
			inputBlockObj.SetActive(false);
			upperInputBlockObj.SetActive(false);
			messageSkipObj.SetActive(false);

			spotlight.Initialize();

			waitClick = delegate
			{
				new ProgressCall().Dispatch();
			};

			// Completing the tweens with Kill(true) jumps the message to full scale, which runs
			// its OnComplete and hides the skip button.
			skipMessage = delegate
			{
				messageTween.Kill(true);
				spotlight.Kill(true);
			};
			messageSkip.onClick.AddListener(skipMessage);

			debugButton.onClick.AddListener(ShowTestMenu);
			FeatureMatrix.SetFeatureButtonState("Debug", debugButton.gameObject);
		}

		private void Update()
		{
			if (originalObject != null && copiedObject != null && updatePosition is not null)
			{
				// Makes the original, now under containerRoot, follow its clone's position each
				// frame, so layout movement in the real hierarchy carries over to the highlighted
				// copy.
				updatePosition();
			}

			// These checks call waitClick on every frame the condition holds. They stop only when
			// ResetObjects clears waitActive or waitInactive.
			if (waitActive != null && waitActive.activeSelf)
			{
				waitClick();
			}

			if (waitInactive != null && !waitInactive.activeSelf)
			{
				waitClick();
			}

			// The flag separates "not waiting" from "target gone". Unity's overloaded == treats a
			// destroyed object as null, so this fires once on the first frame after the target is
			// destroyed, or at once if Find returned null.
			if (isWaitForDelete && waitForDelete == null)
			{
				isWaitForDelete = false;
				waitClick();
			}
		}

		// Tutorial Command Method

		public void Highlight(string targetName, string additionalTargetName, string attentionTarget)
		{
			targetObject = targetName;
			additionalTargetObject = additionalTargetName;

			HighlightInternal(attentionTarget);
		}

		public void ShowMessage(string message, float yPosition, bool showBackground = false,
			float additionalDelay = 0f)
		{
			// Input stays blocked while the message is shown.
			inputBlockObj.SetActive(true);

			guideMessageObj.SetActive(true);
			messageBackgroundObj.SetActive(showBackground);
			messageSkipObj.SetActive(true);

			guideMessage.CheckDefaultFont().text = message;
			guideMessageRoot.localPosition = guideMessageRoot.localPosition.OverrideY(yPosition);
			// The message grows vertically from 0 to full height over 0.2 s, after
			// additionalDelay. The skip button stays visible only until this tween completes.
			guideMessageRoot.localScale = new Vector3(1f, 0f, 1f);

			messageTween = guideMessageRoot.DOScaleY(1f, 0.2f).SetEase(Ease.OutQuad).SetDelay(additionalDelay);

			messageTween.OnComplete(
					delegate
					{
						messageSkipObj.SetActive(false);
					});
			SoundModule.PlaySoundGroup("UI_Tutorial_Guide");
		}

		public void WaitForTargetClick(string target)
		{
			GameObject targetObject = GameObjectEx.Find(target);
			if (targetObject == null)
			{
				Debug.Log(
						$"Object Not Found: {SceneManager.GetActiveScene().name} / {this.targetObject}");
				return;
			}

			Button button = targetObject.GetComponentInChildren<Button>();
			if (button == null)
			{
				Debug.Log(
						$"Object Does Not Have Button: {SceneManager.GetActiveScene().name} / {this.targetObject}");
				return;
			}

			UnityAction onClick = null;
			// Declared as null first so the delegate can refer to itself. It removes itself after
			// the first click, so one click advances the tutorial only once.
			onClick = delegate
			{
				waitClick();
				button.onClick.RemoveListener(onClick);
			};

			button.onClick.AddListener(onClick);
		}

		public void WaitForClick(bool isWaitInputBlock)
		{
			if (isWaitInputBlock)
			{
				// Turns off every raycast target under the highlighted object and saves its
				// previous state for ResetObjects. Dictionary.Add throws on a target that is
				// already recorded, so this branch must not run twice before a reset.
				if (originalObject != null)
				{
					RaycastTarget[] raycastTargets = originalObject.GetComponentsInChildren<RaycastTarget>();

					foreach (RaycastTarget t in raycastTargets)
					{
						raycastTargetOriginalStatus.Add(t, t.enabled);
						t.enabled = false;
					}
				}

				// With the upper block active, a tap anywhere advances the tutorial, including a
				// tap on the highlighted object.
				upperInputBlockObj.SetActive(true);
				upperInputBlock.onClick.AddListener(waitClick);
				return;
			}

			inputBlockObj.SetActive(true);

			if (copiedObject != null)
			{
				// Removes runtime listeners from the clone's controls. Only the real object, moved
				// into the container, then reacts to clicks.
				Button[] buttons = copiedObject.GetComponentsInChildren<Button>();

				foreach (var button in buttons)
				{
					button.onClick.RemoveAllListeners();
				}

				Toggle[] toggles = copiedObject.GetComponentsInChildren<Toggle>();

				foreach (var toggle in toggles)
				{
					toggle.onValueChanged.RemoveAllListeners();
				}
			}

			if (originalObject != null)
			{
				Button[] buttons = originalObject.GetComponentsInChildren<Button>();

				foreach (var button in buttons)
				{
					button.onClick.AddListener(waitClick);
				}

				// Buttons take priority. Toggles are used only when the original has no buttons,
				// and the full-screen input block only when it has neither.
				if (buttons.Any())
				{
					return;
				}

				Toggle[] toggles = originalObject.GetComponentsInChildren<Toggle>();
				UnityAction<bool> onToggle = OnToggle;

				foreach (var toggle in toggles)
				{
					toggle.onValueChanged.AddListener(onToggle);
					toggleWaitListeners.Add((toggle, onToggle));
				}

				void OnToggle(bool isOn)
				{
					// Switching a toggle off does not advance the tutorial.
					if (isOn)
					{
						waitClick();
					}
				}

				if (toggles.Any())
				{
					return;
				}
			}

			inputBlock.onClick.AddListener(waitClick);
		}

		public void InputBlock(bool isBlock)
		{
			inputBlockObj.SetActive(isBlock);
		}

		public void WaitActive(string target)
		{
			waitActive = GameObjectEx.SearchByPath(target);
		}

		public void WaitInactive(string target, bool block)
		{
			waitInactive = GameObjectEx.Find(target);
			InputBlock(block);
		}

		public void WaitDestroy(string target)
		{
			isWaitForDelete = true;
			waitForDelete = GameObjectEx.Find(target);
		}

		public void ResetObjects(bool preserveBlockActive = false)
		{
			// Message
			messageTween.Kill(true);

			// Highlight
			spotlight.QuickHide();
			spotlightObj.SetActive(false);
			containerObj.SetActive(false);
			messageBackgroundObj.SetActive(false);
			guideMessageObj.SetActive(false);
			// The block stays on only when the caller asks for it and it is already active.
			// Otherwise it is hidden.
			inputBlockObj.SetActive(preserveBlockActive && inputBlockObj.activeSelf);
			inputBlock.onClick.RemoveAllListeners();
			upperInputBlockObj.SetActive(false);
			upperInputBlock.onClick.RemoveAllListeners();

			foreach (var (toggle, listener) in toggleWaitListeners)
			{
				toggle.onValueChanged.RemoveListener(listener);
			}

			toggleWaitListeners.Clear();

			waitActive = null;
			waitInactive = null;

			if (originalObject != null)
			{
				StateSelector.IStateSelector[] attentionSelectors =
						originalObject.GetComponentsInChildren<StateSelector.IStateSelector>();

				foreach (StateSelector.IStateSelector s in attentionSelectors)
				{
					s.Set("AttentionOff");
				}

				Button[] buttons = originalObject.GetComponentsInChildren<Button>();

				foreach (var button in buttons)
				{
					button.onClick.RemoveListener(waitClick);
				}

				if (copiedObject != null)
				{
					// Puts the original back under the clone's parent at the clone's sibling
					// index, so the layout order matches the order before the highlight.
					int siblingIndex = copiedObject.transform.GetSiblingIndex();
					originalObject.transform.SetParent(copiedObject.transform.parent);
					originalObject.transform.SetSiblingIndex(siblingIndex);
				}

				foreach (var kvp in raycastTargetOriginalStatus)
				{
					kvp.Key.enabled = kvp.Value;
				}

				// A fresh dictionary is created so the next WaitForClick(true) can record the same
				// targets again.
				raycastTargetOriginalStatus = new Dictionary<RaycastTarget, bool>();

				if (originalOverrideSorting != null)
				{
					Canvas component = originalObject.GetComponent<Canvas>();
					if (component != null)
					{
						// Restores the overrideSorting value that HighlightInternal saved before
						// turning it off.
						component.overrideSorting = originalOverrideSorting.GetValueOrDefault();
					}
				}

				originalOverrideSorting = null;
			}

			if (copiedObject != null)
			{
				copiedObject.transform.SetParent(containerRoot);
				copiedObject.SetActive(false);
			}

			if (additionalOriginalObject != null && additionalCopiedObject != null)
			{
				int siblingIndex = additionalCopiedObject.transform.GetSiblingIndex();
				additionalOriginalObject.transform.SetParent(additionalCopiedObject.transform.parent);
				additionalOriginalObject.transform.SetSiblingIndex(siblingIndex);
			}

			if (additionalCopiedObject != null)
			{
				additionalCopiedObject.transform.SetParent(containerRoot);
				Destroy(additionalCopiedObject);
			}

			containerRoot.ClearChildren();

			// Clearing these references stops Update's position sync and ends any pending restore
			// for the next step.
			copiedObject = null;
			updatePosition = null;
			originalObject = null;
			additionalCopiedObject = null;
			additionalOriginalObject = null;
		}

		/// <summary>
		/// Reports true while any overlay part is visible.
		/// </summary>
		public bool IsPlaying()
		{
			return spotlightObj.activeSelf ||
					messageBackgroundObj.activeSelf ||
					containerObj.activeSelf ||
					guideMessageObj.activeSelf ||
					upperInputBlockObj.activeSelf ||
					inputBlockObj.activeSelf;
		}

		public void SetSortingOrder(int order)
		{
			uiTutorialCanvas.sortingOrder = order;
		}

		public void HideDebugButton()
		{
			debugButton.SetActive(false);
		}

		// Function

		private void HighlightInternal(string attentionTarget)
		{
			if (targetObject.IsNullOrEmpty())
			{
				return;
			}

			GameObject instance = GameObjectEx.Find(targetObject);
			if (instance == null)
			{
				// Falls back to Unity's GameObject.Find when GameObjectEx.Find has no result. If
				// both fail, the step falls back to a full-screen tap wait.
				instance = GameObject.Find(targetObject);

				if (instance == null)
				{
					Debug.LogWarning($"Object Not Found: {SceneManager.GetActiveScene().name} / {targetObject}");
					CannotFindObjectFallback();
					return;
				}
			}

			if (!additionalTargetObject.IsNullOrEmpty())
			{
				GameObject additionalObject = GameObjectEx.Find(additionalTargetObject);

				if (additionalObject != null)
				{
					additionalOriginalObject = additionalObject;

					// Uses the same swap as the main target: a clone keeps the sibling slot in the
					// real layout, and the original moves into containerRoot.
					int siblingIndex = additionalOriginalObject.transform.GetSiblingIndex();
					GameObject info = Instantiate(additionalOriginalObject, additionalOriginalObject.transform.parent, true);
					additionalOriginalObject.transform.SetParent(containerRoot);
					info.transform.SetSiblingIndex(siblingIndex);
					additionalCopiedObject = info;
				}
			}

			originalObject = instance;

			Canvas canvas = originalObject.GetComponent<Canvas>();
			if (canvas != null)
			{
				// Saves the object's own sort override and turns it off while the object sits in
				// the tutorial container. ResetObjects restores it.
				originalOverrideSorting = canvas.overrideSorting;
				canvas.overrideSorting = false;
			}

			spotlightObj.SetActive(true);
			inputBlockObj.SetActive(true);
			containerObj.SetActive(true);

			// The index is captured before Instantiate, because the clone is first appended as the
			// last sibling. For example, if the original is at index 2 of 5, the clone starts at 5
			// and is then moved to 2.
			int siblingIndex2 = originalObject.transform.GetSiblingIndex();
			GameObject info2 = Instantiate(originalObject, originalObject.transform.parent, true);
			originalObject.transform.SetParent(containerRoot);
			info2.transform.SetSiblingIndex(siblingIndex2);
			// Renames the clone to the original's name, replacing Instantiate's "(Clone)" suffix.
			info2.name = originalObject.name;

			StateSelector.IStateSelector statusSelector;

			if (attentionTarget.IsNullOrEmpty())
			{
				statusSelector = originalObject.GetComponentInChildren<StateSelector.IStateSelector>();
			}
			else
			{
				// When attentionTarget is given, the selector is taken from the child at that path
				// instead of the first selector found among the children.
				statusSelector = originalObject.transform.FindChildByPath(attentionTarget)
						.GetComponent<StateSelector.IStateSelector>();
			}

			copiedObject = info2;

			spotlight.Focus(
					originalObject,
					0.01f,
					delegate
					{
						if (statusSelector != null)
						{
							statusSelector.Set("AttentionOn");
						}
						else
						{
							Debug.Log("NO SELECTOR");
						}

						inputBlockObj.SetActive(false);
					});

			updatePosition = delegate
			{
				if (originalObject == null)
				{
					return;
				}

				originalObject.transform.position = copiedObject.transform.position;
			};
		}

		private void CannotFindObjectFallback()
		{
			// Without a target, the step waits for a tap anywhere on the upper block.
			WaitForClick(true);
		}

		private static void ShowTestMenu()
		{
			GameSystem.Dispatch(new ModalModule.OpenTestMenu());

			new DebugButtonCall { IsOpen = true }.Dispatch();
		}
	}
}
