/*
 * Keeps only the card rewards from a mail reward list and, among those, the ones that name a
 * random box. If there are any, it prepares their product names and a card pack data keyed by the
 * first such reward's box name. TryToOpenRandomBoxAndPopup repeats the emptiness check, so it
 * returns false without dispatching whenever Initialize never ran.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.UI.Shop;
using Melvezo;

namespace ZenviRen.UI.Modal
{
	
	/// <summary>
	/// 우편보상에서 랜덤박스 안의 카드들을 보여준다.
	/// 
	/// 랜덤박스는 사용하지 않으나, 
	/// 거시적인 시각에서는 랜덤박스 안의 카드들을 보여준다.
	/// </summary>
	public class RandomBoxWithinPopupMessage
	{
		IEnumerable<MailCardRewardData> mailRewards;
		IEnumerable<MailCardRewardData> cardsFromRandomBox;
		List<string> cardNamesInRandomBox;
		RandomBoxCardPackData randomBoxCardPackData;
		
		public RandomBoxWithinPopupMessage(List<MailRewardData> mailReward)
		{
			mailRewards = mailReward.OfType<MailCardRewardData>();
			CollectCardsFromRandomBox();
			if (HasCardsInRandomBox())
			{
				Initialize();
			}
		}
		
		
		private void CollectCardsFromRandomBox()
		{
			// OfType and Where are deferred queries over the caller's list. Each later Any, First
			// or Select walks that list again and sees any change made to it after construction.
			cardsFromRandomBox = 
				mailRewards.Where(mailRewardData => !mailRewardData.RandomName.IsNullOrEmpty());
		}
		
		private void Initialize()
		{
			cardNamesInRandomBox = 
				cardsFromRandomBox
					.Select(mailRewardData => mailRewardData.ProductName)
					.ToList();
				
			var converter = new RandomBoxCardPackDataConverter(BelongedRandomBoxName());
			randomBoxCardPackData = converter.RandomBoxCardPackData;
		}
		
		
		public bool TryToOpenRandomBoxAndPopup(System.Action callBack)
		{
			if (HasCardsInRandomBox())
			{
				new Presentation.ShowRandomBox
				{
					CardNames = cardNamesInRandomBox,
					CardPackData = randomBoxCardPackData,
					OnComplete = callBack
				}.Dispatch();

				return true;
			}

			return false;
		}
		
		private bool HasCardsInRandomBox() => cardsFromRandomBox.Any();

		// 일부러 콜렉팅 된 카드들 중 최수 인덱스 변수를 사용한다.
		private string BelongedRandomBoxName()
		{
			// First throws on an empty sequence, so this is only called from Initialize after
			// HasCardsInRandomBox returned true.
			var firstReward = cardsFromRandomBox.First();
			return firstReward.RandomName;
		}
	}
}
