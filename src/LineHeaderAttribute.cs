/*
 * Declares a field or property attribute that can be applied more than once and carries a header
 * label, an upper flag and text and line colour strings for the editor to draw.
 */
using System;
using UnityEngine;

/// <summary>
/// 에디터에서 명확하게 구분하기 위해서 필드들 앞에 표시하기 위한 속성
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
public class LineHeaderAttribute : PropertyAttribute
{
    public readonly string Header;
    public readonly bool Upper;
    public readonly string TextColor;
    public readonly string LineColor;

    /// <summary>
    /// The colour defaults are hex strings that include an alpha component; only the header text is
    /// required.
    /// </summary>
    public LineHeaderAttribute (
        string header, 
        bool upper = false,
        string textColor = "#B4B4B499",
        string lineColor = "#ffffff20")
    {
        Header = header;
        Upper = upper;
        TextColor = textColor;
        LineColor = lineColor;
    }
}
