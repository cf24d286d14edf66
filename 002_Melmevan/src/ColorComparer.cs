/*
 * Orders colors by the signed integer from ToArgb, so a color with alpha of 128 or more is
 * negative and sorts first: Black (-16777216) comes before Transparent (16777215).
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Melmevan
{
    /// <summary>
    /// ColorをARGBの値で比較するcomparer。
    /// </summary>
    public class ColorComparer : IComparer<Color>
    {
        /// <summary>
        /// ToArgb()の値をもとに比較。
        /// </summary>
        public int Compare(Color x, Color y)
        {
            return x.ToArgb().CompareTo(y.ToArgb());
        }
    }
}
