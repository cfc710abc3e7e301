/*
 * Copies the state needed to redraw a resumed duel into plain result objects. Each Create reads a
 * player, the battlefield or the duel counters at the moment it is called. The battlefield version
 * sorts characters into two sides relative to the duel's own player and records cube resources by
 * slot.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using Melvezo;

namespace EvtaRel.Snapshot
{
    /// <summary>
    /// A player's visible state at one moment, for redrawing a duel that is taken up again.
    /// </summary>
    public class PlayerSnapshotResult
    {
        public PlayerNo playerNo;
        public int playerHP;
        public int damage;
        public Hand hand;
        public int libraryCount;

        public static PlayerSnapshotResult Create(Player player)
        {
            // damage is derived rather than read: with MaxHp 30 and HP 22 it is 8.
            return new PlayerSnapshotResult
            {
                playerNo = player.PlayerNo,
                playerHP = player.HP,
                damage = player.MaxHp - player.HP,
                hand = player.GetHand(),
                libraryCount = player.GetLibrary().Count,
            };
        }
    }

    /// <summary>
    /// The characters one player holds on the battlefield, by slot.
    /// </summary>
    public class BattlefieldSideSnapshotResult
    {
        public Dictionary<SlotEnum, EvtaRel.Duel.Character> characters = new Dictionary<SlotEnum, EvtaRel.Duel.Character>();
    }

    public class BattlefieldSnapshotResult
    {
        public BattlefieldSideSnapshotResult mySideResult = new BattlefieldSideSnapshotResult();
        public BattlefieldSideSnapshotResult opponentSideResult = new BattlefieldSideSnapshotResult();

        /// <summary>
        /// Shards lying on each slot that holds a cosmic cube.
        /// </summary>
        public EnumDictionary<SlotEnum, int> cosmicCubSlots = new EnumDictionary<SlotEnum, int>();

        public static BattlefieldSnapshotResult Create(EvtaRel.Duel.Duel duel)
        {
            var result = new BattlefieldSnapshotResult();
            // Each slot is checked for a character and for a resource independently, so one slot
            // can appear both in a side and in cosmicCubSlots.
            foreach (var slot in duel.Battlefield.GetSlots().Values)
            {
                var character = slot.GetCharacter();
                if (character != null)
                {
                    // Any controller other than duel.MyPlayerNo, Neutral included, counts as the
                    // opponent's side.
                    var side = character.Controller == duel.MyPlayerNo ? result.mySideResult : result.opponentSideResult;
                    side.characters[slot.SlotEnum] = character;
                }
                // Slots without a resource are left out rather than stored as 0.
                if (slot.HasResource())
                {
                    result.cosmicCubSlots[slot.SlotEnum] = slot.GetResource();
                }
            }
            return result;
        }
    }

    public class DuelValueSnapshotResult
    {
        public int turn;
        public PlayerNo turnSide;
        public Phase phase;

        public static DuelValueSnapshotResult Create(EvtaRel.Duel.Duel duel)
        {
            return new DuelValueSnapshotResult { turn = duel.Turn, turnSide = duel.TurnSide, phase = duel.Phase };
        }
    }
}
