namespace ZenviRen.Protocol
{
    /// <summary>
    /// インボックスメッセージ受信時のコールバック.
    /// </summary>
    public delegate void InboxMessageCallback(InboxMsg msg);
}
