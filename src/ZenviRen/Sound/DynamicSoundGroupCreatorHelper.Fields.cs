namespace ZenviRen.Sound
{
    public partial class DynamicSoundGroupCreatorHelper
    {
        /// <summary>
        /// The weight ChangeVoices gives single-variation groups.
        /// </summary>
        public int voices = 1;
    }
}
