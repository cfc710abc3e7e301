/*
 * Selects among named, serialized states, each of which applies stored property values to
 * components in a single pass. StateSelector_V3 keeps the State list and applies the default state
 * in Awake. Set looks up a state by name, calls State.Apply and records the name. State.Apply
 * walks its per-type property lists in a fixed order, ending with nested StateSelector_V3 and
 * TweenSelector_V3 entries, so those run after the plain component values are written.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI.StateSelector
{
    [Serializable]
    internal class State
    {
        public string Name;
        public List<GameObjectProperty> GameObjectPropertyList = new List<GameObjectProperty>();
        public List<StateSelectorProperty> StateSelectorPropertyList;
        public List<TweenSelectorProperty> TweenSelectorPropertyList;
        public List<RectTransformProperty> RectTransformPropertyList;
        public List<GraphicProperty> GraphicPropertyList;
        public List<TextProperty> TextPropertyList;
        public List<ImageProperty> ImagePropertyList;
        public List<SelectableProperty> SelectablePropertyList;
        public List<CanvasGroupProperty> CanvasGroupPropertyList;
        public List<ShadowProperty> ShadowPropertyList;
        public List<ToggleProperty> TogglePropertyList;
        public List<UIEffectProperty> UIEffectPropertyList;
        public List<CardViewProperty> CardViewPropertyList;

        /// <summary>
        /// The lists are applied in this order, so if two lists write the same value, the write
        /// from the later list is the one that remains.
        /// </summary>
        public void Apply()
        {
            ApplyList<Transform, GameObjectProperty>(GameObjectPropertyList);
            ApplyList<RectTransform, RectTransformProperty>(RectTransformPropertyList);
            ApplyList<Graphic, GraphicProperty>(GraphicPropertyList);
            ApplyList<Text, TextProperty>(TextPropertyList);
            ApplyList<Image, ImageProperty>(ImagePropertyList);
            ApplyList<Selectable, SelectableProperty>(SelectablePropertyList);
            ApplyList<CanvasGroup, CanvasGroupProperty>(CanvasGroupPropertyList);
            ApplyList<Shadow, ShadowProperty>(ShadowPropertyList);
            ApplyList<Toggle, ToggleProperty>(TogglePropertyList);
            ApplyList<UIEffect, UIEffectProperty>(UIEffectPropertyList);
            ApplyList<CardViewImage, CardViewProperty>(CardViewPropertyList);
            ApplyList<StateSelector_V3, StateSelectorProperty>(StateSelectorPropertyList);
            ApplyList<TweenSelector_V3, TweenSelectorProperty>(TweenSelectorPropertyList);
        }

        private void ApplyList<TC, TP>(List<TP> list) where TC : Component where TP : BaseProperty<TC>
        {
            // Only GameObjectPropertyList has an initializer; any other list may be null and is
            // then skipped.
            if (list == null)
                return;

            // Entries whose Component is null are removed from the stored list itself before the
            // remaining ones are applied.
            list.RemoveAll(x => x.Component == null);
            list.ForEach(x => x.Apply());
        }
    }

    [DisallowMultipleComponent]
    public class StateSelector_V3 : UIBehaviour, IStateSelector, IStateEditor
    {
        [Title("Data")]
        [SerializeField]
        [HideInInspector]
        List<State> stateList = new List<State>();

        [ShowInInspector]
        [DisplayAsString]
        string currentStateName = string.Empty;

        [SerializeField]
        [ValueDropdown("StateDropdownList")]
        [HorizontalGroup("default")]
        string defaultStateName;
    
        protected override void Awake()
        {
            base.Awake();

            // A null default name skips selection at startup, and a name that matches nothing has
            // no effect because Set returns false.
            if (defaultStateName != null)
                Set(defaultStateName);
        }

        public bool Set(string name)
        {
            // Find returns the first match, so when names are duplicated only the first such state
            // is ever applied; when nothing matches, currentStateName keeps its old value.
            var state = stateList.Find(x => x.Name == name);
            if (state != null)
            {
                state.Apply();
                currentStateName = state.Name;
                return true;
            }

            return false;
        }
    }
}
