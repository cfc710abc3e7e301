using System.Collections.Generic;

namespace Melvezo
{
    /// <summary>
    /// Base of entities kept by EntitySystem.
    /// </summary>
    public abstract class EntityBase : IEntityBase
    {
        public virtual void Cleanup()
        {
        }
    }

    /// <summary>
    /// Entities alive for the game's run: IEntityUpdate ones are updated with GameSystem.Update,
    /// and all are cleaned up when the system ends.
    /// </summary>
    public static class EntitySystem
    {
        static List<IEntityBase> entities = new List<IEntityBase>();

        public static void Add(IEntityBase entity)
        {
            if (!entities.Contains(entity))
                entities.Add(entity);
        }

        public static bool Remove(IEntityBase entity)
        {
            return entities.Remove(entity);
        }

        public static void Update()
        {
            if (entities.Count == 0)
                return;
            var list = entities.ToArray();
            for (int i = 0; i < list.Length; ++i)
            {
                var updating = list[i] as IEntityUpdate;
                if (updating != null && entities.Contains(list[i]))
                    updating.Update();
            }
        }

        /// <summary>
        /// Cleans up every entity, newest first; with all, the list is emptied too.
        /// </summary>
        public static void Cleanup(bool all)
        {
            var list = entities.ToArray();
            for (int i = list.Length - 1; i >= 0; --i)
                list[i].Cleanup();
            if (all)
                entities.Clear();
        }
    }

    public interface IDisposableEntityBase
    {
    }

    public interface IResettableEntityBase
    {
    }
}
