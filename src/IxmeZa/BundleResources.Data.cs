using Newtonsoft.Json;
using UnityEngine;

namespace IxmeZa
{
    /// <summary>
    /// Text and JSON tables of the app bundle. A path is the asset's path under the bundle root
    /// without its extension, for example "Data/CardData". A missing asset gives null.
    /// </summary>
    public static partial class BundleResources
    {
        public static string LoadText(string assetPath)
        {
            var textAsset = Resources.Load<TextAsset>(assetPath);
            return textAsset != null ? textAsset.text : null;
        }

        /// <summary>
        /// The tables shipped with the program are plain text, so they are read as they are.
        /// </summary>
        public static string LoadEncodedText(string assetPath)
        {
            return LoadText(assetPath);
        }

        public static T LoadJson<T>(string assetPath, params JsonConverter[] converters)
        {
            var json = LoadText(assetPath);
            return json == null ? default(T) : JsonConvert.DeserializeObject<T>(json, converters);
        }

        public static T LoadEncodedJson<T>(string assetPath)
        {
            var json = LoadEncodedText(assetPath);
            return json == null ? default(T) : JsonConvert.DeserializeObject<T>(json);
        }
    }
}
