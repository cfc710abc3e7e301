/*
 * Raw joystick axis indexes. None is zero, then AxisX through Axis15th follow, so AxisX is 1,
 * Axis3rd is 3 and Axis15th is 15.
 */
namespace Melvezo
{
    /// <summary>
    /// https://docs.unity3d.com/kr/540/Manual/Joystick.html
    /// </summary>
    public enum JoystickAxisRaw
    {
        None,

        AxisX,
        AxisY,
        Axis3rd,
        Axis4th,
        Axis5th,
        Axis6th,
        Axis7th,
        Axis8th,
        Axis9th,
        Axis10th,
        Axis11th,
        Axis12th,
        Axis13th,
        Axis14th,
        Axis15th,
    }
}
