/*
 * Turns speech bubble messages into calls on a single reused AllOutAttackSpeechBubble. The bubble
 * sits on a canvas created at construction and destroyed when this submodule is unregistered. Show
 * messages choose the bubble type, either fixed or parsed from the options in the contents. The
 * screen-space message also turns the speaker's canvas-local point into a world tail point and
 * places the bubble offset toward the canvas centre. ShowSpeechBubble copies everything onto the
 * bubble, speaks with or without a tail, then runs the message's extra action on the holder.
 */
using ZenviRen.Cutscene;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using System;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    // 지정된 위치에 스피치 버블을 띄워주는 역할만 담당
    // 위치 지정에 대해 SAT로 쓰려면 메시지로 보내주면 됨 . 그대로만 출력

    public class AllOutAttackSpeechBubblePlayer : AllOutAttackSubModule
    {
        private Transform parentForFallback; // 긴급상황 혹은 스크린 좌표계에서 월드 좌표계로 지정해줄 때 이전에 사용했던 Transform

        private AllOutAttackSpeechBubbleCanvas speechBubbleCanvas;

        private AllOutAttackSpeechBubble speechBubble;
        public AllOutAttackSpeechBubblePlayer(Transform parentForFallback)
        {
            this.parentForFallback = parentForFallback;
            speechBubbleCanvas = new AllOutAttackSpeechBubbleCanvas(parentForFallback);
            // The bubble's holder is parented to the canvas, so the bubble's Position is in
            // canvas-local space.
            speechBubble = new AllOutAttackSpeechBubble(speechBubbleCanvas.RectTransform.transform);
        }

        protected override void OnUnregistering()
        {
            // The bubble is destroyed before the canvas it sits under.
            speechBubble.DestroySelf();
            speechBubbleCanvas.DestroySelf();
        }

        [Handler]
        private void OnMessage(AllOutAttackShowSpeechBubbleMessage msg)
        {
            var bubbleType = msg.Description.UseAutomaticSpeechBubbleType 
                ? GetSpeechBubbleType(msg.Description.SpeechContents)
                : msg.Description.SpeechBubbleType;

            ShowSpeechBubble(msg.SpeechBubblePosition, msg.SpeechBubbleScale, msg.TailEndPointInWorldSpace, 
                bubbleType, msg.Description.SpeakerName, msg.Description.SpeechContents, msg.Description.DurationPerLetter, msg.Description.IsSpeakingWithoutTail, msg.ExtraAction);
        }

        [Handler]
        private void OnMessage(AllOutAttackCloseSpeechBubbleMessage msg)
        {
            CloseSpeech(msg.IsImmediateClose);
        }

        [Handler]
        private void OnMessage(AllOutAttackShowScreenSpaceAutoPositioningSpeechBubbleMessage msg)
        {
            var bubbleType = msg.Description.UseAutomaticSpeechBubbleType
                ? GetSpeechBubbleType(msg.Description.SpeechContents) 
                : msg.Description.SpeechBubbleType;

            // Treats the speaker point as local to the canvas and converts it to world space for
            // the tail end.
            var tailEndPointInWorldSpace = speechBubbleCanvas.RectTransform.TransformPoint(msg.SpeakerPositionInScreenSpace);

            var speechBubbleOffset = msg.UseDefaultSpeechBubbleOffset
                ? PresentationDataRepository.Data.Common.SpeechBubbleOffset
                : msg.SpeechBubbleOffset;

            ShowSpeechBubble(AutoPosedSpeechBubblePosition(msg.SpeakerPositionInScreenSpace, speechBubbleOffset), msg.SpeechBubbleScale, tailEndPointInWorldSpace, bubbleType, msg.Description.SpeakerName, msg.Description.SpeechContents, msg.Description.DurationPerLetter, msg.Description.IsSpeakingWithoutTail, msg.ExtraAction);
        }

        private Vector2 AutoPosedSpeechBubblePosition(Vector2 speakerPosition, Vector2 offset)
        {
            // Mathf.Sign returns 1 for 0, and the negation points the offset toward the centre on
            // each axis. E.g. speaker (200, -300) with offset (50, 80) gives (-1, 1), scaled to
            // (-50, 80), for a position of (150, -220).
            var relativeOffset = -new Vector2(Mathf.Sign(speakerPosition.x), Mathf.Sign(speakerPosition.y));

            return speakerPosition + Vector2.Scale(relativeOffset, offset);
        }

        private void ShowSpeechBubble(Vector3 position, Vector2 scale, Vector3 tailEndPointInWorldSpace, SpeechBubbleType bubbleType, string speechContents, float durationPerLetter, bool isSpeakingWithoutTail, Action<RectTransform> extraAction)
        {
            ShowSpeechBubble(position, scale, tailEndPointInWorldSpace, bubbleType, string.Empty, speechContents, durationPerLetter, isSpeakingWithoutTail, extraAction);
        }

        /// <summary>
        /// 배틀라인 어택 중 말풍선 출력
        /// </summary>
        private void ShowSpeechBubble(Vector3 position, Vector2 scale, Vector3 tailEndPointInWorldSpace, SpeechBubbleType bubbleType, string speakerName, string speechContents, float durationPerLetter, bool isSpeakingWithoutTail, Action<RectTransform> extraAction)
        {
            // 출력할 명령만 받아서 전달
            speechBubble.Position = position;
            speechBubble.Scale = scale;
            speechBubble.TailEndPointInWorldPosition = tailEndPointInWorldSpace;
            speechBubble.SetSpeech(bubbleType, speakerName, speechContents, durationPerLetter);

            if (isSpeakingWithoutTail)
            {
                speechBubble.SpeakWithoutTail();
            }
            else
            {
                speechBubble.SpeakWithTail();
            }

            // Runs after speaking, so the extra action sees the holder with SyncTransform's values
            // and can override them.
            speechBubble.ModifyHolder(extraAction);
        }

        /// <summary>
        /// (배틀라인 어택 중) 말풍선을 숨김.
        /// isImmediateClose 를 true 로 하면 말풍선이 사라질 때 사라지는 것이 아닌 순간이동 하듯 바로 숨겨짐.
        /// </summary>
        private void CloseSpeech(bool isImmediateClose = false)
        {
            if (isImmediateClose)
            {
                speechBubble.CloseSpeechImmediately();
            }
            else
            {
                speechBubble.CloseSpeech();
            }
        }

        /// <summary>
        /// 말풍선 내용의 옵션에서 말풍선 타입을 뽑아옴
        /// </summary>
        private SpeechBubbleType GetSpeechBubbleType(string speechContents)
        {
            SpeechBubbleType bubbleType;
            float term;
            // The string is passed by ref into a local parameter, so only the parsed type is used;
            // term and the trimmed text are discarded here.
            SpeechBubble.ParseAndTrimOption(ref speechContents, out bubbleType, out term);

            return bubbleType;
        }
    }
}
