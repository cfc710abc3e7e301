/*
 * Builds a Scenario for a stage from its JSON file: the text is loaded once as an existence check,
 * then WaveDataLoader reads the path and fills the scenario through a WaveFactory that shares the
 * same MissionInstructionData. Any exception is logged as a warning and null is returned, as it
 * also is for missing or empty text.
 */
using System;
using Melvezo;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Scenario;
using ZenviRen.StageFactory;
using IxmeZa;

namespace ZenviRen
{
    public class StageScenarioFactory
    {
        public static Scenario JsonParse(int stageID, int stageNumber, PlayerNo playerNo, bool doImportAsset = true)
        {
            try
            {
                // JSON Initialize
                var path = "Data/Scenario/Stage/Scenario_" + stageID;
                if (BundleResources.LoadEncodedText(path).IsNullOrEmpty()) return null;
             
                var myPlayerNo = playerNo;
                var enemyNo = playerNo.GetOppositePlayerNo();
                var scenario = new Scenario();
                var wave = new MissionInstructionData();
                var waveFac = new WaveFactory(scenario, myPlayerNo, enemyNo, stageNumber, wave);
                var waveDataLoader = new WaveDataLoader(waveFac, wave);
                
                waveDataLoader.CreateShotsWithPath(path);
                
                return scenario;
            }
            catch (Exception e)
            {
                Trace.Warning(e.ToString());
                Trace.Warning("Scenario Json is Null : " + stageID);
                return null;
            }
        }
    }
}
