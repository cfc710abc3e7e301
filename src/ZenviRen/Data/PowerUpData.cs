using System.Collections.Generic;
using static ZenviRen.Data.DB;

namespace ZenviRen.Data
{
    /// <summary>
    /// A row of the roguelike power-up table: the power-up's ID (PowerUp_&lt;ID&gt;), its texts and
    /// the parameters its class reads by index.
    /// </summary>
    public class PowerUpData
    {
        public string PowerUpID;

        /// <summary>
        /// Localization keys, with the plain text shown when a key has no translation.
        /// </summary>
        public string AliasNameKey;
        public string AliasName;
        public string DescriptionKey;
        public string Description;

        public List<int> Values;

        public string GetTranslatedAliasName()
        {
            return LocalizationDataRepository.TranslateText(AliasNameKey) ?? AliasName;
        }

        public string GetTransltaedDescription()
        {
            return LocalizationDataRepository.TranslateText(DescriptionKey) ?? Description;
        }

        public int[] GetValues()
        {
            return Values == null ? new int[0] : Values.ToArray();
        }
    }
}
