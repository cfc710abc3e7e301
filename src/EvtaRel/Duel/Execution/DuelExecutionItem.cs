namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// An execution in the form sent between client and server: the execution's class name and
    /// its JSON. ExecutionFactory.Create turns it back into the execution.
    /// </summary>
    public class DuelExecutionItem
    {
        public string name;
        public string data;

        public DuelExecutionItem(string name, string data)
        {
            this.name = name;
            this.data = data;
        }
    }
}
