/*
 * A coupon entry popup. OK sends an InputCoupon message with the field text and does not close the
 * popup; Cancel closes it. Each frame, while the touch keyboard is visible, the frame is raised so
 * the keyboard does not cover it.
 */
using static ZenviRen.ResolutionModule;
using ZenviRen.Sound;
using Melvezo;
using MessageBase = Melvezo.MessageBase;

using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Modal
{
	public class InputCouponPopup : BasePopup
	{
		public class InputCoupon : MessageBase
		{
			public string				Coupon;
		}

		[SceneObject("./Frame")]
		private Transform				frame;

		[SceneObject("./InputField")]
		private InputField				inputField;
		[SceneObject("./Button_Cancel")]
		private Button					cancelButton;
		[SceneObject("./Button_OK")]
		private Button					confirmButton;

		/// <summary>
		/// Overwritten every frame from TouchScreenKeyboard.visible, so any inspector value does
		/// not last past the first Update.
		/// </summary>
		[SerializeField]
		private bool					useTouchScreenKeyboard;

		protected override void Awake()
		{
			base.Awake();

			confirmButton.onClick.AddListener(()=>
			{
				var query = new InputCoupon();
				query.Coupon = inputField.text;
				query.Dispatch();
				SoundModule.PlayUISound(UISound.Confirm, confirmButton.gameObject);
			});

			cancelButton.onClick.AddListener(()=>
			{
				Close();
				SoundModule.PlayUISound(UISound.Cancel, cancelButton.gameObject);
			});
		}

		private void Update()
		{
			useTouchScreenKeyboard							= TouchScreenKeyboard.visible;

			//스그16 1.3.4 float 을 필드로 두지 않고 if 내로 옮김. 토스키보드 visible 에 의해 히트는 경우에 해당 float 에만 값 할당
			if (useTouchScreenKeyboard)
			{
				var query									= new GetKeyboardHeight();
				// Half the reported keyboard height is used. If the query fails or reports 0, a
				// quarter of this popup's rect height is used instead; for a rect 800 high the
				// frame rises to y 200.
				float keyboardHeight						= query.Query() ? query.Height : 0;
				if (keyboardHeight == 0)
				{
					keyboardHeight							= ((RectTransform)transform).rect.height / 4; //aos3.0 화면높이 짤림
				}
				else
				{
					keyboardHeight							/= 2;
				}
				frame.localPosition							= frame.localPosition.OverrideY(keyboardHeight);
			}
			else
			{
				// The frame returns to y 0 as soon as the keyboard is hidden.
				frame.localPosition							= frame.localPosition.OverrideY(0);
			}
		}
	}
}
