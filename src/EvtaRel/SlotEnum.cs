/*
 * Maps each SlotEnum onto a grid position and answers position questions about pairs of slots.
 * SlotEnumExtMethod treats the enum's integer value as a flat index, so the line is the index
 * divided by Battlefield.Column and the lane is the remainder; it also holds a fixed table of
 * mirrored slots. SlotEnumHelper builds on line and lane to test for neighbours, diagonals, shared
 * lines or lanes, and slots two steps apart, and it lists the cells lying between two slots. It
 * converts grid positions back with Slot.GetSlotEnum, which uses the same index formula.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Duel;
using Melvezo;

namespace EvtaRel
{
    public static class SlotEnumExtMethod
    {

        #region 基本パラメータ

        public static int GetIndex(this SlotEnum slotEnum)
        {
            return (int) slotEnum;
        }

        public static int GetLine(this SlotEnum slotEnum)
        {
            int index = slotEnum.GetIndex();
            int line = (int) Math.Floor((float) index / Battlefield.Column);

            return line;
        }

        public static int GetLane(this SlotEnum slotEnum)
        {
            int index = slotEnum.GetIndex();
            int lane = index % EvtaRel.Duel.Battlefield.Column;

            return lane;
        }

        /// <summary>
        /// The list is indexed by the slot's integer value, so entry 0 is the mirror of the slot
        /// whose value is 0. The twelve entries run through the names in groups of three, with the
        /// group order reversed and the order inside each group kept. A value outside 0 to 11 makes
        /// GetReverseSlot throw ArgumentOutOfRangeException.
        /// </summary>
        private static readonly List<SlotEnum> REVERSE_SLOTS = new List<SlotEnum>()
        {
            SlotEnum.Slot10, SlotEnum.Slot11, SlotEnum.Slot12, SlotEnum.Slot7, SlotEnum.Slot8, SlotEnum.Slot9,
            SlotEnum.Slot4, SlotEnum.Slot5, SlotEnum.Slot6, SlotEnum.Slot1, SlotEnum.Slot2, SlotEnum.Slot3
        };

        public static List<SlotEnum> GetReverseSlotEnums()
        {
            // Returns the shared list itself, so anything a caller adds or removes changes
            // GetReverseSlot for every other caller.
            return REVERSE_SLOTS;
        }

        public static SlotEnum GetReverseSlot(this SlotEnum slotEnum)
        {
            return REVERSE_SLOTS[slotEnum.GetIndex()];
        }

        public static SlotEnum ConvertIndexToSlotEnum(int index)
        {
            // The cast accepts any int, including values that name no enumerator.
            return (SlotEnum) index;
        }

        #endregion

        #region 座標関連

        public static bool IsCrossNeighbor(this SlotEnum thisSlot, SlotEnum otherSlot)
        {
            return SlotEnumHelper.IsCrossNeighborSlotEnum(thisSlot, otherSlot);
        }

        public static bool IsCross(this SlotEnum thisSlot, SlotEnum otherSlot)
        {
            return SlotEnumHelper.IsCrossSlotEnum(thisSlot, otherSlot);
        }

        public static bool IsNeighbor(this SlotEnum thisSlot, SlotEnum otherSlot)
        {
            return SlotEnumHelper.IsNeighborSlotEnum(thisSlot, otherSlot);
        }

        #endregion

    }

    public static class SlotEnumHelper
    {
        #region 座標関連算出メソッド

        /// <summary>
        /// True only for diagonal neighbours. Once a shared line or lane is ruled out, the
        /// neighbour test leaves only pairs whose line and lane each differ by exactly 1.
        /// </summary>
        public static bool IsCrossNeighborSlotEnum(SlotEnum startSlotEnum, SlotEnum endSlotEnum)
        {
            int startLine = startSlotEnum.GetLine();
            int endLine = endSlotEnum.GetLine();
            int startLane = startSlotEnum.GetLane();
            int endLane = endSlotEnum.GetLane();

            // 同じ列又は同じレーンだったら該当しない
            if (startLine == endLine ||
                startLane == endLane)
            {
                return false;
            }

            return IsNeighborSlotEnum(startSlotEnum, endSlotEnum);
        }

        // エンチャントの範囲作成で使用、クロス上のマスだったら無視できる
        public static bool IsCrissCrosSlotEnum(SlotEnum startSlotEnum, SlotEnum endSlotEnum)
        {
            int startLine = startSlotEnum.GetLine();
            int endLine = endSlotEnum.GetLine();
            int startLane = startSlotEnum.GetLane();
            int endLane = endSlotEnum.GetLane();

            // Also true for a slot compared with itself, since it shares both its line and its
            // lane.
            return startLine == endLine || startLane == endLane;
        }

        /// <summary>
        /// True when the line and lane differences are equal and lie between 1 and
        /// Battlefield.Column - 1, meaning the two slots are on one diagonal. From (0,0), the slot
        /// (2,2) counts when Column exceeds 2, while (0,0) itself and (1,2) do not.
        /// </summary>
        public static bool IsCrossSlotEnum(SlotEnum startSlotEnum, SlotEnum endSlotEnum)
        {
            int startLine = startSlotEnum.GetLine();
            int endLine = endSlotEnum.GetLine();
            int startLane = startSlotEnum.GetLane();
            int endLane = endSlotEnum.GetLane();

            int laneDistance = Math.Abs(endLane - startLane);
            int lineDistance = Math.Abs(endLine - startLine);

            for (int i = 1; i < EvtaRel.Duel.Battlefield.Column; ++i)
            {
                if (i == laneDistance &&
                    i == lineDistance)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks the eight surrounding cells: true for any slot other than the start itself whose
        /// line and lane each differ by at most 1, diagonals included.
        /// </summary>
        public static bool IsNeighborSlotEnum(SlotEnum startSlotEnum, SlotEnum endSlotEnum)
        {
            int startLine = startSlotEnum.GetLine();
            int endLine = endSlotEnum.GetLine();
            int startLane = startSlotEnum.GetLane();
            int endLane = endSlotEnum.GetLane();

            if (startSlotEnum == endSlotEnum)
            {
                // 自分だったら隣接ではない
                return false;
            }

            // 列ベース
            if (Math.Abs(startLine - endLine) >= 2)
            {
                return false;
            }

            // レーンベース
            if (Math.Abs(startLane - endLane) >= 2)
            {
                return false;
            }

            return true;
        }

        // 隣に1マスあることが隙間2レーン
        // 目標スロットが同じレーンで見ると1マス隣接していること(obstacleLaneには隣の場所が入る)
        // 目標スロットが同じ列で見て1マス隣接している場合(obstacleLineには隣の場所が入る)
        // 目標スロットが2レインでも2列でもない場合 = falseを返す
        public static bool IsTwoSlotDistanceSlotEnum(SlotEnum startSlotEnum, SlotEnum endSlotEnum, out int obstacleLine, out int obstacleLane)
        {
            int startLine = startSlotEnum.GetLine();
            int endLine = endSlotEnum.GetLine();
            int startLane = startSlotEnum.GetLane();
            int endLane = endSlotEnum.GetLane();

            // When the method returns false, both outs still hold the start position.
            obstacleLine = startLine;
            obstacleLane = startLane;

            // 2レーン差があってレーンが等しい || 2列差があって列が等しい
            if (startLane == endLane && Math.Abs(startLine - endLine) == 2)
            {
                obstacleLine = startLine + (endLine - startLine) / 2;
                return true;
            }
            if (startLine == endLine && Math.Abs(startLane - endLane) == 2)
            {
                obstacleLane = startLane + (endLane - startLane) / 2;
                return true;
            }

            // 2レーンでも2列でもない && レーンと列の差が同じであること
            if (Math.Abs(startLine - endLine) == 2 &&
                Math.Abs(startLane - endLane) == 2)
            {
                // The diagonal case sets both coordinates to the midpoint; for example, (0,0) to
                // (2,2) gives (1,1).
                obstacleLine = startLine + (endLine - startLine) / 2;
                obstacleLane = startLane + (endLane - startLane) / 2;
                return true;
            }

            return false;
        }

        /// 多少無駄に計算が行われているが、おまじないとして同一ライン・レーンにあるかの判定を引っ剥がした
        /// 参照形式を値渡しだとそもそも速度的にますます黙れと言われそうだったのと、既に行われている結果の消失を防ぐため
        /// 挙動的に理解が複合しないためRefを使った安直な実装とした
        public static bool IsSameLaneOrLineSlotEnum(
            SlotEnum startSlotEnum,
            SlotEnum endSlotEnum,
            ref List<SlotEnum> ObstacleCandidates)
        {
            // セルの場所を取得
            int startLine = startSlotEnum.GetLine();
            int endLine = endSlotEnum.GetLine();
            int startLane = startSlotEnum.GetLane();
            int endLane = endSlotEnum.GetLane();

            // 列が同じかつレーンが違うならレーンに1マス以上空いている
            if (startLine == endLine)
            {
                var diff = endLane - startLane;
                if (diff == 0)
                {
                    return true;
                }

                if (0 > diff)
                {
                    // 右から差し込む場合と左から差し込む場合で結果が変わって来てぐちゃぐちゃになるのでひっくり返す
                    var temp = startLane;
                    startLane = endLane;
                    endLane = temp;
                }

                startLane++;

                for (; startLane != endLane; ++startLane)
                {
                    SlotEnum obstacle = Slot.GetSlotEnum(startLine, startLane);
                    ObstacleCandidates.Add(obstacle);
                }

                return true;
            }

            if (startLane == endLane)
            {
                // 上記に同じ、列ベースが同じならばラインベースで考える
                var diff = endLine - startLine;

                if (diff == 0)
                {
                    return true;
                }

                if (0 > diff)
                {
                    var temp = startLine;
                    startLine = endLine;
                    endLine = temp;
                }

                // The start steps past itself so neither endpoint is added, which means vertically
                // adjacent slots add nothing.
                startLine++;

                for (; startLine != endLine; ++startLine)
                {
                    SlotEnum obstacle = Slot.GetSlotEnum(startLine, startLane);
                    ObstacleCandidates.Add(obstacle);
                }

                return true;
            }

            // Slots that share neither a line nor a lane return false and leave the list
            // untouched.
            return false;
        }

        /// <summary>
        /// The list begins with the start and end slots, then adds the midpoint cell for pairs two
        /// steps apart in a straight line or on a diagonal.
        /// </summary>
        public static List<SlotEnum> GetSlotEnumsStartToEnd(SlotEnum startSlotEnum, SlotEnum endSlotEnum)
        {
            List<SlotEnum> enumListStartToEnd = new List<SlotEnum>();

            enumListStartToEnd.Add(startSlotEnum);
            enumListStartToEnd.Add(endSlotEnum);

            // セルの場所を取得
            int startLine = startSlotEnum.GetLine();
            int endLine = endSlotEnum.GetLine();
            int startLane = startSlotEnum.GetLane();
            int endLane = endSlotEnum.GetLane();

            int obstacleLine = startLine;
            int obstacleLane = startLane;

            // 2レーン差があってレーンが等しい || 2列差があって列が等しい
            if (startLane == endLane && Math.Abs(startLine - endLine) == 2)
            {
                obstacleLine = startLine + (endLine - startLine) / 2;
            }
            if (startLine == endLine && Math.Abs(startLane - endLane) == 2)
            {
                obstacleLane = startLane + (endLane - startLane) / 2;
            }

            // 2レーンでも2列でもない && レーンと列の差が同じであること
            if (Math.Abs(startLine - endLine) == 2 &&
                Math.Abs(startLane - endLane) == 2)
            {
                obstacleLine = startLine + (endLine - startLine) / 2;
                obstacleLane = startLane + (endLane - startLane) / 2;
            }

            // With no two-step match, the obstacle coordinates stay at the start, so GetSlotEnum
            // rebuilds the start slot itself, which then goes through AddIfNotExist.
            SlotEnum obstacle = Slot.GetSlotEnum(obstacleLine, obstacleLane);

            enumListStartToEnd.AddIfNotExist(obstacle);

            return enumListStartToEnd;
        }

        #endregion

    }
}
