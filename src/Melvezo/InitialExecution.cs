/*
 * Boots the framework from a scene component and forwards the engine's callbacks to GameSystem.
 * Awake checks that a LastExecution sits on the same object and creates a bootstrap object by
 * reflection. It then runs the bootstrap's hooks in a fixed order and dispatches Awaked. Fixed
 * updates and updates open here, while LastExecution closes them later in the frame; start, pause
 * and focus become dispatched messages. On quit, Quitting is dispatched, EndHook runs, and
 * modules, entities and GameSystem are torn down. If either check in Awake fails, no later step
 * runs and no Awaked message is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Melvezo
{
[AddComponentMenu("SUF/InitialExecution")]
public partial class InitialExecution : MonoBehaviour
{
    //==========================================================
    //   Nested classes
    //==========================================================
    public class Awaked : MessageBase {}
    public class Started : MessageBase {}
    public class Paused : MessageBase { public bool Pause { get; set; } }
    public class Focused : MessageBase { public bool Focus { get; set; } }

    public class Quitting : MessageBase {}
    public class EditorQuitting : MessageBase {}

    /// <summary>
    /// Registers the framework's own base types and attributes with the catalog. It runs after the
    /// bootstrap has added its entries and before the catalog parses the script assembly, so these
    /// entries take part in that parse.
    /// </summary>
    public static void AddDefaultAssemblyEntry(AssemblyCatalog catalog)
    {
        catalog.Add<IBootstrap>();
        catalog.Add<IModule>();
        catalog.Add<EntityBase>();
        catalog.AddAttribute<DevVariableGroupAttribute>();
        catalog.AddAttribute<RegisterOnLoadAttribute>();
        catalog.Add<ITagSerializeRoutine>();
        catalog.Add<ITagProtocol>();
    }

    void Awake()
    {
        PrintDebugMode();

        // Set before the checks below, so it stays true even when Awake returns early.
        IsWorking = true;

        // Start point for the elapsed time in the boot log at the end of Awake.
        awakingTime = TimeEx.RealtimeSinceStartup;

        if (InitializeExecution() == false)
            return;
        
        if (InitializeBootstrap() == false)
            return;

        // The steps run in this fixed order, so each bootstrap hook sees the effects of the
        // earlier ones. For example, modules are initialized only after the catalog is parsed and
        // every FirstAwake callback has run.
        InitializeSystem();
        InitializeEnvironment();
        InitializeAssemblyCatalog();
        InitializeMessageSerializer();
        InitializeWatcher();
        InitializeFirstAwake();
        InitializeModule();

        // Sent only after every step has run, so handlers see a fully initialized system.
        GameSystem.Dispatch(new Awaked(), null);

        if (PrintBootTime)
            Debug.LogFormat("InitialExecution.Awake(): {0}, {1:F3}s Elapsed",
                            UnityPlatform.Backend,
                            TimeEx.RealtimeSinceStartup - awakingTime);
    }

    void Start()
    {
        GameSystem.Dispatch(new Started(), null);
    }

    void FixedUpdate()
    {
        // Opens the physics step; LastExecution, with its late execution order, calls
        // EndFixedUpdate in the same step.
        GameSystem.BeginFixedUpdate();
    }

    void Update()
    {
        GameSystem.Update();
    }

    void OnApplicationPause(bool pause)
    {
        GameSystem.Dispatch(new Paused { Pause = pause }, null);
    }

    void OnApplicationFocus(bool focus)
    {
        GameSystem.Dispatch(new Focused { Focus = focus }, null);
    }

    void OnApplicationQuit()
    {
        // Dispatched before EndHook and before modules are unregistered, so listeners that are
        // still registered receive it.
        GameSystem.Dispatch(new Quitting(), null);

        if (bootstrap != null)
            bootstrap.EndHook();

        GameSystem.UnregisterAllModules();

        EntitySystem.Cleanup(true);
        GameSystem.Cleanup();

        IsWorking = false;
    }

    void PrintDebugMode()
    {
        if (FrameworkOption.DebugMode)
            Debug.Log("SUF_DEBUG defined.");
    }

    bool InitializeExecution()
    {
        LastExecution lastExecution = GetComponent<LastExecution>();
        if (lastExecution == null)
        {
            Debug.LogError("InitialExecution.InitializeExecution(): There is No LastExecution");
            return false;
        }

        return true;
    }

    bool InitializeBootstrap()
    {
        // When BootstrapName is empty the type name comes from the product name with spaces
        // removed; for example, "My Game" gives "MyGameBootstrap".
        string bootstrapName = BootstrapName;
        if (bootstrapName.IsNullOrEmpty())
        {
            string productName = Application.productName.Replace(" ", string.Empty);
            bootstrapName = productName + "Bootstrap";
        }

        // The error text below tells a derived default name apart from a configured one that
        // cannot be found.
        Type bootstrapType = UnityAssembly.Script.GetType(bootstrapName);
        if (bootstrapType == null)
        {
            if (BootstrapName.IsNullOrEmpty())
                Debug.LogError("InitialExecution.InitializeBootstrap(): Can't find default bootstrap: " + bootstrapName);
            else
                Debug.LogError("InitialExecution.InitializeBootstrap(): No such Bootstrap class: " + bootstrapName);
            return false;
        }

        // Activator throws when the type has no public parameterless constructor; "as" yields null
        // when the type does not implement IBootstrap, and that case is reported as a creation
        // failure.
        bootstrap = Activator.CreateInstance(bootstrapType) as IBootstrap;
        if (bootstrap == null)
        {
            Debug.LogError("InitialExecution.InitializeBootstrap(): Failed to create: " + bootstrapType.Name);
            return false;
        }

        // BeginHook runs before every other bootstrap hook; EndHook is called in
        // OnApplicationQuit.
        bootstrap.BeginHook();
        return true;
    }

    void InitializeSystem()
    {
        bootstrap.InitializeSystem();

        // Hands this component to GameSystem as its coroutine processor.
        GameSystem.CoroutineProcessor = this;
    }

    void InitializeEnvironment()
    {
        bootstrap.InitializeEnvironment();
    }

    void InitializeAssemblyCatalog()
    {
        bootstrap.InitializeAssemblyCatalog(GameSystem.AssemblyCatalog);

        AddDefaultAssemblyEntry(GameSystem.AssemblyCatalog);
        GameSystem.AssemblyCatalog.Parse(UnityAssembly.Script);
    }

    void InitializeMessageSerializer()
    {
        bootstrap.InitializeSerializer(GameSystem.MessageSerializer);
    }

    void InitializeWatcher()
    {
        bootstrap.InitializeWatcher();
    }

    void InitializeFirstAwake()
    {
        // FindObjectsOfType returns only active objects, so inactive behaviours never get
        // FirstAwake; only those implementing IFirstAwake are kept.
        Object[] objs = FindObjectsOfType(typeof(MonoBehaviour));
        List<IFirstAwake> components = objs.SelectCastable<IFirstAwake>().ToList();
        // Ascending priority: a Repository at 3000 runs before a combining Repository at 3001.
        components.Sort((a, b) => a.FirstAwakePriority - b.FirstAwakePriority);
        for (int i = 0; i < components.Count; ++i)
            components[i].FirstAwake();
    }

    void InitializeModule()
    {
        bootstrap.InitializeModule();
    }
}
} // namespace Melvezo
