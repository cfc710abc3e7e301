namespace ZenviRen.Sound
{
    /// <summary>
    /// The ambient sound sets a battlefield background can name (TextureData.SoundType); a
    /// background's data is serialized, and no set is named by the code.
    /// </summary>
    public static class SoundManager
    {
        public enum StageType
        {
        }
    }
}
