/*
 * Base for SFC entries: it keeps the id, the type name and the raw parameter strings. Subclasses
 * override ParamCount and Init so that each level reads its own slice of Data, starting at
 * base.ParamCount(). Transform and Write do nothing at this level. The protected helpers give
 * subclasses point mapping through a GDI+ Matrix and length scaling by the placement's X ratio.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using SfcLib.Parser;

namespace SfcLib.Model
{
    public abstract class SfcObject : ICloneable
    {
        public long Id { get; set; }

        public string Type { get; set; }

        public IList<string> Data { get; set; }

        public SfcObject()
        {
        }

        public override string ToString()
        {
            return string.Format("#{0} = {1}({2})", Id, Type, string.Join(", ", Data.ToArray()));
        }

        public virtual int ParamCount()
        {
            // Zero here, so the first level's fields start at Data[0].
            return 0;
        }

        public virtual void Init()
        {
        }

        public virtual SfcWriter Write(SfcWriter writer)
        {
            return writer;
        }

        public virtual void Transform(Matrix m, SfcSfigLocate loc)
        {
        }

        protected virtual double Transform(Matrix m, SfcSfigLocate loc, double v)
        {
            // Lengths ignore both the matrix and Ratio_Y; for example, 2.5 with Ratio_X 4 gives
            // 10.
            return v * loc.Ratio_X;
        }

        protected virtual void Transform(Matrix m, double[] coords)
        {
            // Values are taken as x,y pairs: {1,2,3,4} becomes two points, and an array of length
            // 3 throws.
            if (coords.Length % 2 != 0)
                throw new Exception("coords.Lenth must be even.");

            var geocords = new PointF[(int)(coords.Length / 2)];
            for (int i = 0, p = 0; i < geocords.Length; i++)
            {
                // Each value is narrowed to float for the Matrix call, so the results carry float
                // precision.
                geocords[i] = new PointF((float)coords[p++], (float)coords[p++]);
            }
            m.TransformPoints(geocords);
            for (int i = 0, p = 0; i < geocords.Length; i++)
            {
                coords[p++] = geocords[i].X;
                coords[p++] = geocords[i].Y;
            }
        }

        protected virtual PointF Transform(Matrix m, double x, double y)
        {
            var geocords = new PointF[1] { new PointF((float)x, (float)y) };
            m.TransformPoints(geocords);
            return geocords[0];
        }

        public virtual object Clone()
        {
            var o = MemberwiseClone() as SfcObject;
            // Data is copied so the clone's raw parameters are independent; a feature built in code
            // has none. Other reference fields are shared unless a subclass copies them.
            if (Data != null) o.Data = new List<string>(Data);
            return o;
        }
    }
}
