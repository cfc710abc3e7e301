/*
 * Captures and restores colour settings on a set of scene objects, edited through the Odin
 * inspector. A Status is built from a list of Target entries. For each one it reads the object's
 * current value into a new Property: a particle start colour, a UI Image colour, or the first
 * status name of a ColorSelector. Its Apply button then calls Apply on every stored Property,
 * which writes the captured value back onto the same object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.Presentation
{
    [Serializable]
    partial class Target
    {
        /// <summary>
        /// Shown read-only and without a label in the inspector, so in this code only the
        /// constructor sets it.
        /// </summary>
        [SerializeField][Sirenix.OdinInspector.HideLabel][Sirenix.OdinInspector.ReadOnly][Sirenix.OdinInspector.HorizontalGroup]
        public TargetType TargetType;
        
        /// <summary>
        /// Pairs an object with how its colour is read and written; Status switches on this
        /// TargetType to pick the component.
        /// </summary>
        public Target(GameObject obj, TargetType type) { TargetObject = obj; TargetType = type; }
    }

    [Serializable]
    class Status
    {
        [SerializeField][Sirenix.OdinInspector.HorizontalGroup][Sirenix.OdinInspector.GUIColor(0f, 1f, 0.992f, 1f)]
        public string ColorSetName;
        /// <summary>
        /// Inspector list with dragging disabled and the add button hidden, so entries are created
        /// here only by the constructor through AddProperty.
        /// </summary>
        [SerializeField][Sirenix.OdinInspector.LabelText("Property")][Sirenix.OdinInspector.Indent(1)]
        [Sirenix.OdinInspector.ListDrawerSettings(DraggableItems = false, HideAddButton = true)]
        List<Property> propertyList;

        /// <summary>
        /// Builds one Property per target, in list order. The exception is a ColorSelector target
        /// with an empty status list, which adds nothing. A null list fails at the foreach. A
        /// target object lacking the component its type expects throws when that component is
        /// accessed.
        /// </summary>
        public Status(List<Target> targetList)
        {
            propertyList = new List<Property>();
            
            foreach (var t in targetList)
            {
                switch(t.TargetType)
                {
                    case TargetType.ParticleSystem:
                    {
                        var particle = t.TargetObject.GetComponent<ParticleSystem>();
                        var main = particle.main;
                        // A colorMin other than Color.clear is treated as a two-colour setting, so
                        // both ends are kept. Otherwise only colorMax is stored, and Apply later
                        // writes a single colour. A genuine two-colour setting whose minimum is
                        // exactly clear is therefore saved as single-colour.
                        if (main.startColor.colorMin != Color.clear)
                            AddProperty(t.TargetObject, TargetType.ParticleSystem, main.startColor.colorMax, main.startColor.colorMin);
                        else
                            AddProperty(t.TargetObject, TargetType.ParticleSystem, main.startColor.colorMax);
                    }
                        break;
                    case TargetType.Image:
                        var image = t.TargetObject.GetComponent<UnityEngine.UI.Image>();
                        AddProperty(t.TargetObject, TargetType.Image, image.color);
                        break;
                    case TargetType.ColorSelector:
                        var colorSelector = t.TargetObject.GetComponent<ColorSelector>();
                        var names = colorSelector.GetStatusList();
                        // Records only the first status name; a selector with no statuses gets no
                        // Property, so Apply leaves it untouched.
                        if (names.Count > 0) AddProperty(t.TargetObject, TargetType.ColorSelector, names[0]);
                        break;
                    default:
                        // Any other TargetType throws, so the whole Status construction fails
                        // instead of skipping that one target.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Inspector button that writes every stored value back in list order; it never re-reads
        /// the current colours from the objects.
        /// </summary>
        [Sirenix.OdinInspector.Button][Sirenix.OdinInspector.HorizontalGroup(50)][Sirenix.OdinInspector.GUIColor(0.56f, 0.88f, 1f, 1)]
        public void Apply()
        {
            foreach (var p in propertyList) p.Apply();
        }
        
        /// <summary>
        /// Two-colour overload: the Property it creates sets useMinColor, so Apply rebuilds a
        /// min/max gradient.
        /// </summary>
        public void AddProperty(GameObject obj, TargetType type, Color colorMax, Color colorMin)
        {
            Property property = new Property(obj, type, colorMax, colorMin);
            propertyList.Add(property);
        }
        
        public void AddProperty(GameObject obj, TargetType type, Color color)
        {
            Property property = new Property(obj, type, color);
            propertyList.Add(property);
        }

        /// <summary>
        /// String overload used for ColorSelector targets; the Property stores a status name
        /// instead of a colour.
        /// </summary>
        public void AddProperty(GameObject obj, TargetType type, string statusName)
        {
            Property property = new Property(obj, type, statusName);
            propertyList.Add(property);
        }
    }

    [Serializable]
    partial class Property
    {
        [SerializeField] [Sirenix.OdinInspector.HorizontalGroup(0.3f)][Sirenix.OdinInspector.HideLabel]
        private TargetType propertyType;
        /// <summary>
        /// Hidden for ColorSelector entries, which show statusName instead.
        /// </summary>
        [SerializeField] [Sirenix.OdinInspector.VerticalGroup("Color")][Sirenix.OdinInspector.HideIf("isSubSelector", true)]
        private Color color;
        /// <summary>
        /// Starts as Color.clear and is read by Apply only when useMinColor is true.
        /// </summary>
        [SerializeField] [Sirenix.OdinInspector.VerticalGroup("Color")][Sirenix.OdinInspector.ShowIf("useMinColor", true)][Sirenix.OdinInspector.HideIf("isSubSelector", true)]
        private Color colorMin = Color.clear;
        [SerializeField] [Sirenix.OdinInspector.VerticalGroup("Color")][Sirenix.OdinInspector.ShowIf("isSubSelector", true)]
        private string statusName;
        /// <summary>
        /// These two flags control both which inspector fields are visible and which branch Apply
        /// takes; every constructor sets both explicitly.
        /// </summary>
        [SerializeField][HideInInspector]
        bool useMinColor = false;
        [SerializeField][HideInInspector]
        bool isSubSelector = false;

        public Property(GameObject obj, TargetType type, string statusName)
        {
            target = obj;
            this.propertyType = type;
            this.statusName = statusName;
            useMinColor = false;
            isSubSelector = true;
        }
        
        public Property(GameObject obj, TargetType type, Color color)
        {
            target = obj;
            this.propertyType = type;
            this.color = color;
            useMinColor = false;
            isSubSelector = false;
        }
        
        public Property(GameObject obj, TargetType type, Color colorMax, Color colorMin)
        {
            target = obj;
            this.propertyType = type;
            this.color = colorMax;
            this.colorMin = colorMin;
            useMinColor = true;
            isSubSelector = false;
        }

        /// <summary>
        /// Writes the stored value back according to propertyType. A TargetType with no case here
        /// leaves the object unchanged.
        /// </summary>
        public void Apply()
        {
            // Unity's overloaded null check also catches a destroyed GameObject, so Apply on a
            // removed object returns quietly.
            if (target == null) return;
            switch (propertyType)
            {
                case TargetType.ParticleSystem:
                    var particle = target.GetComponent<ParticleSystem>();
                    var main = particle.main;
                    // Rebuilds startColor as a single colour or a min/max pair depending on
                    // useMinColor; for example, a stored (red, blue) pair becomes
                    // MinMaxGradient(red, blue).
                    main.startColor = !useMinColor ? new ParticleSystem.MinMaxGradient(color) : new ParticleSystem.MinMaxGradient(color, colorMin);
                    // Simulate(0f) uses its default restart, resetting the system before Play
                    // starts it again, so newly emitted particles take the new start colour.
                    particle.Simulate(0f);
                    particle.Play();
                    break;
                
                case TargetType.Image:
                    var image = target.GetComponent<UnityEngine.UI.Image>();
                    image.color = color;
                    break;
                
                case TargetType.ColorSelector:
                    var colorSelector = target.GetComponent<ColorSelector>();
                    // Hands the saved status name to ColorSelector.Apply.
                    colorSelector.Apply(statusName);
                    break;
            }
        }
    }
}
