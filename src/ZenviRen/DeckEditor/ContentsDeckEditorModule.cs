/*
 * Module behind the per-content deck editor screen. Initialize maps the deck type to a duel type
 * and sends it to the UI. The UI's StartDuel message then either starts a slot-machine duel or
 * switches lab-arena play to matching. ShowLabArenaRankPopup opens the rank popup, filled from
 * season and ranking reads when a season is running.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.UI.DeckEditor;
using ZenviRen.UI.RankingArena;
using EvtaRel.Duel;
using Melvezo;
using ZenviRen.DuelScene;
using ZenviRen.UI.Modal;
using UnityEngine;

namespace ZenviRen.DeckEditor
{
    public class ContentsDeckEditorModule : Module
    {
        [Injection] private LabArenaModule labArenaModule;
        private bool isStartLabArena;
        private DeckType deckType;

        public void Initialize(DeckType deckType)
        {
            this.deckType = deckType;

            // Only the lab arena and roulette deck types have an editor here, and roulette plays
            // as SlotPVP.
            switch (deckType)
            {
                case DeckType.Laboratory_Arena:
                    new ContentsDeckEditorUI.Initialize
                    {
                        DuelType = DuelType.LabArena
                    }.Dispatch();
                    break;

                case DeckType.Laboratory_Roulette:
                    new ContentsDeckEditorUI.Initialize
                    {
                        DuelType = DuelType.SlotPVP
                    }.Dispatch();
                    break;

                default:
                    Debug.LogWarning("개별 덱에디터가 없는 컨텐츠입니다.");
                    break;
            }
        }

        [Handler]
        void Handler(ContentsDeckEditorUI.StartDuel msg)
        {
            switch (msg.DuelType)
            {
                case DuelType.SlotPVE:
                case DuelType.SlotPVP:
                    DuelFactory.CreateSlotMachineDuel();
                    break;
                case DuelType.LabArena:

                    // Nothing in this class clears the flag, so the matching switch happens at
                    // most once per module instance, and later LabArena StartDuel messages do
                    // nothing.
                    if (isStartLabArena == false && labArenaModule.IsRunningSeason(true))
                    {
                        MVStateModule.SwitchToMatching switchMatchingMessage = new MVStateModule.SwitchToMatching(msg.DuelType);
                        switchMatchingMessage.Dispatch();
                        isStartLabArena = true;
                    }
                    break;

                default:
                    Debug.LogWarning("개별 덱에디터가 없는 컨텐츠입니다.");
                    break;
            }
        }

        [Handler]
        void Handler(ContentsDeckEditorUI.ShowLabArenaRankPopup msg)
        {
            // With no running season the popup still opens, with empty rank lists and no end time.
            if (labArenaModule.IsRunningSeason(false) == false)
            {
                ModalModule.OpenLabArenaRankPopup openLabArenaRankPopup = new ModalModule.OpenLabArenaRankPopup
                {
                    MyRankList = new List<ArenaScrollData>(),
                    Top100RankList = new List<ArenaScrollData>()
                };
                openLabArenaRankPopup.EndTime = null;

                openLabArenaRankPopup.Dispatch();
            }
            else
            {
                // Ranking is read only after the season info arrives, inside its callback, so the
                // popup opens once both reads have returned.
                labArenaModule.ReadSeasonInfo(seasonResult => labArenaModule.ReadRanking(rankingResult =>
                {
                    // End time prefers the last season's end and uses the schedule's end when that
                    // is null. Both rank lists pair each ranker with its entry in userCaches by
                    // userId.
                    ModalModule.OpenLabArenaRankPopup openLabArenaRankPopup = new ModalModule.OpenLabArenaRankPopup
                    {
                        EndTime = seasonResult.lastSeason.endTime ?? seasonResult.schedule.endTime,
                        MyRankList = rankingResult.nearbyRankers.Select(x =>
                        ArenaScrollData.CreateLabArenaScrollData(x, rankingResult.userCaches[x.userId])).ToList(),
                        Top100RankList = rankingResult.topRankers.Select(x =>
                        ArenaScrollData.CreateLabArenaScrollData(x, rankingResult.userCaches[x.userId])).ToList()
                    };

                    openLabArenaRankPopup.Dispatch();
                }));
            }
        }
    }
}
