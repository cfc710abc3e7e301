/*
 * Holds a wave's plans in insertion order; the constructor creates the list, so AddPlan works on a
 * fresh instance.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Scenario;

namespace ZenviRen.StageFactory
{
    public class WavePlanList
    {
        public WavePlanList()
        {
            PlanData = new List<WavePlanData>();
        }
        
        public List<WavePlanData> PlanData { get; set; }

        public void AddPlan(WavePlanData plan)
        {
            PlanData.Add(plan);
        }
    }
}
