using System.Collections.Generic;

using EvtaRel;

namespace ZenviRen.Presentation
{
    #region 버릴 수 있는 효과로 핸드의 카드를 버림
    // 카드를 클릭해서 버릴 때에만 해당한다.
    public class DiscardMyCardMessage : PresentationMessageBase
    {
        /// <summary>
        /// A click discard names one card by id. The bulk discards carry lists of CardDesc.
        /// </summary>
        public int CardIdToDiscard;
    }
    // 드로우 페이즈 처음에 모두 버림
    public class DiscardMyCardsMessage : PresentationMessageBase
    {
        public List<CardDesc> CardsToDiscard;
    }

    public class DiscardOpponentCardMessage : PresentationMessageBase
    {
        public List<CardDesc> CardsToDiscard;

        /// <summary>
        /// 보관을 위한 여부. 보관소에서의 연출이 필요하다.
        /// </summary>
        public bool MoveToLibrary;
    }
    #endregion
}
