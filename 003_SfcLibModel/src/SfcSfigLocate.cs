/*
 * Places a symbol figure. Init reads the figure name, the insertion point, the angle and the X and
 * Y ratios. Config clones every feature of the given SfcSfigOrg and moves each clone into place.
 * CreateMatrix builds one matrix per Config call that scales, then rotates, then translates, with
 * an x/y swap applied first for geodetic figures. Each clone's Transform receives this object, so
 * lengths scale by Ratio_X and angles add Angle.
 */
using System.Collections.Generic;
using SfcLib.Parser;
using System.Drawing.Drawing2D;
using SfcLib.Model;

namespace SfcLib.Model
{
    /// <summary>
    /// <para>SFIG位置指示図形 : #352 = sfig_locate_feature ( 図枠要素インデックス、SFIGファイル名, 
    /// 挿入時基点座標X, 挿入時基点座標Y, 挿入時角度, 拡大率X,  拡大率Y )</para> 
    /// </summary>
    public class SfcSfigLocate : SfcFeature
    {
        public string SfigName { get; set; }
        public double Pos_X { get; set; }
        public double Pos_Y { get; set; }
        public double Angle { get; set; }
        public double Ratio_X { get; set; }
        public double Ratio_Y { get; set; }

        public SfcSfigLocate() : base()
        {
        }
        public override int ParamCount()
        {
            return base.ParamCount() + 6;
        }

        public override void Init()
        {
            base.Init();
            int index = base.ParamCount();
            SfigName = ParseHelper.Parse<string>(Data[index++]);
            Pos_X = ParseHelper.Parse<double>(Data[index++]);
            Pos_Y = ParseHelper.Parse<double>(Data[index++]);
            Angle = ParseHelper.Parse<double>(Data[index++].ToString());
            Ratio_X = ParseHelper.Parse<double>(Data[index++]);
            Ratio_Y = ParseHelper.Parse<double>(Data[index++]);
        }

        protected virtual Matrix CreateMatrix(SfcSfigOrg sfigOrg)
        {
            // Matrix.Rotate takes degrees, so Angle is applied as degrees.
            var rad = (float)(Angle);
            var rotateM = new Matrix();
            rotateM.Rotate(rad);
            var transM = new Matrix();
            transM.Translate((float)Pos_X, (float)Pos_Y);
            var scaleM = new Matrix();
            scaleM.Scale((float)Ratio_X, (float)Ratio_Y);
            // Multiply defaults to Prepend, so the combined matrix applies scale first, then
            // rotation, then translation to each point.
            transM.Multiply(rotateM);
            // For example, with Pos (100, 50), Angle 0 and both ratios 2, the point (1, 1) is
            // scaled to (2, 2) and then translated to (102, 52).
            transM.Multiply(scaleM);

            if (sfigOrg.SifgOrgKind == SfcSfigOrgKind.CoordGeodetic)
            {
                var sfigOrgM = CreateCoordGeodeticMatrix();
                // Prepending makes the geodetic axis swap apply to the source points before the
                // scale, rotation and translation.
                transM.Multiply(sfigOrgM, MatrixOrder.Prepend);
            }

            return transM;
        }

        protected virtual Matrix CreateCoordGeodeticMatrix()
        {
            // Scale(1, -1) runs first and then the 90-degree rotation, so (x, y) maps to (y, x).
            // That swap is its own inverse, so (3, 7) becomes (7, 3) both before and after Invert.
            var m1 = new Matrix();
            m1.Rotate(90);
            var m2 = new Matrix();
            m2.Scale(1.0f, -1.0f);
            m1.Multiply(m2);
            m1.Invert();
            return m1;
        }

        public virtual List<SfcFeature> Config(SfcSfigOrg sfigOrg)
        {
            var list = new List<SfcFeature>();
            var m = CreateMatrix(sfigOrg);
            foreach (var feature in sfigOrg.Features)
            {
                // Cloning lets the same figure be placed several times, because Transform writes
                // only to the copy.
                var f = feature.Clone() as SfcFeature;
                f.Transform(m, this);
                list.Add(f);
            }

            return list;
        }

        public override SfcWriter Write(SfcWriter writer)
        {
            int i = 0;
            // Writes the seven values in the order Init reads them, with the name written as text.
            writer
                .BeginFeature("sfig_locate_feature")
                    .WriteNumValue(i++, LayerCode)
                    .WriteTextValue(i++, SfigName)
                    .WriteNumValue(i++, Pos_X)
                    .WriteNumValue(i++, Pos_Y)
                    .WriteNumValue(i++, Angle)
                    .WriteNumValue(i++, Ratio_X)
                    .WriteNumValue(i++, Ratio_Y)
                .EndFeature();
            return writer;
        }
    }
}
