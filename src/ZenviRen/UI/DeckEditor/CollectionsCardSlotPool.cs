/*
 * Pools the card slot objects and empty slot objects used by the collection view, keeping one
 * queue for each kind. Spawn reuses a queued object or clones the matching sample under the Slots
 * transform. Despawn returns objects to the queue for their kind.
 */
namespace ZenviRen.UI.DeckEditor
{
    using Melvezo;
    using UnityEngine;
    using System.Collections.Generic;
    public partial class CollectionsCardSlotPool : MVUIPartBehaviour
    {
        [SceneObject("./Slots")]
        Transform slots;
        Queue<Transform> cardPool = new Queue<Transform>();
        Queue<Transform> emptyPool = new Queue<Transform>();

        /// <summary>
        /// Set in Awake, so the most recently awoken pool is the one that Instance returns.
        /// </summary>
        static CollectionsCardSlotPool instance;
        public static CollectionsCardSlotPool Instance{
            get{ return instance; }
        }

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        public Transform Spawn(bool isCard)
        {
            if (isCard)
            {
                // Queued objects are handed out in the order they were returned.
                if (cardPool.Count > 0) return cardPool.Dequeue();
                return GameObject.Instantiate(cardSample.gameObject, slots).transform;
            }
            else
            {
                if (emptyPool.Count > 0) return emptyPool.Dequeue();
                return GameObject.Instantiate(emptySample.gameObject, slots).transform;
            }
        }

        public void Despawn(Transform obj, bool isCard)
        {
            if (isCard)
            {
                cardPool.Enqueue(obj);
                // Returned objects are moved back under Slots and reset to its origin. They stay
                // active.
                obj.transform.SetParent(slots);
                obj.transform.localPosition = Vector3.zero;
            }
            else
            {
                emptyPool.Enqueue(obj);
                obj.transform.SetParent(slots);
                obj.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Each object's kind is decided by whether it has a CardView component, so card objects
        /// must carry one and empty objects must not.
        /// </summary>
        public void Despawn(List<Transform> list)
        {
            foreach (var t in list)
                Despawn(t, t.GetComponent<CardView>() != null);
        }
    }
}
