/*
 * Fills one row of a list of stages. Given a stage id, it looks the id up first among campaign
 * stages and then among special missions, writes a localized hint with the chapter and stage
 * numbers, and wires the move button to go to that stage. The selector shows "Enable" for a
 * cleared stage and "Disable" otherwise. An id found in neither table leaves the text and the
 * button unchanged, but still sets "Disable" and shows the underline.
 */
using System;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
    public partial class AcquirableStageItem : MVUIPartBehaviour
    {
        [SceneObject("./")]
        private    StatusSelector selector;

        [SceneObject("./Text")]
        private    Text           descriptionText;

        [SceneObject("./MoveButton")]
        private    Button         moveButton;

        /// <summary>
        /// Kept so that the special-mission click handler can compare it with the stage of any
        /// stage-start popup that is already open.
        /// </summary>
        private    int            stageId;

        public       void SetUnderLineVisible(bool visible)
        {
            lineObject.SetActive(visible);
        }

        public void SetData(int id)
        {
            this.stageId = id;

            var isClear = false;

            // The special-mission table is searched only when the id is not a campaign stage. A
            // campaign id whose data comes back null fills nothing.
            if (CampaignStageDataManager.ContainsStageData(id) == true)
            {
                var campainData = CampaignStageDataManager.GetStageDataByID(id);
                if (campainData != null)
                {
                    StageDataBase datas = campainData;

                    // The chapter number and the stage's Number are passed as the first and second
                    // format arguments of the translated template.
                    FontManager.CheckDefaultFont(descriptionText).text = string.Format(LocalizationDataRepository.TranslateText("Text/CollectionHint/Campaign"), CampaignStageDataManager.GetChapterNumByStageID(id), datas.Number);
                    // Every state other than NotCleared counts as cleared.
                    isClear = CampaignStageDataManager.GetStageClearStateFromUserDocument(id) != StageState.NotCleared;
                    this.moveButton.onClick.AddListener(() =>
                    {
                        SoundModule.PlayUISound(UISound.Confirm, moveButton);
                        // Stages with intro comics switch to the comics scene first. For battle
                        // stages the duel is created as NextAction after the comics, while
                        // non-battle comic stages pass a null callback, so only the comics play.
                        if (campainData.IsIntroComics())
                        {
                            Action callback = null;

                            if (campainData.IsBattle)
                                callback = () =>
                                {
                                    DuelScene.DuelFactory.CreateDuel(campainData);
                                };

                            Melvezo.GameSystem.Dispatch(new MVStateModule.SwitchToCampaignComics
                            {
                                SceneName      = campainData.Comics,
                                ComicsStageID  = campainData.ID,
                                NextAction     = callback
                            }, null);
                        }
                        else
                            DuelScene.DuelFactory.CreateDuel(campainData);
                    });
                }
            }
            else
            {
                if (SpecialMissionDataManager.MissionDataTable.ContainsKey(id) == true)
                {
                    var specialMissionData = SpecialMissionDataManager.GetMissionDataByID(id);
                    if (specialMissionData != null)
                    {
                        var difficulty   = SpecialMissionDataManager.GetStageDifficultyByID(id);
                        var chapterNum   = SpecialMissionDataManager.GetChapterNumberByID(id);
                        var stageOrder   = SpecialMissionDataManager.GetStageOrderByID(id);

                        // Every difficulty other than Normal uses the Hard text.
                        if (difficulty == StageDifficulty.Normal)
                            FontManager.CheckDefaultFont(descriptionText).text = string.Format(LocalizationDataRepository.TranslateText("Text/CollectionHint/SpecialMission/Normal"), chapterNum, stageOrder);
                        else
                            FontManager.CheckDefaultFont(descriptionText).text = string.Format(LocalizationDataRepository.TranslateText("Text/CollectionHint/SpecialMission/Hard"), chapterNum, stageOrder);

                        // Any state other than NotCleared counts as cleared, as it does for
                        // campaign stages.
                        isClear = SpecialMissionDataManager.GetStageClearStateFromUserDocument(id) != StageState.NotCleared;
                        this.moveButton.onClick.AddListener(() =>
                        {
                            var messageGetStageIdFromPopup = new GetStageIDFromStageStartPopup();
                            
                            // The query must succeed before its StageID is compared, so the popup
                            // is closed only when a stage-start popup answers with this row's
                            // stage.
                            if(messageGetStageIdFromPopup.Query() && messageGetStageIdFromPopup.StageID == stageId)
                            {
                                //열린 팝업의 stageID와 동일한 stageID를 대상으로 다시 팝업을 열려고 할 때는 그냥 팝업을 닫을 것.

                                var closeAcquirableStagePopup = new AcquirableStagePopup.CloseMessage();
                                closeAcquirableStagePopup.Dispatch();
                            }
                            else
                            {
                                //모든 팝업 닫고 스페셜미션 연출 보여주고 애니메이션 끝난 후 자동으로 팝업 열어야 함
                                //스페셜미션으로 이동할 때도 애니메이션 끝난 후 자동으로 팝업 띄움

                                var gameModule = Melvezo.GameSystem.FindModule<MVStateModule>();
                                
                                // The current state decides the route. If the game is already in
                                // special-mission mode, popups are closed and the stage icon
                                // message carries the popup request. Otherwise the state switch
                                // itself carries the stage id and the popup flag.
                                if (gameModule.CurrentState == MVStateModule.State.SpecialMission)
                                {
                                    new ZenviRen.UI.Modal.ModalModule.CloseAllPopup().Dispatch();

                                    var messageShowAddedIcon = new SpecialMissionMessage.ShowSpecialMissionAddIcon();
                                    messageShowAddedIcon.StageID = stageId;
                                    messageShowAddedIcon.IsOpenPopup = true;
                                    messageShowAddedIcon.Dispatch();
                                }
                                else
                                {
                                    new MVStateModule.SwitchToSpecialMission { StageId = stageId, isOpenPopup = true }.Dispatch();
                                }
                            }
                        });
                    }
                }
            }

            // These state names must match the states defined on the StatusSelector.
            this.selector.Set(isClear ? "Enable" : "Disable");

            // The underline is always turned on here, so a caller that wants it hidden must call
            // SetUnderLineVisible after SetData.
            SetUnderLineVisible(true);
        }
    }
}
