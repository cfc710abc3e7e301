namespace ZenviRen.Data
{
    /// <summary>
    /// A value the server is set up with, as text (e.g. "GuildCreationCost").
    /// </summary>
    public class ServerConstatntData
    {
        public string Value;
    }
}
