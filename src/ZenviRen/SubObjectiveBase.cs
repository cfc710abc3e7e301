using EvtaRel.Duel;

namespace ZenviRen
{
    /// <summary>
    /// A stage's side objective: made by name from its SubObjectiveData row (the type, in this
    /// namespace, with a (subObjectiveID, values) constructor), checked after every action of the
    /// duel. Check returns true when the result was decided by that action.
    /// </summary>
    public abstract class SubObjectiveBase
    {
        public int SubObjectiveID { get; private set; }
        public SubObjectiveResult Result { get; protected set; }

        protected readonly int[] values;

        protected SubObjectiveBase(int subObjectiveID, int[] values)
        {
            SubObjectiveID = subObjectiveID;
            this.values = values;
            Result = SubObjectiveResult.NotDetermined;
        }

        public abstract bool Check(Duel duel);
    }
}
