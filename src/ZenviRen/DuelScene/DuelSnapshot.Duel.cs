using System.Collections;
using System.IO;
using System.Linq;
using EvtaRel.Duel;
using EvtaRel.Duel.AI;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.DuelScene;

namespace EvtaRel
{
    /// <summary>
    /// The duel scene's half (it needs the scene's types, so it sits beside them): the running
    /// duel saved and taken up again, and a recorded match (ObserveDataModule, kept with the
    /// config SaveObserveData) saved and replayed.
    /// </summary>
    public static partial class DuelSnapshot
    {
        const string REPLAY_FILE_NAME = "ReplayDuel.json";

        static string ReplayFilePath
        {
            get { return Path.Combine(Application.persistentDataPath, REPLAY_FILE_NAME); }
        }

        class SavedDuel
        {
            public string Duel;
            public DuelSceneParameter DuelSceneParameter;
        }

        class SavedReplay
        {
            public ObserveData ObserveData;
            public DuelSceneParameter DuelSceneParameter;
        }

        /// <summary>
        /// Keeps the duel as it stands, with its scene's parameter, in place of the one saved
        /// before.
        /// </summary>
        public static void SaveCurrentDuel(Duel.Duel duel, DuelSceneParameter parameter)
        {
            Write(FilePath, new SavedDuel { Duel = duel.Serialize(), DuelSceneParameter = parameter });
        }

        /// <summary>
        /// Takes up the saved duel: the duel scene opens on it as it stood. Nothing without one.
        /// </summary>
        public static void LoadJsonDuel()
        {
            var saved = Read<SavedDuel>(FilePath);
            if (saved == null)
            {
                Debug.LogWarning("DuelSnapshot: no saved duel");
                return;
            }

            var duel = ResumeDuel.DeserializeServerDuel(saved.Duel,
                DB.CardDataRepository,
                DB.TriggerDataRepository,
                DB.SynergyDataRepository,
                new Data.CardLevelEnhanceTable(DB.CardLevelEnhanceDataRepository.EnhanceTable),
                new Data.TurnByCosmicFragmentTable(DB.CosmicFragmentDropRatioDataRepository.Table));

            // The duel holds all of its state; the parameter only names the duel's kind, side
            // and players' AI to the scene.
            var players = new[] { PlayerNo.Player1, PlayerNo.Player2 };
            var duelParameter = new DuelParameter(duel.DuelType, duel.MyPlayerNo,
                players.Select(duel.GetLeader).ToArray(),
                players.Select(playerNo => duel.GetPlayer(playerNo).HP).ToArray(),
                players.Select(playerNo => duel.GetPlayer(playerNo).MaxHp).ToArray(),
                new DeckInfo[2],
                players.Select(playerNo => duel.GetAIPlayer(playerNo) != null ? duel.GetAIPlayer(playerNo).AIMode : AIMode.Disable).ToArray(),
                null, 0, new int[2], 0, null, true);

            new MVStateModule.SwitchToPvP
            {
                DuelParameter = duelParameter,
                DuelSceneParameter = saved.DuelSceneParameter ?? new DuelSceneParameter(),
                Duel = duel,
            }.Dispatch();
        }

        /// <summary>
        /// Keeps the match recorded so far, with the scene's parameter, for ReplayJsonDuel.
        /// Nothing while no match is recorded.
        /// </summary>
        public static void SaveReplayDuel(DuelSceneParameter parameter)
        {
            var observeDataModule = GameSystem.FindModule<ObserveDataModule>();
            if (observeDataModule == null || observeDataModule.ObserveData.DuelParameter == null)
            {
                Debug.LogWarning("DuelSnapshot: no recorded match to save");
                return;
            }
            Write(ReplayFilePath, new SavedReplay { ObserveData = observeDataModule.ObserveData, DuelSceneParameter = parameter });
        }

        /// <summary>
        /// Plays the saved match again from playerNo's side, its actions at their recorded gaps;
        /// isShowHandCard shows both hands. Nothing without a saved match.
        /// </summary>
        public static void ReplayJsonDuel(PlayerNo playerNo, bool isShowHandCard = false)
        {
            var saved = Read<SavedReplay>(ReplayFilePath);
            if (saved == null || saved.ObserveData == null || saved.ObserveData.Actions.Count == 0)
            {
                Debug.LogWarning("DuelSnapshot: no saved match to replay");
                return;
            }

            var duelParameter = saved.ObserveData.DuelParameter;
            duelParameter.Type = DuelType.Replay;
            duelParameter.MyPlayerNo = playerNo;
            new MVStateModule.SwitchToDuel
            {
                DuelParameter = duelParameter,
                DuelSceneParameter = saved.DuelSceneParameter ?? new DuelSceneParameter(),
            }.Dispatch();
            Chore.Execute(StartReplay(saved.ObserveData, isShowHandCard));
        }

        /// <summary>
        /// Once the duel scene is in, the observer plays the recorded actions.
        /// </summary>
        static IEnumerator StartReplay(ObserveData observeData, bool isShowHandCard)
        {
            yield return WaitFor.Message<MVStateModule.StateSwitchComplete>(MVStateModule.State.Duel.ToString());
            var observer = GameSystem.FindModule<ObserverDuelModule>();
            observer.SetDuel(observeData.Actions, isShowHandCard);
            observer.StartDuel();
        }

        static void Write(string path, object data)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(data, Duel.Duel.SerializerSettings));
        }

        static T Read<T>(string path) where T : class
        {
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path), Duel.Duel.SerializerSettings) : null;
        }
    }
}
