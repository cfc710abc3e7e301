/*
 * Builds projectile objects by type. Create maps each ProjectileType to its projectile class. The
 * two public CreateProjectile overloads then initialize the new object, one from a prefab path and
 * the other from a ProjectileData entry.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public static class ProjectileFactory
    {
        public static BaseProjectile CreateProjectile(ProjectileType type, string prefabPath = null)
        {
            BaseProjectile projectile = Create(type);
            // prefabPath may be null (its default), and this overload passes no projectile data to
            // Initialize.
            projectile.Initialize(prefabPath);

            return projectile;
        }

        public static BaseProjectile CreateProjectile(ProjectileData projData)
        {
            BaseProjectile projectile = Create(projData.ProjectileType);
            // The prefab, the data and the color variation all come from the one entry that
            // CurrentProjectileData returns.
            var projectileData = projData.CurrentProjectileData;

            projectile.Initialize(projectileData.ProjectilePrefab, projectileData);
            // The color is applied after Initialize, to the GameObject of the initialized
            // projectile.
            ColorSelector.Set(projectile.GameObject, projectileData.ColorVariation);

            return projectile;
        }

        private static BaseProjectile Create(ProjectileType type)
        {
            switch (type)
            {
                case ProjectileType.Default:
                        return new ArrowProjectile(type);
                case ProjectileType.Knife:
                        return new KnifeProjectile(type);
                case ProjectileType.Beam:
                        return new BeamProjectile(type);
                case ProjectileType.Missile:
                        return new MissileProjectile(type);
                case ProjectileType.Spiderweb:
                        return new SpiderwebProjectile(type);
                case ProjectileType.EnergyPiece:
                        return new EnergyPiece(type);
                case ProjectileType.Firearm:
                        return new FirearmProjectile(type);
                case ProjectileType.OnScreen:
                        return new OnScreenProjectile(type);
                case ProjectileType.Bomb:
                        return new BombProjectile(type);
                case ProjectileType.GuidedMissile:
                        return new GuidedMissileProjectile(type);
                case ProjectileType.Curve:
                        return new CurveProjectile(type);
                case ProjectileType.ParabolicMissile:
                        return new ParabolicMissileProjectile(type);
                // Any unlisted value falls back to an arrow, and that object is built with
                // ProjectileType.Default rather than the requested type.
                default:
                        return new ArrowProjectile(ProjectileType.Default);
            }
        }
    }
}
