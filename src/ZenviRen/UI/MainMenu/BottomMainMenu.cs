/*
 * Drives the bottom main-menu bar. Awake indexes every button view under the Normal root by its
 * type. ShowMainMenu shows or hides the bar, either instantly or through Animator states, and
 * refreshes the shop and guild feature buttons on each call. SelectButton and BackButton reset
 * every button and then mark one button and any disabled ones. A ChangePanelState message switches
 * the panel look through the StatusSelector.
 */
using Melvezo;
using DG.Tweening;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using System;
using Sirenix.Utilities;

namespace ZenviRen.UI.MainMenu
{
    public class BottomMainMenu : MVUIPartBehaviour
    {
        public enum ButtonState
        {
            Normal,
            Select,
            Back,
            Disable
        }

        public enum PanelState
        {
            DefaultFrame,
            NoShadow,
        }

        public enum NewStatus
        {
            On,
            Off
        }

        [SceneObject("./")]
        StatusSelector statusSelector;

        [SceneObject("./Normal")]
        Transform normalRoot;

        PanelState panelState;
        public State LastState { get; private set; }
        Animator animator;

        /// <summary>
        /// Filled with Add, so two views with the same Type would throw in Awake.
        /// </summary>
        Dictionary<ButtonType, GNBButtonView> buttonViewByType = new Dictionary<ButtonType, GNBButtonView>();

        protected override void Awake()
        {
            base.Awake();
            // Because the bar starts as Show, a first ShowMainMenu(State.Show) returns early
            // without playing an animation.
            LastState = State.Show;

            animator = this.GetComponent<Animator>();

            List<GNBButtonView> views = new List<GNBButtonView>(normalRoot.GetComponentsInChildren<GNBButtonView>());

            views.ForEach(x =>
            {
                buttonViewByType.Add(x.Type, x);
            });
        }

      

        public void ShowMainMenu(State state, bool isFast = false)
        {
            if (JoinBattleLineModule.IsTutorial)
            {
                state = State.Hide;
            }

            // The feature buttons are refreshed before the early return, so they update even when
            // the show state does not change.
            var shopButton = normalRoot.FindChildByName("Button5_Shop");
            if (shopButton != null)
            {
                FeatureMatrix.SetFeatureButtonState("Shop", shopButton.gameObject);
            }

            var guildButton = normalRoot.FindChildByName("Button4_Community");
            if( guildButton != null )
            {
                FeatureMatrix.SetFeatureButtonState("Guild", guildButton.gameObject);
            }

            if (LastState == state) return;

            if (isFast)
            {
                gameObject.SetActive(state != State.Hide);
            }
            else
            {
                // The object is activated even for Hide, so the Animator can play the Hide state.
                gameObject.SetActive(true);
                StopAllCoroutines();

                switch (state)
                {
                    case State.Show:
                        animator.Play("Show");
                        break;
                    case State.Hide:
                        animator.Play("Hide");
                        break;
                };
            }

            LastState = state;
        }

        [Handler]
        void Handler(ChangePanelState msg)
        {
            SetPanelState(msg.State);
        }

        public void SelectButton(ButtonType type, params ButtonType[] disables)
        {
            buttonViewByType.ForEach(x => { x.Value.SetState(x.Value.Type == type ? ButtonState.Select : ButtonState.Normal); });

            // The disables are applied after the reset, so a type that is both chosen and disabled
            // ends up Disable. A type missing from the dictionary throws.
            disables.ForEach(x => { buttonViewByType[x].SetState(ButtonState.Disable); });
        }

        public void BackButton(ButtonType type, params ButtonType[] disables)
        {
            buttonViewByType.ForEach(x => { x.Value.SetState(x.Value.Type == type ? ButtonState.Back : ButtonState.Normal); });

            disables.ForEach(x => { buttonViewByType[x].SetState(ButtonState.Disable); });
        }

        public void SetButtonIndicator(ButtonType type, bool value)
        {
            buttonViewByType[type].ToggleIndicator(value);
        }

        void SetPanelState(PanelState state)
        {
            // The field starts at DefaultFrame, the enum's zero value, so an initial DefaultFrame
            // message does nothing.
            if (panelState == state) return;

            switch (state)
            {
                case PanelState.DefaultFrame:
                case PanelState.NoShadow:
                    Debug.Log($"<UI> {GetType().Name} {name} : SetPanelState {state}");
                    // The enum name, either "DefaultFrame" or "NoShadow", is the key handed to the
                    // StatusSelector.
                    statusSelector.Set(state.ToString());
                    panelState = state;
                    break;            
            }
        }

        /// <summary>
        /// Message that carries the wanted panel look, and Handler passes it to SetPanelState.
        /// </summary>
        public class ChangePanelState : MessageBase
        {
            public PanelState State;
        }
    }    
}
