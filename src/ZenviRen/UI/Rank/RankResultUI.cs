/*
 * Drives the post-duel rank result screen. An Initialize message fills in the title, background,
 * leader card and win or lose state, and locks the three buttons. A CompletedTransition message
 * then plays the victory particles, but only after a win. An ExitPlayReward message unlocks the
 * buttons again. Each button dispatches its own payload-free message, so the screen navigates by
 * messages alone.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using static ZenviRen.Presentation.SceneTransition;
using ZenviRen.Sound;
using static ZenviRen.UI.PlayRewardModule;
using ZenviRen.UI.StateSelector;
using Melvezo;
using IxmeZa;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Rank
{
    internal partial class RankResultUI : MVUIPartBehaviour
    {
        /// <summary>
        /// IsLabArena is checked before IsRankingArena, so it wins when both are set. ToTier is
        /// read in the other two branches and must be set whenever IsLabArena is false.
        /// </summary>
        public class Initialize : MessageBase
        {
            public bool IsWin;
            public bool IsLabArena = false;
            public bool IsRankingArena = false;
            public string MyLeader;
            public PVPTierData ToTier;
        }
        /// <summary>
        /// These three empty messages are the screen's only output. Each is dispatched with a null
        /// argument from the matching button.
        /// </summary>
        public class GoToMenu : MessageBase{}
        public class PlayNextDuel : MessageBase{}
        public class ShowHistory : MessageBase { }

        [SceneObject("./BackgroundImage")] private Image backgroundImage;
        [SceneObject("./HistoryButton")] private Button historyButton;
        [SceneObject("./Title")] private StateSelector_V3 titleSelector;
        [SceneObject("./TitleText")] private Text titleText;
        [SceneObject("./CARD_Leader")] private CardView cardView;
        [SceneObject("./CARD_Leader/Character")] private UIEffect cardViewUIEffect;
        [SceneObject("./GoToMenuButton")] private Button goToMenuButton;
        [SceneObject("./SearchOpponentButton")] private Button nextDuelButton;

       

        [SceneObject("./Fx_UIVictory_Front")] private ParticleSystem fx_UIVictory_Front;
        [SceneObject("./Fx_UIVictory_Mid")] private ParticleSystem fx_UIVictory_Mid;
        [SceneObject("./Fx_UIVictory_Back")] private ParticleSystem fx_UIVictory_Back;

        /// <summary>
        /// Set by the Initialize handler and read later by the CompletedTransition handler, which
        /// has no win flag of its own.
        /// </summary>
        private bool isWin = false;

        protected override void Awake()
        {
            base.Awake();

            goToMenuButton.onClick.AddListener(() =>
            {
                new GoToMenu().Dispatch(null);
                SoundModule.PlayUISound(UISound.Click, goToMenuButton.gameObject);
            });

            nextDuelButton.onClick.AddListener(() =>
            {
                new PlayNextDuel().Dispatch(null);
                SoundModule.PlayUISound(UISound.Click, nextDuelButton.gameObject);
            });

            historyButton.onClick.AddListener(() =>
            {
                new ShowHistory().Dispatch(null);
                SoundModule.PlayUISound(UISound.Click, historyButton.gameObject);
            });

            // The History button stays visible only while the feature matrix reports "History" as
            // enabled.
            historyButton.SetActive(FeatureMatrix.Get("History") == FeatureOption.Enable);

            // Hiding all particle systems at startup means they appear only through
            // ShowUIVictoryEffect after a win.
            ResetUIVictoryEffect();
        }

        [Handler]
        private void Handler(Initialize msg)
        {
            if (msg.IsLabArena)
            {
                titleText.SetTextTranslator("Text/UIHistory/UIHistoryData/Name/LabArena");
                gradation.SetActive(true);

                backgroundImage.sprite = BundleResources.Load<Sprite>($"Images/Battlefield/Background/bg_laboratory");
            }
            else if (msg.IsRankingArena)
            {
                titleText.SetTextTranslator("Text/UIHistory/UIHistoryData/Name/RankingArena");
                gradation.SetActive(true);

                backgroundImage.sprite = BundleResources.Load<Sprite>(msg.ToTier.Image);
            }
            else
            {
                // The tier index is shown 1-based, so a tier with Index 0 is passed as 1 to the
                // translated title.
                titleText.SetTextTranslator("Text/RankStandbyScene/Root/Rank Canvas/NotchSupport/RankPage/RankContainer/TitleGroup/Text_StageNameTitle/8248C2C0", msg.ToTier.Index + 1);
                gradation.SetActive(false);

                backgroundImage.sprite = BundleResources.Load<Sprite>(msg.ToTier.Image);
            }

            // The title selector state names must be exactly "Win" and "Lose".
            titleSelector.Set(msg.IsWin ? "Win" : "Lose");
            cardView.Set(CardDataRepository.GetCardData(msg.MyLeader), 1);
            // On a loss the leader portrait is greyed out. On a win the grayscale is cleared,
            // which resets any previous loss state.
            cardViewUIEffect.UseGrayscale = !msg.IsWin;

            // The buttons stay locked until ExitPlayReward arrives, which keeps the player from
            // leaving while rewards are still playing.
            goToMenuButton.interactable = false;
            nextDuelButton.interactable = false;
            historyButton.interactable = false;

            isWin = msg.IsWin;
        }

        [Handler]
        private void Handler(CompletedTransition msg)
        {
            // The effect waits for the scene transition to finish, so the particles are not played
            // while the screen is still animating in.
            if (isWin)
            {
                ShowUIVictoryEffect();
            }
        }

        [Handler]
        private void OnHandle(ExitPlayReward msg)
        {
            goToMenuButton.interactable = true;
            nextDuelButton.interactable = true;
            historyButton.interactable = true;
        }

        [Button(ButtonSizes.Large), DisableInEditorMode]
        private void ResetUIVictoryEffect()
        {
            fx_UIVictory_Front.SetActive(false);
            fx_UIVictory_Mid.SetActive(false);
            fx_UIVictory_Back.SetActive(false);

            fx_UIVictory_Mid.SetActive(false);
            fx_UIVictory_Back.SetActive(false);
        }

        [Button(ButtonSizes.Large), DisableInEditorMode]
        private void ShowUIVictoryEffect()
        {
            // Runs the delayed coroutine through Chore, so this method returns at once.
            Chore.Execute(DelayedPlayUIVictoryEffect);
        }
        

        private IEnumerator DelayedPlayUIVictoryEffect()
        {
            // A 0.4 second pause after the transition before the particles start.
            yield return WaitFor.Seconds(0.4f);
            
            // The objects must be active before Play is called, because ResetUIVictoryEffect
            // deactivated them.
            fx_UIVictory_Front.SetActive(true);
            fx_UIVictory_Mid.SetActive(true);
            fx_UIVictory_Back.SetActive(true);
            
            fx_UIVictory_Front.Play();
            fx_UIVictory_Mid.Play();
            fx_UIVictory_Back.Play();
        }
    }
}
