using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Presentation
{
    public partial class ColorSelector
    {
        public enum TargetType
        {
            Image,
            ParticleSystem,
            ColorSelector,
        }

        /// <summary>
        /// An object the selector colours, and how.
        /// </summary>
        [Serializable]
        public class Target
        {
            public GameObject GameObject;
            public TargetType Type;

            public Target(GameObject gameObject, TargetType type)
            {
                GameObject = gameObject;
                Type = type;
            }
        }

        /// <summary>
        /// One named colour set: a colour for each Image and ParticleSystem target, and a state
        /// name for each nested ColorSelector.
        /// </summary>
        [Serializable]
        public class Status
        {
            [Serializable]
            public class Entry
            {
                public Target Target;
                public Color Color = Color.white;
                public string StatusName;
            }

            public string ColorSetName;
            public List<Entry> Entries = new List<Entry>();

            public Status(List<Target> targets)
            {
                foreach (var target in targets)
                    Entries.Add(new Entry { Target = target });
            }

            /// <summary>
            /// Targets whose object is gone are skipped.
            /// </summary>
            public void Apply()
            {
                foreach (var entry in Entries)
                {
                    if (entry.Target == null || entry.Target.GameObject == null)
                        continue;

                    switch (entry.Target.Type)
                    {
                        case TargetType.Image:
                            entry.Target.GameObject.GetComponent<Image>().color = entry.Color;
                            break;
                        case TargetType.ParticleSystem:
                            var main = entry.Target.GameObject.GetComponent<ParticleSystem>().main;
                            main.startColor = entry.Color;
                            break;
                        case TargetType.ColorSelector:
                            Set(entry.Target.GameObject, entry.StatusName);
                            break;
                    }
                }
            }
        }

        [SerializeField] List<Target> targetList = new List<Target>();
        [SerializeField] List<Status> statusList = new List<Status>();
    }
}
