/*
 * Fades a disclaimer's canvas group in and out on its first showing and starts the duel when the
 * sequence completes.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using EvtaRel.Data;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.UI
{
    public partial class DisclaimerSpecialMission : MonoBehaviour
    {
        void Awake()
        {
            var sequence = DOTween.Sequence();

            canvasGroup.alpha = 0;

            if (!isShowed)
            {
                sequence.Append(canvasGroup.DOFade(1, 1));
                sequence.AppendIntervalFix(3);
                sequence.Append(canvasGroup.DOFade(0, 1));
                // The prepended second makes the run 1 + 1 + 3 + 1 = 6 seconds, inside the 8
                // seconds before the object is destroyed.
                sequence.PrependInterval(1);
                sequence.Play();
                isShowed = true;
            }
            sequence.OnComplete(() =>
            {
                DuelModule duelModule;
                duelModule = GameSystem.FindModule<DuelModule>();
                duelModule.StartDuel();
            });

            Destroy(this.gameObject, 8);
        }
    }
}
