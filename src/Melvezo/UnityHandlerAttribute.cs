/*
 * Marker attribute for methods with no data; JetBrains annotation marks them as implicitly used.
 */
using System;      

using UnityEngine; 

namespace Melvezo
{
    [AttributeUsage(AttributeTargets.Method)]
    [JetBrains.Annotations.MeansImplicitUse(JetBrains.Annotations.ImplicitUseKindFlags.Access)]
    public class UnityHandlerAttribute : Attribute
    {

    }
}
