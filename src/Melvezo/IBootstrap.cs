/*
 * Contract for startup: begin and end hooks, plus separate initialize steps for the system,
 * environment, assembly catalog, serializer, watcher and modules.
 */
namespace Melvezo
{
    public interface IBootstrap
    {
        void BeginHook();
        void EndHook();

        void InitializeSystem();
        void InitializeEnvironment();
        void InitializeAssemblyCatalog(AssemblyCatalog catalog);
        void InitializeSerializer(MessageSerializer serializer);
        void InitializeWatcher();
        void InitializeModule();
    }
}
