using System;
using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.UI;
using ZenviRen.UI.DeulResult;
using ZenviRen.UI.PVP;

/// <summary>
/// The duel's states: the duel itself and the result screens after it.
/// </summary>
public partial class MVStateModule
{
    public class SwitchToDuel : MessageBase
    {
        public DuelParameter DuelParameter;
        public DuelSceneParameter DuelSceneParameter;
    }

    /// <summary>
    /// A duel the server has made (PVP, challenge): it comes whole.
    /// </summary>
    public class SwitchToPvP : MessageBase
    {
        public DuelParameter DuelParameter;
        public DuelSceneParameter DuelSceneParameter;
        public Duel Duel;
    }

    public class SwitchToDuelResult : MessageBase
    {
        public ResultView.ShowResultView PvpData;
        public StageDataBase StageData;
        public bool IsWin;
        public DuelSceneParameter DsParam;
        public List<IEnumerable<MailRewardData>> Rewards;
        public DuelResultUI.ChallengeResultData ChallengeResultData;
        public DuelResultUI.InfinityResultData InfinityReulstData;
        public string LastAttackerName;
        public string MyLeaderName;
    }

    public class SwitchToRankResult : MessageBase
    {
        public ResultView.ShowResultView PvpData;
        public bool IsWin;
        public bool LastWin;
        public PlayerNo MyPlayerNo;
        public PVPDuelSceneParameter DsParam;
        public TimeSpan ElapsedTime;
        public List<IEnumerable<MailRewardData>> Rewards;
    }

    public class SwitchToLabArenaResult : MessageBase
    {
        public ResultView.ShowResultView PvpData;
        public bool IsWin;
        public PlayerNo MyPlayerNo;
        public PVPDuelSceneParameter DsParam;
        public List<IEnumerable<MailRewardData>> Rewards;
    }

    [Handler]
    void OnHandle(SwitchToDuel msg) { Switch(State.Duel, msg); }

    [Handler]
    void OnHandle(SwitchToPvP msg) { Switch(State.Duel, msg); }

    [Handler]
    void OnHandle(SwitchToDuelResult msg) { Switch(State.DuelResult, msg); }

    [Handler]
    void OnHandle(SwitchToRankResult msg) { Switch(State.RankResult, msg); }

    [Handler]
    void OnHandle(SwitchToLabArenaResult msg) { Switch(State.LabArenaResult, msg); }
}
