// Stand-in for Xamarin.Essentials, written from the app's calls (not the plug-in's source).
// ColorConverters parses "#RGB", "#RRGGBB" and "#AARRGGBB" into a System.Drawing.Color.
using System;
using System.Drawing;
using System.Globalization;

namespace Xamarin.Essentials
{
    public static class ColorConverters
    {
        public static Color FromHex(string hex)
        {
            if (hex == null)
            {
                throw new ArgumentNullException(nameof(hex));
            }
            string digits = hex.Trim().TrimStart('#');
            if (digits.Length == 3)
            {
                digits = new string(new[] { digits[0], digits[0], digits[1], digits[1], digits[2], digits[2] });
            }
            if (digits.Length == 6)
            {
                digits = "FF" + digits;
            }
            // Four-digit "#ARGB" and unparsable text throw here, whereas Xamarin.Essentials reads
            // "#ARGB" and returns Color.Empty for lengths it doesn't know.
            if (digits.Length != 8
                || !uint.TryParse(digits, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint argb))
            {
                throw new ArgumentException("Not a hex color: " + hex, nameof(hex));
            }
            return Color.FromArgb(unchecked((int)argb));
        }
    }
}
