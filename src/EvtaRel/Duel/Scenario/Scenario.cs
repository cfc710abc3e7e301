using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Scenario.Condition;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario
{
    /// <summary>
    /// A stage's script: instructions run before the duel starts, and instructions checked after
    /// every action. An instruction fires while it has Remains left and its conditions hold.
    /// </summary>
    public class Scenario
    {
        public Scenario()
        {
            Instructions = new List<Instruction>();
            beforeStartDuelInsctruction = new List<Instruction>();
        }

        public List<Instruction> Instructions { get; private set; }

        public List<Instruction> beforeStartDuelInsctruction { get; private set; }

        public void Add(Instruction instruction)
        {
            Instructions.Add(instruction);
        }

        public void AddBeforeStartDuel(Instruction instruction)
        {
            beforeStartDuelInsctruction.Add(instruction);
        }

        /// <summary>
        /// Re-arms every repeating instruction that has fired and whose conditions no longer hold,
        /// so that it fires again the next time they do.
        /// </summary>
        public void RepeatScenario(Duel duel)
        {
            foreach (var instruction in Instructions)
            {
                if (instruction.IsRepeat && instruction.Remains <= 0 && !instruction.CheckConditions(duel))
                {
                    instruction.Remains = 1;
                }
            }
        }
    }

    /// <summary>
    /// Actions a scenario runs once its conditions hold. Process may add actions worked out from
    /// the duel at that moment; Actions are run after them.
    /// </summary>
    public class Instruction
    {
        public Instruction()
        {
            Remains = 1;
            Conditions = new List<ICondition>();
            Actions = new List<IDuelAction>();
        }

        /// <summary>
        /// How many more times the instruction may fire.
        /// </summary>
        [JsonProperty]
        public int Remains { get; set; }

        /// <summary>
        /// Fires again each time its conditions hold anew.
        /// </summary>
        [JsonProperty]
        public bool IsRepeat { get; set; }

        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public List<ICondition> Conditions { get; private set; }

        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public List<IDuelAction> Actions { get; private set; }

        public bool CheckConditions(Duel duel)
        {
            return Conditions.All(condition => condition.Check(duel));
        }

        public virtual bool Validate(Duel duel)
        {
            return !duel.IsDuelEnd;
        }

        public virtual List<IDuelAction> Process(Duel duel)
        {
            return new List<IDuelAction>();
        }
    }

    /// <summary>
    /// Builds one instruction: the actions added, run in the given phase (any phase when none is
    /// set). Disposing the builder adds the instruction to the scenario.
    /// </summary>
    public class InstructionBuilder : IDisposable
    {
        private readonly Scenario scenario;
        private readonly Instruction instruction = new Instruction();

        public InstructionBuilder(Scenario scenario)
        {
            this.scenario = scenario;
        }

        public Phase? Phase { get; set; }

        public void AddAction(IDuelAction action)
        {
            instruction.Actions.Add(action);
        }

        public void AddCondition(ICondition condition)
        {
            instruction.Conditions.Add(condition);
        }

        public void Dispose()
        {
            if (Phase.HasValue)
            {
                instruction.Conditions.Add(new IsPhase(Phase.Value));
            }
            scenario.Add(instruction);
        }
    }
}
