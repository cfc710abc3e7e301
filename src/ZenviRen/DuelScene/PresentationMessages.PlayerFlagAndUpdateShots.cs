/*
 * Shots that each queue one UI update message: clearing a player flag, refreshing a slot's notice
 * count, toggling a slot lock and setting wave progress text. Each adds its message at the shot's
 * current duration; only the notice shot advances duration, and only when it has a card and isETB
 * is set.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class UnsetPlayerFlagMessage : PresentationMessageBase
    {
        public PlayerNo     PlayerNo;
        public PlayerFlag   PlayerFlag;
    }
    
    class UnsetPlayerFlagShot : PresentationShotBase
    {
        /// <summary>
        /// Leaves duration unchanged, so the flag clear takes no time on the timeline.
        /// </summary>
        public UnsetPlayerFlagShot(PlayerNo playerNo, PlayerFlag playerFlag)
        {
            messages.Add(duration, new UnsetPlayerFlagMessage{
                PlayerNo   = playerNo,
                PlayerFlag = playerFlag,
            });
        }
    }

    public class UpdateNoticeShot : PresentationShotBase
    {
        public UpdateNoticeShot(PlayerNo playerNo, SlotEnum slotEnum_, int noticeCount_, CardDesc card, bool isETB, RecruitOption option_)
        {   
            // With a card the update is queued on the timeline; without one it is dispatched at
            // once and this shot adds no messages.
            if (card != null)
            {
                if (isETB)
                {
                    messages.Add(duration, new ShowCenterCardMessage() 
                    {
                        CardToShow = card,
                        Option = option_,
                    });
                    // The notice update waits for the center card to fade in, stay and fade out;
                    // with 0.2, 1.0 and 0.2 it lands 1.4 after the shot's starting duration.
                    duration += PresentationDataRepository.Data.Common.ShowCenterCardFadeInDuration;
                    duration += PresentationDataRepository.Data.Common.ShowCenterCardWaitDuration;
                    duration += PresentationDataRepository.Data.Common.ShowCenterCardFadeOutDuration;
                }
                
                messages.Add(duration, new NoticeUpdateMessage
                {
                    playerNo = playerNo,
                    Card = card,
                    SlotEnum = slotEnum_,
                    NoticeCount = noticeCount_,
                    IsETB = isETB,
                });
            }
            else
            {
                // Sent immediately instead of being queued, with no Card and IsETB left at its
                // default, so it does not wait on the timeline.
                new NoticeUpdateMessage
                {
                    playerNo = playerNo,
                    SlotEnum = slotEnum_,
                    NoticeCount = noticeCount_,
                }.Dispatch(null);
            }
        }
    }
    
    public class UpdateSlotLockShot : PresentationShotBase
    {
        // Changes to the locked card
        public UpdateSlotLockShot(SlotEnum slotEnum_, bool isLocked)
        {
            messages.Add(duration, new UpdateSlotLockMessage
            {
                SlotEnum = slotEnum_,
                IsLocked = isLocked,
            });
        }
    }
    
    public class UpdateWaveShot : PresentationShotBase
    {
        public UpdateWaveShot(string turn, string clear, string failed)
        {
            messages.Add(duration, new SetWaveProgressMessage
            {
                Turn = turn,
                Clear = clear,
                Failed = failed,
            });
        }
    }
}
