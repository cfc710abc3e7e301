/*
 * Creates the canvas that all-out attack speech bubbles are parented to. With a main camera,
 * ImageContainerOnCamera builds it on that camera. Without one, a bare RectTransform and Canvas
 * object is placed under the fallback target and a warning is logged. Either way, the Canvas and
 * RectTransform are exposed, and DestroySelf tears down whichever path created the object.
 */
using ZenviRen.Presentation;
using Melvezo;
using System;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class AllOutAttackSpeechBubbleCanvas
    {
        public Canvas CanvasComponent { get; private set; }

        public RectTransform RectTransform { get; private set; }

        private ImageContainerOnCamera imageContainerOnCamera;

        /// <summary>
        /// 카메라 스페이스에서 레이어한 뒤의 캔버스 (카메라 스페이스 캔버스랑 동일한 변환을 하는 캔버스)
        /// </summary>
        /// <param name="defaultSpawnTarget"></param>
        public AllOutAttackSpeechBubbleCanvas(Transform defaultSpawnTarget)
        {
            if (Camera.main == null)
            {
                container = new GameObject("SpeechBubbleCanvas", new Type[] { typeof(RectTransform), typeof(Canvas) });
                container.transform.SetParent(defaultSpawnTarget, false);
                Debug.LogWarning("AllOutAttackSpeechBubbleCanvas가 참조할 메인카메라가 없습니다.");
            }
            else
            {
                imageContainerOnCamera = new ImageContainerOnCamera("SpeechBubbleCanvas", Camera.main, 2000, new Vector2(720, 1280));
                container = imageContainerOnCamera.ImageContainerGameObject;
            }

            // GetOrAdd covers both paths, since the camera container's components are not created
            // here.
            CanvasComponent = container.GetOrAddComponent<Canvas>();
            RectTransform = container.GetOrAddComponent<RectTransform>();
        }

        public void DestroySelf()
        {
            if (imageContainerOnCamera != null)
            {
                imageContainerOnCamera.DestroySelf();
            }
            else if (container != null)
            {
                UnityEngine.Object.Destroy(container);
            }
        }
    }
}
