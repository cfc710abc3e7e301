/*
 * Shows floating text labels over a character by cloning the hidden template Text `floatingText`
 * under `uiTransform`, animating each clone with a DOTween sequence and destroying it when the
 * sequence completes. The object registers with GameSystem in Awake and unregisters in OnDestroy.
 * Initialize must run before any popup is shown: it hides the template and measures the line
 * height that PopupText uses to stack popups shown in quick succession. All timings scale from the
 * shared CharacterSetHPDuration value, so changing that value speeds up or slows down every popup
 * together.
 */
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using UI = UnityEngine.UI;

using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    partial class CharacterTextPopup : MonoBehaviour
    {
        [UnityHandler]
        void Awake()
        {
            GameSystem.RegisterObject(this);
        }

        [UnityHandler]
        void OnDestroy()
        {
            GameSystem.UnregisterObject(this);
        }

        public void Initialize()
        {
            floatingText.gameObject.SetActive(false);

            // Measuring " \n " gives the generator two lines, so lines[0] holds one full line
            // height plus leading; the 0.01 factor turns that into the local units used when
            // offsetting popup positions.
            TextGenerator textGenerator = new TextGenerator();
            textGenerator.Populate(" \n ", floatingText.GetGenerationSettings(Vector2.zero));
            floatingTextHeight = textGenerator.lines[0].height + textGenerator.lines[0].leading;
            floatingTextHeight *= 0.01f;
        }

        /// <summary>
        /// A bonus of zero creates no label. Positive values get a "+" prefix and negative ones
        /// keep their own minus sign, so 3 shows "+3" and -2 shows "-2". Each label starts at scale
        /// zero at its anchor, pops to 0.01 scale while rising 0.14, then shrinks and fades before
        /// it is destroyed.
        /// </summary>
        public void ShowSynergyBonus(int powerBonus, int lifeBonus)
        {
            float dur = PresentationDataRepository.Data.Character.CharacterSetHPDuration;
            
            Text power = null;
            if (powerBonus != 0)
            {
                power = Instantiate(floatingText, uiTransform.transform);
                var position = powerBonusTransform.localPosition;
                power.transform.localPosition = position;
                power.transform.localScale = new Vector3(0f, 0f);
                power.CheckDefaultFont().text = (powerBonus <= 0 ? string.Empty : "+") + powerBonus;
                power.color = new Color(1f, 0.76f, 0.11f);
                power.gameObject.SetActive(true);
            }

            Text life = null;
            if (lifeBonus != 0)
            {
                life = Instantiate(floatingText, uiTransform.transform);
                var position = lifeBonusTransform.localPosition;
                life.transform.localPosition = position;
                life.transform.localScale = new Vector3(0f, 0f);
                life.CheckDefaultFont().text = (lifeBonus <= 0 ? string.Empty : "+") + lifeBonus;
                life.color = new Color(0.93f, 0.21f, 0f);
                life.gameObject.SetActive(true);
            }

            // Joined tweens at the start of the sequence run in parallel. The power rise is
            // delayed by 0.1 of the duration and the life rise is not.
            Sequence seq = DOTween.Sequence();
            if (power != null)
            {
                seq.Join(power.transform.DOScale(new Vector3(0.01f, 0.01f), dur*0.3f).SetEase(Ease.OutBack));
                seq.Join(power.transform.DOLocalMove(new Vector3(0, 0.14f), dur).SetRelative().SetEase(Ease.OutCubic)
                    .SetDelay(dur*0.1f));
            }
            if (life != null)
            {
                seq.Join(life.transform.DOScale(new Vector3(0.01f, 0.01f), dur*0.3f).SetEase(Ease.OutBack));
                seq.Join(life.transform.DOLocalMove(new Vector3(0, 0.14f), dur).SetRelative().SetEase(Ease.OutCubic));
            }
            // Separates the appear tweens above from the shrink and fade tweens joined below.
            seq.AppendIntervalFix(dur*0.3f);

            if (power != null)
            {
                seq.Join(power.transform.DOScale(0, dur*0.13f).SetEase(Ease.InExpo));
                // The power fade is delayed by 0.13 of the duration, the length of its shrink. The
                // life fade below has no delay.
                seq.Join(power.DOFade(0, dur*0.1f).SetDelay(dur*0.13f));
            }

            if (life != null)
            {
                seq.Join(life.transform.DOScale(0, dur*0.13f).SetEase(Ease.InExpo));
                seq.Join(life.DOFade(0, dur*0.1f));
            }

            // Either label may be absent, so each Destroy is guarded. With both bonuses zero, the
            // sequence holds only the interval.
            seq.OnComplete(() =>
            {
                if (power != null)
                {
                    Destroy(power.gameObject);
                }
                
                if (life != null)
                {
                    Destroy(life.gameObject);
                }
            });

            Holder.Add(seq);
        }
        
        /// <summary>
        /// The colour falls back to the template's colour when none is given.
        /// </summary>
        public void PopupText(string text, Color? color = null)
        {
            if (color == null)
            {
                color = floatingText.color;
            }
            
            float dur = PresentationDataRepository.Data.Character.CharacterSetHPDuration;
            
            var position = floatingText.transform.localPosition;

            // If the previous popup has not yet risen a full line above the template position, the
            // new one is pushed down so it sits one line below it. Example: template y = 0, line
            // height 0.3, previous popup now at 0.1, so currentHeight = 0.2 and the new popup
            // starts at -0.2. Once the previous popup is destroyed, the Unity null check fails and
            // no shift is applied.
            if (lastFloatingText != null)
            {
                float lastZPosition = position.y;
                lastZPosition += floatingTextHeight;

                float currentHeight = lastZPosition - lastFloatingText.rectTransform.localPosition.y;

                if (currentHeight > 0)
                {
                    position.y = position.y - currentHeight;
                }
            }

            var instance = Instantiate(floatingText, uiTransform.transform);
            instance.transform.localPosition = position;
            instance.CheckDefaultFont().text = text;
            instance.color = (Color) color;
            instance.gameObject.SetActive(true);
            lastFloatingText = instance;

            // The popup rises 0.5 over the full duration. The InExpo fade keeps it mostly opaque
            // until near the end, and it is destroyed on completion.
            Sequence seq = DOTween.Sequence();
            seq.Join(instance.transform.DOLocalMove(new Vector3(0, 0.5f), dur).SetRelative());
            seq.AppendIntervalFix(dur*0.2f);
            seq.Join(instance.DOFade(0, dur).SetEase(Ease.InExpo));
            seq.OnComplete(() =>
            {
                Destroy(instance.gameObject);
            });

            Holder.Add(seq);
        }
    }
}
