using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The scene's parts the main module drives, and its input state.
    /// </summary>
    public partial class DuelSceneMainModule
    {
        [SceneObject("Back Layers/Background")]
        private BattlefieldBackground background = null;

        [SceneObject("Front Layers/Front UI Layer/MyPlayerHUD")]
        private BattlefieldBoard myPlayerHUD = null;

        [SceneObject("Front Layers/Front UI Layer/OpponentPlayerHUD")]
        private BattlefieldBoard opponentPlayerHUD = null;

        [SceneObject("Front Layers/Front UI Layer/MyPlayerHUD/ShowLeaderInfo")]
        private GameObject showMyLeaderInfoButton = null;

        [SceneObject("Front Layers/Front UI Layer/OpponentPlayerHUD/ShowLeaderInfo")]
        private GameObject showOppoLeaderInfoButton = null;

        [SceneObject("Front Layers/Front UI Layer/EndTurnButton")]
        private EndTurnButton endTurnBtn = null;

        [SceneObject("Front Layers/Front UI Layer/SlotMachineButton")]
        private SlotMachineButton slotMachineButton = null;

        [SceneObject("Root/Battlefield/SlotLayer")]
        private GameObject slotLayer = null;

        public BattlefieldBackground Background
        {
            get { return this.background; }
        }

        public BattlefieldBoard MyPlayerHUD
        {
            get { return this.myPlayerHUD; }
        }

        public BattlefieldBoard OpponentPlayerHUD
        {
            get { return this.opponentPlayerHUD; }
        }

        public GameObject ShowMyLeaderInfoButton
        {
            get { return this.showMyLeaderInfoButton; }
        }

        public GameObject ShowOppoLeaderInfoButton
        {
            get { return this.showOppoLeaderInfoButton; }
        }

        /// <summary>
        /// The slot a hand card is dragged over.
        /// </summary>
        private Slot selectedSlot;

        /// <summary>
        /// Where a character is dragged from and to.
        /// </summary>
        private Slot charMoveStartSlot;
        private Slot charMoveEndSlot;

        /// <summary>
        /// The slots where the card in use would make a battle line, with the damage it would do.
        /// </summary>
        private readonly Dictionary<Slot, int> recommendMatching;

        private MousePointer mousePointer;

        private GameObject overlayGo;
        private PlayableDirectorHelper vsEntranceDirectorHelper;
        private PlayableDirectorHelper slotEffectDirectorHelper;
    }
}
