/*
 * Shows a congratulations popup in either a medal layout or a text layout, switched by a state
 * selector. Awake wires the reward button to play a confirm sound and close the popup. Initialize
 * then sets the button label and, if given, adds the reward callback. For medals it maps the tier
 * string to a timeline and a glow colour, puts the medal in the tier's state, formats the
 * description, gives the glow a copy of its material textured with the icon, plays the timeline
 * and applies the colour. The text layout formats two labels and always plays the arena timeline
 * in gold.
 */
using System;
using System.Collections.Generic;
using ZenviRen;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI.StateSelector;
using Melvezo;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace ZenviRen.UI.Modal
{
	public class CongratulationsPopup : BasePopup
	{
		/// <summary>
		/// Picks the layout group: Medal plays one of the challengeTier timelines, Text always
		/// plays arenaTier.
		/// </summary>
		public enum CongraturationType
		{
			Medal,
			Text
		}

		[SerializeField]
		private PlayableAsset arenaTier;
		/// <summary>
		/// Read by index 0 to 4 by tier family in Initialize, so Top tiers need five entries; the
		/// medal path reads index 0 first, so the list must not be empty.
		/// </summary>
		[SerializeField]
		private List<PlayableAsset> challengeTier = new List<PlayableAsset>();

		/// <summary>
		/// Switched between the "MedalType" and "TextType" states to show one layout group.
		/// </summary>
		[SceneObject("./")]
		private StateSelector_V3 typeSelector;
		[SceneObject("./")]
		private PlayableDirector playableDirector;

		[SceneObject("./Button_GetRewards")]
		private Button rewardButton;
		[SceneObject("./Button_GetRewards/Text")]
		private Text rewardButtonText;

		[SceneObject("./TextTypeGroup/DescriptionText")]
		private Text t_DescText;
		[SceneObject("./TextTypeGroup/ArenaText")]
		private Text t_ArenaText;

		[SceneObject("./MedalTypeGroup/DescriptionText")]
		private Text m_DescText;
		[SceneObject("./MedalTypeGroup/Fx_MedalGlow")]
		private Renderer m_Fx_MedalGlow;
		[SceneObject("./MedalTypeGroup/Medal/Medal_V2")]
		private StateSelector_V3 m_MedalSelector;
		[SceneObject("./MedalTypeGroup/Medal/Medal_V2/Icon")]
		private Image m_Icon;

		protected override void Awake()
		{
			base.Awake();

			// UnityEvent listeners run in the order they were added, so this sound and QuickClose
			// run before any reward callback added later in Initialize.
			rewardButton.onClick.AddListener(() =>
			{
				SoundModule.PlayUISound(UISound.Confirm, gameObject);
				Debug.Log("click");
				QuickClose();
			});
		}

		/// <summary>
		/// tier is both the key for timeline, glow and medal state, and the argument formatted into
		/// the description labels.
		/// </summary>
		public void Initialize(CongraturationType type, string tier, Action onClickReward = null)
		{
			if (onClickReward != null)
			{
				// With a callback the button reads as a reward-receive label; without one it is a
				// plain confirm button that only closes.
				TextTranslatorEx.SetTextTranslator(rewardButtonText, "Text/Button/RewardReceive");
				rewardButton.onClick.AddListener(() =>
				{
					onClickReward();
				});
			}
			else
			{
				TextTranslatorEx.SetTextTranslator(rewardButtonText, "Text/Button/Confirm");
			}

			switch(type)
			{
				case CongraturationType.Medal:
					{
						// These defaults cover a null tier: the first timeline and an empty glow
						// colour.
						PlayableAsset selectAsset = challengeTier[0];
						string glowColor = string.Empty;

						//티어별로 medal연출 다르게 출력
						if(tier != null)
						{
							// Example: "Silver2" picks challengeTier[1] with a "Silver" glow. An
							// unlisted string such as "Diamond" falls to default, the same result
							// as null.
							switch(tier)
							{
								default:
									selectAsset = challengeTier[0];
									glowColor = string.Empty;
									break;
								case "Bronze":
								case "Bronze1":
								case "Bronze2":
								case "Bronze3":
									selectAsset = challengeTier[0];
									glowColor = "Gold";
									break;
								case "Silver":
								case "Silver1":
								case "Silver2":
								case "Silver3":
									selectAsset = challengeTier[1];
									glowColor = "Silver";
									break;
								case "Gold":
								case "Gold1":
								case "Gold2":
								case "Gold3":
									selectAsset = challengeTier[2];
									glowColor = "Gold";
									break;
								case "Platinum":
								case "Platinum1":
								case "Platinum2":
								case "Platinum3":
									selectAsset = challengeTier[3];
									glowColor = "Silver";
									break;
								case "Top":
								case "Top1":
								case "Top3":
								case "Top10":
									selectAsset = challengeTier[4];
									glowColor = "Gold";
									break;
							}
						}
						
						typeSelector.Set("MedalType");
						m_MedalSelector.Set(tier);
						// The label's current text is the format template, so a {0} in it receives
						// the tier string.
						m_DescText.CheckDefaultFont().text = string.Format(KoreanFormatter.CurrentInfo, m_DescText.text, tier);

						//메달 후광 tier 기준으로 색변경
						m_Fx_MedalGlow.material = new Material(m_Fx_MedalGlow.material)
						{
							mainTexture = m_Icon.sprite.texture
						};
						playableDirector.Play(selectAsset);

						//popup color selector
						ColorSelector.Set(gameObject, glowColor);
						break;
					}
				// The text layout ignores challengeTier and the medal group, and always uses the
				// gold colour.
				case CongraturationType.Text:
					typeSelector.Set("TextType");
					t_ArenaText.CheckDefaultFont().text = string.Format(KoreanFormatter.CurrentInfo, t_ArenaText.text, tier);
					t_DescText.CheckDefaultFont().text = string.Format(KoreanFormatter.CurrentInfo, t_DescText.text, tier);
					playableDirector.Play(arenaTier);
					ColorSelector.Set(gameObject, "Gold");
					break;
			}

		}
	}
}
