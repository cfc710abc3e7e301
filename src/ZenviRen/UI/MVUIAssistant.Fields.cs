/*
 * Holds a UI assistant's state: one static message per pointer event kind (click, enter, exit,
 * down, up), the name and mode settings, and references to its object, receiver, dispatcher and
 * button. The pressed flag is protected, so subclasses can read it.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;

namespace ZenviRen.UI
{
    public partial class MVUIAssistant
    {
        static readonly MVUIMessage.AssistClick clickedMsg;
        static readonly MVUIMessage.AssistEnter enterMsg;
        static readonly MVUIMessage.AssistExit exitMsg;
        static readonly MVUIMessage.AssistDown downMsg;
        static readonly MVUIMessage.AssistUp upMsg;

        /// <summary>
        /// The name the messages are filtered by; empty takes the object's name.
        /// </summary>
        [SerializeField] string eventName = string.Empty;
        [SerializeField] bool UseHierarchyPrefix = true;
        [SerializeField] bool UseLegacyMode;

        GameObject gameObj;
        Component localReceiver;
        string messageFilter;
        Dispatcher dispatcher;
        Button button;
        protected bool pressed;
    }
}
