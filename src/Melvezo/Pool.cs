using System.Collections.Generic;

namespace Melvezo
{
    /// <summary>
    /// Reuses instances: Despawn keeps one for the next Spawn.
    /// </summary>
    public class Pool<T> where T : class, new()
    {
        Stack<T> free = new Stack<T>();

        public T Spawn()
        {
            return free.Count > 0 ? free.Pop() : new T();
        }

        public void Despawn(T obj)
        {
            free.Push(obj);
        }
    }
}
