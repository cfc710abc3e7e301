// Stand-in for Nice Vibrations' vibration manager (MoreMountains.NiceVibrations): there is no device to vibrate here.
namespace MoreMountains.NiceVibrations
{
    public static class MMVibrationManager
    {
        /// <summary>
        /// Plays the kind of haptic feedback on the device's vibrator.
        /// </summary>
        public static void Haptic(HapticTypes type)
        {
        }
    }
}
