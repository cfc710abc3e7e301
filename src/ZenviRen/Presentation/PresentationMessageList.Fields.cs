using System;
using UnityEngine;

namespace ZenviRen.Presentation
{
    partial class Target
    {
        [SerializeField][Sirenix.OdinInspector.HideLabel][Sirenix.OdinInspector.HorizontalGroup]
        public GameObject TargetObject;
    }

    partial class Property
    {
        /// <summary>
        /// The object whose colour the preset puts back.
        /// </summary>
        [SerializeField][Sirenix.OdinInspector.HorizontalGroup(0.3f)][Sirenix.OdinInspector.HideLabel]
        private GameObject target;
    }
}
