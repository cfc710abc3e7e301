/*
 * InboxMsg is the only message type; Count is 1.
 */
namespace ZenviRen.Protocol
{
    public enum S2C_MessageType
    {
        InboxMsg,

        Count,
    }    
}
