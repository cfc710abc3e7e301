using System.Collections.Generic;
using Melvezo;
using Newtonsoft.Json.Linq;
using SELRINOR.Network;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using Xunit;
using ZenviRen;

namespace Program.Tests.Arena
{
    /// <summary>
    /// The program at the main menu, its user named apart from the others; messages seen by type.
    /// </summary>
    public abstract class ArenaTestBase : TestHost
    {
        protected ArenaTestBase()
        {
            // New users are all "Guest"; rankings tell their players by name. The client hears of
            // the name with the next reply that brings the user's data (the test tools' record
            // clear).
            var name = RenameUser();
            new RankingManagerModule.ClearRecordCall().Dispatch();
            Wait(() => ServerData.UserName == name);
        }

        /// <summary>
        /// The battle scene as it holds the menu: the list's banners by mode under its content.
        /// </summary>
        protected static void LayOutBattleScene()
        {
            EngineHost.RegisterScene("BattleScene", () =>
            {
                var menu = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/BattleContentsSelect"));
                menu.name = "BattleContentsSelect";
                foreach (var banner in new[] { "SpecialMission", "AIPractice", "Challenge", "RandomPVP", "AdvancedArena", "RankPVP" })
                    menu.transform.Find("Content/" + banner);
                // The banners' parts, awake with the scene.
                menu.GetComponent<ZenviRen.UI.Battle.BattleContentsSelect>();
                menu.transform.Find("RankPVP").GetComponent<ZenviRen.UI.Battle.RankPVPButton>();
                menu.transform.Find("AdvancedArena").GetComponent(typeof(ZenviRen.UI.Battle.RankPVPButton).Assembly.GetType("ZenviRen.UI.Battle.ArenaButton", true));
            });
        }

        /// <summary>
        /// The PVP duels' entrance as its prefab holds it: the timelines of its directors, and the
        /// players' tiers with their parts.
        /// </summary>
        protected static void LayOutPVPEntrance()
        {
            var root = Resources.Load<GameObject>("Prefabs/Cutscene/PVPEntrance/PVP_EntranceRoot");
            foreach (var director in new[] { "VS", "HUDMover", "Fx_Duel_Slot" })
                root.transform.Find(director).GetComponent<UnityEngine.Playables.PlayableDirector>().playableAsset =
                    ScriptableObject.CreateInstance<UnityEngine.Timeline.TimelineAsset>();
            foreach (var tier in new[] { "VS_MyTier", "VS_OpponentTier" })
            {
                var parts = root.transform.Find(tier);
                parts.Find("Arena").GetComponent<ZenviRen.UI.StateSelector.StateSelector_V3>();
                parts.Find("RankPVP");
                parts.GetComponent(typeof(DuelModule).Assembly.GetType("ZenviRen.PVPEntranceScene.Tier", true));
            }
        }

        /// <summary>
        /// The menu's part as the scene holds it, awake from now on.
        /// </summary>
        protected static T Part<T>(string path) where T : Component
        {
            return GameObject.Find(path).GetComponent<T>();
        }

        /// <summary>
        /// Every message of the type from now on.
        /// </summary>
        protected static List<T> Listen<T>() where T : MessageBase
        {
            var seen = new List<T>();
            GameSystem.Dispatcher.RegisterHandler<T>(m => seen.Add(m));
            return seen;
        }

        /// <summary>
        /// Plays the user's side of the duel the program shows until the duel ends: on each of the
        /// user's main phases the user ends the turn with the scene's button.
        /// </summary>
        protected static EvtaRel.Duel.Duel PlayDuel(int maxFrames = 20000)
        {
            EvtaRel.Duel.Duel duel = null;
            for (int i = 0; i < maxFrames && (duel == null || !duel.IsDuelEnd); ++i)
            {
                EngineHost.Frame();
                var duelModule = GameSystem.FindModule<DuelModule>();
                duel = duelModule == null ? null : duelModule.Duel;
                var endTurn = Shown<EndTurnButton>();
                if (duel != null && endTurn != null && endTurn.Interactable)
                    GameSystem.Dispatch(new MVUIInputModule.MVUIClick(), "Front UI Layer/EndTurnButton");
            }
            Assert.True(duel != null && duel.IsDuelEnd, "the duel has not ended");
            return duel;
        }

        /// <summary>
        /// A user's record of a ranking's season on the server ("labArena:n", "rankingArena:n").
        /// </summary>
        protected static void WriteSeasonRecord(ServerUser owner, string seasonKey, string tier, int score, int win)
        {
            owner.Document.Write("seasonRecord", seasonKey, new JObject
            {
                ["rankingName"] = seasonKey,
                ["tier"] = tier,
                ["tierScore"] = score,
                ["lastWin"] = false,
                ["win"] = win,
                ["lose"] = 0,
            });
        }
    }
}
