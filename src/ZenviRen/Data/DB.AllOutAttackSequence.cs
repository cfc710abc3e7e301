/*
 * Gives DB one shared AllOutAttackSequenceDataRepository, built by the property's first get
 * through ??= and kept in the static field afterwards.
 */
using ZenviRen.Repositories;

namespace ZenviRen.Data
{
    public static partial class DB
    {
        private static AllOutAttackSequenceDataRepository allOutAttackSequenceDataRepository;

        /// <summary>
        /// Read on first use.
        /// </summary>
        public static AllOutAttackSequenceDataRepository AllOutAttackSequenceDataRepository
        {
            get { return allOutAttackSequenceDataRepository ??= new AllOutAttackSequenceDataRepository(); }
        }
    }
}
