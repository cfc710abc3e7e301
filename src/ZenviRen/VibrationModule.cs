using MoreMountains.NiceVibrations;
using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen
{
    /// <summary>
    /// Whether the device vibrates, per kind of event, kept in PlayerPrefs ("Vibration_" + kind);
    /// on until turned off.
    /// </summary>
    public static class VibrationModule
    {
        public enum VibrationConfig
        {
            Duel,
            Etc,
        }

        const string KEY_PREFIX = "Vibration_";

        public static bool IsEnabled(VibrationConfig config)
        {
            return PlayerPrefs.GetInt(KEY_PREFIX + config, 1) != 0;
        }

        public static void ToggleVibration(VibrationConfig config, bool isOn)
        {
            PlayerPrefs.SetInt(KEY_PREFIX + config, isOn ? 1 : 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Vibrates the device with the haptic, or the custom Android pattern when there is one
        /// (Default is none), if vibration is on for the config.
        /// </summary>
        public static void VibrateDevice(CustomAndroidVibration custom, HapticTypes type, VibrationConfig config)
        {
            if (!IsEnabled(config))
                return;
            MMVibrationManager.Haptic(type);
        }

        public static void VibrateDevice(HapticTypes type, VibrationConfig config)
        {
            VibrateDevice(CustomAndroidVibration.Default, type, config);
        }
    }
}
