namespace TapjoyUnity.Internal
{
    public sealed partial class TapjoyUnityInit
    {
        /// <summary>
        /// Set by the first Awake of the run.
        /// </summary>
        private static bool initialized;
    }
}
