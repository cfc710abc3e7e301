namespace ZenviRen.DuelScene
{
    public partial class Slot
    {
        /// <summary>
        /// 자원 연출 직전에 정리: a trigger's own resource effect is about to play on this slot, so
        /// the glow timeline goes at once rather than playing on under it, and the next
        /// SetResources redraws the slot whatever its count.
        /// </summary>
        public void PrepareResourceEffect()
        {
            RemoveResourceGlowImmediately();
            isPresented = false;
        }
    }
}
