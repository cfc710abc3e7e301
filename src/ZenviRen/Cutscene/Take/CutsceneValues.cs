using ZenviRen.Localization;
namespace ZenviRen.Cutscene.Take {
    /// <summary>
    /// Static fields with no initializers: the strings are null and DefaultLanguage is English
    /// until something assigns them.
    /// </summary>
    public static class CutsceneValues {
        // localize key prefix and csv file name
        public static string LocalizeKeyPrefix;
        public static string LocalizeFileName;
        public static Language DefaultLanguage;
    }
}
