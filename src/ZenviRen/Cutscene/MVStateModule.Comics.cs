using System;
using System.Collections.Generic;
using EvtaRel.Duel;
using Melvezo;

public partial class MVStateModule
{
    /// <summary>
    /// A campaign stage's comics, or a special mission's intro: the book plays, then the next
    /// action (by default back to the world map, or to the special missions).
    /// </summary>
    static partial void CreateComicsStateModules(State state, MessageBase msg, List<IModule> modules, ref Action onEntered)
    {
        var comics = new ZenviRen.Cutscene.ComicsBookModule();
        modules.Add(new ZenviRen.Cutscene.ComicsTransitionModule());
        modules.Add(comics);
        if (state == State.CampaignComics)
        {
            var toComics = (SwitchToCampaignComics)msg;
            onEntered = () =>
            {
                comics.InitStageInfo(DuelType.CampaignStage, toComics.ComicsStageID);
                comics.Play(toComics.NextAction ?? (() => new SwitchToWorldmap { InitialStageID = toComics.ComicsStageID }.Dispatch()));
            };
        }
        else
        {
            var toIntro = (SwitchToSpecialMissionIntro)msg;
            onEntered = () =>
            {
                comics.InitStageInfo(DuelType.SpecialMission, toIntro.StageID);
                comics.Play(toIntro.NextAction ?? (() => new SwitchToState(State.SpecialMission).Dispatch()));
            };
        }
    }
}
