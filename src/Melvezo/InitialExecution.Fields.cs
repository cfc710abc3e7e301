using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// First script of every frame, with LastExecution on the same object as the last one: the two
    /// bracket the game's scripts and drive GameSystem's frame calls.
    /// </summary>
    [RequireComponent(typeof(LastExecution))]
    [DefaultExecutionOrder(-32000)]
    public partial class InitialExecution
    {
        /// <summary>
        /// True from Awake until the application quits.
        /// </summary>
        public static bool IsWorking { get; private set; }

        /// <summary>
        /// Name of the IBootstrap class in the script assembly; empty means the product name
        /// followed by "Bootstrap".
        /// </summary>
        public string BootstrapName;
        /// <summary>
        /// Logs how long Awake took.
        /// </summary>
        public bool PrintBootTime;

        IBootstrap bootstrap;
        float awakingTime;
    }
}
