/*
 * Lays out the duel board in one of two modes. Initialize first copies the chosen mode's parameter
 * set into the working fields, then runs that mode's setup. The setup shows or hides and positions
 * the slots, leader targets, card stacks and card wheels found under the SlotLayer and
 * CardWheelLayer children. Positions are computed around the parent's centre, so lanes and lines
 * spread symmetrically. The order matters, because every positioning step reads laneGap, lineGap
 * and the offsets, which hold the right values only after the copy.
 */
using EvtaRel.Duel;
using Melvezo;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public partial class Battlefield : MonoBehaviour
    {
        /// <summary>
        /// Maps the boolean mode flag onto the BattlefieldType overload.
        /// </summary>
        public void Initialize(PlayerNo myPlayerNo, bool isSlotMode)
        {
            if(isSlotMode){
                Initialize(BattlefieldType.SlotMachine, myPlayerNo);
            }
            else {
                Initialize(BattlefieldType.Standard, myPlayerNo);
            }
        }

        #region 타입별 초기화 로직
        /// <summary>
        /// Positions both leader-target groups: each parent is shifted vertically by its own
        /// offset, and its first Column children are spread horizontally with the same lane formula
        /// used for slots. Each parent needs at least Column children, or GetChild fails.
        /// </summary>
        private void InitializeLeaderTargets(Transform myLeaderTargets, Transform opponentLeaderTargets)
        {
            // Leader targets init
            myLeaderTargets.localPosition = new Vector3(0, myLeaderTargetOffset);
            for (int i = 0; i < EvtaRel.Duel.Battlefield.Column; i++)
            {
                var lane = myLeaderTargets.GetChild(i);
                // This centres the lanes on zero. With three columns and laneGap 2 the offsets are
                // -2, 0 and 2, and a distribution of 1.05 then spreads them to -2.1, 0 and 2.1.
                var x = i * laneGap - (EvtaRel.Duel.Battlefield.Column - 1) * laneGap / 2f;
                lane.localPosition = new Vector3(x * leaderTargetDistribution, 0f);
            }

            opponentLeaderTargets.localPosition = new Vector3(0, opponentLeaderTargetOffset);
            for (int i = 0; i < EvtaRel.Duel.Battlefield.Column; i++)
            {
                var lane = opponentLeaderTargets.GetChild(i);
                var x = i * laneGap - (EvtaRel.Duel.Battlefield.Column - 1) * laneGap / 2f;
                lane.localPosition = new Vector3(x * leaderTargetDistribution, 0f);
            }
        }

        private void InitializeCardstack(Transform myCardstack, Transform opponentCardstack)
        {
            // Cardstack init
            myCardstack.localPosition = new Vector3(cardStackOffset.x, cardStackOffset.y);
            // The opponent's stack is the point mirror of mine, so an offset of (3.1, 0) puts it
            // at (-3.1, 0).
            opponentCardstack.localPosition = -new Vector3(cardStackOffset.x, cardStackOffset.y);
        }
        #endregion

        public void Initialize(BattlefieldType battlefieldType, PlayerNo myPlayerNo)
        {
            // This must run before the switch, because every layout step reads the fields it
            // copies.
            AdjustCommonParameters(battlefieldType);

            // A type other than these two cases sets up nothing.
            switch (battlefieldType)
            {
                case BattlefieldType.Standard:
                    InitializeAsStandard(myPlayerNo);
                    break;

                case BattlefieldType.SlotMachine:
                    InitializeAsSlotMachine(myPlayerNo);
                    break;
            }
        }

        #region Battlefield Set Functions
        private void InitializeAsStandard(PlayerNo myPlayerNo)
        {
            SetSlots(BattlefieldType.Standard);
            SetLeaders(true);
            SetCardStacks(true);
            SetWheels(false, myPlayerNo);
        }

        private void InitializeAsSlotMachine(PlayerNo myPlayerNo)
        {
            SetSlots(BattlefieldType.SlotMachine);
            SetLeaders(true);
            // Slot-machine mode hides the card stacks and shows the wheels. Its cardStackOffset is
            // not refreshed, and the stacks that would use it are inactive.
            SetCardStacks(false);
            SetWheels(true, myPlayerNo);
        }

        private void SetCardStacks(bool isActive)
        {
            var slotLayer = transform.FindChildByName("SlotLayer");

            Transform myCardstack = slotLayer.FindChildByName("MyCardstack");
            Transform opponentCardstack = slotLayer.FindChildByName("OpponentCardstack");

            if (isActive)
            {
                myCardstack.SetActive(true);
                opponentCardstack.SetActive(true);

                InitializeCardstack(myCardstack, opponentCardstack);
            }
            else
            {
                myCardstack.SetActive(false);
                opponentCardstack.SetActive(false);
            }
        }

        private void SetLeaders(bool isActive)
        {
            var slotLayer = transform.FindChildByName("SlotLayer");

            Transform myLeaderTargets = slotLayer.FindChildByName("MyLeaderTargets");
            Transform opponentLeaderTargets = slotLayer.FindChildByName("OpponentLeaderTargets");

            if (isActive)
            {
                myLeaderTargets.SetActive(true);
                opponentLeaderTargets.SetActive(true);

                InitializeLeaderTargets(myLeaderTargets, opponentLeaderTargets);
            }
            else
            {
                myLeaderTargets.SetActive(false);
                opponentLeaderTargets.SetActive(false);
            }
        }

        private void SetSlots(BattlefieldType battlefieldType)
        {
            var slotLayer = transform.FindChildByName("SlotLayer");

            var index = 0;
            var slots = slotLayer.FindChilds<Slot>();
            foreach (var slot in slots)
            {
                // Every slot is reactivated first, so switching from slot-machine back to standard
                // brings back the slots hidden below.
                slot.gameObject.SetActive(true);

                var lane = index % EvtaRel.Duel.Battlefield.Column;
                var line = index / EvtaRel.Duel.Battlefield.Column;

                slot.transform.localPosition = GetSlotPosition(lane, line);

                ++index;
            }
            
            // 슬롯 머신 전용 슬롯 초기화
            if(battlefieldType == BattlefieldType.SlotMachine){
                // These indices refer to the same order used for positioning, so the slot list
                // must hold at least twelve slots.
                int[] disableSlotIndexArr = {0, 1, 2, 9, 10, 11};
                for (int i = 0; i < disableSlotIndexArr.Length; i++)
                {
                    slots[disableSlotIndexArr[i]].SetActive(false);
                }
            }
        }

        private void SetWheels(bool isActive, PlayerNo myPlayerNo)
        {
            var cardWheelLayer = transform.FindChildByName("CardWheelLayer");

            // When the wheels are off, the whole layer is hidden and the children are left
            // untouched.
            if(isActive == false)
            {
                cardWheelLayer.SetActive(false);
                return;
            }

            cardWheelLayer.SetActive(true);
            Transform myWheel = cardWheelLayer.FindChildByName("MyWheel");
            Transform opponentWheel = cardWheelLayer.FindChildByName("OpponentWheel");

            // The wheels sit symmetrically about the layer anchor: mine is WheelGap below it and
            // the opponent's is WheelGap above.
            myWheel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -slotMachineParameter.WheelGap);
            opponentWheel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, slotMachineParameter.WheelGap);

            // Binds each wheel to a player so that my wheel belongs to myPlayerNo; any value other
            // than Player1 is treated as Player2.
            if(myPlayerNo == PlayerNo.Player1){
                myWheel.GetComponent<CardWheel>().SetPlayer(PlayerNo.Player1);
                opponentWheel.GetComponent<CardWheel>().SetPlayer(PlayerNo.Player2);
            }
            else{
                myWheel.GetComponent<CardWheel>().SetPlayer(PlayerNo.Player2);
                opponentWheel.GetComponent<CardWheel>().SetPlayer(PlayerNo.Player1);  
            }
        }
        #endregion

        #region utility functions
        private Vector3 GetSlotPosition(int lane, int line)
            => new Vector3
            (
                lane * laneGap - (EvtaRel.Duel.Battlefield.Column - 1) * laneGap / 2,
                ((EvtaRel.Duel.Battlefield.Row - 1) / 2f - line) * lineGap,
                0
            );

        /// <summary>
        /// Copies the chosen mode's set into the working fields. The slot-machine branch leaves
        /// cardStackOffset at whatever it held before.
        /// </summary>
        private void AdjustCommonParameters(BattlefieldType battlefieldType)
        {
            switch (battlefieldType)
            {
                case BattlefieldType.Standard:
                    sideGap = standardParameter.SideGap;
                    laneGap = standardParameter.LaneGap;
                    lineGap = standardParameter.LineGap;

                    myLeaderTargetOffset = standardParameter.MyLeaderTargetOffset;
                    opponentLeaderTargetOffset = standardParameter.OpponentLeaderTargetOffset;
                    leaderTargetDistribution = standardParameter.LeaderTargetDistribution;

                    cardStackOffset = standardParameter.CardstackOffset;
                    break;

                case BattlefieldType.SlotMachine:
                    sideGap = slotMachineParameter.SideGap;
                    laneGap = slotMachineParameter.LaneGap;
                    lineGap = slotMachineParameter.LineGap;

                    myLeaderTargetOffset = slotMachineParameter.MyLeaderTargetOffset;
                    opponentLeaderTargetOffset = slotMachineParameter.OpponentLeaderTargetOffset;
                    leaderTargetDistribution = slotMachineParameter.LeaderTargetDistribution;
                    break;
            }
        }
        #endregion
    }
}
