namespace ZenviRen.PVPEntranceScene
{
    using UnityEngine;
    using UnityEngine.UI;
    using ZenviRen.Data;

    public partial class LeaderContainer
    {
        [SerializeField] Text NameText;
        [SerializeField] Text LeaderNameText;
        /// <summary>
        /// The leader's figure, placed and scaled for its side.
        /// </summary>
        [SerializeField] GameObject CharacterSet;

        bool isMine;
        Sprite leaderSprite;
        LeaderEntranceData entranceData;
    }
}
