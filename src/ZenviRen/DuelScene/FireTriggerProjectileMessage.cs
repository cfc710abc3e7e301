/*
 * Carries one trigger projectile from a source slot to a target slot, with its projectile and hit
 * data, the prefabs for the fire pivot and the hit, and whether the damage reaction should play.
 * The constructor only copies each argument into the public field of the same meaning.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class FireTriggerProjectileMessage : PresentationMessageBase
    {
        public Slot From;
        public Slot Target;
        public ProjectileData ProjectileData;
        public CharacterHitData HitData;
        public TriggerPrefab FirePivot; 
        public TriggerPrefab HitPrefab; 
        public bool PlayDamaged;

        public FireTriggerProjectileMessage(Slot from, Slot target, ProjectileData projData, CharacterHitData hitData, TriggerPrefab firePivot, TriggerPrefab hitPrefab, bool playDamaged)
        {
            From = from;
            Target = target;
            ProjectileData = projData;
            FirePivot = firePivot;
            HitData = hitData;
            HitPrefab = hitPrefab;
            PlayDamaged = playDamaged;
        }
    }
}
