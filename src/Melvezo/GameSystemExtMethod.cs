namespace Melvezo
{
    public static class GameSystemExtMethod
    {
        /// <summary>
        /// GameSystem.RegisterObject for the object itself.
        /// </summary>
        public static void RegisterObject(this object obj, object filter = null)
        {
            // The extension is on object, so any value can be registered this way.
            GameSystem.RegisterObject(obj, filter);
        }

        /// <summary>
        /// Unregisters with the given filter, which is null by default.
        /// </summary>
        public static void UnregisterObject(this object obj, object filter = null)
        {
            GameSystem.UnregisterObject(obj, filter);
        }
    }
}
