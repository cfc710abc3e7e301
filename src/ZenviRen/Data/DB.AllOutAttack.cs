/*
 * Gives DB one shared AllOutAttackFormationRepository, built by the property's first get through
 * ??= and kept in the static field afterwards.
 */
using ZenviRen.Repositories;

namespace ZenviRen.Data
{
    public static partial class DB
    {
        private static AllOutAttackFormationRepository allOutAttackFormationRepository;

        /// <summary>
        /// Read on first use.
        /// </summary>
        public static AllOutAttackFormationRepository AllOutAttackFormationRepository
        {
            get { return allOutAttackFormationRepository ??= new AllOutAttackFormationRepository(); }
        }
    }
}
