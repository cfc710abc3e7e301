using ZenviRen.Data;

namespace ZenviRen.Roguelike
{
    /// <summary>
    /// A roguelike stage: a duel of the stage tables and the kind of event node it fills.
    /// </summary>
    public class RoguelikeStageData : StageDataBase
    {
        public RoguelikeEventType Type;
    }
}
