/*
 * Holds a spline as parallel X and Y control-point lists plus an open/closed flag. Init reads four
 * entries after the line attributes, and Clone copies both lists. Transform maps each (X[i], Y[i])
 * pair through the placement matrix, as SfcPolyline does.
 */
using System.Collections.Generic;
using SfcLib.Parser;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using SfcLib.Model;

namespace SfcLib.Model
{
    /// <summary>
    /// #105 = スプライン図形要素 ( レイヤ , 色指定 , 線種指定 , 線幅指定 , 開閉指定 , 制御点の数 , 制御点座標[x1 , y1] ,   
    /// 始点接線ベクトル方向[x1 , y1] , 終点接線ベクトル方向[x1 , y1] ) ; 
    /// </summary>
    public class SfcSpline : SfcLineBase
    {
        public int Number;
        /// <summary>
        /// X and Y stay null until Init assigns them.
        /// </summary>
        public IList<double> X;
        public IList<double> Y;

        public SfcSpline()
        {
        }

        public int OpenClose { get; set; }

        public override int ParamCount()
        {
            // Four entries: OpenClose, Number, the X list and the Y list, with each list held in
            // one Data entry.
            return base.ParamCount() + 4;
        }

        public override void Init()
        {
            base.Init();
            int i = base.ParamCount();
            OpenClose = ParseHelper.Parse<int>(Data[i++]);
            Number = ParseHelper.Parse<int>(Data[i++]);
            X = ParseHelper.ParseList<double>(Data[i++]);
            Y = ParseHelper.ParseList<double>(Data[i++]);
        }

        public override object Clone()
        {
            var s = base.Clone() as SfcSpline;
            s.X = new List<double>(X);
            s.Y = new List<double>(Y);
            return s;
        }

        public override void Transform(Matrix m, SfcSfigLocate loc)
        {
            base.Transform(m, loc);

            // Y is read at X's positions, so it needs at least X.Count items.
            var coords = new double[X.Count * 2];
            for (int i = 0, p = 0; i < X.Count; i++)
            {
                coords[p++] = X[i];
                coords[p++] = Y[i];
            }
            Transform(m, coords);
            for (int i = 0, p = 0; i < X.Count; i++)
            {
                X[i] = coords[p++];
                Y[i] = coords[p++];
            }
        }
    }
}
