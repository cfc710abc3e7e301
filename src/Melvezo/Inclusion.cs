namespace Melvezo
{
    /// <summary>
    /// Whether a feature of the feature matrix is in the game: Available is FeatureOption.Enable.
    /// </summary>
    public enum Inclusion
    {
        Available = FeatureOption.Enable,
    }
}
