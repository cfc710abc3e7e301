/*
 * Logical joystick axes: X and Y for each of two sticks, two triggers, and None at zero.
 */
namespace Melvezo
{
    public enum JoystickAxis
    {
        None,
        LeftAxisX,
        LeftAxisY,
        RightAxisX,
        RightAxisY,
        LeftTrigger,
        RightTrigger,
    }
}
