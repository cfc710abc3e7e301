/*
 * Holds one join applicant's id, level, name, card image name and introduction text for a scroll
 * row.
 */
using UnityEngine;

namespace ZenviRen.UI.Guild
{
    public class GuildJoinRequestScrollData : IScrollItemData
    {
        public long UserID;
        public int Level;
        public string CharacterName;
        public string CharacterImg;
        public string Introduce;
    }
}
