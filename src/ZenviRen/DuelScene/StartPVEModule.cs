/*
 * Prepares the duel scene's visuals and music for each single-player mode: campaign, original
 * story, special mission, AI practice and infinity. Each mode has a Setup method for a fresh duel
 * and a Recover method for resuming a saved one. Each method looks up DuelSceneMainModule, and
 * sometimes BattlefieldModule, through GameSystem at call time, so these modules must be
 * registered first. Setup methods change the background, and most also render it, hide both
 * leaders and the direct HUD, and set up or hide the battlefield. Recover methods restore the
 * background and music and, except for AI practice, finish with RecoverMessage on the scene
 * parameter.
 */
using UnityEngine;
using ZenviRen.Data;
using ZenviRen.Sound;
using Melvezo;

namespace ZenviRen.DuelScene
{
    class StartPVEModule : Melvezo.Module
    {
        public StartPVEModule()     {          }

        public void SetupCampaign(CampaignStageData stageData)
        {
            var currSceneModule = GameSystem.FindModule<DuelSceneMainModule>();
            var btfMod = GameSystem.FindModule<BattlefieldModule>();

            // Only the stage with ID 100000 starts its playlist here, while RecoverCampaign always
            // starts the stage playlist.
            if (stageData.ID == 100000)
                SoundModule.PlayMainDuelPlaylist(stageData.PlaylistName);

            currSceneModule.Background.ChangeBackground(stageData.BattlefieldImage);
            currSceneModule.Background.RenderNow();

            // The black overlay is applied only when the stage data asks for it, after the
            // background has been rendered.
            if (stageData.UseBlackOverlay)
                currSceneModule.Background.CoverOverlay();

            btfMod.MyLeader.SetActive(false);
            btfMod.OpponentLeader.SetActive(false);
            // HideDirectHUD is called with both argument values, so both cases of its flag are
            // covered.
            currSceneModule.HideDirectHUD(true);
            currSceneModule.HideDirectHUD(false);

            // Battlefield setup is keyed by the stage Number, not its ID.
            currSceneModule.Battlefield.SetupCampaign(stageData.Number);
        }

        public void RecoverCampaign(CampaignStageData stageData, DuelSceneParameter duelSceneParameter)
        {
            var currSceneModule = GameSystem.FindModule<DuelSceneMainModule>();
            SoundModule.PlayMainDuelPlaylist(stageData.PlaylistName);

            currSceneModule.Background.ChangeBackground(stageData.BattlefieldImage);
            currSceneModule.Background.RenderNow();

            currSceneModule.Battlefield.RecoverCampaign(stageData.Number);
            // RecoverMessage runs last, after music, background and battlefield have been
            // restored.
            duelSceneParameter.RecoverMessage();
        }

        public void SetupOriginalStory(EventModeStageData stageData)
        {
            var currSceneModule = GameSystem.FindModule<DuelSceneMainModule>();
            var btfMod = GameSystem.FindModule<BattlefieldModule>();

            SoundModule.PlayMainDuelPlaylist(stageData.PlaylistName);

            currSceneModule.Background.ChangeBackground(stageData.BattlefieldImage);
            currSceneModule.Background.RenderNow();

            btfMod.MyLeader.SetActive(false);
            btfMod.OpponentLeader.SetActive(false);
            currSceneModule.HideDirectHUD(false);
            currSceneModule.HideDirectHUD(true);

            // Unlike campaign, the battlefield is hidden here rather than set up.
            currSceneModule.Battlefield.Hide();
        }

        public void RecoverOriginalStory(EventModeStageData stageData, DuelSceneParameter duelSceneParameter)
        {
            var currSceneModule = GameSystem.FindModule<DuelSceneMainModule>();

            SoundModule.PlayMainDuelPlaylist(stageData.PlaylistName);

            currSceneModule.Background.ChangeBackground(stageData.BattlefieldImage);
            currSceneModule.Background.RenderNow();

            duelSceneParameter.RecoverMessage();
        }

        public void SetupSpecialMission(SpecialMissionData smData)
        {
            var currSceneModule = GameSystem.FindModule<DuelSceneMainModule>();
            var btfMod = GameSystem.FindModule<BattlefieldModule>();

            SoundModule.PlayMainDuelPlaylist(smData.PlaylistName);

            currSceneModule.Background.ChangeBackground(smData.BattlefieldImage);
            currSceneModule.Background.RenderNow();

            btfMod.MyLeader.SetActive(false);
            btfMod.OpponentLeader.SetActive(false);
            currSceneModule.HideDirectHUD(false);
            currSceneModule.HideDirectHUD(true);
            currSceneModule.Battlefield.Hide();
        }

        public void RecoverSpecialMission(SpecialMissionData smData, EvtaRel.PlayerNo oppoenntPlayerNo, DuelSceneParameter smDuelSceneParameter)
        {
            var currSceneModule = GameSystem.FindModule<DuelSceneMainModule>();

            SoundModule.PlayMainDuelPlaylist(smData.PlaylistName);

            currSceneModule.Background.ChangeBackground(smData.BattlefieldImage);
            currSceneModule.Background.RenderNow();
            smDuelSceneParameter.RecoverMessage();
        }

        public void SetupAiPractice(DuelSceneParameter dsParam)
        {
            var currSceneModule = GameSystem.FindModule<DuelSceneMainModule>();

            // Plays any main duel playlist instead of a stage-specific one.
            SoundModule.PlayAnyMainDuelPlaylist();

            // The background changes only when BattlefieldImage is non-empty; otherwise the
            // current one stays, and RenderNow is not called in either case.
            if (!dsParam.BattlefieldImage.IsNullOrEmpty())
            {
                currSceneModule.Background.ChangeBackground(dsParam.BattlefieldImage);
            }
        }

        public void RecoverAiPractice(DuelSceneParameter dsParam)
        {
            var currSceneModule = GameSystem.FindModule<DuelSceneMainModule>();
            SoundModule.PlayAnyMainDuelPlaylist();

            if (!dsParam.BattlefieldImage.IsNullOrEmpty())
            {
                currSceneModule.Background.ChangeBackground(dsParam.BattlefieldImage);
            }
        }

        public void SetupInfinity(InfinityStageData stageData)
        {
            var currSceneModule = GameSystem.FindModule<DuelSceneMainModule>();
            var btfMod = GameSystem.FindModule<BattlefieldModule>();

            SoundModule.PlayMainDuelPlaylist(stageData.PlaylistName);

            currSceneModule.Background.ChangeBackground(stageData.BattlefieldImage);
            currSceneModule.Background.RenderNow();
            // The player HUD is set to the current HP of MyPlayerNo's player in the scene's duel,
            // with 0 as the second value.
            currSceneModule.MyPlayerHUD.SetValue(currSceneModule.Duel.GetPlayer(currSceneModule.MyPlayerNo).HP, 0);
            currSceneModule.HideDirectHUD(true);

            // With an intro script, my leader's figure image and the direct HUD are hidden and the
            // battlefield is hidden; without one, the battlefield is shown right away.
            if (!stageData.IntroScript.IsNullOrEmpty())
            {
                btfMod.MyLeader.FigureImage.SetActive(false);
                currSceneModule.HideDirectHUD(false);
                currSceneModule.Battlefield.Hide();
            }
            else
            {
                currSceneModule.ShowBattlefield(null);
            }

            // The code treats an OpponentLife of exactly 99999 as isLimitless. In that case the
            // opponent leader is hidden, and the HUD is shown with its second flag true only when
            // there is no intro script. Any other value shows the HUD with the second flag false
            // and shows the opponent leader without its figure image.
            bool isLimitless = stageData.OpponentLife == 99999;
            if (isLimitless)
            {
                if (stageData.IntroScript.IsNullOrEmpty())
                    currSceneModule.ShowHUD(true, true);

                btfMod.OpponentLeader.SetActive(false);
            }
            else
            {
                currSceneModule.ShowHUD(true, false);
                btfMod.OpponentLeader.SetActive(true);
                btfMod.OpponentLeader.FigureImage.SetActive(false);
            }
        }

        public void RecoverInfinity(InfinityStageData stageData, DuelSceneParameter duelSceneParameter)
        {
            var currSceneModule = GameSystem.FindModule<DuelSceneMainModule>();

            SoundModule.PlayMainDuelPlaylist(stageData.PlaylistName);

            currSceneModule.HideDirectHUD(true);
            currSceneModule.Background.ChangeBackground(stageData.BattlefieldImage);
            currSceneModule.Background.RenderNow();

            // Unlike SetupInfinity, the HUD is always shown here regardless of any intro script,
            // and the opponent leader is reached through the scene's Battlefield rather than
            // through BattlefieldModule.
            bool isLimitless = stageData.OpponentLife == 99999;
            if (isLimitless)
            {
                currSceneModule.ShowHUD(true, true);
                currSceneModule.Battlefield.OpponentLeader.SetActive(false);
            }
            else
            {
                currSceneModule.ShowHUD(true, false);
                currSceneModule.Battlefield.OpponentLeader.SetActive(true);
            }
            duelSceneParameter.RecoverMessage();
        }
    }
}
