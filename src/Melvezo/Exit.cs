namespace Melvezo
{
    /// <summary>
    /// What a handler chore yields to end: the reply goes out first.
    /// </summary>
    public static class Exit
    {
        public static ChoreInstruction ReplyResult(SuccessRequestBase req, bool success)
        {
            req.ReplyResult(success);
            return ChoreInstruction.Exit;
        }
    }
}
