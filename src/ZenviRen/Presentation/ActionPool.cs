using System;
using System.Collections.Generic;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// A timeline's named actions, each taking its clip's length in seconds. Reading an action
    /// through the indexer counts it as called, so the ones the timeline never reached can still
    /// be run when it ends.
    /// </summary>
    public class ActionPool
    {
        private readonly Dictionary<string, Action<float>> actions = new Dictionary<string, Action<float>>();
        private readonly HashSet<string> calledActions = new HashSet<string>();

        public Action<float> this[string name]
        {
            get
            {
                calledActions.Add(name);
                return actions[name];
            }
            set
            {
                actions[name] = value;
            }
        }

        public void Add(string name, Action<float> action)
        {
            actions.Add(name, action);
        }

        public bool ContainsKey(string name)
        {
            return actions.ContainsKey(name);
        }

        /// <summary>
        /// The actions not read since the last ClearCalledActionList, in the order they were added.
        /// </summary>
        public List<Action<float>> GetNotCalledActions()
        {
            var notCalled = new List<Action<float>>();
            foreach (var pair in actions)
            {
                if (!calledActions.Contains(pair.Key))
                {
                    notCalled.Add(pair.Value);
                }
            }

            return notCalled;
        }

        public void ClearCalledActionList()
        {
            calledActions.Clear();
        }
    }
}
