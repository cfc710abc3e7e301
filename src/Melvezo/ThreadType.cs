/*
 * Four thread kinds: Main, ThreadPool, Cord and Unknown.
 */
namespace Melvezo
{
    public enum ThreadType
    {
        Main,
        ThreadPool,
        Cord,
        Unknown,
    }
}
