/*
 * Two choices for activation: act when a value is true, or act when it is false.
 */
namespace IxmeZa
{
    public enum ToggleActive
    {
        WhenTrue,
        WhenFalse,
    }
}
