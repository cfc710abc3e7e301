/*
 * A friend-duel result panel that hides itself on Awake. Init fills in both player names, the play
 * time in minutes and seconds, and a result sentence, then shows the panel. The main menu button
 * switches the state to MainMenu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ZenviRen;
using Melvezo;
using static MVStateModule;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
	public class FriendDuelResult : UIBehaviour
	{
		[SceneObject("./MyPlayerName/PlayerName")]
		Text myName;
		[SceneObject("./OtherPlayerName/PlayerName")]
		Text otherName;
		[SceneObject("./PlayTime/Text")]
		Text playTime;
		[SceneObject("./ResultDescrition")]
		Text description;
		[SceneObject("./GotoMainMenuButton")]
		Button gotoMainMenu;

		protected override void Awake()
		{
			base.Awake();

			gotoMainMenu.onClick.AddListener(() => { new SwitchToState(State.MainMenu).Dispatch(); });

			gameObject.SetActive(false);
		}

		public void Init(bool win, string myName, string otherName, float playTime)
		{
			gameObject.SetActive(true);
			this.myName.CheckDefaultFont().text = myName;
			this.otherName.CheckDefaultFont().text = otherName;
			// Example: a playTime of 125.7 seconds shows "PLAY TIME 02:05".
			this.playTime.CheckDefaultFont().text = $"PLAY TIME {Mathf.FloorToInt(playTime / 60f):00}:{Mathf.FloorToInt(playTime % 60f):00}";

			var strResult = win ? "won" : "lose";
			// myName and otherName here are the string parameters, which shadow the Text fields of
			// the same names.
			description.CheckDefaultFont().text = $"{myName} {strResult} the match against {otherName}";
		}
	}
}
