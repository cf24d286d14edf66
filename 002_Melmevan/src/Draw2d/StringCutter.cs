/*
 * Fits text into a width and height by the method chosen through Cut. Truncation measures rendered
 * widths with TextShape.MeasureSize and binary-searches one character count shared by all lines,
 * so that the widest cut line plus the postfix fits; it then keeps as many lines as the height
 * allows. Wrapping instead uses an average character width and height per font, cached by
 * GetCharSize, and breaks each line into fixed-count chunks until the row limit is reached. Both
 * methods return an empty string for null or blank input and join their lines with a newline.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;

namespace Melmevan.Draw2d
{
    //HOTFIX17 追加
    /// <summary>
    /// 文字列カット
    /// </summary>
    public class StringCutter
    {
        /// <summary>
        /// 文字列カット方法
        /// </summary>
        public enum CutMethod
        {
            None, //何もしない
            Truncate, //Trancate
            Warp //Warp
        }

        /// <summary>
        /// 文字カット
        /// </summary>
        /// <param name="txt">文字列</param>
        /// <param name="font">フォント</param>
        /// <param name="maxWidth">最大幅</param>
        /// <param name="maxHeight">最大高</param>
        /// <param name="drawMehod">カット方法</param>
        /// <param name="truncatePostfix">サフィックス(ex 「...」)</param>
        /// <returns></returns>
        public virtual string Cut(string txt, Font font, double maxWidth, double maxHeight, CutMethod drawMehod, string truncatePostfix = "...")
        {
            // Any value outside the enum falls into the None branch, which returns the input as
            // given, untrimmed and possibly null.
            switch (drawMehod)
            {
                case CutMethod.Truncate:
                    return TryToTruncate(txt, font, maxWidth, maxHeight, truncatePostfix);

                case CutMethod.Warp:
                    return TryToWrap(txt, font, maxWidth, maxHeight);

                default:
                case CutMethod.None:
                    return txt;
            }
        }

        /// <summary>
        /// 文字列の縮小
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="font"></param>
        /// <param name="maxWidth"></param>
        /// <param name="maxHeight"></param>
        /// <param name="truncatePostfix"></param>
        /// <returns></returns>
        protected virtual string TryToTruncate(string txt, Font font, double maxWidth, double maxHeight, string truncatePostfix = "...")
        {
            string ret = txt?.Trim() ?? "";
            if (string.IsNullOrEmpty(ret))
            {
                return ret;
            }

            // If the whole text fits the width, no line is cut and the trimmed text comes back;
            // height is not checked on this path.
            var txtSize = TextShape.MeasureSize(txt, font, 1);
            if (txtSize.Width <= maxWidth)
            {
                return ret;
            }

            var splits = Util.SplitLine(txt); 

            var maxStr = splits.Max(s => s.Length);

            splits = Truncate(splits, font, maxWidth, maxHeight, truncatePostfix);

            return string.Join("\n", splits);
        }

        /// <summary>
        /// 与えられた文字列を縮める
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="font"></param>
        /// <param name="maxWidth"></param>
        /// <param name="maxHeight"></param>
        /// <param name="truncatePostfix"></param>
        /// <returns></returns>
        private string[] Truncate(string[] lines, Font font, double maxWidth, double maxHeight, string truncatePostfix )
        {
            var postFixSize = TextShape.MeasureSize(truncatePostfix, font, 1);
            var charSize = TextShape.MeasureSize("Aあ", font, 1);

            // The postfix width is subtracted first, so that the cut text and the appended postfix
            // together stay within maxWidth.
            var txtMaxWidth = maxWidth - postFixSize.Width;

            int maxStrLen = lines.Max(s => s.Length);
            int truncAt = CalcTruncate(lines, font, txtMaxWidth, 0, maxStrLen);

            var y = 0d;
            var result = new List<string>();
            for (int i = 0; i < lines.Length; i++)
            {
                // Each row counts as the sample height plus 4, and a line is kept only while the
                // running total stays below maxHeight. For example, with a height of 12 and
                // maxHeight 40, rows end at 16 and 32; the third reaches 48 and stops the loop, so
                // two lines remain.
                y += charSize.Height + 4;
                if (y >= maxHeight)
                {
                    break;
                }

                result.Add(Truncate(lines[i], truncAt, truncatePostfix));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Binary search for the largest character count whose cut lines, measured together, fit
        /// txtMaxWidth; sIdx is a count that fits and endIdx one treated as too wide. With sIdx 0
        /// and endIdx 10: if 5 fits the range becomes 5..10, if 7 is too wide it becomes 5..7, if 6
        /// fits it becomes 6..7, and 6 is returned. It relies on width growing with the count.
        /// </summary>
        private int CalcTruncate(string[] lines, Font font, double txtMaxWidth, int sIdx, int endIdx)
        {
            if (sIdx + 1 >= endIdx)
            {
                return sIdx;
            }

            int midIdx = (sIdx + endIdx) / 2;
            var truncatedTxts = Truncate(lines, midIdx);

            var textWidth = TextShape.MeasureSize(string.Join("\n", truncatedTxts), font).Width;
            if (textWidth <= txtMaxWidth)
            {
                return CalcTruncate(lines, font, txtMaxWidth, midIdx, endIdx);
            }
            else
            {
                return CalcTruncate(lines, font, txtMaxWidth, sIdx, midIdx);
            }
        }

        /// <summary>
        /// Lines no longer than truncIdx come back unchanged and get no postfix; only cut lines end
        /// with it.
        /// </summary>
        private string Truncate(string txt, int truncIdx, string truncatePostfix)
        {
            if (txt.Length <= truncIdx)
            {
                return txt;
            }

            return txt.Substring(0, truncIdx) + truncatePostfix;
        }

        /// <summary>
        /// Same cut without the postfix, called from CalcTruncate to measure candidate counts.
        /// </summary>
        private string[] Truncate(string[] lines, int truncIdx)
        {
            var ret = new string[lines.Length];

            for (int i = 0; i < lines.Length; i++)
            {
                ret[i] = (lines[i].Length <= truncIdx) ? lines[i] : lines[i].Substring(0, truncIdx);
            }

            return ret;
        }

        /// <summary>
        /// 文字列の折り返し
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="font"></param>
        /// <param name="maxWidth"></param>
        /// <param name="maxHeight"></param>
        /// <returns></returns>
        protected virtual string TryToWrap(string txt, Font font, double maxWidth, double maxHeight)
        {
            string ret = txt?.Trim() ?? "";
            if (string.IsNullOrEmpty(ret))
            {
                return ret;
            }

            var charSize = GetCharSize(font);

            // Both limits come from integer division, so partial characters and rows are dropped.
            // For example, maxWidth 100 with a character width of 12 allows 8 characters, and
            // maxHeight 50 with a height of 16 allows 3 rows.
            int maxCharCntInRow = (int)(maxWidth / charSize.Width);
            int maxRowCnt = (int)(maxHeight / charSize.Height);

            var wrapped = new List<string>();

            var splits = Util.SplitLine(txt);
            for (int i=0;i<splits.Length;i++)
            {
                TryToWrap(splits[i], maxCharCntInRow, maxRowCnt, wrapped);
                // Once the row limit is met, the remaining source lines are not wrapped at all.
                if (wrapped.Count >= maxRowCnt)
                {
                    break;
                }
            }

            return string.Join("\n", wrapped);
        }

        /// <summary>
        /// テキスト折り返し
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="maxCharCnt"></param>
        /// <param name="maxRowCnt"></param>
        /// <param name="newLines"></param>
        protected virtual void TryToWrap(string txt, int maxCharCnt, int maxRowCnt, List<string> newLines)
        {
            // Splits by character count rather than by measured width. Each full chunk is checked
            // against maxRowCnt, and a remainder that fits ends the loop.
            var str = txt;
            while (true)
            {
                if (str.Length <= maxCharCnt)
                {
                    newLines.Add(str);
                    break;
                }

                var part = str.Substring(0, maxCharCnt);
                newLines.Add(part);
                if (newLines.Count >= maxRowCnt)
                {
                    break;
                }

                str = str.Substring(maxCharCnt);
            }
        }


        /// <summary>
        /// 文字エンコーディング
        /// </summary>
        public Encoding Encoding { get; set; } = Encoding.UTF8;

        /// <summary>
        /// Per-font cache of GetCharSize results; entries are added and never removed.
        /// </summary>
        private Dictionary<Font, SizeF> fontByteWidthDict = new Dictionary<Font, SizeF>();

        protected virtual SizeF GetCharSize(Font font)
        {
            if (fontByteWidthDict.TryGetValue(font, out var ret))
            {
                return ret;
            }

            var data = "あいうえお";

            ret =  TextShape.MeasureSize(data, font);
            // Width becomes the per-character average of the five-character sample, while Height
            // stays the height of the whole measured line.
            ret.Width = ret.Width / data.Length;

            fontByteWidthDict[font] = ret;
            
            return ret;
        }

    }
}
