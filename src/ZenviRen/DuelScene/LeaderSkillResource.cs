using EvtaRel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The resources that a leader skill hands out, as the scene shows them: whose they are and
    /// the resource cells that light up for them.
    /// </summary>
    public class LeaderSkillResource
    {
        public PlayerNo Owner;
        public CharacterResourceEffect CharacterResourceEffect;
    }
}
