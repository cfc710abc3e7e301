using System.Collections.Generic;

namespace Melvezo
{
    /// <summary>
    /// A dictionary keyed by an enum.
    /// </summary>
    public class EnumDictionary<TEnum, TValue> : Dictionary<TEnum, TValue>
    {
    }
}
