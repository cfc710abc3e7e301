using System.Collections.Generic;
using UnityEngine;
using UnityObject = UnityEngine.Object;

namespace Melvezo
{
    public partial class Repository
    {
        const string CLASS_NAME = "Repository";

        /// <summary>
        /// The main repository, set in FirstAwake.
        /// </summary>
        public static Repository Singleton { get; private set; }

        /// <summary>
        /// A combine repository hands its Resources to the main one and goes away.
        /// </summary>
        public bool Combine;
        /// <summary>
        /// Set to rebuild the name map on the next Update.
        /// </summary>
        public bool ArrangeNow;
        public List<UnityObject> Resources = new List<UnityObject>();

        Dictionary<string, UnityObject> NameMap = new Dictionary<string, UnityObject>();
    }
}
