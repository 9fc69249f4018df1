/*
 * Converts colours between the HSB, RGB, CMYK and gray models through out parameters. Each method
 * stands alone and keeps no state. For components inside the 0 to 1 range, RGB2HSB gives back the
 * hue, saturation and brightness that HSB2RGB was given.
 */
using System;

namespace PSN
{
    /// <summary>
    /// Colour conversions between the PostScript colour models. All components run from 0 to 1,
    /// hue included.
    /// </summary>
    public static class ConvertColor
    {
        public static void HSB2RGB(double hue, double saturation, double brightness,
            out double red, out double green, out double blue)
        {
            // The hue circle is cut in six sectors; within each one component is at the
            // brightness, one at the bottom value and one moves between them.
            double h = (hue - Math.Floor(hue)) * 6.0;
            // Wrapping the hue into [0, 1) keeps h in [0, 6), so the sector runs from 0 to 5, and
            // the default branch handles sector 5. For example, hue 0.5 with saturation 1 and
            // brightness 1 gives h 3, sector 3 and f 0, so p is 0, q is 1 and the colour is (0, 1,
            // 1).
            int sector = (int)Math.Floor(h);
            double f = h - sector;
            double p = brightness * (1.0 - saturation);
            double q = brightness * (1.0 - saturation * f);
            double t = brightness * (1.0 - saturation * (1.0 - f));
            switch (sector)
            {
                case 0: red = brightness; green = t; blue = p; break;
                case 1: red = q; green = brightness; blue = p; break;
                case 2: red = p; green = brightness; blue = t; break;
                case 3: red = p; green = q; blue = brightness; break;
                case 4: red = t; green = p; blue = brightness; break;
                default: red = brightness; green = p; blue = q; break;
            }
        }

        public static void RGB2HSB(double red, double green, double blue,
            out double hue, out double saturation, out double brightness)
        {
            double max = Math.Max(red, Math.Max(green, blue));
            double min = Math.Min(red, Math.Min(green, blue));
            double delta = max - min;
            brightness = max;
            // A black colour has max 0, so saturation is set to 0 rather than divided by zero.
            saturation = max > 0.0 ? delta / max : 0.0;
            // When all three components are equal the colour is gray and has no hue, so hue is
            // reported as 0.
            if (delta <= 0.0)
            {
                hue = 0.0;
                return;
            }
            double h;
            if (red == max)
                h = (green - blue) / delta;
            else if (green == max)
                h = 2.0 + (blue - red) / delta;
            else
                h = 4.0 + (red - green) / delta;
            // Before this step h is in sixths and can be as low as -1. For example, red 1, green
            // 0, blue 0.5 gives -0.5, then -0.083 after dividing by 6, and 0.917 after adding 1.
            h /= 6.0;
            if (h < 0.0)
                h += 1.0;
            hue = h;
        }

        public static void CMYK2RGB(double cyan, double magenta, double yellow, double black,
            out double red, out double green, out double blue)
        {
            // Black is added to each ink and the sum is capped at 1, so no component drops below
            // 0.
            red = 1.0 - Math.Min(1.0, cyan + black);
            green = 1.0 - Math.Min(1.0, magenta + black);
            blue = 1.0 - Math.Min(1.0, yellow + black);
        }

        public static void RGB2Gray(double red, double green, double blue, out double gray)
        {
            // The weights add up to 1, so white gives gray 1 and black gives 0.
            gray = 0.3 * red + 0.59 * green + 0.11 * blue;
        }
    }
}
