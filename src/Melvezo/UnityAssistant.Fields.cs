/*
 * One static list of UnityAssistantBase components, shared by all instances.
 */
using System.Collections.Generic;

namespace Melvezo
{
    public partial class UnityAssistant
    {
        static List<UnityAssistantBase> compoBuffer;
    }
}
