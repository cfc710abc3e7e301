using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using Melvezo;
using UnityEngine;
using IxmeZa;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The battle lines shown on the board: a line is drawn over every three slots in a row that
    /// one side holds, and taken away when the side no longer holds them. The line objects are
    /// pooled.
    /// </summary>
    public class MatchingLineModule : Module
    {
        /// <summary>
        /// Whose line it is; the line shows the state of that name.
        /// </summary>
        public enum LineState
        {
            Mine,
            Opponent,
        }

        const string MatchingLinePrefabPath = "Prefabs/UI/MatchingLine";

        [Injection] private BattlefieldModule battlefield = null;

        [SceneObject("Root/Battlefield/MatchingLineLayer")]
        private Transform lineLayer = null;

        public Stack<MatchingLine> Pool { get; } = new Stack<MatchingLine>();

        readonly List<MatchingLine> lines = new List<MatchingLine>();

        /// <summary>
        /// Draws the lines that the matched slots of each side make and takes away the others.
        /// </summary>
        public void UpdateMatchingLines(HashSet<SlotEnum> mineMatched, HashSet<SlotEnum> opponentMatched)
        {
            var wanted = new List<KeyValuePair<List<SlotEnum>, LineState>>();
            foreach (var line in EvtaRel.Duel.Battlefield.AllLineSlotEnums)
            {
                if (line.All(mineMatched.Contains))
                    wanted.Add(new KeyValuePair<List<SlotEnum>, LineState>(line, LineState.Mine));
                else if (line.All(opponentMatched.Contains))
                    wanted.Add(new KeyValuePair<List<SlotEnum>, LineState>(line, LineState.Opponent));
            }

            // Lines no longer held go back to the pool.
            foreach (var shown in lines.ToList())
            {
                if (!wanted.Any(w => w.Key.SequenceEqual(shown.GetSlots())))
                {
                    lines.Remove(shown);
                    shown.Despawn();
                }
            }

            foreach (var w in wanted)
            {
                if (lines.Any(shown => shown.GetSlots().SequenceEqual(w.Key)))
                    continue;

                var line = Spawn();
                line.SetLine(new List<SlotEnum>(w.Key), battlefield, w.Value);
                lines.Add(line);
            }
        }

        MatchingLine Spawn()
        {
            MatchingLine line;
            if (Pool.Count > 0)
            {
                line = Pool.Pop();
            }
            else
            {
                var prefab = BundleResources.Load<MatchingLine>(MatchingLinePrefabPath);
                line = Object.Instantiate(prefab, lineLayer);
            }

            line.gameObject.SetActive(true);
            return line;
        }
    }
}
