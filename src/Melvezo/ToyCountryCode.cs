namespace Melvezo
{
    /// <summary>
    /// The country the platform reports for the device; None when it is none of these.
    /// </summary>
    public enum ToyCountryCode
    {
        None,
        KR,
        JP,
    }
}
