using System;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class Battlefield
    {
        [SerializeField] StandardParameter standardParameter = new StandardParameter();
        [SerializeField] SlotMachineParameter slotMachineParameter = new SlotMachineParameter();

        /// <summary>
        /// The layout in use, taken from the parameters of the current battlefield type.
        /// </summary>
        float sideGap;
        float laneGap;
        float lineGap;
        float myLeaderTargetOffset;
        float opponentLeaderTargetOffset;
        float leaderTargetDistribution;
        Vector2 cardStackOffset;

        public partial class SlotMachineParameter
        {
            public float SideGap;
            public float LaneGap;
            public float LineGap;
            public float MyLeaderTargetOffset;
            public float OpponentLeaderTargetOffset;
            public float LeaderTargetDistribution;
            /// <summary>
            /// How far above and below the centre the two card wheels sit.
            /// </summary>
            public float WheelGap = 1.5f;
        }
    }
}
