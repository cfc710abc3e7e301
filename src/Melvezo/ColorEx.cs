using System.Globalization;
using UnityEngine;

namespace Melvezo
{
    public static class ColorEx
    {
        /// <summary>
        /// The color of an "AARRGGBB" hex string, e.g. "FF545E65".
        /// </summary>
        public static Color FromARGB(string argb)
        {
            uint value = uint.Parse(argb, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color32((byte)(value >> 16), (byte)(value >> 8), (byte)value, (byte)(value >> 24));
        }
    }
}
