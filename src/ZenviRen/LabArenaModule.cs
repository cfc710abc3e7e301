/*
 * Wraps the lab arena's server calls and chains them into the flows the screens need. Each Init
 * method makes its RPC reads one after another inside their success callbacks, then hands the
 * combined results to the caller's callback. That callback runs only if every call in the chain
 * succeeds; failures are logged, or, when no season is running, answered with a dialog or the
 * notSeason callback. ReadSeasonInfo and ReadSeasonRecord cache the latest season and the player's
 * record in fields. The time and season checks read those cached values, so they reflect only the
 * most recent fetch.
 */
using System;
using System.Linq;
using System.Text;
using Melvezo;
using ZenviRen.Protocol;
using EvtaRel;
using SELRINOR.Network;
using DB = ZenviRen.Data.DB;
using ZenviRen.UI.Modal;

namespace ZenviRen
{
    class LabArenaModule : Module
    {
        /// <summary>
        /// Overwritten on every successful ReadSeasonInfo; IsAvailableTime and IsRunningSeason read
        /// it, so before the first fetch it is null and both report false.
        /// </summary>
        PVPSeason lastSeason;
        /// <summary>
        /// Set only when ReadSeasonRecord succeeds, so it holds the record from the last successful
        /// read, or null if none has succeeded; InitLabArenaResult hands it to notSeason.
        /// </summary>
        SeasonRecordRow myRecord;

        public LabArenaModule()
        {
        }
        /// <summary>
        /// Reads season info, then reward info, and passes both wrapped to info; if either call
        /// fails the failure is only logged and info is never called.
        /// </summary>
        public void InitLabArenaState(Action<CurrentSeasonStatus, SeasonEndReward> info)
        {
            ReadSeasonInfo((seasonResult) =>
            {
                ReadRewardInfo((rewardResult) =>
                {
                    CurrentSeasonStatus seasonStatus = new CurrentSeasonStatus(seasonResult);
                    // A null reward result gives a null SeasonEndReward rather than an empty one,
                    // so callers must check it.
                    SeasonEndReward seasonEndReward = rewardResult == null ? null : new SeasonEndReward(rewardResult);

                    info(seasonStatus, seasonEndReward);
                });
            });
        }
        /// <summary>
        /// Checks the cached season first, so a prior ReadSeasonInfo is needed; when no season is
        /// running nothing is read and info is never called. Otherwise it reads the record, season
        /// info and ranking in that order and passes the record's tierScore as the int.
        /// </summary>
        public void InitLabArenaInfo(Action<LabArena_ReadSeasonInfo.Ret, LabArena_ReadRanking.Ret, int> info)
        {
            if (IsRunningSeason(false))
            {
                this.ReadSeasonRecord((recordResult) =>
                {
                    ReadSeasonInfo((seasonResult) =>
                    {
                        ReadRanking((rankingResult) =>
                        {
                            info(seasonResult, rankingResult, recordResult.tierScore);
                        });
                    });
                });
            }
        }
        /// <summary>
        /// Refreshes season info and schedules a local push for the season's end. It then either
        /// reads the record and ranking for info, or calls notSeason with the cached record, both
        /// when now is outside the season and when the record read answers NOT_IN_SEASON.
        /// </summary>
        public void InitLabArenaResult(Action<SeasonRecordRow, LabArena_ReadRanking.Ret> info, Action<SeasonRecordRow> notSeason)
        {
            ReadSeasonInfo((seasonResult) =>
            {
                lastSeason = seasonResult.lastSeason;

                if (lastSeason != null)
                {
                    if (lastSeason.endTime != null && lastSeason.endTime.HasValue)
                    {
                        // The server end time is read as UTC and converted to device local time,
                        // and the push goes one hour earlier: a season ending at 21:00 local gets
                        // a push at 20:00.
                        DateTime endtime = TimeZone.CurrentTimeZone.ToLocalTime(((SilvervineServerEngine.Timestamp)lastSeason.endTime).ToDateTime(SilvervineServerEngine.Timezone.UTC));
                        DateTime alaramtime = endtime.AddHours(-1);

                        new Melvezo.ToyModule.ToyLocalPush()
                        {
                            pushMsg = DB.LocalizationDataRepository.TranslateText("Text/Push/LabArenaEnd"),
                            localPushType = Melvezo.ToyModule.LocalPushType.LabArenaClose,
                            sendTime = alaramtime
                        }.Dispatch();
                        
                        UnityEngine.Debug.LogFormat("set push - lab arena season endtime alarm : {0}", alaramtime);
                    }
                }

                if (IsAvailableTime())
                {
                    ReadSeasonRecord((recordResult) =>
                    {
                        ReadRanking((rankingResult) =>
                        {
                            info(recordResult, rankingResult);
                        });
                    }, () => {notSeason(this.myRecord);});
                }
                else
                {
                    notSeason(this.myRecord);
                }
            });
        }

        #region RPC
        /// <summary>
        /// lastSeason is overwritten before success runs, so the time checks see the new season
        /// inside success; on failure only the message is logged.
        /// </summary>
        public void ReadSeasonInfo(Action<LabArena_ReadSeasonInfo.Ret> success)
        {
            var rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            rpc.LabArena.ReadSeasonInfoAsync((result) =>
            {
                this.lastSeason = result.lastSeason;
                success(result);
            }, (result) =>
            {
               Melvezo.Trace.Error("ReadSeasonInfoAsync is Failed: " + result.msg);
            });
        }
        /// <summary>
        /// Caches the record in myRecord before calling success. A NOT_IN_SEASON reply calls fail
        /// if one was given; any other failure is only logged and neither callback runs.
        /// </summary>
        public void ReadSeasonRecord(Action<SeasonRecordRow> success, Action fail = null)
        {
            var rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            rpc.LabArena.ReadSeasonRecordAsync((result) =>
            {
                this.myRecord =  result.record;
                success(result.record);
            }, (result) =>
            {
                if (result.msg == "NOT_IN_SEASON")
                {
                    if (fail != null) fail();
                }
                else
                {
                    Melvezo.Trace.Error("ReadSeasonRecordAsync is Failed: " + result.msg);
                }
            });
        }
        /// <summary>
        /// On NOT_IN_SEASON it shows a dialog instead of calling success, and confirming it returns
        /// to the main menu unless that is already the current state; other failures are only
        /// logged.
        /// </summary>
        public void ReadRanking(Action<LabArena_ReadRanking.Ret> success)
        {
            var rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            rpc.LabArena.ReadRankingAsync((result) =>
            {
                success(result);
            }, (result) =>
            {
                if(result.msg == "NOT_IN_SEASON")
                {
                    // The message is the localized lab arena name and a second localized text
                    // joined by one space.
                    StringBuilder stb = new StringBuilder();
                    stb.Append(DB.LocalizationDataRepository.TranslateText("Text/UIHistory/UIHistoryData/Name/LabArena"));
                    stb.Append(" ");
                    stb.Append(DB.LocalizationDataRepository.TranslateText("Text/Popup/VersionCheck/Quit"));
                    new ModalModule.OpenDialogueMessage()
                    {
                        Description = stb.ToString(),
                        ConfirmText = DB.LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                        OnConfirmAction = () =>
                        {
                            var stateModule = Melvezo.GameSystem.FindModule<MVStateModule>();
                        if (stateModule.CurrentState != MVStateModule.State.MainMenu)
                            new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch(null);
                        }
                        
                    }.Dispatch(null);;
                }
                else
                {
                    Melvezo.Trace.Error("ReadRankingAsync is Failed: " + result.msg);
                }
            });
        }
        /// <summary>
        /// Same handling as ReadRanking, with from passed unchanged to the server request.
        /// </summary>
        public void ReadTopRanking(int from, Action<LabArena_ReadTopRanking.Ret> success)
        {
            var rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            rpc.LabArena.ReadTopRankingAsync(from, (result) =>
            {
                success(result);
            }, (result) =>
            {
                if (result.msg == "NOT_IN_SEASON")
                {
                    StringBuilder stb = new StringBuilder();
                    stb.Append(DB.LocalizationDataRepository.TranslateText("Text/UIHistory/UIHistoryData/Name/LabArena"));
                    stb.Append(" ");
                    stb.Append(DB.LocalizationDataRepository.TranslateText("Text/Popup/VersionCheck/Quit"));
                    new ModalModule.OpenDialogueMessage()
                    {
                        Description = stb.ToString(),
                        ConfirmText = DB.LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                        OnConfirmAction = () =>
                        {
                            var stateModule = Melvezo.GameSystem.FindModule<MVStateModule>();
                            if (stateModule.CurrentState != MVStateModule.State.MainMenu)
                                new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch(null);
                        }

                    }.Dispatch(null); ;
                }
                else
                {
                    Melvezo.Trace.Error("ReadTopRankingAsync is Failed: " + result.msg);
                }
            });
        }
        /// <summary>
        /// Failures are only logged, so success, and any chain waiting on it such as
        /// InitLabArenaState, does not run.
        /// </summary>
        public void ReadRewardInfo(Action<LabArena_ReadRewardInfo.Ret> success)
        {
            var rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            rpc.LabArena.ReadRewardInfoAsync((result) =>
            {
                success(result);
            }, (result) =>
            {
               Melvezo.Trace.Error("ReadRewardInfoAsync is Failed: " + result.msg);
            });
        }
        /// <summary>
        /// success receives no data from the reply; a failure is only logged.
        /// </summary>
        public void ReceiveReward(Action success)
        {
            var rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            rpc.LabArena.ReceiveRewardAsync((result) =>
            {
                success();
            }, (result) =>
            {
               Melvezo.Trace.Error("ReceiveRewardAsync is Failed: " + result.msg);
            });
        }
        #endregion
        /// <summary>
        /// Running means the current time lies strictly between the cached season's start and end
        /// and its phase is Running. With showMessage set, a non-running season also opens the same
        /// back-to-main-menu dialog ReadRanking uses.
        /// </summary>
        public bool IsRunningSeason(bool showMessage)
        {
            // When lastSeason is null IsAvailableTime returns false, so the && stops before
            // lastSeason.phase is read.
            bool isRunningSeason = IsAvailableTime() && lastSeason.phase == SeasonPhase.Running;

            if (isRunningSeason == false)
            {
                if (showMessage)
                {
                    StringBuilder stb = new StringBuilder();
                    stb.Append(DB.LocalizationDataRepository.TranslateText("Text/UIHistory/UIHistoryData/Name/LabArena"));
                    stb.Append(" ");
                    stb.Append(DB.LocalizationDataRepository.TranslateText("Text/Popup/VersionCheck/Quit"));
                    new ModalModule.OpenDialogueMessage()
                    {
                        Description = stb.ToString(),
                        ConfirmText = DB.LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                        OnConfirmAction = () =>
                        {
                            var stateModule = Melvezo.GameSystem.FindModule<MVStateModule>();
                            if (stateModule.CurrentState != MVStateModule.State.MainMenu)
                                new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch(null);
                        }
                    }.Dispatch(null);
                }
            }
            return isRunningSeason;
        }
        /// <summary>
        /// Compares now in UTC with the cached season's bounds. A missing start or end is replaced
        /// by now itself, and the strict comparisons then fail: with a start but no end, end equals
        /// now and now &lt; end is false. Exactly at the start or end time also counts as
        /// unavailable.
        /// </summary>
        private bool IsAvailableTime()
        {
            var timestamp = SilvervineServerEngine.Timestamp.FromDateTime(DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC);
            var startTimestamp = timestamp;
            var endTimestamp = timestamp;

            if (lastSeason != null && lastSeason.startTime != null && lastSeason.startTime.HasValue)
            {
                startTimestamp = lastSeason.startTime.Value;
            }

            if (lastSeason != null && lastSeason.endTime != null && lastSeason.endTime.HasValue)
            {
                endTimestamp = lastSeason.endTime.Value;
            }

            return startTimestamp < timestamp && timestamp < endTimestamp;
        }
        public class CurrentSeasonStatus
        {
            public bool Valid;
            public SilvervineServerEngine.Timestamp StartTime;
            public SilvervineServerEngine.Timestamp? EndTime;

            public CurrentSeasonStatus(LabArena_ReadSeasonInfo.Ret season)
            {
                var lastSeason = season.lastSeason;

                // Valid is false when there is no season or it lacks a start time, and both times
                // are then Timestamp.MinValue; when valid, EndTime is copied as is and can still
                // be null.
                if (lastSeason == null || !lastSeason.startTime.HasValue)
                {
                    Valid = false;
                    StartTime = SilvervineServerEngine.Timestamp.MinValue;
                    EndTime = SilvervineServerEngine.Timestamp.MinValue;
                }
                else
                {
                    Valid = true;
                    StartTime = lastSeason.startTime.Value;
                    EndTime = lastSeason.endTime;
                }
            }
        }
        public class SeasonEndReward
        {
            public bool Available;
            public int SeasonNumber;
            public string Tier;
            public int Rank;
            public int Score;

            /// <summary>
            /// A null rank becomes 0; without a record, SeasonNumber, Tier and Score keep their
            /// defaults of 0, null and 0.
            /// </summary>
            public SeasonEndReward(LabArena_ReadRewardInfo.Ret rewardInfo)
            {
               Available = rewardInfo.available;
               this.Rank = (rewardInfo.rank==null) ? 0 : (int)rewardInfo.rank;

                if(rewardInfo.record != null)
                {
                    // Takes the text after the last colon of rankingName as a number and adds one:
                    // a name ending in ":4" gives season 5.
                    SeasonNumber= rewardInfo.record.rankingName.Split(':').Last().ToInt()+1;
                     Tier = rewardInfo.record.tier;
                     Score = rewardInfo.record.tierScore;
                }
            }
        }
    
    }
}
