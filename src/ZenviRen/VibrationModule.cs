using UnityEngine;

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
    }
}
