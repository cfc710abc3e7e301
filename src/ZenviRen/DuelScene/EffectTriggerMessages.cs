/*
 * Message types passed through the presentation layer to request effects: resource flights, UI and
 * world prefabs, camera and character shakes, damage reactions, and trigger or combat start
 * effects. Most are plain field holders filled by their constructors. The start-effect and groggy
 * messages add timing properties that look up a named delay in a timing dictionary and return 0
 * when the dictionary or the key is absent.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using DG.Tweening;
using UnityEngine;

namespace ZenviRen.DuelScene
{

	public class FireResourceToBoardTriggerMessage : PresentationMessageBase
	{
		public Slot From;
		public int ResultResourceCount;
		public int ChangeResourceCount;
		public bool IsMuteGetResourceVoice;
		public PlayerNo TargetPlayerNo;
		public TriggerPrefab FromPivot;
		
		/// <summary>
		/// The parameters come in a different order from the fields: the two counts first, then the
		/// mute flag, the source slot, the target player and the pivot.
		/// </summary>
		public FireResourceToBoardTriggerMessage(int resultResourceCount, int changeResourceCount,bool isMuteGetResourceVoice,Slot from, PlayerNo targetPlayerNo, TriggerPrefab fromPivot)
		{
			this.From = from;
			this.TargetPlayerNo = targetPlayerNo;
			this.FromPivot = fromPivot;
			this.ResultResourceCount = resultResourceCount;
			this.ChangeResourceCount = changeResourceCount;
			this.IsMuteGetResourceVoice = isMuteGetResourceVoice;
		}
	}
	
	public class PlayPrefabUITriggerMessage : PresentationMessageBase
	{
		public Action<GameObject> InitAction;
		public EffectUIPosition Position;
		public TriggerPrefab Prefab;
		/// <summary>
		/// This is nullable, unlike the player number on FireResourceToBoardTriggerMessage.
		/// </summary>
		public PlayerNo? TargetPlayerNo;
		
		public PlayPrefabUITriggerMessage(EffectUIPosition position, TriggerPrefab prefab, PlayerNo? targetPlayerNo, Action<GameObject> initAction)
		{
			this.Position = position;
			this.Prefab = prefab;
			this.TargetPlayerNo = targetPlayerNo;
			this.InitAction = initAction;
		}
	}

	public class PlayCameraShakeTriggerMessage : PresentationMessageBase
	{
		public float Duration;
		public float Strength;
		public int Vibrato;
		
		public PlayCameraShakeTriggerMessage(float duration, float strength, int vibrato)
		{
			this.Duration = duration;
			this.Strength = strength;
			this.Vibrato = vibrato;
		}
	}

	/// <summary>
	/// Has no constructor, so callers fill its fields directly and Targets starts null.
	/// </summary>
	public class PlayTimelineWaitForSecondTriggerMessage : PresentationMessageBase
	{
		public List<Slot> Targets;
		public TriggerPrefab TimelinePrefab;
		public float ExpireTime;
	}
	
	public class PlayDamagedLeaderTriggerMessage : PresentationMessageBase
	{
		public Leader Target;
		public TriggerPrefab Prefab;
		
		public PlayDamagedLeaderTriggerMessage(Leader target, TriggerPrefab prefab)
		{
			this.Target = target;
			this.Prefab = prefab;
		}
	}
	
	public class PlayPrefabTriggerMessage : PresentationMessageBase
	{
		public Slot Target;
		public Action<GameObject> InitAction;
		public TriggerPrefab Prefab;
		public TriggerPrefab Pivot;
		
		public PlayPrefabTriggerMessage(Slot target, TriggerPrefab prefab,TriggerPrefab pivot, Action<GameObject> initAction)
		{
			this.Target = target;
			this.Prefab = prefab;
			this.Pivot = pivot;
			this.InitAction = initAction;
		}
	}
	
	public class PlayDamagedTriggerMessage : PresentationMessageBase
	{
		public Slot Target;
		public CharacterHitData HitData;
		public TriggerPrefab Prefab;
		
		public PlayDamagedTriggerMessage(CharacterHitData hitData, Slot target, TriggerPrefab prefab)
		{
			this.HitData = hitData;
			this.Target = target;
			this.Prefab = prefab;
		}
	}

	public class ShakeCharacterTriggerMessage : PresentationMessageBase
	{
		public Slot Target;
		public float Strength;
		public float Duration;
		public int Vibrato;

		/// <summary>
		/// Duration comes before strength here, the reverse of the field order, and vibrato
		/// defaults to 60.
		/// </summary>
		public ShakeCharacterTriggerMessage(Slot target, float duration, float strength, int vibrato = 60)
		{
			this.Target = target;
			this.Strength = strength;
			this.Duration = duration;
			this.Vibrato = vibrato;
		}
	}

	
	public class OnTriggerHit : PresentationMessageBase
	{
		public int CardID;
		public OnTriggerHit(int cardID) { CardID = cardID; }
	}
	
	public class TriggerStartLeaderEffect : PresentationMessageBase
	{
		public List<Leader> WhiteBlinkList;
		public List<Leader> EffectBlinkList;
		public List<Leader> HitBlinkList;
		public TriggerPresentationData Trigger;
		
		/// <summary>
		/// The three blink lists start empty so callers can add leaders without null checks.
		/// </summary>
		public TriggerStartLeaderEffect()
		{
			WhiteBlinkList = new List<Leader>();
			EffectBlinkList = new List<Leader>();
			HitBlinkList = new List<Leader>();
		}
		
		/// <summary>
		/// Each timing property is recomputed from Trigger on every read, so assigning a different
		/// Trigger later changes the returned values.
		/// </summary>
		public float TriggerBlinkStartTime => CheckTriggerTimingAndGetValue("TriggerBlinkStartTime");
		public float HitBlinkStartTime => CheckTriggerTimingAndGetValue("HitBlinkStartTime");
		public float EffectBlinkStartTime => CheckTriggerTimingAndGetValue("EffectBlinkStartTime");
		
		private float CheckTriggerTimingAndGetValue(string key)
		{
			// Without Trigger or its timing table, every start time is 0.
			if (Trigger == null || Trigger.TriggerTiming == null) return 0f;
			return Trigger.TriggerTiming.GetOrDefault(key, 0f);
		}
	}
	
	/// <summary>
	/// Base for start effects keyed by slots. Timing stays null, and every start time reads 0,
	/// until a subclass's SetTiming copies its table in.
	/// </summary>
	public class BaseStartEffect : PresentationMessageBase
	{
		public Slot From;
		public List<Slot> WhiteBlinkList;
		public List<Slot> EffectBlinkList;
		public List<Slot> HitBlinkList;
		public Dictionary<string, float> Timing;

		public BaseStartEffect()
		{
			WhiteBlinkList = new List<Slot>();
			EffectBlinkList = new List<Slot>();
			HitBlinkList = new List<Slot>();
		}
		
		public float TriggerBlinkStartTime => CheckTriggerTimingAndGetValue("TriggerBlinkStartTime");
		public float HitBlinkStartTime => CheckTriggerTimingAndGetValue("HitBlinkStartTime");
		public float EffectBlinkStartTime => CheckTriggerTimingAndGetValue("EffectBlinkStartTime");
		public float CheckTriggerTimingAndGetValue(string key)
		{
			return Timing != null ? Timing.GetOrDefault(key, 0f): 0f;
		}

		/// <summary>
		/// The base version does nothing, so a plain BaseStartEffect always reports zero start
		/// times.
		/// </summary>
		public virtual void SetTiming()
		{
		}
	}
	public class TriggerStartEffect : BaseStartEffect
	{
		public TriggerPresentationData Trigger;
		
		public TriggerStartEffect()
		{
		}

		/// <summary>
		/// Call this after Trigger is assigned. The table reference is taken at that moment, and a
		/// later change of Trigger is not seen until SetTiming runs again.
		/// </summary>
		public override void SetTiming()
		{
			Timing = Trigger == null ? null : Trigger.TriggerTiming;
		}
	}

	public class CombatStartEffect : BaseStartEffect
	{
		public CombatPresentationData Data;

		public CombatStartEffect()
		{
		}

		/// <summary>
		/// Works like the trigger variant but reads the combat data's timing table; call it after
		/// Data is set.
		/// </summary>
		public override void SetTiming()
		{
			Timing = Data == null ? null : Data.Timing;
		}
	}

	public class TriggerGroggyEffect : PresentationMessageBase
	{
		public Slot From;
		public TriggerPresentationData Trigger;
		/// <summary>
		/// Defaults to true when callers do not set it.
		/// </summary>
		public bool SelfDestroy = true;

		public TriggerGroggyEffect()
		{
		}
		
		/// <summary>
		/// Reads the GroggyStartTime key, giving 0 when Trigger, its table or the key is missing.
		/// </summary>
		public float TriggerGroggyStartTime => CheckTriggerTimingAndGetValue("GroggyStartTime");
		
		private float CheckTriggerTimingAndGetValue(string key)
		{
			if (Trigger == null || Trigger.TriggerTiming == null) return 0f;
			return Trigger.TriggerTiming.GetOrDefault(key, 0f);
		}
	}

	public class TriggerPresentationMessageBase : PresentationMessageBase
	{
		public Slot From;
		public Slot Target;
		public List<Slot> Targets;
		public List<Leader> LeaderTargets;
		public TriggerPresentationData Trigger;
		
		/// <summary>
		/// Only Targets is created here; LeaderTargets starts null.
		/// </summary>
		public TriggerPresentationMessageBase()
		{
			Targets = new List<Slot>();
		}
		
		/// <summary>
		/// These pass straight through to Trigger with no null check, so Trigger must be set before
		/// any of them is read.
		/// </summary>
		public Dictionary<string, float> Timing => Trigger.TriggerTiming;
		public Dictionary<string, TriggerPrefab> Prefab => Trigger.TriggerPrefab;
		public Dictionary<string, Ease> Easing => Trigger.TriggerEasing;
	}
}
