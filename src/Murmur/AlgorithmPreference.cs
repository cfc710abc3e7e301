/*
 * Algorithm preference: Auto, or the X64 or X86 choice.
 */
namespace Murmur
{
    public enum AlgorithmPreference
    {
        Auto,
        X64,
        X86,
    }
}
