using System.Collections.Generic;
using EvtaRel;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.CommonTools;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule
    {
        /// <summary>
        /// The characters that triggers took off the board, per owner: they stand by to come back.
        /// </summary>
        readonly Dictionary<PlayerNo, List<Character>> CemeteryCharacters = new Dictionary<PlayerNo, List<Character>>
        {
            { PlayerNo.Player1, new List<Character>() },
            { PlayerNo.Player2, new List<Character>() },
        };

        Dictionary<PlayerNo, PlayerStatusBoard> playerStatusBoards;

        /// <summary>
        /// Each player's board (HUD), showing how many of the player's characters stand by.
        /// </summary>
        Dictionary<PlayerNo, PlayerStatusBoard> PlayerStatusBoards
        {
            get
            {
                if (playerStatusBoards == null)
                {
                    playerStatusBoards = new Dictionary<PlayerNo, PlayerStatusBoard>();
                    foreach (var pair in CemeteryCharacters)
                    {
                        playerStatusBoards.Add(pair.Key, new PlayerStatusBoard(GetBattlefieldBoard(pair.Key), pair.Value));
                    }
                }
                return playerStatusBoards;
            }
        }

        /// <summary>
        /// A player's board together with the player's standing-by characters.
        /// </summary>
        class PlayerStatusBoard
        {
            readonly BattlefieldBoard board;
            readonly List<Character> standby;

            public PlayerStatusBoard(BattlefieldBoard board, List<Character> standby)
            {
                this.board = board;
                this.standby = standby;
            }

            /// <summary>
            /// Pops the number of standing-by characters up on the board.
            /// </summary>
            public void ShowStandbyCount()
            {
                var popup = EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_StandbyCount", board.transform);
                var text = popup != null ? popup.FindChildByName<Text>("StandbyCountText") : null;
                if (text != null)
                {
                    text.text = standby.Count.ToString();
                }
            }
        }
    }
}
