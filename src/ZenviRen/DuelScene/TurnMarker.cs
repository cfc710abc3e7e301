/*
 * Drives the duel turn marker UI. It shows the marker name and an optional countdown background,
 * writes the remaining time into three text fields, and plays countdown effects under
 * timerEffectGo. It registers with GameSystem on Awake and unregisters on destroy, and disabling
 * it removes any spawned effects. The countdown number materials are cached in the
 * TurnMarkerController module's dictionary, so each material path is loaded from resources once
 * and then reused.
 */
using ZenviRen.CommonTools;
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public partial class TurnMarker : MonoBehaviour
    {
        private void Awake()
        {
            GameSystem.RegisterObject(this);
        }

        private void Destroy()
        {
            GameSystem.UnregisterObject(this);
        }

        private void OnDestroy()
        {
            Destroy();
        }

        private void OnDisable()
        {
            ClearAllEffects();
        }

        /// <summary>
        /// 턴 UI를 준비 상태로
        /// </summary>
        public void ReadyForTurn()
        {
            gameObject.SetActive(true);
            markerName.SetActive(true);
            timerBg.SetActive(false);
        }

        /// <summary>
        /// 카운트 다운 UI를 준비 상태로
        /// </summary>
        public void ReadyForCountDown()
        {
            // ReadyForTurn hides the timer background, so it must run first and the background is
            // switched back on afterwards.
            ReadyForTurn();
            timerBg.SetActive(true);
        }

        public void EndTimer(bool playEffect)
        {
            // Returns silently if any of the three references is missing, and that includes Unity
            // objects that have already been destroyed.
            if(markerName == null || timerBg == null || turnGroup == null) return;

            turnGroup.Set("SecondsOrMore");
            markerName.SetActive(false);
            timerBg.SetActive(false);

            if (playEffect)
            {
                EffectTool.PlayOnce("Prefabs/Fx/Fx_Duel_UI_Countdown_End", timerEffectGo.transform);
            }
        }

        /// <summary>
        /// 턴 타이머를 갱신한다.
        /// </summary>
        ///<param name="statusKeyword">턴 타이머 상태 텍스트</param>
        ///<param name="timeLeft">남은 턴 시간</param>
        public void UpdateTimer(string statusKeyword, float timeLeft)
        {
            turnGroup.Set(statusKeyword);
            // (int) applies before the division, so timeLeft 75.5 gives "01:15" here, "75" for
            // seconds and "50" for the fraction (0.5 times 100).
            FontManager.CheckDefaultFont(turnTimerText).text = string.Format("{0:D2}:{1:D2}", (int)timeLeft / 60, (int)timeLeft % 60);
            FontManager.CheckDefaultFont(secTimerText).text = string.Format("{0:D2}", (int)timeLeft);
            FontManager.CheckDefaultFont(mSecTimerText).text = string.Format("{0:D2}", (int)(timeLeft % 1f * 100f));
        }

        /// <summary>
        /// 카운트 다운에 맞춰 이펙트를 재생한다.
        /// </summary>
        /// <param name="sec"></param>
        public void PlayAlertEffect(int sec)
        {
            if (controller == null)
            {
                // The controller is looked up on the first call only and kept for later calls.
                controller = GameSystem.FindModule<TurnMarkerController>();
            }

            // 마테리얼 적용
            Material mat;
            // The same string is both the cache key and the resource path: sec 3 ends in
            // "_Number_3".
            string key = "Materials/FXM_Each/FxM_Each_UI_Countdown_Number_" + sec;
            // A missing material is loaded once and stored. A null result is stored too, so that
            // load is not tried again.
            if (!controller.CountDownMatrials.TryGetValue(key, out mat))
            {
                mat = IxmeZa.BundleResources.Load<Material>(key);
                controller.CountDownMatrials.Add(key, mat);
            }
            // The effect is spawned under timerEffectGo, which ClearAllEffects empties on disable.
            GameObject effectInst = EffectTool.PlayOnce("Prefabs/Fx/Fx_Duel_UI_Countdown_Start", timerEffectGo.transform);

            // The cached material goes onto the effect's child particle named "Number".
            var numberParticle = effectInst.FindChildByName<UiParticles.UiParticles>("Number");
            numberParticle.material = mat;

            // 효과음
            SoundModule.PlaySoundGroup("Bf_System_CountDown");
        }

        /// <summary>
        /// 파생 모든 이펙트를 없앤다.
        /// </summary>
        private void ClearAllEffects()
        {
            timerEffectGo.transform.ClearChildren();
        }
    }
}
