/*
 * Bit flags for message direction; Both combines ToClient and ToServer into the value three.
 */
using System;

namespace Melvezo
{
    [Flags]
    public enum MessageDirection
    {
        None = 0,
        ToClient = 1,
        ToServer = 2,
        Both = ToClient | ToServer,
    }
}
