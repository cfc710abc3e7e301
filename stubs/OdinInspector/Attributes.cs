// Stand-in for Odin Inspector's editor attributes (Sirenix.OdinInspector): they only draw the inspector, so here they are empty.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Only two sizes here, while Odin's ButtonSizes also has Small and Gigantic.
    /// </summary>
    public enum ButtonSizes
    {
        Medium,
        Large
    }

    /// <summary>
    /// Only Left here, while Odin's TitleAlignments also has Centered, Right and Split.
    /// </summary>
    public enum TitleAlignments
    {
        Left
    }

    public sealed class ShowInInspectorAttribute : Attribute { }
    public sealed class HideLabelAttribute : Attribute { }
    public sealed class DisplayAsStringAttribute : Attribute { }
    public sealed class ReadOnlyAttribute : Attribute { }
    public sealed class DisableInEditorModeAttribute : Attribute { }
    public sealed class DisableInPlayModeAttribute : Attribute { }
    public sealed class EnumToggleButtonsAttribute : Attribute { }

    public sealed class LabelTextAttribute : Attribute
    {
        /// <summary>
        /// The label text is thrown away in this stub, and so are the arguments of every attribute
        /// constructor below. Odin's attributes keep them in public members for the inspector to
        /// read.
        /// </summary>
        public LabelTextAttribute(string text) { }
    }

    public sealed class LabelWidthAttribute : Attribute
    {
        public LabelWidthAttribute(float width) { }
    }

    public sealed class IndentAttribute : Attribute
    {
        public IndentAttribute(int indentLevel = 1) { }
    }

    public sealed class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(float order) { }
    }

    public sealed class ButtonAttribute : Attribute
    {
        public ButtonAttribute() { }
        public ButtonAttribute(string name) { }
        public ButtonAttribute(ButtonSizes size) { }
        public ButtonAttribute(string name, ButtonSizes buttonSize) { }
    }

    public sealed class ButtonGroupAttribute : Attribute
    {
        public ButtonGroupAttribute(string group) { }
    }

    public sealed class InlineButtonAttribute : Attribute
    {
        public InlineButtonAttribute(string action, string label = null) { }
    }

    public sealed class HorizontalGroupAttribute : Attribute
    {
        public HorizontalGroupAttribute(string group, float width = 0f, int marginLeft = 0, int marginRight = 0, float order = 0f) { }
        public HorizontalGroupAttribute(float width = 0f, int marginLeft = 0, int marginRight = 0, float order = 0f) { }
    }

    public sealed class VerticalGroupAttribute : Attribute
    {
        public VerticalGroupAttribute(string groupId) { }
    }

    public sealed class FoldoutGroupAttribute : Attribute
    {
        public FoldoutGroupAttribute(string groupName) { }
    }

    public sealed class BoxGroupAttribute : Attribute
    {
        public BoxGroupAttribute(string group, bool showLabel = true) { }
    }

    public sealed class TitleGroupAttribute : Attribute
    {
        public TitleGroupAttribute(string title) { }
    }

    public sealed class TitleAttribute : Attribute
    {
        public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left, bool horizontalLine = true, bool bold = true) { }
    }

    public sealed class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition, bool animate = true) { }
    }

    public sealed class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition, bool animate = true) { }
    }

    public sealed class EnableIfAttribute : Attribute
    {
        public EnableIfAttribute(string condition) { }
    }

    public sealed class ValueDropdownAttribute : Attribute
    {
        public ValueDropdownAttribute(string valuesGetter) { }
    }

    public sealed class OnValueChangedAttribute : Attribute
    {
        public OnValueChangedAttribute(string action, bool includeChildren = false) { }
    }

    public sealed class CustomValueDrawerAttribute : Attribute
    {
        public CustomValueDrawerAttribute(string action) { }
    }

    public sealed class GUIColorAttribute : Attribute
    {
        public GUIColorAttribute(float r, float g, float b, float a = 1f) { }
    }

    public sealed class MinMaxSliderAttribute : Attribute
    {
        public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false) { }
    }

    public sealed class ListDrawerSettingsAttribute : Attribute
    {
        public bool DraggableItems { get; set; }
        public bool HideAddButton { get; set; }
        public string OnBeginListElementGUI { get; set; }
        public string OnEndListElementGUI { get; set; }
        public string OnTitleBarGUI { get; set; }
    }
}
