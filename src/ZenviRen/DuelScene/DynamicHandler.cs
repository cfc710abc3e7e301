using System;
using System.Collections.Generic;
using EvtaRel;
using Melvezo;
using ZenviRen.Presentation;
using IxmeZa;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Asks whether the damage reaction (the shake) of the card is left out; true once
    /// DynamicHandler.SetIgnoreDamageShakeRequest asked it for the card.
    /// </summary>
    public class IgnoreDamageShakeRequestQuery : PresentationQueryBase
    {
        public int CardID;
    }

    /// <summary>
    /// The trigger presentation's handlers made while it plays: each waits on the dispatcher for
    /// the message that ends or answers it, and Clear drops those still waiting (when the trigger
    /// shot module goes).
    /// </summary>
    public static class DynamicHandler
    {
        private static readonly List<Action> unregisters = new List<Action>();
        private static readonly HashSet<KeyValuePair<int, int>> characterConditions = new HashSet<KeyValuePair<int, int>>();
        private static readonly HashSet<int> ignoreDamageShakeCards = new HashSet<int>();
        private static readonly Dictionary<KeyValuePair<int, int>, Action> uiConditions = new Dictionary<KeyValuePair<int, int>, Action>();

        private static void Register<T>(Func<T, bool> handler)
        {
            GameSystem.Dispatcher.RegisterChainHandler(handler);
            unregisters.Add(() => GameSystem.Dispatcher.UnregisterChainHandler(handler));
        }

        /// <summary>
        /// A one-time handler while it waits: the query handlers registered on it answer only
        /// until its message comes.
        /// </summary>
        public class PendingHandler
        {
            internal bool Done;

            /// <summary>
            /// handler answers the query T while this handler waits.
            /// </summary>
            public void RegisterQueryHandler<T>(Func<T, bool> handler)
            {
                Register<T>(query => !Done && handler(query));
            }
        }

        /// <summary>
        /// action runs for the first message T that filter accepts, then the handler goes.
        /// </summary>
        public static PendingHandler SetOneTimeHandler<T>(Func<T, bool> filter, Action<T> action)
        {
            var pending = new PendingHandler();
            Func<T, bool> handler = null;
            handler = msg =>
            {
                if (pending.Done || !filter(msg))
                {
                    return false;
                }

                pending.Done = true;
                GameSystem.Dispatcher.UnregisterChainHandler(handler);
                action(msg);
                return false;
            };
            Register(handler);
            return pending;
        }

        /// <summary>
        /// action runs for the first message T that comes within expireTime seconds.
        /// </summary>
        public static void SetExpiringMessageHandler<T>(Action<T> action, float expireTime)
        {
            var pending = SetOneTimeHandler<T>(msg => true, action);
            DOVirtualEx.DelayedCallFix(expireTime, () => pending.Done = true);
        }

        /// <summary>
        /// action runs when the next massive earthquake damage comes.
        /// </summary>
        public static void SetMassiveEarthquakeHandler(Action action)
        {
            SetOneTimeHandler<MassiveEarthquakeDamageTriggerMessage>(msg => true, msg => action());
        }

        /// <summary>
        /// onRemove runs when the condition leaves the card; one handler per condition and card.
        /// </summary>
        public static void SetCharacterCondition(int conditionId, int cardId, Action onRemove)
        {
            var key = new KeyValuePair<int, int>(conditionId, cardId);
            if (!characterConditions.Add(key))
            {
                return;
            }

            SetOneTimeHandler<RemoveCharacterConditionMessage>(msg => msg.ConditionId == conditionId && msg.CardID == cardId, msg =>
            {
                characterConditions.Remove(key);
                onRemove();
            });
        }

        public static bool IsRegisteredCharacterCondition(int conditionId, int cardId)
        {
            return characterConditions.Contains(new KeyValuePair<int, int>(conditionId, cardId));
        }

        /// <summary>
        /// onRemove runs when the condition leaves the slot.
        /// </summary>
        public static void SetSlotCondition(int conditionId, SlotEnum slotEnum, Action onRemove)
        {
            SetOneTimeHandler<RemoveSlotConditionMessage>(msg => msg.ConditionId == conditionId && msg.SlotEnum == slotEnum, msg => onRemove());
        }

        /// <summary>
        /// onRemove runs delay seconds after the condition leaves the slot.
        /// </summary>
        public static void SetSlotCondition(int conditionId, SlotEnum slotEnum, Action onRemove, float delay)
        {
            SetSlotCondition(conditionId, slotEnum, () => DOVirtualEx.DelayedCallFix(delay, () => onRemove()));
        }

        /// <summary>
        /// onRemove runs when the condition leaves any slot.
        /// </summary>
        public static void SetSlotCondition(int conditionId, Action<RemoveSlotConditionMessage> onRemove)
        {
            SetOneTimeHandler<RemoveSlotConditionMessage>(msg => msg.ConditionId == conditionId, onRemove);
        }

        /// <summary>
        /// From now on the card's damage reaction is left out.
        /// </summary>
        public static void SetIgnoreDamageShakeRequest(int cardId)
        {
            if (ignoreDamageShakeCards.Count == 0)
            {
                Register<IgnoreDamageShakeRequestQuery>(query => ignoreDamageShakeCards.Contains(query.CardID));
            }

            ignoreDamageShakeCards.Add(cardId);
        }

        /// <summary>
        /// The card's attack at the timing (its first, second or last of the all-out attack) waits
        /// for duration while action plays.
        /// </summary>
        public static void SetBattleLineAttackInterrupt(int cardId, float duration, InterruptTiming timing, Action action)
        {
            bool interrupted = false;
            Register<BattleLineAttackInterruptQuery>(query =>
            {
                if (interrupted || query.CardID != cardId || !IsAt(timing, query.AttackCount, query.TotalAttckCount))
                {
                    return false;
                }

                query.InterruptDuration = duration;
                return true;
            });
            SetOneTimeHandler<BattleLineAttackInterruptMessage>(msg => msg.CardID == cardId, msg =>
            {
                interrupted = true;
                action();
            });
        }

        private static bool IsAt(InterruptTiming timing, int attackCount, int totalAttackCount)
        {
            switch (timing)
            {
                case InterruptTiming.FirstAttack:
                    return attackCount == 1;
                case InterruptTiming.SecondAttack:
                    return attackCount == 2;
                default:
                    return attackCount == totalAttackCount;
            }
        }

        /// <summary>
        /// The source card's condition on the target card's UI: action plays it at once, and is
        /// kept until RemoveUiCondition.
        /// </summary>
        public static void SetUiCondition(int sourceCardId, int targetCardId, Action action)
        {
            uiConditions[new KeyValuePair<int, int>(sourceCardId, targetCardId)] = action;
            action();
        }

        public static void RemoveUiCondition(int sourceCardId, int targetCardId)
        {
            uiConditions.Remove(new KeyValuePair<int, int>(sourceCardId, targetCardId));
        }

        public static void Clear()
        {
            foreach (var unregister in unregisters)
            {
                unregister();
            }

            unregisters.Clear();
            characterConditions.Clear();
            ignoreDamageShakeCards.Clear();
            uiConditions.Clear();
        }
    }
}
