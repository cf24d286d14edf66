/*
 * Gathers, over the shapes passed in, the overall drawing extent and the sets of distinct colours,
 * line widths, line styles and font names, plus a list of surface shapes with an opaque colour
 * fill. A single shared instance is created lazily through Instance, and the protected constructor
 * prevents other instances. Results accumulate across calls, so Reset is needed before starting a
 * new pass. Every recording method returns at once for a shape whose ExportLayerKind is negative.
 * The composite overloads fan out to the line and text overloads.
 */
using System.Collections.Generic;

namespace Melmevan.Draw2d
{
    public class DrawInfoStatistics
    {
        #region Static

        private static DrawInfoStatistics instance;
        public static DrawInfoStatistics Instance
        {
            get
            {
                // The instance is created on first access and then reused, so its collected data
                // persists until Reset is called.
                if (instance == null) { instance = new DrawInfoStatistics(); }
                return instance;
            }
        }

        #endregion

        public double ExtLeft { get; protected set; }
        public double ExtBot { get; protected set; }
        public double ExtRight { get; protected set; }
        public double ExtTop { get; protected set; }
        public HashSet<int> ArgbSet { get; protected set; }
        public HashSet<LineStyle> LineStyleSet { get; protected set; }
        public HashSet<float> LineWidthSet { get; protected set; }
        public HashSet<string> FontNameSet { get; protected set; }

        /// <summary>
        /// Unlike the other collections, this list has a public setter, so callers can replace it
        /// directly.
        /// </summary>
        public List<KeyValuePair<AbstractDrawShape, ColorFillOption>> FillDrawShapes { get; set; }

        protected DrawInfoStatistics()
        {
            Reset();
        }

        public virtual void Reset()
        {
            Init();
        }
        protected virtual void Init()
        {
            // The extents start inverted, so the first recorded bound replaces all four. If
            // nothing is recorded, ExtLeft stays greater than ExtRight, which marks an empty
            // extent.
            ExtLeft = double.MaxValue;
            ExtBot = double.MaxValue;
            ExtRight = double.MinValue;
            ExtTop = double.MinValue;
            ArgbSet = new HashSet<int>();
            LineStyleSet = new HashSet<LineStyle>();
            LineWidthSet = new HashSet<float>();
            FontNameSet = new HashSet<string>();
            FillDrawShapes = new List<KeyValuePair<AbstractDrawShape, ColorFillOption>>();
        }

        public virtual void UpdateExtRange(AbstractDrawShape drawShape, RectangleD bound)
        {
            if (drawShape.ExportLayerKind < 0) return;
            ExtLeft = System.Math.Min(ExtLeft, bound.Left);
            // Bottom is kept with Min and Top with Max, so these bounds treat Top as the larger y
            // value.
            ExtBot = System.Math.Min(ExtBot, bound.Bottom);
            ExtRight = System.Math.Max(ExtRight, bound.Right);
            ExtTop = System.Math.Max(ExtTop, bound.Top);
        }

        public virtual void SavePaintInfo(AbstractDrawShape drawShape, LineDrawOption drawOpt)
        {
            if (drawShape.ExportLayerKind < 0) return;
            // Duplicate colours, widths and styles collapse in the hash sets, so each set ends up
            // with one entry per distinct value.
            ArgbSet.Add(drawOpt.Argb.Value);
            LineWidthSet.Add(drawOpt.Width);
            LineStyleSet.Add(drawOpt.Style);
        }
        public virtual void SavePaintInfo(AbstractDrawShape drawShape, SurfaceDrawOption drawOpt)
        {
            if (drawShape.ExportLayerKind < 0) return;
            SavePaintInfo(drawShape, drawOpt.LineDrawOption);
            // If FillOption is null, the fill option records nothing, and SaveFillInfo also
            // returns early because null is not a ColorFillOption.
            drawOpt.FillOption?.SavePaintInfo(this);
            SaveFillInfo(drawShape, drawOpt);
        }
        protected virtual void SaveFillInfo(AbstractDrawShape drawShape, SurfaceDrawOption drawOpt)
        {
            // A shape is listed only if all four checks pass: it is a surface shape, the fill is a
            // colour fill, that colour is not transparent, and filling is enabled on the shape.
            if (!(drawShape is AbstractSurfaceDrawShape)) return;
            if (!(drawOpt.FillOption is ColorFillOption)) return;
            if ((drawOpt.FillOption as ColorFillOption).Argb.IsTransparent) return;
            if (!(drawShape as AbstractSurfaceDrawShape).FillEnabled) return;
            FillDrawShapes.Add(new KeyValuePair<AbstractDrawShape, ColorFillOption>(
                drawShape
                , (drawOpt.FillOption as ColorFillOption)));
        }
        public virtual void SavePaintInfo(AbstractDrawShape drawShape, TextDrawOption drawOpt)
        {
            if (drawShape.ExportLayerKind < 0) return;
            ArgbSet.Add(drawOpt.Argb.Value);
            // Only the font name is recorded, so fonts that differ only in size or style count
            // once.
            FontNameSet.Add(drawOpt.Font.Name);
        }
        public virtual void SavePaintInfo(AbstractDrawShape drawShape, FullDrawOption drawOpt)
        {
            if (drawShape.ExportLayerKind < 0) return;
            // The text part is recorded before the surface part, and each callee repeats the layer
            // check.
            SavePaintInfo(drawShape, drawOpt.TextDrawOpt);
            SavePaintInfo(drawShape, drawOpt.SurfaceDrawOpt);
        }
    }
}
