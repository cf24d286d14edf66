/*
 * Represents a text item as a GraphicsPath that is built only when needed. Each line of Content is
 * outlined with the font from DrawOption and stacked downward at a fixed line pitch. The block is
 * then aligned by the option's two alignments, optionally flipped in Y, rotated by Degree and
 * moved to Pos. The path, its bounding-rectangle polygon and the bound are cached: property
 * setters and Scale call OnChanged, which empties the path in place and nulls bound, and the next
 * read of Bound, Polygon or TextPath rebuilds all three through EnsureTextPath. Transform instead
 * applies its matrix to the caches directly and recomputes Pos and Degree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using Melmevan.Undo;
using Melmevan;
using System.Xml.Serialization;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// テキスト図形
    /// </summary>
    [Serializable]
    public class TextShape : AbstractShape
    {
        /// <summary>
        /// Rotation in degrees given to Matrix.Rotate when the path is built; Transform rewrites
        /// this field directly, without going through OnChanged.
        /// </summary>
        private double degree = 0.0;

        /// <summary>倍率固定時の文字高さ。0以下の時は文字高さを倍率で拡大縮小する</summary>
        private double fixHeight = 0.0;

        /// <summary>テキスト図形をGraphicsPath形式で保有する</summary>
        private GraphicsPath textPath = null;

        /// <summary>Bound（外接矩形）を保持しておき、次回参照時に再計算しなくても良くする</summary>
        private RectangleD bound = null;

        /// <summary>
        /// 文字矩形（実行時計算用キャッシュ）
        /// </summary>
        private Polygon polygon = null;

        /// <summary>
        /// Holds the option resolved through DrawOptionDict when one is set; DrawOptionId keeps the
        /// id returned by that lookup, or 0 when there is no dictionary.
        /// </summary>
        private TextDrawOption _drawOption;

        /// <summary>テキストの起点</summary>
        [XmlElement("Pos")]
        public PointD Pos
        {
            get
            {
                return pos;
            }
            set
            {
                pos = value;
                // Every setter calls OnChanged, so the cached path, polygon and bound are rebuilt
                // on the next read.
                OnChanged();
            }
        }
        /// <summary>
        /// Scale changes this object in place and Transform replaces it; neither uses the setter,
        /// so each handles the cache itself.
        /// </summary>
        private PointD pos = new PointD(0, 0);

        /// <summary>テキストの表示内容</summary>
        [XmlAttribute("Content")]
        public string Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
                OnChanged();
            }
        }
        /// <summary>
        /// The main constructor maps null to an empty string.
        /// </summary>
        private string content = "";

        /// <summary>倍率固定時の文字高さ。0以下の時は文字高さを倍率で拡大縮小する</summary>
        [XmlElement("FixHeight")]
        public double FixHeight
        {
            get { return fixHeight; }
            set
            {
                fixHeight = value;
                OnChanged();
            }
        }

        /// <summary>
        /// テキスト全体の横方向幅スケ−ル。1.0：変更なし
        /// </summary>
        [XmlElement("WidthScale")]
        public double WidthScale
        {
            get { return widthScale; }
            set
            {
                widthScale = value;
                OnChanged();
            }
        }
        /// <summary>
        /// The matrix divides 1 by this value and the inversion in TransformTextPath undoes that
        /// division, so the path ends up scaled by this factor on both axes; 0 is treated as 1.
        /// </summary>
        private double widthScale = 1.0;

        /// <summary>
        /// WCS（ワールド座標系）での文字の初期配置角度。初期では、値は0に初期化される。原点からみて、0-90degree 第1象限に配置される。
        /// x軸水平線から、左右回転する。
        /// 第一象限の上下反転
        /// System.Drawing.Brushで図形や像を描画するとき、左上が原点、右方向が＋X、下方向が＋Yの座標系になる。
        /// Graphics.CoordOrthoNormだ＝trueに設定しておくとY軸を上方向＋にできる
        /// </summary>
        public double Degree
        {
            get { return degree; }
            set
            {
                degree = value;
                OnChanged();
            }
        }

        /// <summary>
        /// テキストを描画する場合のオブション
        /// </summary>
        [XmlElement("DrawOption")]
        public virtual TextDrawOption DrawOption
        {
            get
            {
                return _drawOption;
            }
            set
            {
                long id = 0;
                // Without a dictionary the given option is kept as is and the id stays 0;
                // otherwise the dictionary's matching instance replaces it.
                _drawOption = DrawOptionDict?.GetTextDrawOption(value, out id) ?? value;
                DrawOptionId = id;
                OnChanged();
            }
        }

        /// <summary>テキストの高さを、同じ行の文字から決定された高さに合わせる。</summary>
        [XmlAttribute("AdjustToSameLineHeight")]
        public bool AdjustToSameLineHeight { get; set; } = false;

        /// <summary>
        /// テキスト図形の外接矩形（実行時計算用キャッシュ）
        /// </summary>
        public RectangleD Bound
        {
            get
            {
                // Returns the cached object itself; ClearCache resets it in place, so a reference
                // held by a caller is emptied when the text changes.
                EnsureTextPath();
                return bound;
            }
        }

        /// <summary>
        /// 文字矩形（実行時計算用キャッシュ）
        /// </summary>
        public Polygon Polygon
        {
            get
            {
                EnsureTextPath();
                return polygon;
            }
        }

        /// <summary>
        /// テキスト図形(実行時計算用キャッシュ)
        /// </summary>
        public GraphicsPath TextPath
        {
            get
            {
                EnsureTextPath();
                return textPath;
            }
        }

        /// <summary>
        /// Degree=0：Y軸反転する
        /// Degree!=0：WidthScale=-1にして、文字の幅を反転させる
        ///  （Graphics.CoordOrthoNormだ＝Trueに設定しておかないと、Y軸反転しない）
        /// </summary>
        public static bool InverseCoordY { get; set; } = true;

        // フォント＋サイズから文字全体の高さを得る（漢字）
        private static Dictionary<string, Dictionary<float, float>> _fontSizeHeightDict = new Dictionary<string, Dictionary<float, float>>();

        private static Dictionary<string, Dictionary<float, float>> _vFontSizeHeightDict = new Dictionary<string, Dictionary<float, float>>();

        /// <summary>
        /// Scratch matrices shared by all instances; each method that uses one resets it first, so
        /// no state carries over between calls.
        /// </summary>
        protected static Matrix staticMatrix = new Matrix();
        private static Matrix staticMatrix1 = new Matrix();
        private static Matrix staticMatrix2 = new Matrix();
        private static Matrix staticMatrix3 = new Matrix();
        private static Matrix staticMatrix4 = new Matrix();
        private static Matrix staticMatrix5 = new Matrix();

        #region コンストラクタ

        /// <summary>
        /// テキスト図形を生成する
        /// </summary>
        public TextShape()
        {

        }

        /// <summary>
        /// Shorthand for an unrotated shape.
        /// </summary>
        public TextShape(PointD pos, string content, TextDrawOption drawOption) : this(pos, 0, content, drawOption)
        {

        }

        /// <summary>
        /// テキスト図形を生成する
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="degree"></param>
        /// <param name="content"></param>
        /// <param name="drawOption"></param>
        public TextShape(PointD pos, double degree, string content, TextDrawOption drawOption)
        {
            // Assigned through the setters, so each one clears the cache; DrawOption comes last
            // and is resolved against DrawOptionDict.
            Pos = pos;
            Degree = degree;
            Content = content == null ? "" : content;
            DrawOption = drawOption;
        }
        #endregion
        #region メソッド定義

        #region テキスト生成

        public static GraphicsPath CreateTextShape(string text, Font font, PointD pos, float degree, StringFormat strFmt, float scale)
        {
            // Delegates with no fixed height and a width scale of 1.
            return CreateTextShape(text, font, pos, 0, 1.0, degree, strFmt, scale);
        }

        public static GraphicsPath CreateTextShape(string text, Font font, PointD pos, double fixHeight, double widthScale, float degree, StringFormat strFmt, float scale)
        {
            // strFmtに
            // StringAlignment.Near
            // StringAlignment.Far
            // StringAlignment.Center
            // を指定できます。
            GraphicsPath textPath = new GraphicsPath();

            // A positive fixHeight is used directly as the em size, otherwise the height comes
            // from the text and font; a zero height returns an empty path.
            float lineHeight = fixHeight > 0 ? (float)fixHeight : Util.CalcTextLineHeight(text, font);
            if (lineHeight.CompareTo(0) == 0)
                return textPath;

            textPath.AddString(text, font.FontFamily, (int)font.Style, lineHeight, new PointF(0, 0), strFmt);

            // A zero offset and no polygon, so only the scaling, the optional Y flip, the rotation
            // and the move to pos apply.
            TransformTextPath(pos, widthScale, new PointD(0, 0), degree, textPath, null);

            return textPath;
        }

        /// <summary>
        /// Fills gp and polygon in place. Each non-blank line is outlined and placed with its top
        /// at y, and y advances by one pitch per line, blank lines included. The bounding rectangle
        /// of all lines goes into polygon, and both are aligned and transformed together. Example:
        /// with pitch 20, the lines "a", "" and "b" put the tops of "a" and "b" at 0 and 40.
        /// </summary>
        public static void CreateTextShape(string text, TextDrawOption drawOpt, PointD pos, double fixHeight, double widthScale, float degree,
            bool adjustToSameLineHeight, ref GraphicsPath gp, ref Polygon polygon)
        {
            //文字列末尾の改行は取っておく
            string srcText = Util.TrimNewLine(text);
            // Reuses the caller's cached objects so that references to them stay valid; a null gp
            // creates both anew.
            if (gp == null)
            {
                gp = new GraphicsPath();
                polygon = new Polygon();
            }
            else
            {
                gp.Reset();
                polygon.Reset();
            }
            Font font = drawOpt?.Font;
            // Without a font, gp and polygon are left empty.
            if (font == null)
                return;

            float lineHeight = fixHeight > 0 ? (float)fixHeight : Util.CalcTextLineHeight(srcText, font);
            // Each line is added half a line below the origin; the later move that puts its top at
            // y makes this starting offset irrelevant to placement.
            float halfLineHeight = lineHeight / 2;
            // Line pitch; it starts at lineHeight and can be enlarged once, by the first line
            // whose outline gets stretched.
            float realLineHieght = lineHeight;

            if (lineHeight.CompareTo(0) == 0)
                return;

            float y = 0;
            string[] lines = Util.SplitLine(srcText);

            Func<string, GraphicsPath> getLinePath = (string line) =>
            {
                GraphicsPath textPath = new GraphicsPath();//本来の描画ストラクチャ
                textPath.AddString(line, font.FontFamily, (int)font.Style, lineHeight, new PointF(0, halfLineHeight), StringFormat.GenericDefault);

                // Without adjustment the outline keeps the font's natural glyph height.
                if (!adjustToSameLineHeight)
                    return textPath;

                RectangleF lineRect = textPath.GetBounds();

                //誤差（normal txt=64.17, 拡張漢字系は64.5付近出る
                if (lineHeight.CompareTo(lineRect.Height) == 0)
                    return textPath;

                // Stretches the line vertically so its outline is exactly lineHeight tall.
                // Example: lineHeight 64 and an outline height of 48 give scaleY 1.333, and the
                // first such line sets the pitch to 85.3; later lines keep that pitch whatever
                // their own factor.
                float scaleY = lineHeight / lineRect.Height;
                if(realLineHieght.CompareTo(lineHeight)==0)
                realLineHieght *= scaleY;
                staticMatrix.Reset();
                staticMatrix.Scale(1, scaleY);
                textPath.Transform(staticMatrix);

                return textPath;
            };
            for (var i = 0; i < lines.Length; i++)
            {
                var line = lines[i];

                // Blank lines add no outline but still advance y, so they leave a gap.
                if (line == null || line.Trim() == string.Empty)
                {
                    y += realLineHieght;
                    continue;
                }

                var textPath = getLinePath(line);

                var lineRect = textPath.GetBounds();

                //文字を配置するy軸の配置距離を測る
                var moveY = y - lineRect.Top;

                // Moves the outline so its top edge sits exactly at y, whatever the glyphs' own
                // ascent.
                if (moveY.CompareTo(0) != 0)
                {
                    staticMatrix.Reset();
                    staticMatrix.Translate(0, moveY);
                    textPath.Transform(staticMatrix);
                }

                // Passing false keeps each line a separate figure rather than joining it to the
                // previous one.
                gp.AddPath(textPath, false);
                y += realLineHieght;
            }


            //文字全体の矩形
            RectangleF textRect = gp.GetBounds();
            // The corners go top-left, bottom-left, bottom-right, top-right of the untransformed
            // text; gp's matrix is applied to them below, so they become the rotated bounding box.
            polygon.Add(new PointD(textRect.Left, textRect.Top));
            polygon.Add(new PointD(textRect.Left, textRect.Bottom));
            polygon.Add(new PointD(textRect.Right, textRect.Bottom));
            polygon.Add(new PointD(textRect.Right, textRect.Top));

            //文字の指定座標を指定に沿って変換する
            PointD offset = TranslatePosByAlignment(textRect, lineHeight, drawOpt, gp);
            // The alignment offset comes from the untransformed bounds, before scaling, flipping
            // and rotation.
            TransformTextPath(pos, widthScale, offset, degree, gp, polygon);
        }

        /// <summary>
        /// Returns the point of the text bounds that TransformTextPath subtracts after scaling.
        /// LineAligment picks the left edge, right edge or middle in X, and Alignment picks the
        /// top, bottom or middle in Y.
        /// </summary>
        protected static PointD TranslatePosByAlignment(RectangleF rect, float lineHeight, TextDrawOption drawOpt, GraphicsPath gp)
        {
            PointD offset = new PointD(0, 0);
            switch (drawOpt.LineAligment)
            {
                case StringAlignment.Near:
                    {
                        offset.X = rect.X;
                        break;
                    }
                case StringAlignment.Far:
                    {
                        offset.X = rect.Right;
                        break;
                    }
                case StringAlignment.Center:
                    {
                        offset.X = (rect.X + rect.Right) / 2.0;
                        break;
                    }
            }

            switch (drawOpt.Alignment)
            {
                case StringAlignment.Near:
                    {
                        offset.Y = rect.Top;
                        break;
                    }
                case StringAlignment.Far:
                    {
                        offset.Y = rect.Bottom;
                        break;
                    }
                case StringAlignment.Center:
                    {
                        offset.Y = (rect.Top + rect.Bottom) / 2.0;
                        break;
                    }
            }


            // With the flip, a path y becomes -y before this offset is subtracted. Example: Near
            // alignment with bounds top 0, height 20 and wScale 1 gives offset.Y -20, so the top
            // maps to 20 and the bottom to 0, and the text sits above pos. Far gives 0, so the
            // text hangs below pos.
            if (InverseCoordY)
                offset.Y -= rect.Height;

            return offset;
        }

        /// <summary>
        /// 文字全体のサイズを返す
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="font"></param>
        /// <param name="scale"></param>
        /// <returns></returns>
        public static SizeF MeasureSize(string txt, Font font, float scale = 1.0f)
        {
            // Measured unrotated at the origin, with no fixed height and width scale 1, so the
            // size is independent of the shape's own settings.
            using (GraphicsPath textPath = CreateTextShape(txt, font, new PointD(0, 0), 0, StringFormat.GenericDefault, scale))
            {
                RectangleF textSize = textPath.GetBounds();
                return textSize.Size;
            }
        }

        /// <summary>
        /// Combines everything into one matrix. Inverting translate-by-offset followed by scale
        /// gives scale by wScale (negated in Y under InverseCoordY) followed by subtracting offset.
        /// The rotation about the origin and the move to pos are appended after the inversion, so
        /// they apply as given. Example: wScale 2 gives factors 0.5 and -0.5, which the inversion
        /// turns into 2 and -2.
        /// </summary>
        private static void TransformTextPath(PointD pos, double wScale, PointD offset, float degree, GraphicsPath gp, Polygon polygon)
        {
            staticMatrix1.Reset();
            staticMatrix2.Reset();
            staticMatrix3.Reset();
            staticMatrix4.Reset();
            staticMatrix5.Reset();
            //文字の横幅を伸縮する
            var _wScale = wScale.CompareTo(0) == 0 ? 1.0f : 1.0f / (float)wScale;
            //Y軸反転する場合は高さ方向を反転する
            float hScale = InverseCoordY ? -_wScale : _wScale;
            float wScale1 = (float)_wScale;
            staticMatrix1.Scale(wScale1, hScale);

            //文字をずらす
            staticMatrix2.Translate((float)offset.X, (float)offset.Y);

            //文字を回転させる
            staticMatrix3.Rotate(degree);

            //文字を配置する
            staticMatrix4.Translate((float)pos.X, (float)pos.Y);

            staticMatrix5.Multiply(staticMatrix2, MatrixOrder.Append);
            staticMatrix5.Multiply(staticMatrix1, MatrixOrder.Append);
            staticMatrix5.Invert();
            staticMatrix5.Multiply(staticMatrix3, MatrixOrder.Append);
            staticMatrix5.Multiply(staticMatrix4, MatrixOrder.Append);
            gp.Transform(staticMatrix5);
            polygon?.Transform(staticMatrix5);
        }
        #endregion

        protected virtual RectangleD CalcBound()
        {
            // Reads TextPath, so it triggers a rebuild when the cache is stale.
            RectangleF rect = TextPath.GetBounds();
            return new RectangleD(rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// 座標変換をUndo可能な形で行う
        /// </summary>
        /// <param name="matrix">変換行列</param>
        /// <returns>変換前の状態</returns>
        public override IMememto TransformUndoable(Matrix matrix)
        {
            // Records Degree and Pos before the change so the memento can restore them.
            IMememto mem = new PropertiesMememto(this, new List<string>() { "Degree", "Pos" }, "");
            // Assigning a copy through the setter gives the shape a new PointD and, via OnChanged,
            // clears the caches, so Transform has no cached path to move and the shape is rebuilt
            // on the next read.
            Pos = new PointD(Pos);
            Transform(matrix);
            return mem;
        }

        /// <summary>テキストが変更された時の処理</summary>
        protected virtual void OnChanged()
        {
            ClearCache();
        }

        /// <summary>
        /// 計算跡キャッシュを削除する
        /// </summary>
        public virtual void ClearCache()
        {
            // textPath and polygon are always created together, so a non-null path means a polygon
            // exists. Both are emptied rather than discarded so that CreateTextShape can refill
            // the same objects, and the null bound marks the cache stale.
            if (textPath != null)
            {
                textPath.Reset();
                polygon.Reset();
            }
            bound = null;
        }

        /// <summary>
        /// テキスト図形を複製する
        /// </summary>
        public override object Clone()
        {
            // MemberwiseClone copies references, so the position and draw option are copied and
            // the cache fields cleared; otherwise the clone would share the original's
            // GraphicsPath, and resetting one would empty the other.
            TextShape tshape = (TextShape)MemberwiseClone();
            tshape.pos = new PointD(this.Pos);
            tshape._drawOption = (TextDrawOption)DrawOption.Clone();
            tshape.polygon = null;
            tshape.textPath = null;
            tshape.bound = null;
            tshape.ClearCache();
            return tshape;
        }

        /// <summary>
        /// 座標変換する。
        /// Posが、変換を行う基準点になる。Posは移動して、移動座標の差分から回転を求めて、
        /// 文字は回転行列（Matrix.Rotation）で回転させる。
        /// </summary>
        /// <param name="matrix"></param>
        public override void Transform(Matrix matrix)
        {
            // Turns the angle into a second point one unit from Pos along the text direction.
            // After both points are transformed, the first becomes Pos and the direction from it
            // to the second becomes Degree. Example: Pos (10,0) at 0 degrees under a 90-degree
            // rotation about the origin moves the points to (0,10) and (0,11).
            double radian = (degree * Math.PI) / 180.0;
            PointD pa = new PointD(Pos.X + Math.Cos(radian), Pos.Y + Math.Sin(radian));
            PointD[] pts = new PointD[] { Pos, pa };
            GeomCalc.Transform(matrix, pts);
            //図形を持っていた場合（キャッシュや表示した後の図形は、再計算を避けるためにTransformする
            textPath?.Transform(matrix);
            polygon?.Transform(matrix);
            bound?.Transform(matrix);
            pos = pts[0];
            degree = (pts[1] - pts[0]).Degree;
        }

        /// <summary>
        /// （ユーザ定義）テキストの大きさを比で拡大縮小する
        /// フォントサイズ：微調整できるため、指定倍率に合わせて大きさ変更される
        /// 指定倍率よりはずれるが、白黒が不連続にならないことが期待できる。
        /// 
        /// FixHeightをセットしていた場合、targetScale倍に拡大用にスケールされる
        /// 
        /// </summary>
        /// <param name="scale">拡縮導比</param>
        public override void Scale(double scale)
        {
            //描画原点も移させる
            pos.Scale(scale);
            //文字の見た目の高さも比で倍率変更する
            fixHeight *= scale;
            //文字の大きさも倍率に合わせて、大きさ変更
            DrawOption.FontAttrib.Size *= (float)scale;
            // Pos, FixHeight and the option's font size have been multiplied in place, and
            // clearing the cache rebuilds the path at the new size. Example: scale 2 turns
            // FixHeight 10 into 20 and font size 12 into 24, while a FixHeight of 0 stays 0.
            OnChanged();
        }


        /// <summary>
        /// Shapeが保有する、DrawOptionを解決きに、DrawOptionと最も類似したものはdictionaryに再登録して、Id値を決める。
        /// </summary>
        public override void SyncSameDrawOptionFromDict()
        {
            long id = 0;
            // Needs DrawOptionDict to be set; the option is swapped for the dictionary's matching
            // instance and its id is stored.
            _drawOption = DrawOptionDict.GetTextDrawOption(_drawOption, out id);
            DrawOptionId = id;
        }

        public override void InitDrawOptionById()
        {
            // Restores the option from the stored DrawOptionId, the counterpart of the id kept by
            // the setter.
            _drawOption = DrawOptionDict.GetTextDrawOption(DrawOptionId);
        }


        /// <summary>
        /// Shape内の文字列から、指定したキーワード（keyword）を見つけて、
        /// Bound内から同位置にあるGraphicsPathを抽出する
        /// 
        /// キーワードが見つからない時はnullを返す。
        /// </summary>
        /// <param name="keyword">探すキーワード</param>
        /// <returns></returns>
        public GraphicsPath CreateKeywordBgShape(string keyword, bool caseSensitive = false)
        {
            // Builds an axis-aligned rectangle over the first match from Bound and font
            // measurements; Degree is not applied to it.
            int indexOf = -1;

            //文字の中を探す
            if (caseSensitive)
            {
                indexOf = Content.IndexOf(keyword);
            }
            else
            {
                // Lower-casing both sides finds the match regardless of case, and the index is
                // then used on the original Content.
                indexOf = Content.ToLower().IndexOf(keyword.ToLower());
            }

            if (indexOf == -1)
            {
                return null;
            }

            // head ends right after the keyword; its last line, from the final CR or LF onward,
            // gives the right end of the match.
            string head = Content.Substring(0, indexOf + keyword.Length);
            string lastLine = head;

            //最終行の文字列から文字列の位置を得る
            var fromLastLine = head.LastIndexOfAny(new char[] { '\r', '\n' });
            if (fromLastLine >= 0)
                lastLine = head.Substring(fromLastLine);


            var lastLineSize = MeasureSize(lastLine, DrawOption.Font);
            var keyWordSize = MeasureSize(keyword, DrawOption.Font);

            float left = (float)Bound.Left + (lastLineSize.Width - keyWordSize.Width);
            float right = (float)Math.Min(Bound.Right, left + keyWordSize.Width);

            int nLine = Util.CountLine(head, 1);
            // Rows start at Bound.Bottom and step by one keyword height per line, so when
            // CountLine gives 1 the rectangle spans Bound.Bottom to Bound.Bottom plus that height.
            float top = (float)Bound.Bottom + keyWordSize.Height * (nLine - 1);
            float bottom = top + keyWordSize.Height;

            GraphicsPath kwShape = new GraphicsPath();
            kwShape.AddPolygon(new PointF[]
            {
                new PointF(left, bottom),//bottomLeft
                new PointF(left, top),//topLeft
                new PointF(right,top),
                new PointF(right,bottom)
            });


            return kwShape;
        }
        private RectangleD CalcEmptyTextBound()
        {
            // Lays out "A" with the same settings to size blank text, then empties the path so
            // nothing is drawn; polygon keeps the rectangle of "A".
            CreateTextShape("A", DrawOption, Pos, FixHeight, WidthScale, (float)Degree, AdjustToSameLineHeight, ref textPath, ref polygon);

            //図形を含む外接矩形
            RectangleF rect0 = textPath.GetBounds();
            textPath.Reset();
            return new RectangleD(rect0.X, rect0.Y, rect0.Width, rect0.Height);
        }

        private void EnsureTextPath()
        {
            // A non-null bound means the path, polygon and bound are current; OnChanged and
            // ClearCache null it to force a rebuild.
            if (this.bound != null)
                return;

            CreateTextShape(Content, DrawOption, Pos, FixHeight, WidthScale, (float)Degree, AdjustToSameLineHeight, ref textPath, ref polygon);

            //空白文字列対策
            if (string.IsNullOrEmpty(Content?.Trim()))
            {
                // Blank text has no outline, so the one-letter substitute supplies a usable size.
                bound = CalcEmptyTextBound();
                return;
            }

            //図形を含む外接矩形
            RectangleF rect = textPath.GetBounds();
            bound = new RectangleD(rect.X, rect.Y, rect.Width, rect.Height);

            // At exactly 0 or 90 degrees, the bound's height or width is replaced by the kanji
            // height per line times the line count, so lines with or without tall glyphs get the
            // same extent; other angles keep the path bounds.
            if (Degree.CompareTo(0.0) == 0)
            {
                //今回0degree対策：漢字がある時は、そのフォントサイズでの高さにする（１文字当り高さにする）
                AdjustBoundHeightForKanji(rect, bound);
            }
            else if (Degree.CompareTo(90.0) == 0)
            {
                AdjustBoundWithForKanji(rect, bound);
            }
        }

        /// <summary>
        /// 外接矩形の高さを、漢字の高さ×行数に合わせる
        /// </summary>
        /// <param name="rect"></param>
        private void AdjustBoundHeightForKanji(RectangleF rect, RectangleD bound)
        {
            //現在の文字に対して、漢字を入れた時に、高さは自分のフォントの高さにきめる
            float textH = CalcFontTextHeight();
            // Example: a kanji height of 30 with CountLine giving 3 sets the bound height to 90;
            // the bound object is changed in place.
            float hContent = Util.CountLine(Content, 1) * textH;


            if (bound.Height.CompareTo(hContent) == 0)
                return;

            bound.Height = hContent;
        }
        /// <summary>
        /// 外接矩形の幅を、漢字の高さ×行数に合わせる
        /// </summary>
        /// <param name="rect"></param>
        private void AdjustBoundWithForKanji(RectangleF rect, RectangleD bound)
        {
            //現在の文字に対して、漢字を入れた時に、高さは自分のフォントの高さにきめる
            float textH = CalcFontTextHeight();
            // The same product is used as the width because at 90 degrees the lines are stacked
            // along X.
            float hContent = Util.CountLine(Content, 1) * textH;


            if (bound.Width.CompareTo(hContent) == 0)
                return;

            bound.Width = hContent;
        }

        private float CalcFontTextHeight()
        {
            // Outline height of a kanji sample at degree 0, with no fixed height or adjustment,
            // measured once per font name and size and kept in the static table shared by all
            // shapes.
            if (!_fontSizeHeightDict.TryGetValue(DrawOption.Font.Name, out var dict))
            {
                dict = new Dictionary<float, float>();
                _fontSizeHeightDict[DrawOption.Font.Name] = dict;
            }

            if (!dict.TryGetValue(DrawOption.Font.Size, out var h))
            {
                GraphicsPath textPath = null;
                Polygon polygon = null;
                CreateTextShape("漢字", DrawOption, new PointD(0, 0), 0, 1.0f, 0, false, ref textPath, ref polygon);
                h = textPath.GetBounds().Height;
                dict[DrawOption.Font.Size] = h;
            }
            return h;
        }
        #endregion

        public override string ToString()
        {
            return "Content=" + Content + " DrawOption=[" + DrawOption.ToString() + "]";
        }
    }
}
