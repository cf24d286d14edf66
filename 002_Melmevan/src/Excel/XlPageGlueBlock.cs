/*
 * Block type for page glue blocks; beyond the base block, it reads which of its rows are
 * adjustment rows from its options.
 */
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Text;

namespace Melmevan.Excel
{
    /// <summary>
    /// メインのブロックが複数ページにわたる場合、同じブロックを複製して各ページに移動した際に
    /// オプションブロックが出力される。
    /// </summary>
    /// <remarks>同じブロックを複数ページに渡り複製する場合、各行に対する計算式をブロックの途中で区切り、
    /// 以降のページの合計へ継続させる、等の実施に使用できる。
    /// </remarks>
    public class XlPageGlueBlock:XlBlock {

        public XlPageGlueBlock(XlTemplate tpl,string sheetName)
            : base(tpl,sheetName) { }

        public XlPageGlueBlock(XlTemplate tpl,string sheetName, string dataKind)
            : base(tpl,sheetName,dataKind) {}

        public virtual List<int> GetAdjustRowIndexes() {
            // Turns the comma-separated 1-based row numbers of the PageGlueAdjustRow option into
            // sheet rows, skipping entries that are not integers. Example: "1,3" on a block
            // starting at row 20 gives 20 and 22.
            var colIdxs = Option.GetString("",XlOptionName.PageGlueAdjustRow,"").Split(new char[] { ',' });
            var importColmns = new List<int>();

            foreach (var colIdx in colIdxs) {
                int idx;
                if (int.TryParse(colIdx, out idx)) {
                    importColmns.Add(idx + this.TopRowIdx - 1);
                }
            }
            return importColmns;
        }

        public override object Clone() {
            return base.Clone() as XlPageGlueBlock;
        }
    }
}
