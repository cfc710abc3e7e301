using Melvezo;

namespace ZenviRen
{
    /// <summary>
    /// The graphics options, the message that tells of a change and the query that asks an
    /// option's value. GraphicsConfig reads and writes them.
    /// </summary>
    public partial class GraphicsConfigModule : Module
    {
        public enum ConfigType
        {
            Quality,
            HandGlowing,
            CardViewDetailReflection,
            UseHQTexture,
            Gyro,
            BattlefieldBackgroundMotion,
            CharacterScaling,
            LeaderScaling,
            EffectPolishing,
            UseParticleMinimum,
            EmissionRate,
            BurstRate,
            NoFX,
        }

        public enum QualityOption
        {
            LowQuality,
            NormalQuality,
            HighQuality,
        }

        /// <summary>
        /// Sent after an option's value changed.
        /// </summary>
        public class GraphicsConfigChangedBroadcast : MessageBase
        {
            public ConfigType ConfigType;
            public string ConfigValue;
        }

        /// <summary>
        /// Asks an option's value; the reply is in ConfigValue.
        /// </summary>
        public class GraphicsConfigQuery : QueryBase
        {
            public ConfigType ConfigType;
            public ConfigValueReply ConfigValue;
        }

        public class ConfigValueReply
        {
            public string Value;
        }

        [Handler]
        bool OnQuery(GraphicsConfigQuery query)
        {
            query.ConfigValue = new ConfigValueReply { Value = GraphicsConfig.GetConfigValue(query.ConfigType) };
            return true;
        }
    }

    /// <summary>
    /// The graphics options as strings kept in PlayerPrefs ("GraphicsConfig_" + option); an option
    /// never set reads as its default: normal quality, every effect on.
    /// </summary>
    public static class GraphicsConfig
    {
        const string KEY_PREFIX = "GraphicsConfig_";

        public static string GetConfigValue(GraphicsConfigModule.ConfigType configType)
        {
            return UnityEngine.PlayerPrefs.GetString(KEY_PREFIX + configType, DefaultValue(configType));
        }

        public static void SetConfigValue(GraphicsConfigModule.ConfigType configType, string value)
        {
            UnityEngine.PlayerPrefs.SetString(KEY_PREFIX + configType, value);
            new GraphicsConfigModule.GraphicsConfigChangedBroadcast { ConfigType = configType, ConfigValue = value }.Dispatch();
        }

        public static bool IsLowQuality
        {
            get { return GetConfigValue(GraphicsConfigModule.ConfigType.Quality).GetValueQualityOption() == GraphicsConfigModule.QualityOption.LowQuality; }
        }

        public static bool IsNormalQuality
        {
            get { return GetConfigValue(GraphicsConfigModule.ConfigType.Quality).GetValueQualityOption() == GraphicsConfigModule.QualityOption.NormalQuality; }
        }

        public static bool IsHighQuality
        {
            get { return GetConfigValue(GraphicsConfigModule.ConfigType.Quality).GetValueQualityOption() == GraphicsConfigModule.QualityOption.HighQuality; }
        }

        /// <summary>
        /// True when the chosen quality is the low one.
        /// </summary>
        public static bool BelowNormalQuality
        {
            get { return GetConfigValue(GraphicsConfigModule.ConfigType.Quality).GetValueQualityOption() < GraphicsConfigModule.QualityOption.NormalQuality; }
        }

        static string DefaultValue(GraphicsConfigModule.ConfigType configType)
        {
            if (configType == GraphicsConfigModule.ConfigType.Quality)
                return GraphicsConfigModule.QualityOption.NormalQuality.ToString();

            // The particle rates are multipliers, whole by default.
            if (configType == GraphicsConfigModule.ConfigType.EmissionRate || configType == GraphicsConfigModule.ConfigType.BurstRate)
                return "1";

            // Effects are shown unless turned off.
            if (configType == GraphicsConfigModule.ConfigType.NoFX)
                return bool.FalseString;

            return bool.TrueString;
        }
    }

    public static class GraphicsConfigValueExtMethod
    {
        public static string GetConfigValue(this GraphicsConfigModule.ConfigType configType)
        {
            return GraphicsConfig.GetConfigValue(configType);
        }

        public static bool GetValueBool(this string value)
        {
            bool result;
            return bool.TryParse(value, out result) && result;
        }

        public static float GetValueFloat(this string value)
        {
            float result;
            return float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result) ? result : 0f;
        }

        /// <summary>
        /// An unknown value reads as normal quality.
        /// </summary>
        public static GraphicsConfigModule.QualityOption GetValueQualityOption(this string value)
        {
            GraphicsConfigModule.QualityOption result;
            return System.Enum.TryParse(value, out result) ? result : GraphicsConfigModule.QualityOption.NormalQuality;
        }
    }
}
