/*
 * Logical joystick buttons: four face buttons, four d-pad directions, Pause and four shoulder
 * buttons, with None at zero.
 */
namespace Melvezo
{
    public enum JoystickButton
    {
        None,

        A,
        B,
        X,
        Y,
        DpadLeft,
        DpadRight,
        DpadUp,
        DpadDown,
        Pause,
        L1,
        R1,
        L2,
        R2,
    }
}
