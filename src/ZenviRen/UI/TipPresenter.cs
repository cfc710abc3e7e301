/*
 * Cycles random tip sentences in a Text component while the object is enabled. Initialize runs in
 * Awake, falls back to the first child Text, and hides the object if none is found; OnEnable and
 * OnDisable act only after it has succeeded. On enable the text goes transparent, and after
 * StartWaitingDuration a self-rescheduling loop starts. Each round fades out, swaps in a random
 * tip, fades back in, and schedules the next round after TipPresentationInterval. Disabling kills
 * both the pending loop call and the running cross-fade.
 */
using IxmeZa;
using ZenviRen.Data;
using DG.Tweening;
using UnityEngine;
using Melvezo;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public partial class TipPresenter : MonoBehaviour
    {
        private void Awake()
        {
            Initialize();
        }

        private void OnEnable()
        {
            if (isInitialized)
            {
                // Starting from alpha 0 makes the first round's fade-out invisible, so the first
                // tip simply fades in.
                TargetTextComponent.color = TargetTextComponent.color.OverrideAlpha(0.0f);
                currentPresentationSequence = DOVirtualEx.DelayedCallFix(StartWaitingDuration, () =>
                {
                    PlayPresentation(TipPresentationInterval);
                });
            }
        }

        private void OnDisable()
        {
            if (isInitialized)
            {
                StopPresentation();
            }
        }

        private void Initialize()
        {
            if (TargetTextComponent == null)
            {
                Debug.LogWarning($"{gameObject.name} : TargetTextComponent가 설정되지 않았습니다. 자식 오브젝트를 탐색합니다.");
                TargetTextComponent = GetComponentInChildren<Text>();

                // 적절한 컴포넌트를 찾지 못함
                if (TargetTextComponent == null)
                {
                    Debug.LogWarning($"{gameObject.name} : 적절한 Text 컴포넌트를 찾지 못했습니다. 오브젝트를 숨깁니다.");
                    gameObject.SetActive(false);
                    return;
                }
            }

            tipSentenceKeys = new TipSentenceKeys();
            tipSentencePicker = new TipSentenceRandomPicker(tipSentenceKeys);

            isInitialized = true;
        }

        private void SetRandomTipSentence()
        {
            var pickedSentence = tipSentencePicker.GetRandomTipSentence();
            TargetTextComponent.text = pickedSentence;
        }

        private void PlayPresentation(float loopInterval)
        {
            CrossFadeAndSetNextTipSentence();
            // Only the newest delayed call is stored, so StopPresentation can break the loop by
            // killing it.
            currentPresentationSequence = DOVirtualEx.DelayedCallFix(loopInterval, () =>
            {
                PlayPresentation(loopInterval);
            });
        }

        private void StopPresentation()
        {
            if (currentPresentationSequence != null)
            {
                currentPresentationSequence.Kill();
            }
            if (crossFadeSequence != null)
            {
                crossFadeSequence.Kill();
            }
        }

        // 페이드 아웃 연출을 트리거한 후, 페이드 아웃 완료 시점에 다음 문구로 교체하고 페이드 인 연출을 트리거한다.
        private void CrossFadeAndSetNextTipSentence()
        {
            if (crossFadeSequence != null)
            {
                // Killing an unfinished cross-fade stops two fades from fighting when the interval
                // is shorter than two fade durations.
                crossFadeSequence.Kill();
            }

            crossFadeSequence = DOTween.Sequence();
            crossFadeSequence.Append(TargetTextComponent.DOFade(0.0f, FadeDuration));
            crossFadeSequence.AppendCallbackFix(() => SetRandomTipSentence());
            crossFadeSequence.Append(TargetTextComponent.DOFade(1.0f, FadeDuration));
        }
    }
}
