using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// Enable is 0, so an unset FeatureOption field reads as Enable rather than None.
    /// </summary>
    [SerializeField]
    public enum FeatureOption
    {
        /// <summary>
        /// Enable the feature.
        /// </summary>
        Enable,
        /// <summary>
        /// Disable the feature.
        /// </summary>
        Disable,
        /// <summary>
        /// Hide the feature.
        /// </summary>
        Hide,
        /// <summary>
        /// Use the feature's former version.
        /// </summary>
        Legacy,
        /// <summary>
        /// No setup option.
        /// </summary>
        None
    }
}
