/*
 * Builds the draw-to-hand shots. For the local player, each card becomes its own timed message
 * with a falling library count. The opponent's cards go out as one message whose length grows with
 * the card count. AddMyCardShot does its work in Build, while the Script variants do it in the
 * constructor.
 */
namespace ZenviRen.DuelScene
{
	using System;
	using System.Collections.Generic;
	using ZenviRen.Data;
	using static ZenviRen.Data.DB;
	using ZenviRen.Presentation;
	using EvtaRel;

	public class AddMyCardShot : PresentationShotBase
	{
		/// <summary>
		/// Holds the deferred build, so card effect preloads and messages happen only when Build
		/// runs, not at construction.
		/// </summary>
		Func<float> buildFunc;
		
		public AddMyCardShot(List<CardDesc> cards, int libraryCnt)
		{
			this.buildFunc = () =>
			{
				for (int i = 0; i < cards.Count; i++)
				{
					CardDesc card = cards[i];
						
					EffectPreload.TryLoadCardEffects(card.Name);
					// Library count shown for this draw: with three cards and libraryCnt 10 it
					// reads 12, 11, then 10, so the last card shows the passed count.
					int _libraryCnt = libraryCnt + (cards.Count - i - 1);
					DrawMyCardMessage message = new DrawMyCardMessage
					{
						CardToDraw = card,
						Level = card.Level,
						LibraryCount = _libraryCnt,
					};
					this.messages.Add(this.duration, message);
					
					// Every card but the last is spaced by AddMyHandCardDuration; the last adds
					// DrawMyCardDuration instead.
					this.duration += i + 1 != cards.Count ? PresentationDataRepository.Data.PlayerHand.AddMyHandCardDuration : PresentationDataRepository.Data.PlayerHand.DrawMyCardDuration;
				}
		
				return this.duration;
			};
		}

		public override float Build()
		{
			return this.buildFunc.Invoke();
		}
	}

	public class AddEnemyCardShot : PresentationShotBase
	{
		public AddEnemyCardShot(List<CardDesc> cards, int libraryCnt, bool isReplaced = false)
		{
			this.messages.Add(this.duration, new DrawOpponentCardMessage { Cards = cards, LibraryCount = libraryCnt, IsReplaced = isReplaced});
			// Three cards take the fixed delay plus three AddOpponentHandCardDuration steps.
			this.duration += PresentationTimingConstants.AddOpponentHandCardDelay + PresentationTimingConstants.AddOpponentHandCardDuration * cards.Count;
		}
	}
	
	public class AddMyCardShotScript : PresentationShotBase
	{
		public AddMyCardShotScript(List<CardDesc> cards, int libraryCnt)
		{
			for (int i = 0; i < cards.Count; i++)
			{
				CardDesc card = cards[i];
					
				EffectPreload.TryLoadCardEffects(card.Name);
				int _libraryCnt = libraryCnt + (cards.Count - i - 1);

				DrawMyCardMessage message = new DrawMyCardMessage
				{
					CardToDraw = card,
					Level = card.Level,
					LibraryCount = _libraryCnt,
				};
				this.messages.Add(this.duration, message);
					
				// Unlike AddMyCardShot, every card, the last included, advances by
				// AddMyHandCardDuration.
				this.duration += PresentationDataRepository.Data.PlayerHand.AddMyHandCardDuration;
			}
		}
	}
	
	public class AddEnemyCardShotScript : PresentationShotBase
	{
		public AddEnemyCardShotScript(List<CardDesc> cards, int libraryCnt)
		{
			this.messages.Add(this.duration, new DrawOpponentCardMessage { Cards = cards, LibraryCount = libraryCnt });
			this.duration += PresentationTimingConstants.AddOpponentHandCardDelay + PresentationTimingConstants.AddOpponentHandCardDuration * cards.Count;
		}
	}
}
