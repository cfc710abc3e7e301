/*
 * Plays a timeline that animates the scene's GameCamera. Awake ensures a PlayableDirectorHelper
 * exists, and Play binds the camera to track 0, rewinds the timeline and starts it.
 */
using Melvezo;
using ZenviRen.Presentation;
using UnityEngine;
using Sirenix.OdinInspector;

namespace ZenviRen.DuelScene
{
    public partial class CameraMove : MonoBehaviour
    {
        private void Awake()
        {
            helper = gameObject.GetOrAddComponent<PlayableDirectorHelper>();
        }

        private void Play()
        {
            // GameObject.Find only sees active objects, so the binding gets null when no active
            // GameCamera exists.
            var camera = GameObject.Find("GameCamera");
            helper.SetGenericBinding(0, camera);
            helper.Reset();
            helper.Play();
        }

        [DisableInEditorMode]
        [Button(ButtonSizes.Medium)]
        private void PlayDebug()
        {
            Play();
        }
    }
}
