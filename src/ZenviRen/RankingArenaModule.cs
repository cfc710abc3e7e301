using System;
using System.Text;
using Melvezo;
using SELRINOR.Network;
using ZenviRen.Protocol;
using ZenviRen.UI.Modal;
using DB = ZenviRen.Data.DB;

namespace ZenviRen
{
    /// <summary>
    /// The ranking arena, where ranked PVP's last tier plays: its season, the user's record in it
    /// and its ranking, as the server tells them.
    /// </summary>
    public class RankingArenaModule : Module
    {
        [Injection]
        RPCModule rpc;
        [Injection]
        RankingManagerModule rankingManager;

        PVPSeason lastSeason;
        SeasonRecordRow myRecord;

        /// <summary>
        /// The user's ranked PVP record is at the last tier: ranked play is the ranking arena.
        /// </summary>
        public bool IsLastTier()
        {
            return DB.PVPTierDataRepository.IsLastTier(rankingManager.GetLastSeasonData());
        }

        /// <summary>
        /// The season last read runs now; when it doesn't and showMessage is set, a dialogue says
        /// so and leaves for the main menu.
        /// </summary>
        public bool IsRunningSeason(bool showMessage)
        {
            bool isRunningSeason = IsAvailableTime() && lastSeason.phase == SeasonPhase.Running;

            if (isRunningSeason == false && showMessage)
            {
                StringBuilder stb = new StringBuilder();
                stb.Append(DB.LocalizationDataRepository.TranslateText("Text/UIHistory/UIHistoryData/Name/RankingArena"));
                stb.Append(" ");
                stb.Append(DB.LocalizationDataRepository.TranslateText("Text/Popup/VersionCheck/Quit"));
                new ModalModule.OpenDialogueMessage()
                {
                    Description = stb.ToString(),
                    ConfirmText = DB.LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                    OnConfirmAction = () =>
                    {
                        var stateModule = GameSystem.FindModule<MVStateModule>();
                        if (stateModule.CurrentState != MVStateModule.State.MainMenu)
                            new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
                    }
                }.Dispatch();
            }
            return isRunningSeason;
        }

        /// <summary>
        /// The season, then (while it runs) the user's score and the ranking: info gets the
        /// season, the ranking and the score.
        /// </summary>
        public void InitRankingArenaInfo(Action<RankingArena_ReadSeasonInfo.Ret, RankingArena_ReadRanking.Ret, int> info)
        {
            ReadSeasonInfo(seasonResult =>
            {
                if (IsRunningSeason(false) == false)
                    return;

                ReadSeasonRecord(record =>
                {
                    ReadRanking(rankingResult => info(seasonResult, rankingResult, record.tierScore));
                });
            });
        }

        /// <summary>
        /// After a match: info gets the user's record and the ranking while the season runs,
        /// notSeason gets the record read last (null when none) otherwise.
        /// </summary>
        public void InitRankingArenaResult(Action<SeasonRecordRow, RankingArena_ReadRanking.Ret> info, Action<SeasonRecordRow> notSeason)
        {
            ReadSeasonInfo(seasonResult =>
            {
                if (IsAvailableTime())
                {
                    ReadSeasonRecord(record =>
                    {
                        ReadRanking(rankingResult => info(record, rankingResult));
                    }, () => notSeason(myRecord));
                }
                else
                {
                    notSeason(myRecord);
                }
            });
        }

        public void ReadSeasonInfo(Action<RankingArena_ReadSeasonInfo.Ret> success)
        {
            rpc.RankingArena.ReadSeasonInfoAsync(result =>
            {
                lastSeason = result.lastSeason;
                success(result);
            }, error => Trace.Error("RankingArena.ReadSeasonInfo is Failed: " + error.msg));
        }

        public void ReadTopRanking(int from, Action<RankingArena_ReadTopRanking.Ret> success)
        {
            rpc.RankingArena.ReadTopRankingAsync(from, success, error => Trace.Error("RankingArena.ReadTopRanking is Failed: " + error.msg));
        }

        void ReadSeasonRecord(Action<SeasonRecordRow> success, Action notInSeason = null)
        {
            rpc.RankingArena.ReadSeasonRecordAsync(result =>
            {
                myRecord = result.record;
                success(result.record);
            }, error =>
            {
                if (error.msg == "NOT_IN_SEASON")
                    notInSeason?.Invoke();
                else
                    Trace.Error("RankingArena.ReadSeasonRecord is Failed: " + error.msg);
            });
        }

        void ReadRanking(Action<RankingArena_ReadRanking.Ret> success)
        {
            rpc.RankingArena.ReadRankingAsync(success, error => Trace.Error("RankingArena.ReadRanking is Failed: " + error.msg));
        }

        /// <summary>
        /// Now is strictly between the season's start and end; a season without either isn't.
        /// </summary>
        bool IsAvailableTime()
        {
            if (lastSeason == null || lastSeason.startTime == null || lastSeason.endTime == null)
                return false;

            var now = SilvervineServerEngine.Timestamp.FromDateTime(DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC);
            return lastSeason.startTime.Value < now && now < lastSeason.endTime.Value;
        }
    }
}
