// Stand-in for Nice Vibrations' haptic feedback kinds (MoreMountains.NiceVibrations), a device vibration library.
namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        Selection,
        Success,
        Warning,
        Failure,
        LightImpact,
        MediumImpact,
        HeavyImpact
    }
}
