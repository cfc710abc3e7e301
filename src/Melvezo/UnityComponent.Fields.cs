/*
 * Per-instance state: an unserialized init flag, a node dispatcher and forwarder.
 */
using System;

namespace Melvezo
{
    public partial class UnityComponent
    {
        [NonSerialized]
        bool isInitialized;
        Dispatcher nodeDispatcher;
        NodeForwarder nodeForwarder = new NodeForwarder();
    }
}
