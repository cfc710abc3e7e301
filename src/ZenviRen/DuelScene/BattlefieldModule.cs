using Melvezo;

namespace ZenviRen.DuelScene
{
    public class BattlefieldModule : Module
    {
    }
}
