/*
 * Holds a polyline_feature as parallel X and Y lists. Init reads a point count and two list
 * entries after the line attributes, and Transform maps each (X[i], Y[i]) pair through the matrix.
 * Write emits X.Count as the point count, not the parsed Number.
 */
using System;
using System.Collections.Generic;
using SfcLib.Parser;
using System.Drawing.Drawing2D;
using System.Linq;

namespace SfcLib.Model
{
    /// <summary>
    /// polyline_feature	折線図形 #109 = polyline_feature ( ﾚｲﾔ , 色指定 , 線種指定 , 線幅指定, 座標値の数 , 
    /// 座標値[x1 , y1] , 座標値[x2 , y2] , 座標値[x3 , y3] , … , 座標値[xn , yn] )
    /// </summary>
    public class SfcPolyline : SfcLineBase
    {
        public int Number;
        /// <summary>
        /// The lists start empty, so Transform, Clone and Write work on an instance that never ran
        /// Init.
        /// </summary>
        public IList<double> X = new List<double>();
        public IList<double> Y = new List<double>();

        public SfcPolyline()
        {
        }

        public override int ParamCount()
        {
            return base.ParamCount() + 3;
        }

        public override void Init()
        {
            base.Init();
            int i = base.ParamCount();
            Number = ParseHelper.Parse<int>(Data[i++]);
            X = ParseHelper.ParseList<double>(Data[i++]);
            Y = ParseHelper.ParseList<double>(Data[i++]);
        }

        public override object Clone()
        {
            // base.Clone already copies Data; the lists are copied here so that transforming the
            // clone leaves the source's points alone.
            var s = base.Clone() as SfcPolyline;
            s.X = new List<double>(X);
            s.Y = new List<double>(Y);
            return s;
        }

        public override void Transform(Matrix m, SfcSfigLocate loc)
        {
            base.Transform(m, loc);

            // Pairs are built by index, so Y needs at least as many items as X. For example,
            // X={0,10} and Y={0,5} give {0,0,10,5}.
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

        public override SfcWriter Write(SfcWriter writer)
        {
            int i = 0;
            writer
                .BeginFeature("polyline_feature")
                    .WriteNumValue(i++, LayerCode)
                    .WriteNumValue(i++, ColorId)
                    .WriteNumValue(i++, LineTypeId)
                    .WriteNumValue(i++, LineWidthId)
                    .WriteNumValue(i++, X.Count)
                    .WriteNumListValue(i++, X)
                    .WriteNumListValue(i++, Y)
                .EndFeature();
            return writer;
        }
    }
}
