/*
 * Low is 0, so a zero default means Low, not Default.
 */
namespace ZenviRen
{
    /// <summary>
    /// ダウンロードタスクの優先度
    /// </summary>
    public enum DownloadTaskPriority
    {
        Low,
        Default,
        High,
    }
}
