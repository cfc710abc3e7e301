/*
 * Hand messages: the own-hand one carries a full card, its level and an animation flag, while the
 * opponent one carries only a count.
 */
using EvtaRel;

namespace ZenviRen.Presentation
{
    #region 핸드에 카드를 추가
    public class AddMyHandCardMessage : PresentationMessageBase
    {
        public CardDesc CardToAdd;
        public int Level;
        public bool ShowAnimation;
    }
    #endregion

    #region 핸드에 카드를 추가 (AI)

    public class AddOpponentHandCardMessage : PresentationMessageBase
    {
        public int Count;
    }

    #endregion
}
