using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.Presentation
{
    public partial class ColorSelector
    {
        /// <summary>
        /// The objects the selector colours (Target, PresentationMessageList.cs) and its named
        /// colour sets (Status), each a snapshot of the targets' colours.
        /// </summary>
        [SerializeField] List<Target> targetList = new List<Target>();
        [SerializeField] List<Status> statusList = new List<Status>();
    }
}
