using System.Collections.Generic;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace Melvezo
{
    /// <summary>
    /// Which features the build offers. The table Data/FeatureMatrixData holds one column of
    /// feature options per environment ("Master", "Dev"); the environment is the config's
    /// FeatureMatrix value, Master when unset. A feature the column doesn't list is None. The table
    /// comes with the data bundle, so it is read on the first call that finds it.
    /// </summary>
    public static class FeatureMatrix
    {
        const string DATA_PATH = "Data/FeatureMatrixData";
        const string DEFAULT_ENVIRONMENT = "Master";

        static Dictionary<string, Dictionary<string, FeatureOption>> table;

        public static FeatureOption Get(string feature)
        {
            if (table == null)
                table = BundleResources.LoadJson<Dictionary<string, Dictionary<string, FeatureOption>>>(DATA_PATH);
            if (table == null)
                return FeatureOption.None;

            var environment = GameSystem.Config != null ? GameSystem.Config.Get("FeatureMatrix") : null;
            var column = table.GetOrDefault(string.IsNullOrEmpty(environment) ? DEFAULT_ENVIRONMENT : environment);
            return column != null ? column.GetOrDefault(feature, FeatureOption.None) : FeatureOption.None;
        }

        /// <summary>
        /// Shows the feature's button as the table says: Enable shows it usable, Disable shows it
        /// unusable, Hide hides it; None leaves it as it is.
        /// </summary>
        public static void SetFeatureButtonState(string feature, GameObject button)
        {
            var option = Get(feature);
            if (option == FeatureOption.None)
                return;

            button.SetActive(option != FeatureOption.Hide);
            var selectable = button.GetComponent<Selectable>();
            if (selectable != null)
                selectable.interactable = option == FeatureOption.Enable;
        }
    }
}
