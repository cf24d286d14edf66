using System;
using System.Drawing;

namespace DXFLib
{
    /// <summary>
    /// The AutoCAD Color Index (ACI) palette against RGB.
    /// </summary>
    public static class DxfColor
    {
        // 0 to 9: black, the seven standard colours and two greys.
        private static readonly int[] Standard = { 0x000000, 0xFF0000, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, 0xFFFFFF, 0x414141, 0x808080 };
        // 250 to 255: the grey scale.
        private static readonly int[] Greys = { 0x333333, 0x505050, 0x696969, 0x828282, 0xBEBEBE, 0xFFFFFF };
        // Brightness of the five rows of the 10 to 249 grid.
        private static readonly int[] Brightness = { 255, 189, 129, 104, 79 };

        private static readonly Color[] Palette = CreatePalette();

        private static Color[] CreatePalette()
        {
            var palette = new Color[256];
            for (int i = 0; i < 10; i++) palette[i] = FromTrueColor(Standard[i]);
            for (int i = 0; i < 6; i++) palette[250 + i] = FromTrueColor(Greys[i]);
            // 10 to 249: 24 hues of 15 degrees, each with 5 brightnesses, each full (even) or pale (odd).
            for (int i = 10; i < 250; i++)
            {
                double hue = (i / 10 - 1) * 15.0;
                double v = Brightness[(i % 10) / 2];
                double min = (i % 2 == 0) ? 0.0 : 2.0 / 3.0;
                palette[i] = Color.FromArgb(HueComponent(hue + 120, v, min), HueComponent(hue, v, min), HueComponent(hue - 120, v, min));
            }
            return palette;
        }

        // One RGB component of the hue (red at 0, green at 120, blue at 240), as HSV does it.
        private static int HueComponent(double hue, double v, double min)
        {
            double h = ((hue % 360) + 360) % 360;
            double f = h < 60 ? h / 60 : h < 180 ? 1 : h < 240 ? (240 - h) / 60 : 0;
            return (int)Math.Round(v * (min + (1 - min) * f));
        }

        /// <summary>
        /// The colour of a colour index (0 to 255).
        /// </summary>
        public static Color FromIndex(int index)
        {
            return Palette[index];
        }

        /// <summary>
        /// The index of the palette colour nearest to the colour.
        /// </summary>
        public static int FromColor(Color color)
        {
            int best = 0;
            int bestDist = int.MaxValue;
            for (int i = 0; i < Palette.Length; i++)
            {
                int dr = Palette[i].R - color.R, dg = Palette[i].G - color.G, db = Palette[i].B - color.B;
                int dist = dr * dr + dg * dg + db * db;
                if (dist < bestDist)
                {
                    best = i;
                    bestDist = dist;
                }
            }
            return best;
        }

        /// <summary>
        /// The colour of a 24-bit true colour 0xRRGGBB (group 420); -1 (unset) gives Color.Empty.
        /// </summary>
        public static Color FromTrueColor(int trueColor)
        {
            if (trueColor < 0) return Color.Empty;
            return Color.FromArgb(255, (trueColor >> 16) & 0xFF, (trueColor >> 8) & 0xFF, trueColor & 0xFF);
        }

        /// <summary>
        /// The 24-bit true colour 0xRRGGBB of the colour; Color.Empty gives -1 (unset).
        /// </summary>
        public static int ToTrueColor(Color color)
        {
            if (color.IsEmpty) return -1;
            return color.ToArgb() & 0xFFFFFF;
        }

        /// <summary>
        /// The colour snapped to the nearest palette colour.
        /// </summary>
        public static Color ToDxfSafeColor(Color color)
        {
            return FromIndex(FromColor(color));
        }
    }
}
