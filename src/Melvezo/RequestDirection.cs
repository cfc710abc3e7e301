/*
 * Flag values for request and reply. Both equals three, and no member is declared with the value
 * zero.
 */
using System;

namespace Melvezo
{
    [Flags]
    public enum RequestDirection
    {
        Request = 1,
        Reply = 2,
        Both = Request | Reply,
    }
}
