/*
 * UI messages that set a player's lines active or inactive, hide all popups, start or restart the
 * turn timer, and restart the duel. Only the line message and the timer-start message carry data.
 */
using EvtaRel;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// 전투라인의 슬롯에 배열하기 시작
    /// </summary>
    public class SetActiveLinesMessage : PresentationMessageBase
    {
        public PlayerNo PlayerNo;
        public bool Active;
    }

    public class HideAllPopUpUIMessage : PresentationMessageBase
    {
    }

    public class StartTurnTimerMessage : PresentationMessageBase
    {
        public bool IsMyTurn;
        public float TurnTime;
    }

    public class RestartTurnTimerMessage : PresentationMessageBase
    {
    }

    public class RestartDuelMessage : PresentationMessageBase
    {
    }
}
