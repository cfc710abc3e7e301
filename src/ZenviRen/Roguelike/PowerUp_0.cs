/*
 * Concrete power-ups, each pairing a condition with the powers it creates. Some heal by values[0]
 * after or during a duel. Others apply only once, using a flag set in CreatePowers. One gives a
 * resource after a rewarded duel, and one removes HP changes from a power list.
 */
using EvtaRel;
using ZenviRen.Data;
using System.Collections.Generic;

namespace ZenviRen.Roguelike
{
	/// <summary>
	/// 전투 승리시 리더 Hp 회복
	/// </summary>
	public class PowerUp_0 : PowerUpBase
	{
		public PowerUp_0(PowerUpData data)
			: base(data)
		{ }

		/// <summary>
		/// values[0] is the heal amount. PowerUp_A1 uses the same value but fires only while the
		/// duel is still going.
		/// </summary>
		protected int DeltaHp { get { return values[0]; } }

		public override bool CheckCondition(DuelModule duelModule)
		{
			return duelModule != null && duelModule.Duel.IsDuelEnd;
		}

		public override IPower[] CreatePowers()
		{
			return new IPower[] { new AddHp(DeltaHp) };
		}
	}

	/// <summary>
	/// 아군 카드 출진 시 리더 Hp 회복
	/// </summary>
	public class PowerUp_A1 : PowerUpBase
	{
		public PowerUp_A1(PowerUpData data)
			: base(data)
		{ }

		private int DeltaHp { get { return values[0]; } }

		public override bool CheckCondition(DuelModule duelModule)
		{
			return duelModule != null
				&& !duelModule.Duel.IsDuelEnd;
		}

		public override IPower[] CreatePowers()
		{
			return new IPower[] { new AddHp(DeltaHp) };
		}
	}

	/// <summary>
	/// 카드 등급 상향
	/// </summary>
	public class PowerUp_A2 : PowerUpBase
	{
		private bool isApplied;

		public PowerUp_A2(PowerUpData data)
			: base(data)
		{ }

		/// <summary>
		/// Stays true until CreatePowers runs once, so the rarity change is made a single time.
		/// </summary>
		public override bool CheckCondition(DuelModule duelModule)
		{
			return !isApplied;
		}

		public override IPower[] CreatePowers()
		{
			isApplied = true;
			return new IPower[] { new HigherCardRarity() };
		}
	}

	/// <summary>
	/// 보물상자 보상 자원 증가
	/// </summary>
	public class PowerUp_B : PowerUpBase
	{
		public PowerUp_B(PowerUpData data)
			: base(data)
		{ }

		public override bool CheckCondition(DuelModule duelModule)
		{
			var roguelike = Melvezo.GameSystem.FindModule<RoguelikeModule>();
			// Looks at the roguelike module's last event cut. Only a duel cut whose reward is
			// still on counts, so rest, power-up or deck revision cuts give false.
			var cut = roguelike.FindLastEventCut() as DuelEventCut;
			return cut != null && cut.HasReward;
		}

		public override IPower[] CreatePowers()
		{
			return new IPower[] { new AdditionalResource() };
		}
	}

	/// <summary>
	/// 리더 Hp 최대로 회복
	/// </summary>
	public class PowerUp_C1 : PowerUpBase
	{
		private bool isApplied;

		public PowerUp_C1(PowerUpData data)
			: base(data)
		{ }

		public override bool CheckCondition(DuelModule duelModule)
		{
			return !isApplied;
		}

		public override IPower[] CreatePowers()
		{
			isApplied = true;
			return new IPower[] { new MaximumRecovery() };
		}
	}

	/// <summary>
	/// 덱 재구성 카드를 준다
	/// </summary>
	public class PowerUp_D : PowerUpBase
	{
		private bool isApplied;

		public PowerUp_D(PowerUpData data)
			: base(data)
		{ }

		public override bool CheckCondition(DuelModule duelModule)
		{
			return !isApplied;
		}

		public override IPower[] CreatePowers()
		{
			isApplied = true;
			return new IPower[] { new ReviseDeck() };
		}

		public override void Chain(ref LinkedList<IPower> powerList)
		{
			// Next is saved before Remove, since a removed node no longer links to the rest. This
			// drops AddHp and MaximumRecovery entries while other powers stay.
			for (LinkedListNode<IPower> node = powerList.First; node != null; )
			{
				LinkedListNode<IPower> next = node.Next;

				if (node.Value is HpModification)
					powerList.Remove(node);

				node = next;
			}
		}
	}
}
