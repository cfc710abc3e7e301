/*
 * Shows a ranking arena result from an Initialize message: tier icon, rank, score with its change,
 * and tier experience as a bar and a percentage. The panel hides itself in Awake and is shown by
 * the handler.
 */
using Melvezo;
using ZenviRen;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.UI.StateSelector;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DuelResult
{
    public class RankingArenaResultUI : MVUIPartBehaviour
    {
        /// <summary>
        /// Exp and ExpMax are floats so the bar can show a fraction; the bar value is Exp divided
        /// by ExpMax.
        /// </summary>
        public class Initialize : MessageBase
        {
            public int Rank;
            public string TierIcon;
            public float Exp;
            public float ExpMax;
            public int Score;
            public int ScoreVariation;
        }

        //---- Member Scene Objects ---- //
        [SceneObject("./RankNumberText")]
        private Text rankNumberText = null;
        
        [SceneObject("./ScoreNumberText")]
        private Text scoreNumberText = null;

        [SceneObject("./TierIcon_LargeNew_V3")]
        private StateSelector_V3 tierIconSelector = null;

        [SceneObject("./TierGaugeBar")]
        private MVProgressBar bar = null;

        [SceneObject("./TierGaugeBar/Text")]
        private Text tierGaugeText = null;

        //---- Members ---- //
        protected override void Awake()
        {
            base.Awake();

            gameObject.SetActive(false);
        }

        [Handler]
        void Handler(Initialize msg)
        {
            gameObject.SetActive(true);

            tierIconSelector.Set(msg.TierIcon);

            // The custom "#,###" format adds group separators, e.g. 12345 becomes "12,345", and a
            // rank of 0 formats as an empty string.
            rankNumberText.CheckDefaultFont().text = $"{msg.Rank:#,###}";
            
            // The same translated score format is applied to the total and to the change.
            string scoreString = string.Format(LocalizationDataRepository.TranslateText("Text/RankerListItem/Score"), msg.Score);
            string variationScoreString = string.Format(LocalizationDataRepository.TranslateText("Text/RankerListItem/Score"), msg.ScoreVariation);
            // A positive change gets a leading "+" and a zero change is replaced by "-". A
            // negative change keeps whatever sign the format gives it, so for example 1500 and +20
            // render as the score followed by "(+20)".
            if (msg.ScoreVariation > 0)
                variationScoreString = "+" + variationScoreString;
            else if (msg.ScoreVariation == 0)
                variationScoreString = "-";

            scoreNumberText.CheckDefaultFont().text = $"{scoreString}({variationScoreString})";


            // Exp 30 with ExpMax 120 gives a bar value of 0.25 and the text "25.0%". An ExpMax of
            // 0 makes the float division non-finite.
            bar.Value = msg.Exp / msg.ExpMax;
            tierGaugeText.text = string.Format($"{msg.Exp / msg.ExpMax * 100:0.0}%");
        }
    }
}
