using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class Leader
    {
        /// <summary>
        /// Where a speech bubble of the leader is held.
        /// </summary>
        public enum SpeechLocation
        {
            Normal,
            AllOutAttack,
        }
    }
}
