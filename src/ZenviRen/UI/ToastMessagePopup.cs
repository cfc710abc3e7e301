/*
 * Runs one toast popup. Init fills the text, Show plays the "Show" tween, and when that tween
 * completes a non-manual toast waits delay seconds and then plays "Hide". When "Hide" completes,
 * OnComplete fires and the object is destroyed. Manual toasts stay until Hide is called and can
 * change their text through UpdateMessage.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using Melvezo;
using UnityEngine.UI;
using UnityEngine.Events;
using Sirenix.OdinInspector;
using ZenviRen.UI.StateSelector;

namespace ZenviRen.UI
{
    public class ToastMessagePopup : MVUIPartBehaviour
    {
		[SceneObject("./Ribbon")]
		TweenSelector_V3 tweenSelector = null;
		[SceneObject("./Text_1")]
		Text text = null;
		string message;
		bool isManual;

		public UnityEvent OnComplete { get; } = new UnityEvent();
        public string Message { get { return message; } }
        public bool IsManual { get { return isManual; } }
      
        [LabelText("등장하고 대기시간(초)"), SerializeField]
		float delay = 1.0f;
		protected override void Awake()
		{
            base.Awake();
			tweenSelector.OnComplete.AddListener((name) =>
			{
				switch(name)
				{
					case "Show":
						{
							if(isManual)
								return;

							Chore.Create(WaitForDelay).Execute();
							}
						break;
					case "Hide":
						{
							OnComplete.Invoke();
							gameObject.SetActive(false);
							Destroy(gameObject);
							}
						break;
				}
				
			});
		}
		IEnumerator WaitForDelay()
		{
			yield return WaitFor.Seconds(delay);
			Hide();
		}

		/// <summary>
		/// Leaves isManual as it was before, which is false on a fresh instance.
		/// </summary>
		public void Init(string value)
		{
			gameObject.SetActive(true);
			text.text = value;
			this.message = value;
		}
		public void Init(string value, bool isManual)
		{
			gameObject.SetActive(true);
			text.text = value;
			this.message = value;
			this.isManual = isManual;
		}
		public void Show()
		{
			tweenSelector.Set("Show");
		}
		public void Hide()
		{
			tweenSelector.Set("Hide");
		}
		/// <summary>
		/// Changes only the shown text; Message keeps the value given to Init.
		/// </summary>
		public void UpdateMessage(string value)
		{
			if(isManual == false)
				return;
			text.text = value;
		}
    }
} // namespace ZenviRen.UI
