/*
 * Converts between System.Drawing colors, packed 32-bit ARGB values, WPF colors and separate red,
 * green and blue components.
 */
using System.Drawing;

namespace MB.CPNT.Internal.LED
{
    internal static class LedConverter
    {
        public static uint ToUint(Color c)
        {
            // The long mask keeps the low 32 bits after a sign-extended negative shift; A=255,
            // R=16, G=32, B=48 gives 0xFF102030.
            return (uint)(((c.A << 24) | (c.R << 16) | (c.G << 8) | c.B) & 0xffffffffL);
        }

        public static Color ToColor(uint value)
        {
            return Color.FromArgb(
                (byte)((value >> 24) & 0xff),
                (byte)((value >> 16) & 0xff),
                (byte)((value >> 8) & 0xff),
                (byte)((value >> 0) & 0xff)
                );
        }

        public static System.Windows.Media.Color ToMediaColor(uint value)
        {
            Color color = ToColor(value);

            // Alpha is dropped and FromRgb gives a fully opaque color.
            return System.Windows.Media.Color.FromRgb(color.R, color.G, color.B);
        }

        public static void ToColorValue(
            uint sourceColorValue,
            out int redValue,
            out int greenValue,
            out int blueValue)
        {
            redValue = 0;
            greenValue = 0;
            blueValue = 0;

            // Alpha is ignored; 0xFF102030 yields 16, 32 and 48.
            if (sourceColorValue == 0)
            {
                return;
            }

            redValue = (int)(sourceColorValue >> 16) & 0xff;
            greenValue = (int)(sourceColorValue >> 8) & 0xff;
            blueValue = (int)sourceColorValue & 0xff;
        }
    }
}
