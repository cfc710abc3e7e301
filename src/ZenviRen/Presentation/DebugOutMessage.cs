namespace ZenviRen.Presentation
{
    /// <summary>
    /// 디버그용 설정
    /// </summary>
    public class DebugOutMessage : PresentationMessageBase
    {
        /// <summary>
        /// DebugString is the text sent for debug output.
        /// </summary>
        public string DebugString;
    }
}
