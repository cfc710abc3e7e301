using ZenviRen.DebugMenu;

partial class GyroscopeTestBootstrap
{
    /// <summary>
    /// The detail card shown on the gyroscope, and the search box that picks its card.
    /// </summary>
    CardViewDetailLayout cardSprite;
    SearchBox searchBox;
}
