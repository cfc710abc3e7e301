// Stand-in for Unity's UnityEngine.Networking namespace, which the code imports; nothing of it is called
// (the game's HTTP goes through its own module).
namespace UnityEngine.Networking
{
    internal static class NamespaceHolder {}
}
