using System;
using System.Collections.Generic;
using System.Reflection;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The base of the shot factory: each [Shot] method of the factory takes one type of duel
    /// execution and the duel, and returns the shot that presents it, or null when there is
    /// nothing to show. The registered factory answers QueryShot for the execution's own type.
    /// </summary>
    public partial class PresentationShotFactoryBase : Melvezo.Module
    {
        /// <summary>
        /// Asks for the shot of one execution. Query() is true when a shot was made.
        /// </summary>
        public class QueryShot : PresentationQueryBase
        {
            public readonly IExecution Execution;
            public readonly Duel Duel;

            [QueryReply]
            public PresentationShotBase Shot;

            public QueryShot(IExecution execution, Duel duel)
            {
                this.Execution = execution;
                this.Duel = duel;
            }
        }

        private readonly Dictionary<Type, MethodInfo> shotMethods = new Dictionary<Type, MethodInfo>();

        protected PresentationShotFactoryBase()
        {
            // GetType() gives the derived factory, whose private [Shot] methods are found too.
            MethodInfo[] methodInfos = this.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (MethodInfo methodInfo in methodInfos)
            {
                if (methodInfo.GetAttribute<ShotAttribute>(true) == null)
                {
                    continue;
                }

                var parameterInfos = methodInfo.GetParameters();
                if (parameterInfos.Length != 2 || !typeof(IExecution).IsAssignableFrom(parameterInfos[0].ParameterType) || parameterInfos[1].ParameterType != typeof(Duel))
                {
                    Debug.LogError($"{methodInfo.Name}: a [Shot] method takes an execution and the Duel.");
                    continue;
                }

                this.shotMethods[parameterInfos[0].ParameterType] = methodInfo;
            }
        }

        [Handler]
        private bool OnHandle(QueryShot query)
        {
            MethodInfo methodInfo;
            if (!this.shotMethods.TryGetValue(query.Execution.GetType(), out methodInfo))
            {
                return false;
            }

            query.Shot = (PresentationShotBase)methodInfo.Invoke(this, new object[] { query.Execution, query.Duel });
            return query.Shot != null;
        }
    }
}
