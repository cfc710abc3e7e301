namespace EvtaRel
{
    public static class EnumImplExtMethod
    {
        /// <summary>
        /// The value of that raw value, as EnumImpl&lt;T&gt;.FromRawValue makes it.
        /// </summary>
        public static T FromRawValue<T>(this string rawValue) where T : EnumImpl<T>
        {
            return EnumImpl<T>.FromRawValue(rawValue);
        }
    }
}
