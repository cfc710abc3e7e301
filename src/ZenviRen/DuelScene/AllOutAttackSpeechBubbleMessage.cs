using ZenviRen.Cutscene;
using static ZenviRen.Data.DB;
using EvtaRel.Data;
using Melvezo;
using System;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 테일 끝점의 월드 포지션과 말풍선 위치가 주어졌을 때
    /// </summary>
    public class AllOutAttackShowSpeechBubbleMessage : AllOutAttackSpeechBubbleMessageBase
    {
        public Vector3 SpeechBubblePosition;
        /// <summary>
        /// ShowSpeechBubble takes a Vector2 scale, so the z of this value is dropped.
        /// </summary>
        public Vector3 SpeechBubbleScale = Vector3.one;
        public Vector3 TailEndPointInWorldSpace;
        public AllOutAttackShowSpeechBubbleDescription Description;
    }

    /// <summary>
    /// 말풍선을 닫음 
    /// </summary>
    public class AllOutAttackCloseSpeechBubbleMessage : AllOutAttackSpeechBubbleMessageBase
    {
        public bool IsImmediateClose; // 즉시 닫히는 효과 on
    }

    /// <summary>
    /// TailEndPointInWorldSpace가 SpeakerPosition 로컬 위치에 있는 것으로 적용
    /// </summary>
    public class AllOutAttackShowScreenSpaceAutoPositioningSpeechBubbleMessage : AllOutAttackSpeechBubbleMessageBase
    {
        /// <summary>
        /// Its signs decide which way the automatic offset is applied.
        /// </summary>
        public Vector2 SpeakerPositionInScreenSpace; // 말풍선 캔버스의 로컬 좌표
        /// <summary>
        /// Ignored when UseDefaultSpeechBubbleOffset is true.
        /// </summary>
        public Vector2 SpeechBubbleOffset;
        public bool UseDefaultSpeechBubbleOffset; // 기본 말풍선 오프셋 여부
        public Vector2 SpeechBubbleScale = Vector2.one;
        public AllOutAttackShowSpeechBubbleDescription Description;
    }

    /// <summary>
    /// 정보 전달용 클래스
    /// </summary>
    public class AllOutAttackSpeechBubbleMessageBase : MessageBase
    {
        /// <summary>
        /// Receives the holder RectTransform after the bubble has started speaking. It may be null.
        /// </summary>
        public Action<RectTransform> ExtraAction;
    }

    public class AllOutAttackShowSpeechBubbleDescription
    {
        public SpeechBubbleType SpeechBubbleType;
        public bool UseAutomaticSpeechBubbleType; // true이면 speechContents의 옵션으로 SpeechBubbleType을 지정
        public bool IsSpeakingWithoutTail; //말풍선의 팁이 출력되지 않고 출력되도록 함.
        public string SpeakerName = string.Empty;
        public string SpeechContents = string.Empty;
        /// <summary>
        /// Same default as AllOutAttackSpeechBubble.
        /// </summary>
        public float DurationPerLetter = 0.02f;
    }
}
