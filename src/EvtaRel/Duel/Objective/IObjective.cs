/*
 * Contract for a duel objective: it is updated against a Duel and reports completion, wave end,
 * progress text and its required value.
 */
namespace EvtaRel.Duel.Objective
{
    public interface IObjective
    {
        //return isUpdated
        bool Update(Duel duel);
        bool IsCompleted();
        bool IsEndWave();
        string GetProgress();

        int GetRequired();
        void SetSkip();
        void SetBase(PlayerNo playerNo_, string progressFormat_, int requiredValue_, int requiredTurn_, bool needUpdateRequired_);

        bool IsReverseSubQuest();
    }
}
