/*
 * Script and debug duel actions. Each class stores its parameters in JSON-serialized fields and
 * checks `duel.IsDebugUsable` in `Validate`; a few also check card data or the board. `Process`
 * turns the action into an ordered list of `IExecution` steps that the caller runs against the
 * shared `Duel`. Most actions map to a single execution. The action-card scripts are more
 * involved: they find the card in the library, then the hand, and otherwise register a temporary
 * token. They then pick a slot, directly or by AI scoring, and append usage records.
 * `UseActionCardScriptByAI` builds candidate `UseActionCardScript` actions and returns whichever
 * one the AI picks.
 */
using System.Collections.Generic;
using EvtaRel.Data;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action {
	/// <summary>
	/// Sets the leader's HP through one `SetLeaderHp` execution. `damage` defaults to 0 when
	/// omitted, and neither value is range-checked here.
	/// </summary>
	public class SetLeaderHpScript : DuelActionBase {
		/// <summary>
		/// `JsonProperty` lets Newtonsoft write and read these private readonly fields, so a stored
		/// script keeps its parameters.
		/// </summary>
		[JsonProperty]
		private readonly int hp;
		[JsonProperty]
		private readonly int damage;

		public SetLeaderHpScript(
			PlayerNo playerNo,
			int hp,
			int damage = 0
		)
			: base(
				playerNo
			) {
			this.hp = hp;
			this.damage = damage;
		}

		/// <summary>
		/// No parameter checks; the action is allowed exactly when the duel permits debug actions.
		/// </summary>
		public override bool Validate(
			Duel duel
		) {
			return (
				duel.IsDebugUsable
			);
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			result.Add(
				new SetLeaderHp(
					playerNo,
					hp,
					damage,
					true,
					false
				)
			);

			return (
				result
			);
		}
	}
	/// <summary>
	/// Turns the leader's ignore-resource-cost flag on or off. When it turns on, the player's
	/// resources are also topped up to their maximum.
	/// </summary>
	public class SetLeaderIgnoreConsumeResourceScript : DuelActionBase {
		[JsonProperty]
		private readonly bool ignoreConsumeResource;

		public SetLeaderIgnoreConsumeResourceScript(
			PlayerNo playerNo,
			bool ignoreConsumeResource
		)
			: base(
				playerNo
			) {
			this.ignoreConsumeResource = ignoreConsumeResource;
		}

		public override bool Validate(
			Duel duel
		) {
			return (
				duel.IsDebugUsable
			);
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			// Example: max 5 and current 2 give `SetPlayerResourceCount(playerNo, 5, 3, ...)`; a
			// player already at max gets an add count of 0. When the flag is turned off, resources
			// are left untouched.
			if ( ignoreConsumeResource ) {
				// Reset resource count to max.
				var player = duel.GetPlayer( playerNo );
				var resourceMax = player.MaxResourceCount;
				var resourceAddCount = resourceMax - player.ResourceCount;
				result.Add(
					new SetPlayerResourceCount(
						playerNo,
						resourceMax,
						resourceAddCount,
						-1,
						false
					)
				);
			}

			// This execution always follows the refill in the list, so the refill is applied first
			// when both are present.
			result.Add(
				new SetLeaderIgnoreConsumeResource(
					playerNo,
					ignoreConsumeResource,
					true
				)
			);

			// This flag is set on the duel directly while `Process` builds the list, not through a
			// returned execution.
			duel.NeedMatchStateUpdate = true;

			return (
				result
			);
		}
	}
	public class SetLeaderIgnoreDamageScript : DuelActionBase {
		[JsonProperty]
		private readonly bool ignoreDamage;

		public SetLeaderIgnoreDamageScript(
			PlayerNo playerNo,
			bool ignoreDamage
		)
			: base(
				playerNo
			) {
			this.ignoreDamage = ignoreDamage;
		}

		public override bool Validate(
			Duel duel
		) {
			return (
				duel.IsDebugUsable
			);
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			result.Add(
				new SetLeaderIgnoreDamage(
					playerNo,
					ignoreDamage,
					true
				)
			);

			return (
				result
			);
		}
	}
	/// <summary>
	/// Replaces the leader's maximum HP via `SetLeaderMaxHp`; unlike `SetLeaderHpScript`, no damage
	/// value is passed.
	/// </summary>
	public class SetLeaderMaxHpScript : DuelActionBase {
		[JsonProperty]
		private readonly int maxHp;

		public SetLeaderMaxHpScript(
			PlayerNo playerNo,
			int maxHp
		)
			: base(
				playerNo
			) {
			this.maxHp = maxHp;
		}

		public override bool Validate(
			Duel duel
		) {
			return (
				duel.IsDebugUsable
			);
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			result.Add(
				new SetLeaderMaxHp(
					playerNo,
					maxHp
				)
			);

			return (
				result
			);
		}
	}
	/// <summary>
	/// Passes the card names to the execution of the same name. The full namespace is needed
	/// because, inside this namespace, the short name would resolve to this action class.
	/// </summary>
	public class SetLibraryTopScript : DuelActionBase {
		[JsonProperty]
		private readonly List<string> cardNames;

		public SetLibraryTopScript(
			PlayerNo playerNo,
			List<string> cardNames
		)
			: base(
				playerNo
			) {
			this.cardNames = cardNames;
		}

		public override bool Validate(
			Duel duel
		) {
			return (
				duel.IsDebugUsable
			);
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			result.Add( new EvtaRel.Duel.Execution.SetLibraryTopScript( playerNo, cardNames ) );

			return (
				result
			);
		}
	}
	/// <summary>
	/// Forwards the count to the execution type of the same name; the full namespace avoids
	/// resolving to this class.
	/// </summary>
	public class SetMaxHandAfterDraw : DuelActionBase {
		[JsonProperty]
		private readonly int maxHandAfterDrawCount;

		public SetMaxHandAfterDraw(
			PlayerNo playerNo,
			int maxHandAfterDrawCount
		)
			: base(
				playerNo
			) {
			this.maxHandAfterDrawCount = maxHandAfterDrawCount;
		}

		public override bool Validate(
			Duel duel
		) {
			return duel.IsDebugUsable;
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			result.Add( new EvtaRel.Duel.Execution.SetMaxHandAfterDraw( playerNo, maxHandAfterDrawCount ) );

			return (
				result
			);
		}
	}
	/// <summary>
	/// Only the card list reaches the execution; the acting player number is not passed on.
	/// </summary>
	public class DuelActionSetNotToDrawCardsScript : DuelActionBase {
		[JsonProperty]
		private readonly List<string> cardList;

		public DuelActionSetNotToDrawCardsScript(
			PlayerNo playerNo,
			List<string> cardList
		)
			: base(
				playerNo
			) {
			this.cardList = cardList;
		}

		public override bool Validate(
			Duel duel
		) {
			return duel.IsDebugUsable;
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			result.Add( new SetNotToDrawCardsScript( cardList ) );

			return (
				result
			);
		}
	}
	/// <summary>
	/// Shows, hides or updates the objective display. `text` and `textKey` are writable, and
	/// `textKey` is not a constructor parameter. It starts empty, and Newtonsoft can fill it from
	/// JSON after construction because it is a public `JsonProperty` member.
	/// </summary>
	public class DuelActionSetObjectiveControllerScript : DuelActionBase {
		[JsonProperty]
		public readonly ObjectiveControllerType type;
		[JsonProperty]
		public string text;
		[JsonProperty]
		public readonly bool isShow;
		[JsonProperty]
		public string textKey = string.Empty;

		[JsonConstructor]
		public DuelActionSetObjectiveControllerScript(
			PlayerNo playerNo,
			ObjectiveControllerType type,
			string text,
			bool isShow )
			: base( playerNo ) {
			this.type = type;
			this.text = text;
			this.isShow = isShow;
		}

		public override bool Validate(
			Duel duel
		) {
			return duel.IsDebugUsable;
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			// Argument order is type, key, literal text, then visibility.
			result.Add( new SetObjectiveController( type, textKey, text, isShow ) );

			return result;
		}
	}
	/// <summary>
	/// `playerNo` is the acting player, while `targetPlayerNo` is the player whose flag changes.
	/// `value` selects between setting and unsetting the flag.
	/// </summary>
	public class SetPlayerFlagScript : DuelActionBase {
		[JsonProperty]
		private readonly PlayerNo targetPlayerNo;
		[JsonProperty]
		private readonly PlayerFlag flag;
		[JsonProperty]
		private readonly bool value;

		public SetPlayerFlagScript(
			PlayerNo playerNo,
			PlayerNo targetPlayerNo,
			PlayerFlag flag,
			bool value
		)
			: base(
				playerNo
			) {
			this.targetPlayerNo = targetPlayerNo;
			this.flag = flag;
			this.value = value;
		}

		public override bool Validate(
			Duel duel
		) {
			return duel.IsDebugUsable;
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			// True emits `SetPlayerFlag` and false emits `UnsetPlayerFlag`; exactly one execution
			// is produced in either case.
			if ( value ) {
				result.Add( new SetPlayerFlag( targetPlayerNo, flag, -1 ) );
			}
			else {
				result.Add( new UnsetPlayerFlag( targetPlayerNo, flag, -1 ) );
			}

			return result;
		}
	}
	/// <summary>
	/// Raises the player's resource count to at least `minimumCount`, without going above the
	/// player's maximum.
	/// </summary>
	public class SetResourceMinimumScript : DuelActionBase {
		[JsonProperty]
		private readonly int minimumCount;

		public SetResourceMinimumScript(
			PlayerNo playerNo,
			int minimumCount
		)
			: base(
				playerNo
			) {
			this.minimumCount = minimumCount;
		}

		public override bool Validate(
			Duel duel
		) {
			return duel.IsDebugUsable;
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();
			var player = duel.GetPlayer( playerNo );
			// Clamps the count into [minimum, max]. With current 2, min 4, max 6 the result is 4
			// and add 2. Current 5 gives 5 and add 0. Min 9 gives 6 and add 4. A current value of
			// 7 above a max of 6 becomes 6, giving add -1.
			var resourceCount = System.Math.Max( player.ResourceCount, minimumCount );
			resourceCount = System.Math.Min( player.MaxResourceCount, resourceCount );
			int addCount = resourceCount - player.ResourceCount;

			result.Add(
				new SetPlayerResourceCount(
					playerNo,
					resourceCount,
					addCount,
					-1,
					false
				)
			);

			return result;
		}
	}
	/// <summary>
	/// Applies one floor effect to every listed slot; the slot list is serialized as enum names.
	/// </summary>
	public class DuelActionSetSlotEffectScript : DuelActionBase {
		[JsonProperty( ItemConverterType = typeof( StringEnumConverter ) )]
		private readonly List<SlotEnum> slotEnums;
		[JsonProperty( ItemConverterType = typeof( StringEnumConverter ) )]
		private readonly SlotFloorEffect slotFloorEffect;

		public DuelActionSetSlotEffectScript(
			PlayerNo playerNo,
			List<SlotEnum> slotEnums,
			SlotFloorEffect slotFloorEffect
		)
			: base(
				playerNo
			) {
			this.slotEnums = slotEnums;
			this.slotFloorEffect = slotFloorEffect;
		}

		public override bool Validate(
			Duel duel
		) {
			return duel.IsDebugUsable;
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			result.Add( new SetSlotEffectScript( slotEnums, slotFloorEffect ) );

			return result;
		}
	}
	public class SetSlotFlagScript : DuelActionBase {
		[JsonProperty( ItemConverterType = typeof( StringEnumConverter ) )]
		public readonly SlotFlag flag;
		[JsonProperty( ItemConverterType = typeof( StringEnumConverter ) ) ]
		public readonly List<SlotEnum> slotEnumList;
		[JsonProperty]
		public readonly bool value;

		public SetSlotFlagScript(
			PlayerNo playerNo,
			List<SlotEnum> slotEnumList,
			SlotFlag flag,
			bool value
		)
			: base(
				playerNo
			) {
			this.flag = flag;
			this.slotEnumList = slotEnumList;
			this.value = value;
		}

		public override bool Validate(
			Duel duel
		) {
			return duel.IsDebugUsable;
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			result.Add( new EvtaRel.Duel.Execution.SetSlotFlagScript( slotEnumList, flag, value ) );

			return result;
		}
	}
	/// <summary>
	/// Forces the turn onto `playerNo` and jumps to the given phase, which defaults to
	/// `TurnBeginPhase`, and step.
	/// </summary>
	public class DuelActionSetStepAndPhaseScript : DuelActionBase {
		[JsonProperty]
		private readonly int step;
		[JsonProperty]
		private readonly Phase phase;

		public DuelActionSetStepAndPhaseScript(
			PlayerNo playerNo,
			int step,
			Phase phase = Phase.TurnBeginPhase
		)
			: base(
				playerNo
			) {
			this.step = step;
			this.phase = phase;
		}

		public override bool Validate(
			Duel duel
		) {
			return duel.IsDebugUsable;
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			// The list order is turn side, then phase (with 0f), then step, so the phase and step
			// apply to the side set just before.
			result.Add( new SetTurnSide( playerNo ) );
			result.Add( new SetPhase( playerNo, phase, 0f ) );
			result.Add( new SetStepAndPhase( playerNo, step ) );

			return result;
		}
	}

	/// <summary>
	/// The wave deck goes to `aiPlayerNo`, which can differ from the acting `playerNo`; it is
	/// serialized as an enum name.
	/// </summary>
	public class SetWaveDeckScript : DuelActionBase {
		[JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
		private readonly PlayerNo aiPlayerNo;
		[JsonProperty]
		private readonly List<WaveDeckData> waveDeck;

		public SetWaveDeckScript(
			PlayerNo playerNo,
			PlayerNo aiPlayerNo,
			List<WaveDeckData> waveDeck
		)
			: base(
				playerNo
			) {
			this.aiPlayerNo = aiPlayerNo;
			this.waveDeck = waveDeck;
		}

		public override bool Validate(
			Duel duel
		) {
			return duel.IsDebugUsable;
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			result.Add( new SetWaveDeck( aiPlayerNo, waveDeck ) );

			return (
				result
			);
		}
	}

	/// <summary>
	/// Shows a named effect; only the name reaches the execution.
	/// </summary>
	public class DuelActionShowEffectScript : DuelActionBase {
		[JsonProperty]
		private readonly string effectName;

		public DuelActionShowEffectScript(
			PlayerNo playerNo,
			string effectName
		)
			: base(
				playerNo
			) {
			this.effectName = effectName;
		}

		public override bool Validate(
			Duel duel
		) {
			return duel.IsDebugUsable;
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			result.Add( new ShowEffectScript( effectName ) );

			return (
				result
			);
		}
	}
	/// <summary>
	/// Carries no parameters and queues a single `ShowMissionStartPopup`.
	/// </summary>
	public class ShowMissionStartPopupScript : DuelActionBase {
		public ShowMissionStartPopupScript(
			PlayerNo playerNo
		)
			: base(
				playerNo
			) {
		}

		public override bool Validate(
			Duel duel
		) {
			return duel.IsDebugUsable;
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			result.Add( new ShowMissionStartPopup() );

			return (
				result
			);
		}
	}
	/// <summary>
	/// Clears each listed character flag on the character standing in `slotEnum`.
	/// </summary>
	public class UnsetCharacterFlagScript : DuelActionBase {
		[JsonProperty]
		private readonly SlotEnum slotEnum;
		[JsonProperty]
		private readonly List<CharacterFlag> FlagList;

		[JsonConstructor]
		public UnsetCharacterFlagScript(
			PlayerNo playerNo,
			SlotEnum slotEnum,
			List<CharacterFlag> FlagList
		)
			: base(
				playerNo
			) {
			this.slotEnum = slotEnum;
			this.FlagList = FlagList;
		}

		public override bool Validate(
			Duel duel
		) {
			// Rejects the action when the slot holds no character. `Process` reads
			// `character.CardId` without a null check, so it relies on this check having passed.
			if ( duel.IsDebugUsable == false ) {
				return false;
			}

			var battlefield = duel.Battlefield;
			var slot = battlefield.GetSlot( slotEnum );
			var character = slot.GetCharacter();
			if ( character == null ) {
				return false;
			}

			return (
				true
			);
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			var battlefield = duel.Battlefield;
			var slot = battlefield.GetSlot( slotEnum );
			var character = slot.GetCharacter();

			// One `SetCharacterFlag(..., false)` per flag; an empty list yields an empty result.
			foreach ( var Flag in FlagList ) {
				result.Add( new SetCharacterFlag( character.CardId, Flag, false ) );
			}

			return (
				result
			);
		}
	}
	/// <summary>
	/// Plays a named event card. The card must be an `EventCard` per its card data. `slotEnum` may
	/// be null, meaning no specific slot.
	/// </summary>
	public class UseActionCardScript : DuelActionBase {
		[JsonProperty]
		private readonly string cardName;
		[JsonProperty]
		private readonly SlotEnum? slotEnum;
		[JsonProperty]
		private readonly int level;
		[JsonProperty]
		public readonly bool IsShowCenter;
		[JsonProperty]
		public readonly bool IsShowBattleLog;

		[JsonConstructor]
		public UseActionCardScript(
			PlayerNo playerNo,
			SlotEnum? slotEnum,
			string cardName,
			int level = 1,
			bool isShowCenter = true,
			bool isShowBattleLog = true
		)
			: base(playerNo) {
			this.slotEnum = slotEnum;
			this.cardName = cardName;
			this.level = level;
			this.IsShowCenter = isShowCenter;
			this.IsShowBattleLog = isShowBattleLog;
		}

		public override bool Validate(
			Duel duel
		) {
			if ( duel.IsDebugUsable == false ) {
				return false;
			}

			// Only event cards pass; the card name is checked against card data, not against the
			// player's cards.
			var data = duel.CardFactory.GetCardData( this.cardName );
			if ( data.cardType != CardType.EventCard ) {
				return false;
			}

			return (
				true
			);
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			CardDesc card = null;

			// デッキ ⇒ 手札 ⇒ 登録 の順番で探す。
			var player = duel.GetPlayer( playerNo );
			var library = player.GetLibrary();
			card = library.FindCardByName( this.cardName );

			// A copy found in the library is played with `UseActionCardFromLibrary`. The hand and
			// token paths below use `UseActionCard` instead.
			if ( card != null ) {
				var isReusable = DuelCalculator.IsActionCardReusable( duel, card.CardId );
				result.Add(
					new UseActionCardFromLibrary(
						playerNo,
						slotEnum,
						card.CardId,
						isReusable,
						this.IsShowCenter,
						this.IsShowBattleLog
					)
				);
			}
			else {
				var hand = player.GetHand();
				card = hand.FindCardByName( this.cardName );

				if ( card == null ) {
					// 登録する。
					var tokenId = duel.GetNextTokenId( playerNo ); // 仮に登録するので一旦取っておいて。
					var cardData = duel.CardFactory.GetCardData( cardName );
					// The token takes its cost from card data and its level from this script's
					// `level`, which defaults to 1.
					var cardDesc = new CardDesc(
						cardName,
						tokenId,
						level,
						playerNo,
						cardData.cost,
						true,
						false,
						false
					);
					result.Add( new RegisterTokenCard( playerNo, cardDesc ) );
					result.Add( new AddHandCard( playerNo, tokenId ) );
					card = cardDesc;
				}
				var isReusableFromHand = DuelCalculator.IsActionCardReusable( duel, card.CardId );
				result.Add(
					new UseActionCard(
						playerNo,
						slotEnum,
						card.CardId,
						isReusableFromHand,
						this.IsShowCenter,
						this.IsShowBattleLog
					)
				);
			}

			//行動回数を増やす
			var recordedValue = new List<string>() { "ActionCard", cardName };
			// Every path appends these records after the card-use execution: one action count
			// under "ActionCard" plus the name, a use record, and a shown-card record with the
			// level.
			result.Add( new ActionRecord( playerNo, recordedValue, 1 ) );
			result.Add( new UseCardRecord( playerNo, UseCardEnum.ActionCard.ToString(), cardName ) );

			result.Add( new ShowedCardRecord( playerNo, cardName, level ) );

			return (
				result
			);
		}
	}
	/// <summary>
	/// Lets the AI pick the target slot for an event card. Each candidate slot becomes a separate
	/// `UseActionCardScript`, and the executions of the highest-rated one are returned.
	/// </summary>
	public class UseActionCardScriptByAI : DuelActionBase {
		[JsonProperty]
		private readonly string cardName;
		[JsonProperty]
		private readonly List<SlotEnum> slotEnumList;
		[JsonProperty]
		private readonly int level;
		[JsonProperty]
		public readonly bool IsShowCenter;
		[JsonProperty]
		public readonly bool IsShowBattleLog;

		[JsonConstructor]
		public UseActionCardScriptByAI(
			PlayerNo playerNo,
			List<SlotEnum> slotEnumList,
			string cardName,
			int level = 1,
			bool isShowCenter = true,
			bool isShowBattleLog = true
		)
			: base(playerNo) {
			this.slotEnumList = slotEnumList;
			this.cardName = cardName;
			this.level = level;
			this.IsShowCenter = isShowCenter;
			this.IsShowBattleLog = isShowBattleLog;
		}

		public override bool Validate(
			Duel duel
		) {
			if ( duel.IsDebugUsable == false ) {
				return false;
			}

			var data = duel.CardFactory.GetCardData( this.cardName );
			if ( data.cardType != CardType.EventCard ) {
				return false;
			}

			return (
				true
			);
		}

		public override List<IExecution> Process(
			Duel duel
		) {

			List<IDuelAction> actions = new List<IDuelAction>();

			// A null list produces a single candidate with a null slot, leaving the slot
			// unspecified.
			if ( this.slotEnumList == null ) {
				// なんでもいいカードとする。
				actions.Add(
					new UseActionCardScript(
						playerNo,
						null,
						this.cardName,
						this.level,
						this.IsShowCenter,
						this.IsShowBattleLog
					)
				);
			}
			else {
				foreach ( var slot in this.slotEnumList ) {
					actions.Add(
						new UseActionCardScript(
							playerNo,
							slot,
							this.cardName,
							this.level,
							this.IsShowCenter,
							this.IsShowBattleLog
						)
					);
				}
			}

			// The candidates are passed by `ref` with this player's AI settings. The chosen
			// action's `Process` output is returned directly, so its own `Validate` is not called
			// on this path.
			var bestAction = AICalculator.CalculateAction( duel, playerNo, duel.GetAIPlayer( playerNo ), ref actions );
			return (
				bestAction.Process( duel )
			);
		}
	}
	/// <summary>
	/// Plays a named event card on a target chosen by a player filter and a target filter. Both
	/// filters are serialized as enum names.
	/// </summary>
	public class UseTargetActionCardScript : DuelActionBase {
		[JsonProperty]
		private readonly string cardName;
		[JsonProperty]
		private readonly int level;
		[JsonProperty]
		[JsonConverter(typeof(StringEnumConverter))]
		private readonly PlayerFilter targetPlayer;
		[JsonProperty]
		[JsonConverter(typeof(StringEnumConverter))]
		private readonly TargetFilter targetFilter;

		[JsonConstructor]
		public UseTargetActionCardScript(
			PlayerNo playerNo,
			PlayerFilter targetPlayer,
			TargetFilter targetFilter,
			string cardName,
			int level = 1
		)
			: base(playerNo) {
			this.cardName = cardName;
			this.level = level;
			this.targetPlayer = targetPlayer;
			this.targetFilter = targetFilter;
		}

		public override bool Validate(
			Duel duel
		) {
			if ( duel.IsDebugUsable == false ) {
				return false;
			}

			var data = duel.CardFactory.GetCardData( this.cardName );
			if ( data.cardType != CardType.EventCard ) {
				return false;
			}

			return (
				true
			);
		}

		public override List<IExecution> Process(
			Duel duel
		) {
			var result = new List<IExecution>();

			CardDesc card = null;

			// 山札 ⇒ 手札 ⇒ 登録 の順番で探す。
			var player = duel.GetPlayer( playerNo );
			var library = player.GetLibrary();
			card = library.FindCardByName( this.cardName );

			// The lookup order is library, then hand, then a new token. Unlike
			// `UseActionCardScript`, a library copy is still played through `UseActionCard`.
			if ( card == null ) {
				var hand = player.GetHand();
				card = hand.FindCardByName( this.cardName );
			}

			if ( card == null ) {
				// 登録する。
				var tokenId = duel.GetNextTokenId( playerNo ); // 仮に登録するので一旦取っておいて。
				var cardData = duel.CardFactory.GetCardData( cardName );
				var cardDesc = new CardDesc(
					cardName,
					tokenId,
					level,
					playerNo,
					cardData.cost,
					true,
					false,
					false
				);
				result.Add( new RegisterTokenCard( playerNo, cardDesc ) );
				result.Add( new AddHandCard( playerNo, tokenId ) );
				card = cardDesc;
			}

			var slotList = new List<Slot>();

			// Any `PlayerFilter` value not listed here leaves `slotList` empty, which ends the
			// method at the check below.
			switch (this.targetPlayer) {
				case PlayerFilter.All:
					slotList = duel.Battlefield.GetCharacterSlots();
					break;
				case PlayerFilter.Ally:
					slotList = duel.Battlefield.GetCharacterSlots(this.playerNo);
					break;
				case PlayerFilter.Enemy:
					slotList = duel.Battlefield.GetCharacterSlots(this.playerNo.GetOppositePlayerNo());
					break;
			}

			// With no candidate slots, the result holds only the token registration steps, if a
			// token was made, or nothing; no usage records are added. Example: an Enemy filter
			// against an empty enemy board with a card already in hand returns an empty list.
			if (slotList.Count == 0) {
				return result;
			}

			// `BestAIScore` scores one action per slot; every other filter picks slots through
			// `Targetting`.
			if (this.targetFilter == TargetFilter.BestAIScore) {
				var executionList = ChooseBestSlot(duel, slotList, card);
				result.AddRange(executionList);
			}
			else {
				var slotEnumList = Targetting.ConvertSlotListToSlotEnumList(slotList);
				List<SlotEnum> targetSlotEnumList;

				// Each filter asks `Targetting` for one slot using its shared `RANDOM` source. The
				// default keeps every slot, but only `slotList[0]` is used below.
				switch (this.targetFilter) {
					case TargetFilter.HighestAttack:
						targetSlotEnumList = Targetting.GetMaximumAttackTarget(duel, slotEnumList, Targetting.RANDOM, 1);
						break;
					case TargetFilter.LowestAttack:
						targetSlotEnumList = Targetting.GetMinimumAttackTarget(duel, slotEnumList, Targetting.RANDOM, 1);
						break;
					case TargetFilter.HighestHp:
						targetSlotEnumList = Targetting.GetMaximumHpTarget(duel, slotEnumList, Targetting.RANDOM, 1);
						break;
					case TargetFilter.LowestHp:
						targetSlotEnumList = Targetting.GetMinimumHpTarget(duel, slotEnumList, Targetting.RANDOM, 1);
						break;
					case TargetFilter.Random:
						targetSlotEnumList = Targetting.GetRandomTargets(slotEnumList, Targetting.RANDOM, 1);
						break;
					default:
						targetSlotEnumList = slotEnumList;
						break;
				}

				slotList = Targetting.ConvertSlotEnumListToSlotList(duel, targetSlotEnumList);
				// This path always passes true for both the center display and the battle-log
				// display.
				var isReusable = DuelCalculator.IsActionCardReusable( duel, card.CardId );
				result.Add(
					new UseActionCard(
						playerNo,
						slotList[0].SlotEnum,
						card.CardId,
						isReusable,
						true,
						true
					)
				);
			}

			//行動回数を増やす
			var recordedValue = new List<string>() { "ActionCard", cardName };
			result.Add( new ActionRecord( playerNo, recordedValue, 1 ) );
			result.Add( new UseCardRecord( playerNo, UseCardEnum.ActionCard.ToString(), cardName ) );

			result.Add( new ShowedCardRecord( playerNo, cardName, level ) );

			return (
				result
			);
		}
		
		/// <summary>
		/// Builds a `DuelActionUseActionCard` for each slot and keeps those that pass `Validate`.
		/// It scores each kept action by simulating it and comparing the result with the current
		/// duel under this player's AI score settings. It then returns the `Process` output of the
		/// action `SelectBestAction` picks.
		/// </summary>
		public List<IExecution> ChooseBestSlot(Duel duel, List<Slot> slots, CardDesc card) {
			var actionList = new List<IDuelAction>();
			var actionScoreList = new List<AIActionScorePair>();
			var aIPlayer = duel.GetAIPlayer(this.playerNo);
			foreach (var slot in slots) {
				var action = new DuelActionUseActionCard(this.playerNo, card.CardId, slot.SlotEnum);
				if (action.Validate(duel)) {
					actionList.Add(action);
				}
			}
			
			foreach (var action in actionList) {
				// Each action is scored on the duel returned by `SimulateActionForAI`, while the
				// current `duel` is passed alongside as the baseline for `CalculateDuelScore`.
				var simulatedAfterActionDuel = AICalculator.SimulateActionForAI(duel, action);
				var score = AICalculator.CalculateDuelScore(
					duel,
					simulatedAfterActionDuel,
					this.playerNo,
					aIPlayer.AIScore
				);
				
				actionScoreList.Add(new AIActionScorePair(action, score));
			}

			var selectedAction = AICalculator.SelectBestAction(actionScoreList);
            return selectedAction.Process(duel);
		}
	}
}
