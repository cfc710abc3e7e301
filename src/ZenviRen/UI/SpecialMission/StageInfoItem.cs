/*
 * Shows one special-mission stage as a list item. SetData picks the clear-state presentation and
 * shows the opponent leader card, the stage order and the number of cleared sub-quests. A click
 * requests that stage's special-mission popup. Sub-quest markers are gathered once in Awake from
 * the SubQuest children.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using DG.Tweening;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Sound;

namespace ZenviRen.UI.SpecialMission
{
    public class StageInfoItem : MVUIPartBehaviour
    {
        [Injection] StoryHistoryModule storyModule;

        #region SceneObject

        [SceneObject("./")] 
        StageInfoItemPresentation presentation;

        [SceneObject("./Button")] 
        Button button;

        [SceneObject("./CARD_Leader")]
        CardView opponentLeader;

        [SceneObject("./StageNumberText")] 
        Text stageNumberText;

        [SceneObject("./SubQuest")]
        Transform subQuestRoot;

        #endregion

        public int StageNumber
        {
            get
            {
                // Returns 0 until SetData has supplied data.
                if (data == null)
                    return 0;

                return data.Number;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            subQuestClearList = new List<StatusSelector>();
            // Markers keep child order, so the first markers, as many as the clear count, light
            // up.
            for(int i = 0; i < subQuestRoot.childCount; i++)
            {
                subQuestClearList.Add(subQuestRoot.GetChild(i).GetComponent<StatusSelector>());
            }

            button.onClick.AddListener(Button_OnClick);
        }

        public void SetData(StageDataBase data, StageDifficulty difficulty)
        {
            this.data = data;
            
            var state = data.ClearData.State;
            // A state outside these three leaves the presentation as it was.
            switch(state)
            {
                case StageState.Cleared:
                    presentation.Init_Cleared(difficulty);
                    break;

                case StageState.NotCleared:
                    presentation.Init_NotCleared();
                    break;

                case StageState.ToClear:
                    presentation.Init_ToClear(difficulty);
                    break;
            }

            opponentLeader.Set(CardDataRepository.GetCardData(data.OpponentLeader));
            // Shows the stage's order from SpecialMissionDataManager, not the data.Number that
            // StageNumber returns.
            stageNumberText.CheckDefaultFont().text = SpecialMissionDataManager.GetStageOrderByID(data.ID).ToString();

            var subQuestClearCount = storyModule.GetSubQuestClearCount(data.ID);
            for(int i = 0; i < subQuestClearList.Count; i++)
            {
                // Example: three markers and a clear count of 2 give Active, Active, Deactive.
                subQuestClearList[i].Set(i < subQuestClearCount ? "Active" : "Deactive");
            }
        }

        void Button_OnClick()
        {
            SoundModule.PlayUISound(Sound.UISound.Click, null);
            // Reads data.ID, so SetData must have run before the button is clicked.
            new SpecialMissionMessage.ShowSpecialMissionPopUp() { StageID = data.ID }.Dispatch(null);
        }

        List<StatusSelector> subQuestClearList;
        StageDataBase data;
    }
}
