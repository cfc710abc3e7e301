using Melvezo;
using UnityEngine;

namespace ZenviRen.UI
{
    public partial class ComicsWebImageHelper
    {
        /// <summary>
        /// The comics image server's folder of the current language; null until first needed.
        /// </summary>
        static string serverUrl;

        /// <summary>
        /// The image's path under the server folder (and the cache folder).
        /// </summary>
        [SerializeField] string imageUrl;

        Chore loadingChore;
    }
}
