namespace ZenviRen
{
    /// <summary>
    /// A goal the player is told about: the comment shown, and the state its move button leads
    /// to.
    /// </summary>
    public class ClearGoalData
    {
        public string Comment;
        public MVStateModule.State Move;
    }
}
