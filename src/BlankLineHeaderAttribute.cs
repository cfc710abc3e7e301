/*
 * Marker attribute with no members that can be placed on fields, repeated, and inherited.
 */
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
public class BlankLineHeaderAttribute : PropertyAttribute
{
}
