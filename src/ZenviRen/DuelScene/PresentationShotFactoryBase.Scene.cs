/*
 * Gives derived shot factories the battlefield module and combat shot factory, both filled by
 * injection.
 */
using Melvezo;

namespace ZenviRen.DuelScene
{
    public partial class PresentationShotFactoryBase
    {
        [Injection]
        protected BattlefieldModule BattlefieldModule;
        [Injection]
        protected CombatShotFactory CombatShotFactory;
    }
}
