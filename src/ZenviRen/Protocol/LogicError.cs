namespace ZenviRen.Protocol
{
    /// <summary>
    /// A call that the server refused: msg is the error's name (e.g. "NOT_IN_SEASON").
    /// </summary>
    public class LogicError
    {
        public string msg;

        public LogicError(string msg)
        {
            this.msg = msg;
        }
    }
}
