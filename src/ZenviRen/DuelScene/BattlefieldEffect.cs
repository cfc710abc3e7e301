namespace ZenviRen.DuelScene
{
    public class BattlefieldEffect
    {
    }
}
