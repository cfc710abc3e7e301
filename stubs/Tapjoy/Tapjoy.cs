// Stand-in for the Tapjoy ad SDK (TapjoyUnity): a plain stand-in that lets the code run.
namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static void SetUserLevel(int userLevel)
        {
        }
    }
}

namespace TapjoyUnity.Internal
{
    public delegate TResult TapjoyFunc<out TResult>();
    public delegate TResult TapjoyFunc<in T, out TResult>(T arg);

    // Installs the SDK's Android bindings; there is no Android here.
    public static class ApiBindingAndroid
    {
        public static void Install()
        {
        }
    }
}
