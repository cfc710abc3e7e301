/*
 * Shows a horizontal connector between stage icons as on or off, and for a newly added stage fades
 * the On image from transparent to opaque over one second, hiding the Off image once that fade
 * ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;

namespace ZenviRen.UI.SpecialMission
{
    partial class SpecialMissionStageLine : MonoBehaviour
    {
        void Awake()
        {
            lineHorizontal_On = transform.FindChildByName("LineHorizontal_On");
            lineHorizontal_Off = transform.FindChildByName("LineHorizontal_Off");

            lineHorizontal_On.SetActive(false);
            lineHorizontal_Off.SetActive(true);
        }

        public void SetToggle(bool value)
        {
            lineHorizontal_On.SetActive(value);
            lineHorizontal_Off.SetActive(!value);
        }

        public void ReadyToAddStage()
        {
            lineHorizontal_Off.SetActive(true);
            // Alpha 0 is where AddLine's fade starts, and the Off line stays visible until that
            // fade completes.
            gameObject.FindChildByName<Image>("LineHorizontal_On").color = new Color(1,1,1,0);
        }

        public Tween AddLine()
        {
            var addLineSeq = DOTween.Sequence();
            addLineSeq.Join(gameObject.FindChildByName<Image>("LineHorizontal_On").DOFade(1.0f, 1).SetEase(Ease.Linear));
            addLineSeq.OnComplete(() => {
                lineHorizontal_Off.SetActive(false);
            });
            return addLineSeq;
        }
    }
}
