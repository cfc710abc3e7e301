/*
 * Field part of NodeForwarder, holding one NodeForwardComponent reference.
 */
namespace Melvezo
{
    public partial class NodeForwarder
    {
        NodeForwardComponent forwardCompo;
    }
}
