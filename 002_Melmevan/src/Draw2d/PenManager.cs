/*
 * Hands out GDI+ Pen objects for a drawing scale, colour, line style and width, caching dashed
 * pens in a four-level dictionary keyed in that order. Make returns a cached pen when one exists;
 * otherwise CreatePen builds one whose width and dash lengths are divided by the scale. Solid
 * cases and any zero scale instead reconfigure and return the single static solidPen, which is
 * never cached, so a pen returned earlier for such a case changes when a later call reuses it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Melmevan.Draw2d
{
    public class PenManager
    {
        #region 属性

        public Dictionary<LineStyle, float[]> StyleDashPatternDict { get; set; }
        public float PatternFactor { get; set; } = 1f;

        #endregion

        #region 字段

        /// <summary>
        /// Nesting order is scale, colour, style, width; entries are added and never removed, so
        /// every distinct combination requested stays held for the manager's lifetime.
        /// </summary>
        Dictionary<float, Dictionary<Color, Dictionary<LineStyle, Dictionary<float, Pen>>>> penDict =
            new Dictionary<float, Dictionary<Color, Dictionary<LineStyle, Dictionary<float, Pen>>>>();
        #endregion

        #region 构造

        public PenManager() : this(1) { }
        public PenManager(float patternFactor)
        {
            PatternFactor = patternFactor;
            InitStyleDashPatternDict();
        }
        #endregion

        #region 算Pen

        /// <summary>
        /// 根据线类似指定Pen
        /// </summary>
        /// <param name="style"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public virtual Pen Make(float scale, Color color, LineStyle style, float width)
        {
            // A zero-width solid line skips the cache lookups entirely and gets the shared pen at
            // width 0.
            if (width.CompareTo(0.0f) == 0 && style == LineStyle.Real)
            {
                solidPen.Width = 0;
                solidPen.Color = color;
                solidPen.DashStyle = DashStyle.Solid;
                return solidPen;
            }

            //算各种参数下的pen
            Dictionary<Color, Dictionary<LineStyle, Dictionary<float, Pen>>> colorDict = null;
            if (!penDict.TryGetValue(scale, out colorDict))
            {
                colorDict = new Dictionary<Color, Dictionary<LineStyle, Dictionary<float, Pen>>>();
                penDict[scale] = colorDict;
            }
            Dictionary<LineStyle, Dictionary<float, Pen>> styleDict = null;
            if (!colorDict.TryGetValue(color, out styleDict))
            {
                styleDict = new Dictionary<LineStyle, Dictionary<float, Pen>>();
                colorDict[color] = styleDict;
            }
            Dictionary<float, Pen> widthDict = null;
            if (!styleDict.TryGetValue(style, out widthDict))
            {
                widthDict = new Dictionary<float, Pen>();
                styleDict[style] = widthDict;
            }

            Pen pen = null;
            if (!widthDict.ContainsKey(width))
            {
                //没有则生成
                pen = CreatePen(scale, color, style, width);
                // solidPen stays out of the cache because its colour and width are rewritten on
                // every solid request; a cached reference would come back with whatever the last
                // call set.
                if (pen != solidPen)
                {
                    widthDict[width] = pen;
                }
            }
            else
            {
                pen = widthDict[width];
            }

            return pen;
        }

        protected virtual Pen CreatePen(float scale, Color color, LineStyle style, float width)
        {
            if (scale.CompareTo(0.0f) == 0 || style == LineStyle.Real)
            {
                solidPen.Color = color;
                // Zero scale gives width 0 instead of dividing by zero; otherwise width 4 at scale
                // 2 gives 2.
                solidPen.Width = scale.CompareTo(0.0f) == 0 ? 0 : (float)width / scale;
                return solidPen;
            }

            // Widths below 1 count as 1 before scaling: width 0.3 at scale 0.5 gives 2, width 3 at
            // scale 0.5 gives 6.
            float penWidth = width.CompareTo(1) < 0 ? 1 / scale : width / scale;
            float[] patterns = GetDashPattern(scale, style, penWidth);

            Pen pen = new Pen(color, penWidth);
            pen.DashStyle = DashStyle.Custom;
            pen.DashPattern = patterns;
            return pen;
        }

        public float[] GetDashPattern(float scale, LineStyle style, float realWidth)
        {
            float[] orgPatterns = GetOrgDashPattern(style);

            float[] patterns = new float[orgPatterns.Length];
            for (int i = 0; i < patterns.Length; i++)
            {
                // Each base length is divided by scale into a new array, e.g. Dash {12, 5} at
                // scale 2 becomes {6, 2.5}, leaving the stored pattern untouched.
                patterns[i] = orgPatterns[i] / scale;
            }

            return patterns;
        }


        #endregion

        #region 方法

        /// <summary>
        /// 由线型确定原始线段样式串。格式与Pen.DashPatter相同。
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public virtual float[] GetOrgDashPattern(LineStyle style)
        {
            // Returns the stored array itself, not a copy; with the default dictionary, styles
            // without an entry, such as Real, get an empty array.
            if (StyleDashPatternDict.ContainsKey(style))
            {
                return StyleDashPatternDict[style];
            }
            else
            {
                return new float[0];
            }
        }

        protected virtual void InitStyleDashPatternDict()
        {
            //跟线有关的线节比较小
            float tiny = 2;
            float small = 5;
            float large = 12;

            // Arrays alternate drawn and gap lengths before scaling, e.g. DashDot draws 12, skips
            // 5, draws 2, skips 5.
            var dict = new Dictionary<LineStyle, float[]>();
            dict.Add(LineStyle.Dash, new float[] { large, small });//由线段和间隔组成循环
            dict.Add(LineStyle.Dot, new float[] { tiny, small });//由点和点间隔组成循环
            dict.Add(LineStyle.DashDot, new float[] { large, small, tiny, small });

            dict.Add(LineStyle.DashDotDot, new float[] { large, small, tiny, small, tiny, small });
            StyleDashPatternDict = dict;
        }
        #endregion

        #region 字段

        /// <summary>
        /// 1像素实线pen
        /// </summary>
        protected static Pen solidPen = new Pen(Color.Black, 0);

        #endregion

    }
}
