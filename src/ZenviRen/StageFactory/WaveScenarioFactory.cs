/*
 * Turns a JSON list of wave takes into scenario instructions. WaveTakeBaseConverter reads each
 * element's TakeName, resolves it to a nested type of WaveDataLoader and stamps the element with a
 * path derived from its position. WaveDataLoader runs a fixed sequence: a no-op Start take, every
 * take in the list (which fill wave number, deck entries and turn-keyed plans into
 * MissionInstructionData), then an End take. End calls WaveFactory.CreateWave, which builds a
 * CampaignMission from the factory's data and adds its instruction to the scenario.
 */
using ZenviRen;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using IxmeZa;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using EvtaRel.Duel.Scenario;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace ZenviRen.StageFactory
{
    #region wave data loader classes

    #region json

    [Serializable]
    public abstract class WaveTakeBase
    {
        [JsonProperty]
        public string TakeName = null;

        /// <summary>
        /// json 파일 경로.
        /// </summary>
        [JsonIgnore]
        public string Path { get; private set; }
        public void SetPath(string path)
        {
            this.Path = path;
        }

        public abstract void CreateShots(WaveFactory factory, MissionInstructionData mission);
    }

    /// <summary>
    /// Needed because the list element type is abstract; each element's concrete type is chosen
    /// from its TakeName.
    /// </summary>
    public class WaveTakeBaseConverter : CustomCreationConverter<WaveTakeBase>
    {
        string jsonPath = null;

        /// <summary>
        /// json 파일 경로를 넘겨줌.
        /// </summary>
        public WaveTakeBaseConverter( string jsonPath_ )
        {
            this.jsonPath = jsonPath_;
        }
        /// <summary>
        /// ReadJson is overridden and never calls Create, so this is not reached during
        /// deserialization.
        /// </summary>
        public override WaveTakeBase Create( Type objectType )
        {
            throw new NotSupportedException();
        }

        public override object ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer )
        {
            var jsonobj = JObject.Load( reader );

            // The TakeName property must be present and must name a nested type of WaveDataLoader;
            // otherwise GetType yields null and the conversion cannot go on.
            var typename = ( string )jsonobj.Property( "TakeName" );
            // For example, "WaveDeck" becomes "ZenviRen.StageFactory.WaveDataLoader+WaveDeck". The
            // '+' is how nested types are named for Type.GetType.
            typename = typeof( WaveDataLoader ).FullName + "+" + typename;

            var type = Type.GetType( typename );

            var currentPath = reader.Path;
            // Every run of digits is left-padded to at least three characters, so a path "[7]"
            // becomes "[007]" and "[12]" becomes "[012]", while "[1234]" stays as is.
            currentPath = Regex.Replace( currentPath, @"(\d+)", m => m.Value.PadLeft( 3, '0' ) );
            var obj = jsonobj.ToObject( type );
            ( ( WaveTakeBase )obj ).SetPath( this.jsonPath + "/" + currentPath + type.Name );
            return obj;
        }
    }
    #endregion

    #region wave readers

    public class WaveDataLoader
    {
        WaveFactory factory = null;
        MissionInstructionData data = null;

        public WaveDataLoader( WaveFactory factory_, MissionInstructionData data_ )
        {
            this.factory = factory_;
            this.data = data_;
        }

        /// <summary>
        /// Takes run in order Start, file contents, End, so CreateWave is called only after every
        /// take in the file has filled the mission data.
        /// </summary>
        public void CreateShotsWithPath( string encodedJsonPath )
        {
            new Start().CreateShots( this.factory, this.data );

            var json = BundleResources.LoadEncodedText( encodedJsonPath );
            // When the encoded text cannot be loaded, a fixed dummy mission file is parsed
            // instead.
            if (null == json)
                json = BundleResources.LoadText("Data/SpecialMission/Dummy_Mission");
            CreateShotsInTake( json );

            new End().CreateShots( this.factory, this.data );
        }

        /// <summary>
        /// Same sequence as CreateShotsWithPath, with JSON given directly instead of loaded from a
        /// bundle.
        /// </summary>
        public void CreateShotsWithJsonString( string jsonString )
        {
            new Start().CreateShots( this.factory, this.data );

            CreateShotsInTake( jsonString );

            // 웨이브 마지막 턴 후처리.
            new End().CreateShots( this.factory, this.data );
        }

        /// <summary>
        /// Take 목록에 따른 액션을 실행하는 함수.
        /// </summary>
        public void CreateShotsInTake( string jsonString )
        {
            // An empty base path is passed, so every take's path starts with a slash.
            var deserializeObj = JsonConvert.DeserializeObject<List<WaveTakeBase>>( jsonString, new WaveTakeBaseConverter( string.Empty ) );

            // Takes run in list order; later takes can overwrite earlier values, such as the wave
            // number set by WaveRule.
            foreach ( var waveTake in deserializeObj )
            {
                waveTake.CreateShots( this.factory, this.data );
            }
        }

        [Serializable]
        class Start : WaveTakeBase
        {
            public override void CreateShots( WaveFactory factory, MissionInstructionData mission )
            {
            }
        }

        [Serializable]
        class End : WaveTakeBase
        {
            /// <summary>
            /// Appended by the loader after all takes, so the wave is built once per load.
            /// </summary>
            public override void CreateShots( WaveFactory factory, MissionInstructionData mission )
            {
                factory.CreateWave();
            }
        }

        [Serializable]
        public class WaveRule : WaveTakeBase
        {
            [JsonProperty]
            public Wave.Number waveNumber;

            public override void CreateShots( WaveFactory factory, MissionInstructionData mission )
            {
                // Overwrites any wave number set earlier, so the last WaveRule in the list wins.
                mission.WaveNumber = this.waveNumber;
            }
        }

        [Serializable]
        class WaveDeck : WaveTakeBase
        {
            [JsonProperty]
            List<WaveDeckData> Deck = null;

            public override void CreateShots( WaveFactory factory, MissionInstructionData mission )
            {
                // A WaveDeck without a Deck array logs an error and adds nothing.
                if ( null == this.Deck )
                {
                    Trace.Error( "Invalid Json Data - WaveDeck" );
                    return;
                }

                foreach ( var data in this.Deck )
                {
                    // Deck entries are appended, so several WaveDeck takes add up rather than
                    // replace each other.
                    mission.WaveDeck.Add( data );
                }
            }
        }

        [Serializable]
        public class WavePlan : WaveTakeBase
        {
            [JsonProperty]
            public Wave.Number waveNumber;
            [JsonProperty]
            public int waveTurn;

            [JsonProperty]
            public ScenarioPlanData ScenarioPlanData;

            public override void CreateShots( WaveFactory factory, MissionInstructionData mission )
            {
                this.MakeScenarioPlan( factory, mission );
            }

            void MakeScenarioPlan( WaveFactory factory, MissionInstructionData mission )
            {
                // Null or empty plan data adds no entry.
                if ( null != ScenarioPlanData && false == ScenarioPlanData.IsEmpty() )
                {
                    var wavePlanList = new WavePlanList();

                    ScenarioPlanData.InitPlayerNo( factory.Player, factory.Player );

                    wavePlanList.AddPlan( this.ScenarioPlanData );
                    // Each plan is added as its own pair keyed by waveTurn, so two WavePlan takes
                    // with the same turn give two entries.
                    mission.WavePlanList.Add( new KeyValuePair<int, WavePlanList>( this.waveTurn, wavePlanList ) );
                }
            }
        }
    }

    #endregion

    #endregion

    public class WaveFactory
    {
        Scenario scenario = null;
        int stageNum = 0;
        MissionInstructionData data;

        WavePlanner wavePlanner = null;

        public WaveFactory( Scenario scene_,
            PlayerNo player_,
            PlayerNo enemy_,
            int stageNum_, MissionInstructionData data_ )
        {
            this.scenario = scene_;
            this.data = data_;

            this.Player = player_;
            this.Enemy = enemy_;

            this.stageNum = stageNum_;

            // The planner is tied to the same scenario that receives the wave instructions.
            this.wavePlanner = new WavePlanner( scene_ );
        }

        public PlayerNo Player { get; set; }
        public PlayerNo Enemy { get; set; }

        /// <summary>
        /// wave 를 생성하는 함수!
        /// </summary>
        public void CreateWave()
        {
            var wavein = new Instruction();
            var mission = new CampaignMission();

            // Order matters here: the base instruction and data are set before the stage condition
            // and the player/enemy plan.
            mission.SetBase( wavein, this.data );
            mission.SetCondition( this.stageNum );
            mission.SetStagePlan( this.Player, this.Enemy );

            // The mission's instruction is added to the scenario before the wave plan is set from
            // the same data.
            this.scenario.Add( mission.WaveInstruction );

            wavePlanner.SetWavePlan( data );
        }

    }


}
