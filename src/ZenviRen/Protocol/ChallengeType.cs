/*
 * Defines the challenge kinds as named instances; Advanced is the only one, and the private
 * constructor keeps others from being made.
 */
using EvtaRel;

namespace ZenviRen.Protocol
{
    /// <summary>
    /// チャレンジの種類.
    /// </summary>
    public class ChallengeType : EnumImpl<ChallengeType>
    {
        public static readonly ChallengeType Advanced = new ChallengeType("Advanced");

        private ChallengeType(string name)
            : base(name)
        {
        }
    }
}
