/*
 * Tracks trial-mode operation stages: the stage table from bundled JSON, the opponent list and
 * reset date fetched through StoryModule, and each stage's clear state. InitStage or ResetStage
 * must run before GetOpponentLevel, GetDeckInfo or LoadProgress, because they fill operationDecks.
 * Both read the operation info, deserialize the opponent decks and set IsResettable. They then
 * call LoadProgress, which names each stage's opponent and marks stages cleared up to the highest
 * finished one, and finally invoke the caller's callback.
 */
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using IxmeZa;
using EvtaRel;
using SELRINOR.Network;
using ZenviRen.Protocol;
using Newtonsoft.Json;
using SilvervineServerEngine;

namespace ZenviRen.Data
{
    public class OperationDataManager
    {
        public readonly Dictionary<int, OperationData> OperationDataTable;

        public EpochDate<EpochDateBorder.BorderTrial> ResetDate { get; private set; }
        /// <summary>
        /// True when the trial-border date for the current UTC time, in the user's timezone offset,
        /// differs from the stored reset date.
        /// </summary>
        public bool IsResettable { get; private set; }
        public List<TrialOpponent> operationDecks { get; private set; }

        private readonly string operationDataPath = "Data/OperationData";

        public OperationDataManager()
        {
            OperationDataTable = BundleResources.LoadEncodedJson<Dictionary<int, OperationData>>(operationDataPath);
        }

        public OperationData GetOperationDataByID(int operationID)
        {
            return OperationDataTable[operationID];
        }

        public int GetLastStageID()
        {
            // Ordering by ID returns the highest ID whatever the key order is; an empty table
            // makes Last throw InvalidOperationException.
            var result = OperationDataTable.Values.OrderBy(x => x.ID).Last();
            return result.ID;
        }

        public int GetOpponentLevel(string userName)
        {
            // Find returns null when no opponent has that userName, and reading level then throws
            // NullReferenceException; the same applies in GetDeckInfo.
            var trialOpponent = operationDecks.Find(opponent => opponent.userName == userName);
            return trialOpponent.level;
        }

        public DeckInfo GetDeckInfo(string userName)
        {
            var trialOpponent = operationDecks.Find(opponent => opponent.userName == userName);
            // Each opponent's deck is stored as a JSON string and is deserialized again on every
            // call.
            return JsonConvert.DeserializeObject<DeckInfo>(trialOpponent.deck);
        }

        public void LoadProgress()
        {
            foreach (KeyValuePair<int, OperationData> pair in OperationDataTable)
            {
                // A stage's Number is a 1-based index into operationDecks, so Number 1 takes
                // operationDecks[0]. The list must hold at least as many decks as the highest
                // Number.
                pair.Value.UserName = operationDecks[pair.Value.Number - 1].userName;
            }

            int lastClearID = 0;

            // Asks for the highest finished Trial stage at Normal difficulty. If the query reports
            // nothing, only the first table entry is marked ToClear and the method returns early,
            // leaving the other entries' states as they were.
            var query = new StoryHistoryModule.GetMaxFinishedQuery(EvtaRel.Duel.DuelType.Trial, StageDifficulty.Normal);
            if (query.Query(null))
            {
                lastClearID = query.LastID;
            }
            else
            {
                OperationDataTable.First().Value.ClearData.State = StageState.ToClear;
                return;
            }

            // Assigns states in the table's enumeration order. With IDs 1 to 5 and lastClearID 2,
            // stages 1 and 2 become Cleared, 3 becomes ToClear, and 4 and 5 become NotCleared.
            bool nextStage = false;
            foreach (var data in OperationDataTable)
            {
                if (data.Value.ID <= lastClearID)
                {
                    data.Value.ClearData.State = StageState.Cleared;
                }
                else if (!nextStage)
                {
                    data.Value.ClearData.State = StageState.ToClear;
                    nextStage = true;
                }
                else
                {
                    data.Value.ClearData.State = StageState.NotCleared;
                }
            }
        }

        public void InitStage(System.Action callback)
        {
            var storyModule = Melvezo.GameSystem.FindModule<StoryModule>();
            var data = Melvezo.GameSystem.FindModule<ServerDataModule>();
            // The timezone is read once, before the lambda, so both the direct path and the reset
            // path compare dates with the same offset.
            var timezone = data.User.Account.TryRead().timezoneOffset;

            // Combining prg with callback via += builds a multicast delegate that runs the
            // progress load first and then the caller's callback.
            System.Action prg = () =>
            {
                var row = storyModule.GetOperationInfo();
                operationDecks = JsonConvert.DeserializeObject<List<TrialOpponent>>(row.opponentDecks);
                ResetDate = row.resetDate;
                IsResettable = EpochDate<EpochDateBorder.BorderTrial>.FromTimestamp(Timestamp.FromDateTime(System.DateTime.UtcNow, Timezone.UTC), 
                    timezone) != row.resetDate;

                LoadProgress();
            };
            prg += callback;

            // With no operation info yet, a reset is requested and prg does the loading when it
            // completes. Otherwise everything is loaded here, and the callback runs synchronously.
            var result = storyModule.GetOperationInfo();
            if (result == null)
            {
                storyModule.ResetOperation(prg);
                return;
            }

            operationDecks = JsonConvert.DeserializeObject<List<TrialOpponent>>(result.opponentDecks);
            ResetDate = result.resetDate;
            IsResettable = EpochDate<EpochDateBorder.BorderTrial>.FromTimestamp(Timestamp.FromDateTime(System.DateTime.UtcNow, Timezone.UTC),
                    timezone) != result.resetDate;

            LoadProgress();
            callback.Invoke();
        }

        /// <summary>
        /// Always requests a fresh operation from the server. It then reloads decks, reset date and
        /// progress exactly as InitStage's reset path does, before calling the callback.
        /// </summary>
        public void ResetStage(System.Action callback)
        {
            var data = Melvezo.GameSystem.FindModule<ServerDataModule>();
            var timezone = data.User.Account.TryRead().timezoneOffset;
            var storyModule = Melvezo.GameSystem.FindModule<StoryModule>();

            System.Action prg = () =>
            {
                var row = storyModule.GetOperationInfo();
                operationDecks = JsonConvert.DeserializeObject<List<TrialOpponent>>(row.opponentDecks);
                ResetDate = row.resetDate;
                IsResettable = EpochDate<EpochDateBorder.BorderTrial>.FromTimestamp(Timestamp.FromDateTime(System.DateTime.UtcNow, Timezone.UTC), 
                    timezone) != row.resetDate;

                LoadProgress();
            };
            prg += callback;

            storyModule.ResetOperation(prg);
        }
    }
}
