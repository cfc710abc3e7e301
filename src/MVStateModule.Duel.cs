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
using ZenviRen.Cutscene;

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

    /// <summary>
    /// The duel scene: the board and hands, the presentation, the main module, the duel's own
    /// modules (DuelFactory.CreateDuelModules for its type), the event cards' use guide and the end
    /// module, which take the others in, and the duel's debug menu (its button opens the options).
    /// Once they are in, the duel is made (or the one that came whole is set) and the entrance
    /// starts it, unless it came past its start.
    /// </summary>
    static partial void CreateDuelStateModules(MessageBase msg, List<IModule> modules, ref Action onEntered)
    {
        DuelParameter duelParameter;
        DuelSceneParameter duelSceneParameter;
        Duel duel = null;

        var toPvp = msg as SwitchToPvP;
        if (toPvp != null)
        {
            duelParameter = toPvp.DuelParameter;
            duelSceneParameter = toPvp.DuelSceneParameter;
            duel = toPvp.Duel;
        }
        else
        {
            var toDuel = (SwitchToDuel)msg;
            duelParameter = toDuel.DuelParameter;
            duelSceneParameter = toDuel.DuelSceneParameter;
        }

        modules.Add(new ZenviRen.HistoryModule());
        modules.Add(new BattlefieldModule());
        modules.Add(new AllOutAttackOptionModule());
        modules.Add(new AllOutAttackPresentationModule());
        modules.Add(new MatchingLineModule());
        modules.Add(new ZenviRen.UI.DetailCardModule());
        modules.Add(new LeaderInfoPopupModule());
        modules.Add(new MyPlayerHandModule());
        modules.Add(new OpponentPlayerHandModule());
        modules.Add(new StartPVEModule());
        // With SaveObserveData the duel is recorded, from its start, for the replay.
        if (GameSystem.Config.GetBool("SaveObserveData", false))
            modules.Add(new ZenviRen.ObserveDataModule());
        modules.Add(new CutsceneController());
        modules.Add(new PresentationInterpreter());
        modules.Add(new DuelSceneMainModule());
        // The duel's own modules take the main module in (ObjectiveController).
        modules.AddRange(DuelFactory.CreateDuelModules(duelParameter.Type));
        modules.Add(new UseGuideModule());
        AddShotFactories(modules);
        modules.Add(new TriggerShotModule());
        modules.Add(new DuelSceneEndModule());
        modules.Add(new ZenviRen.DebugMenu.DebugMenuController());

        onEntered = () =>
        {
            if (duel != null)
                DuelFactory.InitDuel(duelParameter, duelSceneParameter, duel);
            else
                DuelFactory.InitDuel(duelParameter, duelSceneParameter);

            // A saved duel taken up past its start (DuelSnapshot.LoadJsonDuel) goes on where it
            // stood: the entrance shows its hand and does not start it again.
            GameSystem.FindModule<DuelSceneMainModule>().ShowDuelStartPresentation(duel != null && duel.Turn > 0
                ? GameSystem.FindModule<ZenviRen.DuelModule>().InitializeDrawMyHand : (Action)DuelFactory.StartDuel);
        };
    }

    /// <summary>
    /// The presentation's shot factories, which turn the duel's executions into shots.
    /// </summary>
    static void AddShotFactories(List<IModule> modules)
    {
        modules.Add(new CombatShotFactory());
        modules.Add(new PresentationShotFactory());
        modules.Add(new TriggerShotFactory());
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
