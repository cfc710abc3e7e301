using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    partial class AllOutAttackGroupCutIn
    {
        /// <summary>
        /// The object holding every cut of the group cut-in.
        /// </summary>
        private GameObject cutContainerGameObject;
        private ColorSelector colorSelector;
    }

    partial class AllOutAttackGroupCutInPanel
    {
        private GameObject cutGameObject;
        private CharacterImageGenerater characterImageGenerater;
    }
}
