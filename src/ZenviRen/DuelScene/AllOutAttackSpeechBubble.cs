/*
 * Wraps a cutscene SpeechBubble prefab in a holder GameObject with its own Canvas, so a bubble can
 * sit under any transform and draw on top. The constructor builds the holder, instantiates the
 * prefab under it, sets sorting order 1500 and hides it. Callers set Position, Rotation, Scale and
 * the tail point and call SetSpeech; a Speak method then shows the holder, copies those fields
 * onto it, and starts the bubble's appearance. Closing plays the bubble's disappearance and hides
 * the holder when it ends, and DestroySelf removes holder and bubble together.
 */
using ZenviRen.Cutscene;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using EvtaRel;
using Melvezo;
using IxmeZa;
using Sirenix.Utilities;
using System;
using UnityEngine;
using EvtaRel.Duel;
using DG.Tweening;

namespace ZenviRen.DuelScene
{
    public partial class AllOutAttackSpeechBubble
    {
        readonly string speechBubbleHolderGameObjectName = "SpeechBubbleHolder";
        readonly string speechBubblePrefabPath = "Prefabs/CutScene/SpeechBubble";

        readonly int defaultSortingOrder = 1500;

        RectTransform holderRectTransform;
        Canvas speechBubbleHolderCanvas;

        /// <summary>
        /// 말풍선이 출력될 홀더의 위치 (홀더의 (0,0,0)은 스피커의 발 아래, 홀더의 로컬 +y축은 스피커의 시선 방향
        /// </summary>
        public Vector3 Position;
        /// <summary>
        /// 말풍선이 출력되는 홀더의 회전값 (홀더의 (0,0,0)은 스피커의 발 아래, 홀더의 로컬 +y축은 스피커의 시선 방향
        /// </summary>
        public Quaternion Rotation;
        /// <summary>
        /// Position, Rotation and Scale are applied only in SyncTransform when speaking, so changes
        /// made while a bubble is showing wait for the next Speak call.
        /// </summary>
        public Vector3 Scale = Vector3.one;

        /// <summary>
        /// 말풍선 꼬리의 끝부분이 위치할 월드 포지션 (ex. 애니메이션 오브젝트의 머리 부분의 포지션)
        /// </summary>
        public Vector3 TailEndPointInWorldPosition;

        private SpeechBubbleType bubbleType;
        private string speakerName;
        private string speechContents;

        /// <summary>
        /// 캐릭터의 발 아래(부모 트랜스폼의 (0,0,0))에 위치하는 말풍선 생성기 (슬롯 오브젝트 등을 부모로 설정해주면 되고, 말풍선이 출력될 위치는 SetParent 직후에 사용하면 됨)
        /// </summary>
        public AllOutAttackSpeechBubble(Transform parent = null)
        {
            Initialize();

            if (parent != null)
            {
                SetParent(parent);
            }
        }

        /// <summary>
        /// Default letter timing, overwritten by every SetSpeech call.
        /// </summary>
        private float durationPerLetter = 0.02f;

        private void Initialize()
        {
            CreateSpeechBubbleHolder();
            CreateSpeechBubble();

            SetSortingOrder(defaultSortingOrder);

            HideHolder();
        }

        private void CreateSpeechBubbleHolder()
        {
            // Adding a Canvas makes Unity attach a RectTransform as well, which is why
            // holderRectTransform can be fetched below.
            speechBubbleHolder = new GameObject(speechBubbleHolderGameObjectName, new Type[] { typeof(Canvas) });
            speechBubbleHolder.transform.localPosition = Vector3.zero;
            speechBubbleHolder.transform.localRotation = default(Quaternion);

            speechBubbleHolderCanvas = speechBubbleHolder.GetComponent<Canvas>();
            holderRectTransform = speechBubbleHolder.GetComponent<RectTransform>();
        }

        private void CreateSpeechBubble()
        {
            var speechBubblePrefab = BundleResources.Load<GameObject>(speechBubblePrefabPath);
            gameObject = UnityEngine.Object.Instantiate(speechBubblePrefab);
            gameObject.transform.SetParent(speechBubbleHolder.transform);

            speechBubble = gameObject.GetComponent<SpeechBubble>();
        }

        public void SetSortingOrder(int sortingOrder)
        {
            speechBubbleHolderCanvas.sortingOrder = sortingOrder;
        }

        public void SetParent(Transform parent)
        {
            // worldPositionStays false keeps the holder's local values, so its origin lands on the
            // parent's origin, such as a slot's feet.
            speechBubbleHolder.transform.SetParent(parent, false);
        }

        public void ShowHolder()
        {
            speechBubbleHolder.SetActive(true);
        }

        public void HideHolder()
        {
            speechBubbleHolder.SetActive(false);
        }

        public void ModifyHolder(Action<RectTransform> modifyAction)
        {
            modifyAction?.Invoke(holderRectTransform);
        }

        public void SetSpeech(SpeechBubbleType bubbleType, string speakerName, string speechContents, float durationPerLetter)
        {
            this.bubbleType = bubbleType;
            this.speakerName = speakerName;
            this.speechContents = speechContents;
            this.durationPerLetter = durationPerLetter;
        }

        public void SpeakWithTail()
        {
            ShowHolder();
            SyncTransform();

            // 말풍선이 출력된 곳의 sorting order와 관계없이 무조건 가장 앞에 출력
            speechBubbleHolderCanvas.overrideSorting = true;

            // This overload also passes the tail end point so the tail can aim at it;
            // SpeakWithoutTail leaves it out.
            speechBubble.Initialize(bubbleType, speakerName, speechContents, TailEndPointInWorldPosition, durationPerLetter);
            speechBubble.PlayAppearance();
        }

        public void SpeakWithoutTail()
        {
            ShowHolder();
            SyncTransform();

            // 말풍선이 출력된 곳의 sorting order와 관계없이 무조건 가장 앞에 출력
            speechBubbleHolderCanvas.overrideSorting = true;

            speechBubble.Initialize(bubbleType, speakerName, speechContents, durationPerLetter);
            speechBubble.PlayAppearance();
        }

        public void CloseSpeech()
        {
            // The holder is hidden only in the completion callback, so the disappearance animation
            // stays visible until it ends.
            speechBubble.PlayDisappearance(false, delegate ()
            {
                HideHolder();
            });
        }

        public void CloseSpeechImmediately()
        {
            speechBubble.PlayDisappearance(false, delegate ()
            {
                HideHolder();
            });
        }

        private void SyncTransform()
        {
            speechBubbleHolder.transform.localPosition = Position;
            speechBubbleHolder.transform.localRotation = Rotation;
            speechBubbleHolder.transform.localScale = Scale;
        }

        public void DestroySelf()
        {
            // Destroying the holder also destroys the instantiated bubble, which is its child;
            // after this, the object cannot speak again.
            UnityEngine.Object.Destroy(speechBubbleHolder);

            speechBubble = null;
            speechBubbleHolderCanvas = null;
        }
    }
}
