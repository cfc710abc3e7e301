/*
 * Contract for a power that acts through Process on a RoguelikeModule.
 */
namespace ZenviRen.Roguelike {
    public interface IPower {
        void Process(RoguelikeModule roguelikeModule);
    }
}
