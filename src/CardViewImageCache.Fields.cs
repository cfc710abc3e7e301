using System.Collections.Generic;
using UnityEngine;

using JsonIgnore = Newtonsoft.Json.JsonIgnoreAttribute;

public partial class CardViewImageCache
{
    /// <summary>
    /// The images drawn since the last Save, by card name; Save writes them.
    /// </summary>
    [JsonIgnore]
    Dictionary<string, Texture2D> dirtyTextures;

    public partial class Slot
    {
        /// <summary>
        /// The image in memory, held weakly; reloaded from its file once collected.
        /// </summary>
        [JsonIgnore]
        public IxmeZa.WeakReference<Texture2D> Texture;
    }
}
