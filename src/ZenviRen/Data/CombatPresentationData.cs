using System.Collections.Generic;
using DG.Tweening;

namespace ZenviRen.Data
{
    /// <summary>
    /// How one attack is presented: the combat shot that plays it (ShotName, a class of
    /// ZenviRen.DuelScene; empty: the default shot of its Type), its length, its named timings,
    /// effects and eases, the attacker's move, the hit that the defender takes and the projectile.
    /// </summary>
    public class CombatPresentationData
    {
        public CombatPresentationType Type;
        public string ShotName;
        public float Duration;
        public Dictionary<string, float> Timing = new Dictionary<string, float>();
        public Dictionary<string, TriggerPrefab> Prefab = new Dictionary<string, TriggerPrefab>();
        public Dictionary<string, Ease> Easing = new Dictionary<string, Ease>();
        public MeleeAttack MeleeAttackData = new MeleeAttack();
        public RangeAttack RangeAttackData = new RangeAttack();
        public CharacterHitData HitData = new CharacterHitData();
        public ProjectileData ProjectileData;
    }
}
