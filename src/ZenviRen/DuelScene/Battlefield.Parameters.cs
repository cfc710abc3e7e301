/*
 * Holds the two sets of inspector-editable layout numbers for the battlefield, one for the
 * standard board and one for the slot-machine board, each with its own defaults. Battlefield
 * copies one set into its working fields before it lays out the slots, leader targets and card
 * stacks.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class Battlefield : MonoBehaviour
    {
        [Serializable]
        public class StandardParameter
        {
            // Slot
            [LabelText("슬롯 최상단 여백"), HideIf("@UseDefaultValue")]
            public float SideGap = 0.3f;
            [LabelText("병사간 가로 여백"), HideIf("@UseDefaultValue")]
            public float LaneGap = 2f;
            [LabelText("병사간 세로 여백"), HideIf("@UseDefaultValue")]
            public float LineGap = 1.1f;

            // LeaderTarget
            [LabelText("내 리더타겟 이동값"), HideIf("@UseDefaultValue")]
            public float MyLeaderTargetOffset = 1.54f;
            /// <summary>
            /// The value is negative so the opponent's leader targets sit below the board centre,
            /// mirroring MyLeaderTargetOffset above it.
            /// </summary>
            [LabelText("상대 리더타겟 이동값"), HideIf("@UseDefaultValue")]
            public float OpponentLeaderTargetOffset = -1.54f;
            [LabelText("리더타겟 분배 정도"), HideIf("@UseDefaultValue")]
            public float LeaderTargetDistribution = 1.05f;

            // CardStack AnchorOffset
            [LabelText("카드스택 위치"), HideIf("@UseDefaultValue")]
            public Vector2 CardstackOffset = new Vector2(3.1f, 0f);
        }
    }

    #region Inspecter UI의 읽기 전용 파라미터 처리부
    public partial class Battlefield
    {
        [Serializable]
        public partial class SlotMachineParameter
        {
            /// <summary>
            /// The constructor sets the slot-machine defaults: lines are packed tighter than in
            /// standard (0.4 against 1.1), lanes are slightly wider, and leader targets are pushed
            /// further out (±2.25 against ±1.54).
            /// </summary>
            public SlotMachineParameter(){
                // Slot
                SideGap = 0.3f;
                LaneGap = 2.2f;
                LineGap = 0.4f;

                // LeaderTarget
                MyLeaderTargetOffset = 2.25f;
                OpponentLeaderTargetOffset = -2.25f;
                LeaderTargetDistribution = 1.05f;
            }
        }
    }
    #endregion
}
