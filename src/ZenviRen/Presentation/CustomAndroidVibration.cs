namespace ZenviRen.Presentation 
{
    /// <summary>
    /// 独自GameSystemのAndroidバイブレーション仕様
    /// </summary>
    public enum CustomAndroidVibration
    {
        /// <summary>
        /// なし
        /// </summary>
        Default,          
    }
}
