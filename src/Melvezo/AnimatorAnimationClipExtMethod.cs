namespace Melvezo
{
    /// <summary>
    /// AnimatorAnimation.IClipInfoExtMethod 에 대한 확장 기능 제공 클래스.
    /// </summary>
    public static
    class AnimatorAnimationClipExtMethod
    {
        /// <summary>
        /// 정규화된 재생 시간을 돌려준다.
        /// </summary>
        public static
            float
        GetCurrentNormTime(this AnimatorAnimation.IClipInfo info)
        {
            // For example, 1.5 seconds into a 3-second clip returns 0.5. A zero Length gives NaN
            // or infinity rather than throwing.
            return info.CurrentTime / info.Length;
        }

        /// <summary>
        /// 정규화된 재생 시간을 설정한다.
        /// </summary>
        public static
            void
        SetCurrentNormTime(this AnimatorAnimation.IClipInfo info, float t)
        {
            // t is clamped to 0..1, so 1.2 on a 3-second clip sets 3 seconds, not 3.6.
            t = UnityEngine.Mathf.Clamp01(t);
            info.CurrentTime = t * info.Length;
        }

        /// <summary>
        /// 정지 여부를 확인하여 돌려준다.
        /// </summary>
        public static
            bool
        IsStopped(this AnimatorAnimation.IClipInfo info)
        {
            return info.State == AnimatorAnimation.PlayState.Stopped;
        }

        /// <summary>
        /// 재생 여부를 확인하여 돌려준다.
        /// </summary>
        public static
            bool
        IsPlaying(this AnimatorAnimation.IClipInfo info)
        {
            return info.State == AnimatorAnimation.PlayState.Playing;
        }

        /// <summary>
        /// 일시정지 여부를 확인하여 돌려준다.
        /// </summary>
        public static
            bool
        IsPaused(this AnimatorAnimation.IClipInfo info)
        {
            return info.State == AnimatorAnimation.PlayState.Paused;
        }

        public static
            bool
        IsDelaying(this AnimatorAnimation.IClipInfo info)
        {
            return info.State == AnimatorAnimation.PlayState.Delaying;
        }
    }

}
