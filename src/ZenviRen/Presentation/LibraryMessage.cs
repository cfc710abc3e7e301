/*
 * Two player-scoped library messages, each carrying one card count: one adds cards, the other
 * updates the count.
 */
namespace ZenviRen.Presentation
{
    #region 여는 덱에 카드를 추가 (보관소 발동)
    // 보관소에 넣기
    public class AddCardsToLibraryMessage : PlayerMessageBase
    {
        public int Count;
    }
    #endregion

    #region 여는 덱에 카드를 추가/삭제 (덱에서 카드를 뽑을 때 장수만 감소)
	public class UpdateLibraryMessage : PlayerMessageBase
	{
		public int Count;
	}
    #endregion
}
