using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Turns the engine's executions into the duel's presentation: each execution becomes the shot
    /// that the shot factory makes for it, in order, and the shots go to the scheduler. A trigger
    /// execution is shown by the trigger shot factory, its own shot then its inner executions'.
    /// The duel is the registered DuelModule's.
    /// </summary>
    public partial class PresentationInterpreter : Module, IPresentationInterpreter
    {
        public void AddPresentation(List<IExecution> executions)
        {
            foreach (var shot in this.Interpret(executions))
            {
                Scheduler.Add(shot);
            }
        }

        /// <summary>
        /// The shots of the executions, in order; shots of one PlayParallel group that come in a
        /// row make one shot.
        /// </summary>
        public List<PresentationShotBase> Interpret(List<IExecution> executions)
        {
            var duel = GameSystem.FindModule<DuelModule>().Duel;
            var shots = new List<PresentationShotBase>();
            this.CreateShots(executions, duel, shots);
            return GroupParallelShots(shots);
        }

        private void CreateShots(List<IExecution> executions, Duel duel, List<PresentationShotBase> shots)
        {
            foreach (var execution in executions)
            {
                var triggerExecution = execution as TriggerExecution;
                if (triggerExecution != null)
                {
                    bool handled = false;
                    this.CreateTriggerShots(triggerExecution, duel, shots, ref handled);
                    // With no trigger shot factory, the inner executions are still shown.
                    if (!handled)
                    {
                        this.CreateShots(triggerExecution.Executions, duel, shots);
                    }

                    continue;
                }

                var query = new PresentationShotFactoryBase.QueryShot(execution, duel);
                if (query.Query())
                {
                    shots.Add(query.Shot);
                }
            }
        }

        /// <summary>
        /// Adds the trigger's shots from the trigger shot factory and sets handled, when that
        /// factory is in the build and registered (PresentationInterpreter.Trigger.cs).
        /// </summary>
        partial void CreateTriggerShots(TriggerExecution triggerExecution, Duel duel, List<PresentationShotBase> shots, ref bool handled);

        private static List<PresentationShotBase> GroupParallelShots(List<PresentationShotBase> shots)
        {
            var result = new List<PresentationShotBase>();
            ParallelShot group = null;
            foreach (var shot in shots)
            {
                if (shot.ShotGroupType != ShotGroupType.PlayParallel)
                {
                    group = null;
                    result.Add(shot);
                    continue;
                }

                if (group == null || group.ShotGroupName != shot.ShotGroupName)
                {
                    group = new ParallelShot { ShotGroupName = shot.ShotGroupName, ShotGroupType = ShotGroupType.PlayParallel };
                    result.Add(group);
                }

                group.Shots.Add(shot);
            }

            return result;
        }

        /// <summary>
        /// Shots played together: all start at once and the group lasts as long as the longest.
        /// </summary>
        private class ParallelShot : PresentationShotBase
        {
            public readonly List<PresentationShotBase> Shots = new List<PresentationShotBase>();

            public override float Build()
            {
                foreach (var shot in this.Shots)
                {
                    float shotDuration = shot.Build();
                    foreach (var pair in shot.GetMessages())
                    {
                        this.messages.Add(pair.Key + shot.AdditionalDelay, pair.Value);
                    }

                    if (shotDuration + shot.AdditionalDelay > this.duration)
                    {
                        this.duration = shotDuration + shot.AdditionalDelay;
                    }
                }

                this.Shots.Clear();
                return this.duration;
            }
        }
    }
}
