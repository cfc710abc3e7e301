/*
 * Base class for JSON wave plans: it holds the target player, phase and interval, resolves the
 * player number through InitPlayerNo, and lets subclasses add to a Scenario by overriding SetPlan,
 * which does nothing here.
 */
using EvtaRel;
using EvtaRel.Duel.Scenario;
using static EvtaRel.Duel.Wave;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZenviRen.StageFactory
{
    public class WavePlanData
    {
        protected enum PlayerSide
        {
            MyPlayer,
            OpponentPlayer,
            Neutral,
            Unoccupied,
        }

        [JsonProperty]
        public PlayerNo? playerNo { get; set; }
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        protected PlayerSide? playerSide;
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public EvtaRel.Phase? Phase;
        [JsonProperty] protected int Interval;

        /// <summary>
        /// playerSide, when set, wins over any playerNo from JSON; for example OpponentPlayer gives
        /// the opposite of MyPlayerNo. With neither set, defaultPlayerNo is used, and an explicit
        /// playerNo without a side is kept.
        /// </summary>
        public void InitPlayerNo(PlayerNo MyPlayerNo, PlayerNo defaultPlayerNo)
        {
            if (playerSide != null)
            {
                switch (playerSide)
                {
                    case PlayerSide.MyPlayer: playerNo = MyPlayerNo; break;
                    case PlayerSide.OpponentPlayer:
                        playerNo = MyPlayerNo.GetOppositePlayerNo(); break;
                    case PlayerSide.Neutral: playerNo = PlayerNo.Neutral; break;
                    case PlayerSide.Unoccupied: playerNo = PlayerNo.Unoccupied; break;
                }
            }
            else if (playerNo == null)
            {
                playerNo = defaultPlayerNo;
            }
        }
        public virtual void SetPlan(Scenario scenario, int waveTurn, Number WaveNumber) { }
    }
}
