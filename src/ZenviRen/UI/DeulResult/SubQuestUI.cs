/*
 * Shows the stage difficulty and one clear marker per sub-quest on a duel result screen. Awake
 * gathers a StatusSelector from each direct child, and Initialize shows the panel, sets the
 * difficulty state, then marks how many sub-quests succeeded. Markers light up only when the duel
 * was won.
 */
using System.Collections.Generic;
using Melvezo;
using EvtaRel;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using IxmeZa;
using ZenviRen.Sound;
using ZenviRen.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DeulResult
{
    public class SubQuestUI : MVUIPartBehaviour
    {
        [Injection]
        private StoryModule storyModule = null;

        [SceneObject("./")]
        private StatusSelector difficultySelector = null;
        private List<StatusSelector> clearList = null;

        //---- Members ---- //
        protected override void Awake()
        {
            base.Awake();

            // Built once in Awake and indexed by child order, so marker i is the i-th direct child
            // under this object.
            clearList = new List<StatusSelector>();

            for (int i = 0; i < this.transform.childCount; i++)
            {
                clearList.Add(transform.GetChild(i).GetComponent<StatusSelector>());
            }

            gameObject.SetActive(false);
        }

        public void Initialize(int stageID, bool isWin)
        {
            gameObject.SetActive(true);

            // Only Normal and Hard change the selector; any other difficulty leaves it in its
            // previous state.
            var difficyltyData = SpecialMissionDataManager.GetStageDifficultyByID(stageID);

            switch(difficyltyData)
            {
                case StageDifficulty.Normal:
                    difficultySelector.Set("Difficulty_Normal");
                    break;
                case StageDifficulty.Hard:
                    difficultySelector.Set("Difficulty_Hard");
                    break;
            }

            // The result is used as a list of booleans, one per sub-quest, with true meaning that
            // sub-quest succeeded.
            var successQuests = storyModule.PopSubQuest(stageID);
            // Counts the successes without caring where they sit, e.g. [true, false, true] gives
            // 2.
            var clearNumber = successQuests.FindAll(x => x).Count;
            for (int i = 0; i < clearList.Count; i++)
            {
                // With three markers, two successes and a win, the result is Normal, Normal,
                // Disable; a loss gives Disable on every marker regardless of the count.
                clearList[i].Set(i < clearNumber && isWin ? "Normal" : "Disable");
            }
        }
    }
}
