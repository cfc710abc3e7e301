using UnityEngine;

namespace ZenviRen.Data
{
    /// <summary>
    /// Where a leader's figure stands in the duel on the player's side (My...) and on the
    /// opponent's (Opponent...): position, scale, mirroring and rotation in degrees. A leader's own
    /// offsets add to the common ones and its scales multiply them.
    /// </summary>
    public class LeaderOffsetData
    {
        public Vector3 MyPosition;
        public float MyScale = 1f;
        public bool MyReversal;
        public float MyRotation;
        public Vector3 OpponentPosition;
        public float OpponentScale = 1f;
        public bool OpponentReversal;
        public float OpponentRotation;
    }

    /// <summary>
    /// The screen layouts a leader's figure has offsets for.
    /// </summary>
    public static class LeaderDataResolutions
    {
        public enum ScreenResolution
        {
            Res_Properly,
        }
    }

    /// <summary>
    /// Where a leader's figure stands on the PVP entrance screen, on each side.
    /// </summary>
    public class LeaderEntranceData
    {
        public Vector2 MyPosition;
        public float MyScale = 1f;
        public Vector2 OpponentPosition;
        public float OpponentScale = 1f;
    }
}
