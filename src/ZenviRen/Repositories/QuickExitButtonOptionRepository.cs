/*
 * Loads an on/off flag per duel type once, and IsActive reads it.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using IxmeZa;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The kinds of duel whose presentation shows the quick exit button.
    /// </summary>
    public class QuickExitButtonOptionRepository
    {
        private readonly Dictionary<DuelType, bool> options;

        public QuickExitButtonOptionRepository()
        {
            options = BundleResources.LoadEncodedJson<Dictionary<DuelType, bool>>("Data/QuickExitButtonOption")
                      ?? new Dictionary<DuelType, bool>();
        }

        public bool IsActive(DuelType duelType)
        {
            bool isActive;
            // A duel type missing from the table counts as off, the same as one set to false.
            return options.TryGetValue(duelType, out isActive) && isActive;
        }
    }
}
