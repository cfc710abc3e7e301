/*
 * Card draw messages: the own-side message carries one card with its level and the library count,
 * while the opponent message carries a list of cards, a library count and a replaced flag.
 */
using System.Collections.Generic;

using EvtaRel;

namespace ZenviRen.Presentation
{
    #region 내 카드 뽑기
    // 클릭한 카드를 뽑을 때 사용
    public class DrawMyCardMessage : PresentationMessageBase
    {
        public CardDesc CardToDraw;
        public int Level;
        public int LibraryCount;
    }
    #endregion

    #region A.I 카드 뽑기
    public class DrawOpponentCardMessage : PresentationMessageBase
    {
        public List<CardDesc> Cards;
        public int LibraryCount;
        public bool IsReplaced;
    }
    #endregion
}
