using System;

/// <summary>
/// Editor-only: names the static method that draws a serialized field in the inspector. Nothing
/// reads it at run time.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class InspectAttribute : Attribute
{
    public readonly string MethodName;

    public InspectAttribute(string methodName)
    {
        MethodName = methodName;
    }
}
