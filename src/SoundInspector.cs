/*
 * Pressing the large button copies the blend, spatial, speaker-angle, timing and volume values on
 * this component onto the running SoundModule. The button is disabled in edit mode, and when no
 * module is found the press only logs an error.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using ZenviRen.Sound;
using Melvezo;

public partial class SoundInspector : MonoBehaviour
{
    [Button(ButtonSizes.Large)]
    [DisableInEditorMode]
    public void ApplySettings()
    {
        SoundModule soundModule = GameSystem.FindModule<SoundModule>();
        if (soundModule != null)
        {
            soundModule.BlendRatio = BlendRatio;
            soundModule.UseSpatialBlend = UseSpatialBlend;
            soundModule.SpeakerAngle = SpeakerAngle;
            soundModule.WaitDuration = WaitDuration;
            soundModule.SilentDuration = SilentDuration;
            soundModule.FadeDuration = FadeDuration;
            soundModule.MinVolume = MinVolume;
            soundModule.PlayingTime = PlayingTime;
            soundModule.SilentTime = SilentTime;
        }
        else
        {
            Debug.LogError("사운드 모듈을 찾지 못했습니다.");
        }
    }
}
