/*
 * A searchable list of localized card names whose click action depends on which Init method ran
 * last. Each Init loads the names and sets onClickCallback, which takes the id after the last ':'
 * of the chosen entry. It then hands both to the AddCharacterSearchBoxContent on scrollView.
 * Typing narrows the list to case-insensitive matches, and pressing Enter while the field is
 * unfocused picks the first match. The list and callback are shared fields, so an Init call has to
 * come before any typing or clicking.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace ZenviRen.DebugMenu
{
    partial class SearchBox : MonoBehaviour
    {
        void Start()
        {
            // Reset runs before the listener is attached, so clearing the text does not start a
            // filter before searchResult exists.
            Reset();
            inputField.onValueChanged.AddListener( OnInputBoxChanged );

            searchResult = new List<string>();
        }

        private void Update()
        {
            // Enter fires only when the field is not focused, the text is non-empty and at least
            // one match exists; the first match is used.
            if( Input.GetKeyDown( KeyCode.Return ) && inputField.isFocused == false && inputField.text != string.Empty && searchResult.Count > 0 )
            {
                onClickCallback(searchResult[0]);
            }
        }

        public void InitCharacterSearch(EvtaRel.PlayerNo playerNo)
        {
            targetPlayerNo = playerNo;

            cardNames = Data.DB.CardDataRepository.GetAllLocalizedCharacterCardNames();
            onClickCallback = delegate (string cardName)
            {
                // The id is the part after the last ':'; "Name:ABC" gives "ABC", and a name with
                // no colon is used whole.
                string[] cardNameSplit = cardName.Split(':');
                string id = cardNameSplit[cardNameSplit.Length - 1];

                var message = new ZenviRen.DebugMenu.DebugMenuMessage();
                // targetPlayerNo is read when the click happens, not when the callback is created,
                // so a later InitCharacterSearch changes it. InitCardSearch captures its playerNo
                // parameter directly.
                message.Player = targetPlayerNo;
                message.InputName = id;
                message.Dispatch("SetCharacterName");
            };

            scrollView.GetComponent<AddCharacterSearchBoxContent>().UpdateNames(cardNames, onClickCallback );

            SetFocusToInputField();
            // Only this Init reapplies the current text as a filter; the other two show the full
            // list.
            OnInputBoxChanged(inputField.text);
        }
        public void InitCardSearch(EvtaRel.PlayerNo playerNo)
        {
            cardNames = Data.DB.CardDataRepository.GetAllLocalizedCardNames();
            onClickCallback = delegate (string cardName)
            {
                string[] cardNameSplit = cardName.Split(':');
                string id = cardNameSplit[cardNameSplit.Length - 1];

                new ZenviRen.DebugMenu.DebugMenuMessage().Dispatch("CloseMenu");

                var duelModule = Melvezo.GameSystem.FindModule<ZenviRen.DuelModule>();
                duelModule.AddDuelAction(new EvtaRel.Duel.Action.AddHandCardScript(playerNo,id,1));
            };

            scrollView.GetComponent<AddCharacterSearchBoxContent>().UpdateNames(cardNames, onClickCallback );


            SetFocusToInputField();
        }

        public void InitCardSearchForGyroSetup()
        {
            cardNames = Data.DB.CardDataRepository.GetAllLocalizedCardNames();
            onClickCallback = delegate (string cardName)
            {
                string[] cardNameSplit = cardName.Split(':');
                string id = cardNameSplit[cardNameSplit.Length - 1];
                GyroscopeTestBootstrap.ChangeCardCall changeCardCall = new GyroscopeTestBootstrap.ChangeCardCall();
                changeCardCall.CardName = id;
                changeCardCall.Dispatch();
            };

            scrollView.GetComponent<AddCharacterSearchBoxContent>().UpdateNames(cardNames, onClickCallback );


            SetFocusToInputField();
        }
        
        public void OnInputBoxChanged(string inputText)
        {
            if (!scrollView.activeSelf)
                scrollView.SetActive(true);

            // Empty text shows all names and leaves searchResult as it was.
            if (inputText == string.Empty)
            {
                scrollView.GetComponent<AddCharacterSearchBoxContent>().UpdateNames(cardNames, onClickCallback );
            }
            else
            {
                // The query is uppercased and stripped of spaces, but names are only uppercased.
                // "ab c" therefore matches "ABC" but not "AB C".
                string searchText = inputText.ToUpper();
                searchText = searchText.Replace(" ", string.Empty);

                searchResult.Clear();
                foreach (string name in cardNames)
                {
                    if (name.ToUpper().Contains(searchText))
                    {
                        searchResult.Add(name);
                    }
                }

                scrollView.GetComponent<AddCharacterSearchBoxContent>().UpdateNames(searchResult, onClickCallback );
            }
        }
        
        public void Reset()
        {
            inputField.text = string.Empty;
        }

        /// <summary>
        /// Selects the field and simulates a pointer click so it takes keyboard focus.
        /// </summary>
        void SetFocusToInputField()
        {
            EventSystem.current.SetSelectedGameObject(inputField.gameObject, null);
            inputField.OnPointerClick(new PointerEventData(EventSystem.current));
        }
    }
}
