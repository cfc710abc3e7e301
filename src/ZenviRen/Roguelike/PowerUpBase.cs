/*
 * Holds a power-up's id, translated texts and numeric values read from its data. Subclasses decide
 * when they apply and which powers they create. They may also edit a power list passed by ref
 * through Chain, which does nothing by default.
 */
using ZenviRen.Data;
using ZenviRen.UI;
using EvtaRel;
using Melvezo;
using IxmeZa;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.Roguelike
{
	public abstract class PowerUpBase
	{
		public string PowerUpID { get; private set; }
		public string AliasName { get; private set; }
		public string Description { get; private set; }
		protected readonly int[] values;

		protected PowerUpBase(PowerUpData data)
		{
			PowerUpID = data.PowerUpID;
			AliasName = data.GetTranslatedAliasName();
			Description = data.GetTransltaedDescription();
			values = data.GetValues();

		}

		public abstract bool CheckCondition(DuelModule duelModule);
		public abstract IPower[] CreatePowers();
		public virtual void Chain(ref LinkedList<IPower> powerList) { }
	}
}
