// Stand-in for the Tapjoy ad SDK (TapjoyUnity): a plain stand-in that lets the code run.
namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static void SetUserLevel(int userLevel)
        {
        }
    }

    // An ad placement; no ad content is ever there.
    public class TJPlacement
    {
        public static TJPlacement CreatePlacement(string placementName)
        {
            return new TJPlacement();
        }

        public void RequestContent()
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
