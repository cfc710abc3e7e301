// Stand-in for Silvervine's SilvervineServerEngine.Assert (argument checks in message constructors).
using System;

namespace SilvervineServerEngine
{
    public static class Assert
    {
        public static void IsNotNull(object value, string message)
        {
            if (value == null)
            {
                throw new ArgumentNullException(null, message);
            }
        }
    }
}
