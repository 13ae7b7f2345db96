using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Globalization;

namespace PastRoller.Game
{
    public static class ColorExtensions
    {

        /// <summary>
        /// Converts a Color into its ARGB hex string representation.
        /// Example: "#FF336699", "FF336699"
        /// </summary>
        /// <param name="includeHash">Specifies whether to prefix the hex string with # or not.</param>   
        public static string ToHex(this Color color, bool includeHash)
        {
            // Each channel is two uppercase hex digits in A, R, G, B order; e.g. opaque white
            // gives "FFFFFFFF".
            string[] hexValues = new string[] { color.A.ToString("X2"), color.R.ToString("X2"), color.G.ToString("X2"), color.B.ToString("X2") };
            return (includeHash ? "#" : string.Empty) + string.Join(string.Empty, hexValues);
        }

        /// <summary>
        /// Converts a string representation of an ARGB or RGB hex value into
        /// the corresponding Color.
        /// The string is case-insensitive, may have an optional leading #, and
        /// must consist of 6 or 8 hexadecimal characters.
        /// Example: "#FF336699", "FF336699", "336699"
        /// </summary>
        /// <param name="hexString">A string that contains a hex representation of an ARGB or RGB color value. 
        /// The string is case-insensitive, may have an optional leading #, and
        /// must consist of 6 or 8 hexadecimal characters.
        /// Example: "#FF336699", "FF336699", "336699"
        /// </param>
        public static Color ToColor(this string hexString)
        {
            if (hexString.StartsWith("#"))
            {
                hexString = hexString.Substring(1);
            }
            // Parsed before the length check, so invalid hex or a value too large for uint throws
            // from Parse rather than the exception below.
            uint argbValue = uint.Parse(hexString, NumberStyles.HexNumber, CultureInfo.InvariantCulture);

            // Starting from white means six-digit input keeps alpha at 255, i.e. fully opaque.
            Color returnedColor = Color.White;
            if (hexString.Length == 8)
            {
                // ARGB
                returnedColor.A = (byte)(argbValue >> 24);
                // Casting to byte keeps only the low eight bits of each shift; e.g. 0xFF336699 >>
                // 16 leaves 0x33 for red.
                returnedColor.R = (byte)(argbValue >> 16);
                returnedColor.G = (byte)(argbValue >> 8);
                returnedColor.B = (byte)argbValue;
            }
            else if (hexString.Length == 6)
            {
                // RGB
                returnedColor.R = (byte)(argbValue >> 16);
                returnedColor.G = (byte)(argbValue >> 8);
                returnedColor.B = (byte)argbValue;
            }
            else
            {
                throw new System.InvalidOperationException("Invald hex representation of an ARGB or RGB color value.");
            }

            return returnedColor;
        }

    }
}
