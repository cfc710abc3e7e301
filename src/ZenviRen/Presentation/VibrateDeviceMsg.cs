using MoreMountains.NiceVibrations;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// Vibrates the device with the haptic (or, when HasCustom, the custom Android pattern), if
    /// vibration is on for VibrationConfig.
    /// </summary>
    public class VibrateDeviceMsg : PresentationMessageBase
    {
        public HapticTypes Haptic;
        public bool HasCustom;
        public CustomAndroidVibration CustomVibration;
        public VibrationModule.VibrationConfig VibrationConfig;
    }
}
