/*
 * Holds four double-valued margins, with per-axis sums, a uniform All accessor, component-wise Add
 * and Subtract that build new instances, and a memberwise Clone.
 */
using System;
using System.Drawing.Design;
using System.Drawing.Imaging;

namespace Melmevan.Draw2d
{
    public class PaddingD : ICloneable
    {
        #region 属性

        public Double Left { get; set; }
        public Double Right { get; set; }
        /// <summary>
        /// Sum of both side margins, e.g. Left 3 and Right 4 give 7; Vertical does the same for Top
        /// and Bottom.
        /// </summary>
        public Double Horizontal { get { return Left + Right; } }

        public Double Top { get; set; }
        public Double Bottom { get; set; }
        public Double Vertical { get { return Top + Bottom; } }

        /// <summary>
        /// Getter returns the shared value only when all four sides compare exactly equal:
        /// (2,2,2,2) gives 2, (1,2,1,2) gives -1, and sides all equal to -1 also give -1. The
        /// setter overwrites all four sides.
        /// </summary>
        public Double All
        {
            get
            {
                if (Left.CompareTo(Top) == 0 && Left.CompareTo(Right) == 0 && Left.CompareTo(Bottom) == 0)
                {
                    return Left;
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                Left = Top = Right = Bottom = value;
            }
        }

        #endregion

        #region 构造

        public PaddingD(Double all) : this(all, all, all, all) { }
        /// <summary>
        /// Argument order is left, top, right, bottom, the same order ToString prints.
        /// </summary>
        public PaddingD(Double left, Double top, Double right, Double bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }
        #endregion

        #region 静态方法

        public static PaddingD Add(PaddingD p1, PaddingD p2)
        {
            return new PaddingD(p1.Left + p2.Left, p1.Top + p2.Top, p1.Right + p2.Right, p1.Bottom + p2.Bottom);
        }

        public static PaddingD Subtract(PaddingD p1, PaddingD p2)
        {
            return new PaddingD(p1.Left - p2.Left, p1.Top - p2.Top, p1.Right - p2.Right, p1.Bottom - p2.Bottom);
        }
        #endregion

        #region 实例方法

        public override string ToString()
        {
            return String.Format("L:{0} T:{1} R:{2} B:{3}", Left, Top, Right, Bottom);
        }
        #endregion

        #region 接口方法
        public virtual object Clone()
        {
            // MemberwiseClone copies the four double fields, so the copy changes independently of
            // the source.
            return MemberwiseClone() as PaddingD;
        }
        #endregion
    }
}
