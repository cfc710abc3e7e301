/*
 * Asks the player to rate the app with three buttons. It records the answer as a funnel event and
 * in player prefs, then destroys itself through a modal message. "Next time" and a background tap
 * save retry_rating. "No good" opens the help center and "interesting" opens a store page, and
 * both save rating_complete.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Localization;
using ZenviRen.Sound;
using static ZenviRen.UI.Modal.ModalModule;
using ZenviRen.Presentation;

namespace ZenviRen.UI.Modal
{
	public class RatingPopup : MVUIPartBehaviour
	{
        [SceneObject("./Button_NextTime")]      private Button nextTimeButton   = null;
        [SceneObject("./Button_NoGood")]        private Button noGoodButton     = null;
        [SceneObject("./Button_Interesting")]   private Button interestingButton= null;
        [SceneObject("./Background")]           private BackgroundTrigger bgTrigger= null;

		protected override void Awake()
		{
			base.Awake();

			nextTimeButton.onClick.AddListener(NextTime);
			// Each button runs its handler plus a confirm sound. The background trigger calls
			// NextTime alone, without that sound.
			nextTimeButton.onClick.AddListener(()=>
			{
				SoundModule.PlayUISound(UISound.Confirm, nextTimeButton.gameObject);
			});
			noGoodButton.onClick.AddListener(NoGood);
			noGoodButton.onClick.AddListener(()=>
			{
				SoundModule.PlayUISound(UISound.Confirm, noGoodButton.gameObject);
			});
			interestingButton.onClick.AddListener(Interesting);
			interestingButton.onClick.AddListener(()=>
			{
				SoundModule.PlayUISound(UISound.Confirm, interestingButton.gameObject);
			});

			bgTrigger.AddListener(NextTime);

			// The funnel event for showing the popup is sent once, when the popup is created.
			SendFunnel("49_Evaluation");
		}

		private void NextTime()
		{
			SendFunnel("Evaluation_NextTime");

			var playerPrefsModule = GameSystem.FindModule<PlayerPrefsModule>();
			// If the prefs module is absent or not ready, the answer is not stored, but the popup
			// still closes.
			if(playerPrefsModule != null && playerPrefsModule.PlayerPrefsReady())
				playerPrefsModule.SaveStringIfChanged("retry_rating", "true");
			Close();
		}

		private void NoGood()
		{
			SendFunnel("Evaluation_NoGood");

			new Melvezo.ToyModule.ShowhelpCenter().Dispatch();
			var playerPrefsModule = GameSystem.FindModule<PlayerPrefsModule>();
			if(playerPrefsModule != null && playerPrefsModule.PlayerPrefsReady())
				playerPrefsModule.SaveStringIfChanged("rating_complete", "true");
			Close();
		}

		private void Interesting()
		{
			SendFunnel("Evaluation_Interesting");

			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
			var playerPrefsModule = GameSystem.FindModule<PlayerPrefsModule>();
			if(playerPrefsModule != null && playerPrefsModule.PlayerPrefsReady())
				playerPrefsModule.SaveStringIfChanged("rating_complete", "true");
			Close();
		}

		private void Close()
		{
			// The cancel sound plays here even after a button's confirm sound.
			SoundModule.PlayUISound(UISound.Cancel, null);

			var msgDestroy = new DestroyModalInstanceMessage();
			msgDestroy.Target = this.gameObject;
			GameSystem.Dispatch(msgDestroy);
		}

        private void SendFunnel(string funnelInfo)
        {
            // Null or empty funnel strings send nothing.
            if (!funnelInfo.IsNullOrEmpty())
            {
                var msgFunnel = new ReportFunnelMessage();
                msgFunnel.FunnelInfo = funnelInfo;
                msgFunnel.Dispatch();
            }
        }
    }
}
