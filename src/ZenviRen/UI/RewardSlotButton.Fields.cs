using System;
using UnityEngine;

namespace ZenviRen.UI
{
    public partial class RewardSlotButton
    {
        /// <summary>
        /// What opening a new card does, armed by SetNewCard.
        /// </summary>
        private Action<GameObject> onOpenCard;
    }
}
