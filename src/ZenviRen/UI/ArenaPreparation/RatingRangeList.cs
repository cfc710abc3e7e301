/*
 * Lists every arena tier in a scroll view and highlights the player's tier. Start loads all tiers
 * from the repository in reversed order. A later SetMyTier message looks up the tier by name and
 * switches that row to its highlighted state.
 */
using static ZenviRen.Data.DB;
using Melvezo;
using System;

namespace ZenviRen.UI.ArenaPreparation
{
    public class RatingRangeList : MVUIPartBehaviour
    {
        public class SetMyTier : MessageBase
        {
            public string Tier;
        }

        [SceneObject("./")] private MVScrollRect scrollRect;

        protected override void Awake()
        {
            base.Awake();
            scrollRect.Init();
        }

        protected override void Start()
        {
            base.Start();
            var tierList = AdvancedArenaDataRepository.GetAllTierData();
            tierList.Reverse();
            scrollRect.SetData(tierList);
        }

        [Handler]
        private void Handler(SetMyTier msg)
        {
            // Tiers are matched by Name. FindIndex returns -1 when no tier matches, and then
            // nothing is highlighted.
            var find = scrollRect.GetData().FindIndex(scrollData => (scrollData as Data.AdvancedArenaTierData).Name == msg.Tier);
            if (find != -1)
            {
                // The data index is used directly as the index into the item list.
                var item = scrollRect.GetItemList()[find] as RatingRangeListItem;
                item.ChangeToMyTier();
            }
        }
    }
}
