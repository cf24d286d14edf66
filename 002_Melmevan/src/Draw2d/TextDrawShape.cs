/*
 * Wraps a TextShape as a drawable, selectable item. It paints the text path with a shared solid
 * brush, optionally over a highlight behind a keyword, and answers hit tests and distances from
 * the text's polygon and bounding rectangle. The highlight path is built lazily from TextShape and
 * cached in KeywordBgShape; the cache is cleared whenever the stored keyword changes or the shape
 * is transformed. The shape offers no snap points, lines, arcs or vertices, and it exports through
 * ToDxfText and ToSfcText with its TextShape and draw option.
 */
using DXFLib;
using DXFLib.Table;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 文字列描画図形
    /// </summary>
    public class TextDrawShape : AbstractDrawShape
    {
        /// <summary>
        /// 文字列形状
        /// </summary>
        public TextShape TextShape { get; set; }

        /// <summary>
        /// キーワードの大文字小文字の区別
        /// </summary>
        public bool KeywordCaseSensitive { get; set; } = false;

        /// <summary>
        /// キーワード背景色HOTFIX49
        /// </summary>
        public Color KeywordBgColor { get; set; } = Color.FromArgb(128, 0, 0, 0xFF);

        /// <summary>
        /// キーワード背景色HOTFIX49
        /// </summary>
        protected GraphicsPath KeywordBgShape { get; set; }

        /// <summary>
        /// キーワード
        /// </summary>
        public string Keyword
        {
            get
            {
                return _keyword;
            }
            set
            {
                // A non-empty keyword is stored only when it occurs in the content, matched
                // according to KeywordCaseSensitive; otherwise the old keyword stays. For content
                // "Hello", setting "xyz" keeps the current keyword and its cached highlight, while
                // setting "ell" stores it and drops the cache.
                var old = _keyword;

                if (ShouldUpdateKeyword(value))
                {
                    _keyword = value;
                }

                // The cached highlight is kept when the stored keyword did not change, so repeated
                // assignments of the same value cost nothing.
                if(old == _keyword)
                {
                    return;
                }

                this.KeywordBgShape = null;
            }
        }

        public virtual bool ShouldUpdateKeyword(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // Null or empty is always accepted so the keyword can be cleared, which turns the
                // highlight off in DrawInClip.
                return true;
            }

            if (KeywordCaseSensitive)
            {
                return TextShape.Content.IndexOf(value) != -1;
            }
            else
            {
                return TextShape.Content.ToLower().IndexOf(value.ToLower()) != -1;
            }
        }

        /// <summary>
        /// 文字列
        /// </summary>
        private string _keyword = "";

        /// <summary>
        /// 矩形
        /// </summary>
        public override RectangleD Bound
        {
            get { return TextShape.Bound; }
        }

        /// <summary>
        /// 文字フォントスタイル
        /// </summary>
        public override FontStyle? SpecifiedFontStyle
        {
            get
            {
                return base.SpecifiedFontStyle;
            }

            set
            {
                base.SpecifiedFontStyle = value;
                this.TextShape.ClearCache();
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="shape"></param>
        public TextDrawShape(TextShape shape) : this(shape, shape)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="shape"></param>
        public TextDrawShape(object owner, TextShape shape) : this(owner, shape, true, true)
        {
        }

        /// <summary>
        ///  コンストラクタ
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="shape"></param>
        /// <param name="selectable"></param>
        /// <param name="snappable"></param>
        public TextDrawShape(object owner, TextShape shape, bool selectable, bool snappable) : this(owner, shape, selectable, snappable, 0)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="shape"></param>
        /// <param name="selectable"></param>
        /// <param name="snappable"></param>
        /// <param name="selPriority"></param>
        public TextDrawShape(object owner, TextShape shape, bool selectable, bool snappable, int selPriority) : base(owner, selectable, snappable)
        {
            TextShape = shape;
            SelPriority = selPriority;
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="g">引数</param>
        /// <param name="clip">重なっていると判定される範囲</param>
        /// <param name="scale">スケール</param>
        /// <param name="geomCalc">計算クラス</param>
        public override void DrawInClip(Graphics g, RectangleD clip, float scale, GeomCalc geomCalc)
        {
            if (!IsOverlap(clip, geomCalc))
            {
                return;
            }

            // Antialiasing is switched on only for this shape. Any exception while drawing is
            // discarded, and the finally block restores the caller's smoothing mode.
            var origSmoothing = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            try
            {
                GraphicsPath path = null;
                if (IsFontStyleSpecified)
                {
                    // With a style override, the style is set on a clone and the path is taken
                    // from that clone, so the override is applied without assigning to this
                    // TextShape's option.
                    var clone = this.TextShape.Clone() as TextShape;
                    clone.DrawOption.FontAttrib.Style = SpecifiedFontStyle.Value;
                    path = clone.TextPath;
                }
                else
                {
                    path = this.TextShape.TextPath;
                }

                if (!string.IsNullOrEmpty(Keyword))
                {
                    // The highlight path is built on the first draw after the keyword or geometry
                    // changed, and reused afterwards.
                    if (this.KeywordBgShape == null)
                    {
                        this.KeywordBgShape = TextShape.CreateKeywordBgShape(Keyword, KeywordCaseSensitive);
                    }
                    
                    // The highlight is filled before the text, so the glyphs are painted on top of
                    // it.
                    ComSolidBrush.Color = KeywordBgColor;               
                    g.FillPath(ComSolidBrush, this.KeywordBgShape);
                }

                // ComSolidBrush is shared and recoloured before each fill. TextArgb overrides the
                // option's color when TextColorSpecified is set.
                ComSolidBrush.Color = TextColorSpecified ? TextArgb.Color : this.TextShape.DrawOption.Color;
                g.FillPath(ComSolidBrush, path);
            }
            catch (Exception) { }
            finally
            {
                g.SmoothingMode = origSmoothing;
            }
        }

        /// <summary>
        /// 矩形と交差しているかどうか
        /// </summary>
        /// <param name="rect">矩形</param>
        /// <param name="onLine">線上も含むかどうか</param>
        /// <param name="geomCalc">ジオメトリクラス</param>
        /// <returns></returns>
        public override bool IntersectWith(RectangleD rect, bool onLine, GeomCalc geomCalc)
        {
            // Both hit tests use TextShape.Polygon, while CalcDistanceTo uses the bounding
            // rectangle.
            return geomCalc.IsIntersectWith(rect, this.TextShape.Polygon);
        }

        /// <summary>
        /// 矩形と重なっているかどうか
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="onLine"></param>
        /// <param name="geomCalc"></param>
        /// <returns></returns>
        public override bool IsOverlappedWith(RectangleD rect, bool onLine, GeomCalc geomCalc)
        {
            return geomCalc.IsOverlapped(rect, this.TextShape.Polygon);
        }

        /// <summary>
        /// スナップポイントを取得（特別スナップ点）
        /// </summary>
        /// <param name="points">ポイントリスト</param>
        public override void GetSpecialSnapplePoints(List<PointD> points)
        {
        }

        /// <summary>
        /// スナップポイントを取得（特別スナップ点）
        /// </summary>
        /// <param name="lines">ポイントリスト</param>
        public override void GetSnappleLines(List<Line> lines)
        {
        }

        /// <summary>
        /// スナップアークを取得（特別スナップ点）
        /// </summary>
        /// <param name="arcs">アークリスト</param>
        public override void GetSnappleArcs(List<Arc> arcs)
        {
        }

        /// <summary>
        /// 点pからの距離
        /// </summary>
        /// <param name="p">点</param>
        /// <param name="geomCalc">ジオメトリクラス</param>
        /// <returns></returns>
        public override double CalcDistanceTo(PointD p, GeomCalc geomCalc)
        {
            // Distance is 0 for points inside or on the bounding rectangle. Otherwise it is the
            // smallest CalcDistanceToLine result over the four edges.
            var r = this.Bound;
            if (geomCalc.IsContainedBy(r, p, true))
            {
                return 0;
            }

            var edges = new List<Line>();
            edges.Add(r.LeftEdge);
            edges.Add(r.TopEdge);
            edges.Add(r.RightEdge);
            edges.Add(r.BottomEdge);

            double minDist = double.MaxValue;
            foreach (var e in edges)
            {
                minDist = Math.Min(geomCalc.CalcDistanceToLine(e, p), minDist);
            }
            return minDist;
        }

        /// <summary>
        /// スナップするための頂点を取得する
        /// </summary>
        public override List<PointD> GetVertexes()
        {
            // Returns a fresh empty list; like the empty snap methods above, the shape contributes
            // no snap geometry.
            return new List<PointD>();
        }               

        /// <summary>
        /// 座標変換する
        /// </summary>
        /// <param name="matrix">マトリクス</param>
        public override void Transform(Matrix matrix)
        {
            TextShape.Transform(matrix);
            // The cached highlight path holds old coordinates after a transform, so it is dropped
            // and rebuilt on the next draw.
            this.KeywordBgShape = null;
        }

        /// <summary>
        /// 複製
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // MemberwiseClone leaves the copy sharing the cached highlight path and keyword with
            // the original; only TextShape is replaced by a clone. Transform and keyword changes
            // replace the reference rather than altering the path, so neither object modifies the
            // shared path through them.
            TextDrawShape ret = (TextDrawShape)this.MemberwiseClone();
            ret.TextShape = (TextShape)this.TextShape.Clone();
            return ret;
        }

        /// <summary>
        /// 矩形を算出する
        /// </summary>
        /// <returns></returns>
        protected override RectangleD CalcBound()
        {
            return TextShape?.Bound;
        }

        /// <summary>
        /// 描画情報を保存する
        /// </summary>
        /// <param name="statistics"></param>
        public override void SaveDrawInfo(DrawInfoStatistics statistics)
        {
            base.SaveDrawInfo(statistics);
            // Records the text draw option in the statistics after the base information.
            statistics.SavePaintInfo(this, TextShape.DrawOption);
        }

        /// <summary>
        /// Dxf化
        /// </summary>
        /// <returns></returns>
        public override void ToDxf(DxfWriterInfo writerInfo, DxfLayer dxfLayer)
        {
            ToDxfText(writerInfo, TextShape, TextShape.DrawOption, dxfLayer);
        }

        /// <summary>
        /// SXf化
        /// </summary>
        /// <returns></returns>
        public override void ToSfc(SfcWriterInfo writerInfo, int layerCode)
        {
            ToSfcText(writerInfo, layerCode, TextShape, TextShape.DrawOption);
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return TextShape.Content;
        }

    }

}
