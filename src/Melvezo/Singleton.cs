namespace Melvezo
{
    /// <summary>
    /// Base of a class with one instance for the whole run, made on first use.
    /// </summary>
    public class Singleton<T> where T : Singleton<T>, new()
    {
        static T single;

        public static T Single
        {
            get { return single ?? (single = new T()); }
        }
    }
}
