/*
 * Shows the end-of-duel result panel. OnRegistered builds the panel once from a bundle prefab
 * under the scene canvas, caches its five text fields and hides it. A ShowResultView message fills
 * those texts with both players' names, the elapsed time and the card counts, then slides the
 * panel in from above. The Close and OK clicks both slide it back up and deactivate it.
 */
using EvtaRel;
using EvtaRel.Duel;
using ZenviRen.Localization;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using ZenviRen.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.PVP
{
    public partial class ResultView : Module
    {
        #region Custom Message
        /// <summary>
        /// Only Winner, Loser, ElapsedTime and the four card counts are read by this view.
        /// </summary>
        public class ShowResultView : MessageBase
        {
            public DuelType DuelType { get; set; }
            public string Winner { get; set; }
            public string Loser { get; set; }
            public PlayerNo WinnerNo { get; set; }
            public PlayerNo LoserNo { get; set; }
            public System.TimeSpan ElapsedTime { get; set; }
            public int UsedCharacterCardOfWinner { get; set; }
            public int UsedActionCardOfWinner { get; set; }
            public int UsedCharacterCardOfLoser { get; set; }
            public int UsedActionCardOfLoser { get; set; }
        }
        #endregion Custom Message

        #region Initialization
        [SceneObject("Root/Canvas")]
        private Transform root = null;

        private Text winText;
        private Text loseText;
        private Text timeText;
        private Text winnerDeckText;
        private Text loserDeckText;

        public override void OnRegistered()
        {
            resultViewPrefab = BundleResources.Load<GameObject>("Prefabs/UI/ResultView(Temp)");
            resultView = Object.Instantiate(resultViewPrefab, root);
            resultView.name = "ResultView";

            // These names must match child objects in the instantiated prefab.
            winText = resultView.FindChildByName<Text>("WinText");
            loseText = resultView.FindChildByName<Text>("LoseText");
            timeText = resultView.FindChildByName<Text>("TimeText");
            winnerDeckText = resultView.FindChildByName<Text>("WinnerDeckText");
            loserDeckText = resultView.FindChildByName<Text>("LoserDeckText");

            // Hidden until the first ShowResultView message.
            resultView.SetActive(false);
        }
        #endregion

        private void CreateInfomation(ShowResultView msg)
        {
            // The <size=45> tags are Unity rich-text markup that enlarge only the heading part of
            // each label.
            winText.CheckDefaultFont().text = "<size=45>WIN</size>" + "     " + msg.Winner;
            loseText.CheckDefaultFont().text = "<size=45>LOSE</size>" + "     " + msg.Loser;
            // Minutes and Seconds are components of the span, not totals: 75 s shows "1 min : 15
            // sec", and 1 h 2 min 5 s shows "2 min : 5 sec".
            timeText.CheckDefaultFont().text = "<size=45>TOTAL   TIME</size>" + "\n" + 
                                               string.Format("{0} min   :   {1} sec",msg.ElapsedTime.Minutes, msg.ElapsedTime.Seconds);

            winnerDeckText.CheckDefaultFont().text = "<size=45>" + msg.Winner + "'s   HISTORY</size>" + "\n" +
                                                     string.Format("RECRUIT CHARACTER :  {0}\nUSE ACTION CARD :  {1}", 
                                                     msg.UsedCharacterCardOfWinner, msg.UsedActionCardOfWinner);

            loserDeckText.CheckDefaultFont().text = "<size=45>" + msg.Loser + "'s   HISTORY</size>" + "\n" +
                                                    string.Format("RECRUIT CHARACTER :  {0}\nUSE ACTION CARD :  {1}", 
                                                    msg.UsedCharacterCardOfLoser, msg.UsedActionCardOfLoser);
        }

        [Handler]
        private void OnShowResultView(ShowResultView msg)
        {
            // The texts are filled before the animation so the panel never appears showing the
            // previous result.
            CreateInfomation(msg);

            var seq = DOTween.Sequence();

            // The panel is moved 300 units up, then after 0.2 s it is activated and dropped to y 0
            // over 0.3 s with a slight overshoot.
            seq.AppendCallbackFix(() => {
                resultView.transform.localPosition = new Vector3(0, 300, 0);
            });

            seq.AppendIntervalFix(0.2f);

            seq.AppendCallbackFix(() =>
            {
                resultView.SetActive(true);
            });
                
            seq.Append(resultView.transform.DOLocalMoveY(0, 0.3f).SetEase(Ease.OutBack));
        }

        /// <summary>
        /// Close and OK run the same 0.2 s slide up, and deactivate the panel only when that tween
        /// completes.
        /// </summary>
        [Handler("ResultView/Close")]
        private void OnCloseButton(MVUIInputModule.MVUIClick msg)
        {
            var seq = DOTween.Sequence();

            seq.Append(resultView.transform.DOLocalMoveY(300, 0.2f).SetEase(Ease.InOutBack));
            seq.OnComplete(() => { resultView.SetActive(false); });
        }

        [Handler("ResultView/OK")]
        private void OnOKButton(MVUIInputModule.MVUIClick msg)
        {
            var seq = DOTween.Sequence();

            seq.Append(resultView.transform.DOLocalMoveY(300, 0.2f).SetEase(Ease.InOutBack));
            seq.OnComplete(() => { resultView.SetActive(false); });
        }
    }
}
