/*
 * Turns server ranking entries into scroll-list rows. PVPRankData wraps each PVPRanker in a
 * PVPUserData and pads the top and near lists with placeholder rows. RankScrollItem then writes
 * one PVPUserData into its text fields and tier icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Protocol;
using ZenviRen.Data;
using ZenviRen.Localization;
using static ZenviRen.Data.DB;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.PVP
{
    public class PVPUserData : IScrollItemData
    {
        /// <summary>
        /// Placeholder row: rank 0, which RankScrollItem shows as dashes, name "-", no wins or
        /// losses, and the tier looked up by name.
        /// </summary>
        public PVPUserData()
        {
            Rank = 0;
            Tier = PVPTierDataRepository.Find("RankPVP_Bronze2");
            UserName = "-";
            Win = 0;
            Lose = 0;
        }

        public PVPUserData(PVPRanker pvpRanker)
        {
            Rank = pvpRanker.rank;
            UserName = pvpRanker.userName;
            Win = pvpRanker.win;
            Lose = pvpRanker.lose;
            Tier = PVPTierDataRepository.Find(pvpRanker.tier);
        }

        public int Rank { get; private set; }
        public PVPTierData Tier { get; private set; }
        public string UserName { get; private set; }
        public int Win { get; private set; }
        public int Lose { get; private set; }
    }

    public class PVPRankData
    {
        public List<PVPUserData> TopUsers = new List<PVPUserData>();
        public List<PVPUserData> NearUsers = new List<PVPUserData>();
        public TimeSpan SeasonEndTime = TimeSpan.Zero;

        public PVPRankData(List<PVPRanker> topRankers, List<PVPRanker> nearRankers, int? userRank)
        {
            // The top list is padded to 10 rows: 7 rankers give 7 real rows plus 3 placeholders,
            // while more than 10 rankers leave topRemains negative and add none.
            int topRemains = 10;
            if (topRankers != null)
            {
                foreach (var ranker in topRankers)
                {
                    TopUsers.Add(new PVPUserData(ranker));
                    --topRemains;
                }
            }
            for (int i = 0; i < topRemains; ++i)
                TopUsers.Add(new PVPUserData());

            // When the user has no rank, or is already among the top rankers, NearUsers becomes
            // the same list object as TopUsers.
            if (userRank == null || topRankers.Any(item => { return item.rank == userRank.Value; }))
            {
                NearUsers = TopUsers;
                return;
            }

            // Every near ranker is added, but only those ranked below the user count against the
            // 10. With userRank 50 and rankers 45 to 55, the five ranked 51 to 55 leave 5
            // placeholders, giving 16 rows.
            int nearRemains = 10;
            foreach (var ranker in nearRankers)
            {
                NearUsers.Add(new PVPUserData(ranker));
                if (ranker.rank > userRank.Value)
                    --nearRemains;
            }

            for(int i = 0; i < nearRemains; ++i)
                NearUsers.Add(new PVPUserData());
        }
    }

    public class RankScrollItem : ScrollItem
    {
        [SceneObject("./UserNameText")]
        private Text userNameText = null;
        [SceneObject("./ScoreText")]
        private Text scoreText = null;
        [SceneObject("./RankText")]
        private Text rankText = null;
        [SceneObject("./TierNameText")]
        private Text tierNameText = null;
        [SceneObject("./TierIcon_Small")]
        private TierIcon tierIcon = null;

        public override void SetData(IScrollItemData scrollData)
        {
            // A rank of 0 or below is shown as "------". When Tier is null, the tier icon and tier
            // name are left unchanged.
            PVPUserData data = scrollData as PVPUserData;

            // 1. 등수
            rankText.CheckDefaultFont().text = data.Rank <= 0 ? "------" : data.Rank.ToString();
            // 2. 닉네임
            userNameText.CheckDefaultFont().text = data.UserName;
            // 3. 승패
            scoreText.SetTextTranslator("Text/RankStanby/WinLose", data.Win, data.Lose);
            // 4. 티어
            if (data.Tier != null)
            {
                tierIcon.SetTier(data.Tier.Icon, false, false);
                tierNameText.CheckDefaultFont().text = data.Tier.DisplayName;
            }
        }
    }
}
