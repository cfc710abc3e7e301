/*
 * Fills the player's arena summary panel from one InitMyInfo message. A rank of zero hides the
 * panel. Otherwise the panel shows the rank, tier icon and name, score, a top-percentage figure
 * and win and loss counts.
 */
using Melvezo;
using System;
using UnityEngine.UI;
using ZenviRen.Localization;
using ZenviRen.UI.StateSelector;

namespace ZenviRen.UI.ArenaPreparation
{
    public partial class MyInfo : MVUIPartBehaviour
    {
        public class InitMyInfo : MessageBase
        {
            public string TierDisplayName;
            public string TierIcon;
            public int Rank;
            public int TotalUserCount;
            public int Win;
            public int Lose;
            public int Concede;
            public int Score;
        }
        [SceneObject("./Text_RankNumber")] private Text rankText;
        [SceneObject("./TierIcon")] private StateSelector_V3 tierIconSelector;
        [SceneObject("./Text_TierTitle")] private Text tierText;

        [Handler]
        private void Handler(InitMyInfo msg)
        {
            // A rank of 0 means the player has no standing, so the panel is hidden and none of the
            // texts are written.
            if (msg.Rank == 0)
            {
                gameObject.SetActive(false);
                return;
            }
            rankText.CheckDefaultFont().text = msg.Rank.ToString();
            tierIconSelector.Set(msg.TierIcon);
            tierText.CheckDefaultFont().text = msg.TierDisplayName;
            scoreText.SetStringFormatArgs(msg.Score);
            scoreText.ApplyTranslate();

            //상위 퍼센트 계산
            double rate = Math.Ceiling((float)msg.Rank / (float)msg.TotalUserCount * 10000) / 100;
            // rate is the rank as a percent of all users, rounded up to two decimals. For example,
            // rank 37 of 2000 gives 37/2000*10000 = 185, ceiling 185, /100 = 1.85.
            rankRateText.SetStringFormatArgs(rate);
            rankRateText.ApplyTranslate();
            // With zero total users the float division above yields infinity, so the percentage
            // text is hidden instead.
            rankRateText.SetActive(msg.TotalUserCount > 0);

            winText.SetStringFormatArgs(msg.Win);
            winText.ApplyTranslate();
            // Concedes are counted as losses in the displayed figure.
            loseText.SetStringFormatArgs(msg.Lose + msg.Concede);
            loseText.ApplyTranslate();
        }
    }
}
