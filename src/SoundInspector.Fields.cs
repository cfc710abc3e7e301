public partial class SoundInspector
{
    // The sound settings set on the sound manager's object, pushed to SoundModule by ApplySettings;
    // the defaults are SoundModule's.
    public float BlendRatio = 0.5f;
    public bool UseSpatialBlend = true;
    public float SpeakerAngle;
    public float WaitDuration = 1f;
    public float SilentDuration = 1f;
    public float FadeDuration = 1.5f;
    public float PlayingTime = 40f;
    public float SilentTime = 60f;
    public float MinVolume;
}
