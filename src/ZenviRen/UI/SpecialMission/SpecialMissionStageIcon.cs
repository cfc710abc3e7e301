/*
 * Drives one special-mission stage icon. Awake finds the Current, Locked and Unlocked canvas
 * groups and the progress gauge's stars, resets every star to NoAchieve and hides all three
 * groups. Init then shows one group according to the stage's clear state, sets the button's
 * interactability and returns how many stars the story history module reports as earned. For a
 * newly added stage, ReadyToAddStage shows Unlocked with Current at alpha 0 and disables the
 * button and Animator, and the tween from AddIcon cross-fades Current in and Unlocked out over one
 * second before restoring both.
 */
using ZenviRen.UI;
using ZenviRen.Localization;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Melvezo;
using System.Linq;
using System.Collections.Generic;
using ZenviRen.Data;
namespace ZenviRen.UI.SpecialMission
{
    partial class SpecialMissionStageIcon : MonoBehaviour
    {
        List<StatusSelector> achieveList;

        void Awake()
        {          
            current = transform.FindChildByName<CanvasGroup>("Current");
            locked = transform.FindChildByName<CanvasGroup>("Locked");
            unlocked = transform.FindChildByName<CanvasGroup>("Unlocked");
            // The gauge's StatusSelectors are kept in hierarchy order, and SetAchieve indexes them
            // 0 to 2 for stars one to three, so the gauge needs at least three.
            achieveList = (transform.FindChildByName("ProgressGauge").GetComponentsInChildren<StatusSelector>()).ToList();
            foreach(var x in achieveList)
            {
                x.Set("NoAchieve");
            }
            current.SetActive(false);
            locked.SetActive(false);
            unlocked.SetActive(false);
        }

        public int Init(int index, SpecialMissionData data)
        {
            var state = data.ClearData.State;
            switch (state)
            {
                case StageState.Cleared:
                    unlocked.SetActive(true);
                    // The stage number is zero-padded to two digits, e.g. 7 becomes "07", while
                    // 100 or more is left as is.
                    unlocked.GetComponentInChildren<Text>().CheckDefaultFont().text = data.Number.ToString().PadLeft(2, '0');
                    this.GetComponent<Button>().interactable = true;
                    break;

                case StageState.ToClear:
                    current.SetActive(true);
                    current.GetComponentInChildren<Text>().CheckDefaultFont().text = data.Number.ToString().PadLeft(2, '0');
                    this.GetComponent<Button>().interactable = true;
                    break;

                case StageState.NotCleared:
                    locked.SetActive(true);
                    this.GetComponent<Button>().interactable = false;
                    break;
            }
            
            return SetAchieve(data.ID);
        }

        int SetAchieve(int stageID)
        {
            var achieved = GameSystem.FindModule<StoryHistoryModule>().GetSubQuestInfo(stageID);
            var array = new bool[] { achieved.star1, achieved.star2, achieved.star3 };

            for (int i = 0; i < array.Length; i++)
            {
                if (array[i])
                {
                    achieveList[i].Set("Achieve");
                }
                else
                {
                    achieveList[i].Set("NoAchieve");
                }
            }

            // Counts the true flags, e.g. star1 and star3 earned gives 2, which Init returns to
            // its caller.
            return (array.Where(x => x == true)).Count();
        }

        public void ReadyToAddStage()
        {
            this.GetComponent<Button>().interactable = false;
            unlocked.SetActive(true);
            // Copies the label Current shows, so the Unlocked face displays the same number during
            // the cross-fade.
            unlocked.GetComponentInChildren<Text>().CheckDefaultFont().text = current.GetComponentInChildren<Text>().text;
            current.SetActive(true);
            current.alpha = 0;
            gameObject.GetComponent<Animator>().enabled = false;
        }

        public Tween AddIcon()
        {
            var addSoulSeq = DOTween.Sequence();
            addSoulSeq.Join(DOTween.To(() => current.alpha, x => current.alpha = x, 1, 1).SetEase(Ease.Linear));
            addSoulSeq.Join(DOTween.To(() => unlocked.alpha, x => unlocked.alpha = x, 0, 1).SetEase(Ease.Linear));
            addSoulSeq.OnComplete(() => {
                gameObject.GetComponent<Animator>().enabled = true;
                unlocked.SetActive(false);
                this.GetComponent<Button>().interactable = true;
            });
            return addSoulSeq;
        }
    }
}
