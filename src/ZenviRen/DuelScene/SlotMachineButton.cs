/*
 * Picks a random card name from a sample deck and dispatches a StopWheelAtMessage for Player1
 * carrying that name, whose callback logs it. Interactable forwards to the child Button found in
 * Awake, so it only works after Awake has run.
 */
using System.Linq;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Data;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public partial class SlotMachineButton : MonoBehaviour
    {
        public bool Interactable
        {
            get { return button.interactable; }
            set { button.interactable = value; }
        }

        private void Awake()
        {
            button = transform.GetComponentInChildren<Button>();
        }

        public void Pick()
        {
            var sampleDeck = InitialDeckDataRepository.Get(ZenviRen.Data.InitialDeckDataRepository.SampleDeckName1);
            var cardNames = sampleDeck.Cards.ToList();

            var picked = ProcessResultLocal(cardNames);

            new StopWheelAtMessage()
            {
                Player = PlayerNo.Player1,
                CardName = picked,
                OnStopWheel = () => Debug.LogFormat("Recruit {0}", picked),
            }.Dispatch();
        }

        private string ProcessResultLocal(System.Collections.Generic.List<string> cardNames)
        {
            // Integer Random.Range excludes its upper bound, so a five-card list gives an index
            // from 0 to 4; an empty list gives 0 and the lookup below throws.
            int result = Random.Range(0, cardNames.Count);
            return cardNames[result];
        }
    }
}
