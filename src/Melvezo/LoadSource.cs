/*
 * Four load source values: None, Web, LatestCache and OfflineCache.
 */
namespace Melvezo
{
    public enum LoadSource
    {
        None,
        Web,
        LatestCache,
        OfflineCache,
    }
}
