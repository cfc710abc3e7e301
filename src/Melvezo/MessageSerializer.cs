namespace Melvezo
{
    /// <summary>
    /// Turns messages into packets for channels, by the protocol the bootstrap sets (see
    /// AssemblyCatalog.CreateDefaultProtocol).
    /// </summary>
    public class MessageSerializer
    {
        public ITagProtocol Protocol;
    }

    /// <summary>
    /// A wire protocol for tagged messages.
    /// </summary>
    public interface ITagProtocol
    {
    }

    /// <summary>
    /// Writes and reads one tagged type.
    /// </summary>
    public interface ITagSerializeRoutine
    {
    }

    /// <summary>
    /// What a channel sends and receives.
    /// </summary>
    public class Packet
    {
    }

    /// <summary>
    /// Identity of a dispatch agent.
    /// </summary>
    public struct IdKey
    {
    }
}
