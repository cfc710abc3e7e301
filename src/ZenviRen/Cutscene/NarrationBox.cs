/*
 * Shows one narration text box in a cutscene. Initialize sets its localized text and font, its
 * tint, and the resting and offscreen positions for the chosen location, so it must run before
 * either animation. PlayAppearance slides the box in from offscreen, and PlayDisappearance slides
 * it back out and destroys it. Each animation takes a named CutsceneController lock and frees it
 * when its tween completes.
 */
using DG.Tweening;
using Melvezo;
using IxmeZa;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    public partial class NarrationBox : MonoBehaviour
    {
        /// <summary>
        /// GameSystem, 오브젝트 초기화
        /// </summary>
        private void Awake()
        {
            GameSystem.RegisterObject(this);
            this.SetActive(false);
        }

        /// <summary>
        /// 파괴시에도 System에 오브젝트 등록 해제 시켜줌
        /// 씬을 이동한다던가, 뭔가 파괴해버리는 상황시 유용 할지도
        /// </summary>
        private void OnDestroy()
        {
            if (GameSystem.IsInitialized)
                GameSystem.UnregisterObject(this);
        }

        /// <summary>
        /// 내레이션 텍스트, 색깔, 위치를 설정한다.
        /// </summary>
        public void Initialize(NarrationLocation location, string narrateText, string color)
        {
            // 텍스트 설정
            var language = LocalizationDataRepository.TargetLanguage;
            // The text is passed through FontManager.Fix for comic-font use in the target
            // language; the next lines apply that language's font, style, size and line spacing.
            FontManager.CheckDefaultFont(text).text = FontManager.Fix(narrateText, FontPurpose.Comics, language);

            var template = SpeechBubble.FontSetting.GetTemplate(language);
            text.SetText(language, template.FontEnum, template.FontStyle, (float)template.FontSize, template.LineSpacing);

            RectTransform rect = GetComponent<RectTransform>();

            //색깔 설정 
            switch(color)
            {
                case "yellow": 
                    boxColor.color = Color.yellow;
                    break;

                case "white":
                    boxColor.color = Color.white;
                    break;

                case "red":
                    boxColor.color = Color.red;
                    break;
                case "grey":
                    boxColor.color = Color.grey;
                    break;

                // Unknown names, null included, log a warning and fall back to yellow, the same as
                // "yellow".
                default:
                    Debug.LogWarning(string.Format("NarrationBox - {0}에 해당하는 color가 없습니다.", color));
                    boxColor.color = Color.yellow;
                    break;
            }

            sizeAdjuster.MaxSize = new Vector2(480, 160);

            // 텍스트 등장 위치에 따라 오브젝트 위치 조정
            switch(location) 
            {
                case NarrationLocation.Top:
                    templatePosition = new Vector3(60, 400, 0);
                    offscreenPosition = templatePosition + Vector3.left * 300f;
                    rect.SetLocalPositionY(100);
                    text.alignment = TextAnchor.UpperCenter;
                    textRectTransform.anchorMin = new Vector2(0, 1);
                    textRectTransform.anchorMax = new Vector2(0, 1);
                    textRectTransform.pivot = new Vector2(0, 1);
                    break;

                case NarrationLocation.Center:
                    templatePosition = new Vector3(0, 20, 0);
                    offscreenPosition = templatePosition + Vector3.left * 400f;
                    rect.SetLocalPositionY(200);
                    text.alignment = TextAnchor.UpperCenter;
                    textRectTransform.anchorMin = new Vector2(0.5f, 1);
                    textRectTransform.anchorMax = new Vector2(0.5f, 1);
                    textRectTransform.pivot = new Vector2(0.5f, 1);
                    break;

                case NarrationLocation.Bottom:
                    templatePosition = new Vector3(-60, -360, 0);
                    offscreenPosition = templatePosition + Vector3.right * 300f;
                    rect.SetLocalPositionY(300);
                    text.alignment = TextAnchor.UpperCenter;
                    textRectTransform.anchorMin = new Vector2(1, 1);
                    textRectTransform.anchorMax = new Vector2(1, 1);
                    textRectTransform.pivot = new Vector2(1, 1); 
                    break;
            }

           
        }

        /// <summary>
        /// 텍스트 박스에 등장 연출을 실행한다.
        /// </summary>
        public void PlayAppearance()
        {
            float duration = CutsceneDataRepository.PresentationData.CharacterBoxAppearDuration;
            Ease ease = CutsceneDataRepository.PresentationData.CharacterBoxAppearEase;

            // The same key string is passed to Lock here and to Free in OnComplete.
            CutsceneController.Lock("NarrationBox.PlayAppearance");
            // Moving offscreen before activating keeps the box from showing a frame at its old
            // position.
            transform.localPosition = offscreenPosition;
            this.SetActive(true);
            Tweener tweener = transform.DOLocalMove(templatePosition, duration);
            tweener.SetEase(ease);
            tweener.OnComplete(() =>
            {
                CutsceneController.Free("NarrationBox.PlayAppearance");
            });
        }

        /// <summary>
        /// 텍스트 박스에 퇴장 연출을 실행한다.
        /// </summary>
        public void PlayDisappearance()
        {
            float duration = CutsceneDataRepository.PresentationData.CharacterBoxDisappearDuration;

            CutsceneController.Lock("NarrationBox.PlayDisappearance");
            // The tween starts from the resting spot even if the appear tween never finished.
            transform.localPosition = templatePosition;
            Tweener tweener = transform.DOLocalMove(offscreenPosition, duration);
            // Unlike the appearance, the ease here is fixed to InQuart rather than read from
            // presentation data.
            tweener.SetEase(Ease.InQuart);
            tweener.OnComplete(() =>
            {
                CutsceneController.Free("NarrationBox.PlayDisappearance");
                // Free runs before Destroy, so the lock is released as the object goes; OnDestroy
                // then unregisters it from GameSystem.
                Destroy(gameObject);
            });
        }
    }
}
