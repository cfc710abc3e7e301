/*
 * Shows one chapter's stages in a scroll list, choosing the stage set by difficulty. SetData only
 * stores the chapter list and announces completion. Stages are bound when a ChangeDifficulty
 * message arrives, which picks the chapter entry by the difficulty's integer value. Disabling the
 * item drops the list, so later difficulty changes do nothing until new data is set.
 */
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen;
using ZenviRen.UI;
using ZenviRen.Localization;
using DG.Tweening;

namespace ZenviRen.UI.SpecialMission
{
    public class ChapterScrollData : IScrollItemData
    {
        public List<SpecialMissionChapterData> ChapterDataList;
    }

    public class ChapterScrollItem : ScrollItem
    {
        public class ChangeDifficulty : MessageBase
        {
            public StageDifficulty StageDifficulty;
        }
        
        public class SetDataComplete : MessageBase { }

        private List<StageInfoItem> stageList;
        
        private List<SpecialMissionChapterData> ChapterDataList;
        
        protected override void Awake()
        {
            base.Awake();

            stageList = new List<StageInfoItem>(GetComponentsInChildren<StageInfoItem>());
        }

        protected override void OnDisable()
        {
            ChapterDataList = null;
        }

        public override void SetData(IScrollItemData scrollData)
        {
            // Expects a ChapterScrollData; the list is only stored here, not shown.
            ChapterDataList = (scrollData as ChapterScrollData).ChapterDataList;
            new SetDataComplete().Dispatch();
        }

        // 챕터별로 다른 Bind
        private void SetData(StageDifficulty difficulty)
        {
            // Does nothing without data or when the difficulty index is past the end of the list,
            // e.g. difficulty value 2 with only two entries.
            if (ChapterDataList == null || ChapterDataList.Count <= (int)difficulty)
            {
                return;
            }

            // Stage items map to mission indices, and a null mission hides its item.
            for (int stageIndex = 0; stageIndex < stageList.Count; stageIndex++)
            {
                SpecialMissionData stageData = ChapterDataList[(int)difficulty].Missions[stageIndex];
                if (stageData != null)
                {
                    stageList[stageIndex].SetActive(true);
                    stageList[stageIndex].SetData(stageData, difficulty);
                }
                else
                {
                    stageList[stageIndex].SetActive(false);
                }
            }
        }

        [Handler]
        void OnHandler(ChangeDifficulty msg)
        {
            SetData(msg.StageDifficulty);
        }
    }
}
