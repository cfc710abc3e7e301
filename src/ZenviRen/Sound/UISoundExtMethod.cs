/*
 * Lets a UISound play itself through SoundModule.PlayUISound, speaker included.
 */
namespace ZenviRen.Sound
{
    public static class UISoundExtMethod
    {
        public static void PlayUISound(this UISound sound, object speaker = null)
        {
            SoundModule.PlayUISound(sound, speaker);
        }
    }
}
