/*
 * Turns a template range on a worksheet into a table whose body is a two-part row template, an
 * odd-row half above an even-row half, and grows or shrinks that body to a requested number of
 * data rows. InitHeaderBlock and InitBodyTplBlock must run first: they register the header, body,
 * odd and even parts as named inner blocks. Every later method works through the odd and even
 * template properties and sets them to null once their rows are deleted. PrepareDataRows and
 * PrepareBatchDataRows insert copies of the templates, keep alternating backgrounds when the two
 * halves differ, and carry the last row's bottom border down. DeleteAllDataRows, DeleteDataRows,
 * SetNoData and SetEmptyRow collapse the body instead.
 */
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melmevan.Excel
{
    /// <summary>
    /// An XlBlock whose parts are inner blocks tagged with the DataKind names below; the template
    /// properties point at those inner blocks.
    /// </summary>
    public class XlTable : XlBlock
    {
        /// <summary>
        /// Each name becomes the DataKind of an inner block created in InitHeaderBlock or
        /// InitBodyTplBlock, and Clone finds the copied parts again by the same names.
        /// </summary>
        public const string HeaderBlockName = "TblHeader";
        public const string BodyBlockName = "TblBodyTpl";
        public const string OddRowBlockName = "OddRowTpl";
        public const string EvenRowBlockName = "EvenRowTpl";

        private XlBlock _tblEvenRowTplBlock;

        public XlBlock TblHeaderBlock { get; protected set; }
        public XlBlock TblBodyTplBlock { get; protected set; }
        public XlBlock TblOddRowTplBlock { get; protected set; }
        /// <summary>
        /// Unlike the other template properties this one has a public setter. It becomes null after
        /// SetEmptyRow, after PrepareDataRows with a count under two, or after a one-row batch, so
        /// callers must check it afterwards.
        /// </summary>
        public XlBlock TblEvenRowTplBlock
        {
            get
            {
                return this._tblEvenRowTplBlock;
            }
            set
            {
                this._tblEvenRowTplBlock = value;
            }
        }

        /// <summary>
        /// テーブルを一データ一表にしている場合はTrueをセットする。
        /// </summary>
        public bool OneDataOneTable { get; protected set; }

        public XlTable(XlTemplate tpl, string sheetName) : base(tpl, sheetName) { }
        public XlTable(XlTemplate tpl, string sheetName, string id) : base(tpl, sheetName, id) { }

        /// <summary>
        /// Registers the range as the header inner block and returns this so the Init calls can be
        /// chained.
        /// </summary>
        public virtual XlTable InitHeaderBlock(IXLRange rng)
        {
            this.TblHeaderBlock = base.InitInnerBlock(XlTable.HeaderBlockName, rng);
            return this;
        }

        /// <summary>
        /// Splits the body range at its midpoint: the upper half becomes the odd-row template and
        /// the lower half the even-row template, both spanning this block's columns rather than the
        /// range's own columns.
        /// </summary>
        public virtual XlTable InitBodyTplBlock(IXLRange bodyTplRng)
        {
            var bodyStRowIdx = bodyTplRng.FirstRow(null).RowNumber();
            var bodyEdRowIdx = bodyTplRng.LastRow(null).RowNumber();
            // A range with an odd row count cannot be halved, so it fails here with the option
            // path and the row numbers in the message.
            if ((bodyEdRowIdx - bodyStRowIdx + 1)%2 != 0)
                throw new System.Exception(string.Format("{0}の行データ範囲({1}:{2})は偶数行ではありません", Option.GetPath(), bodyStRowIdx, bodyEdRowIdx));

            this.TblBodyTplBlock = base.InitInnerBlock(XlTable.BodyBlockName, bodyTplRng);
            IXLWorksheet sheet = bodyTplRng.Worksheet;
            // mid is the first row of the lower half. Rows 5 to 8 give (5 + 8 + 1) / 2 = 7, so odd
            // is 5 to 6 and even is 7 to 8; rows 5 to 6 give mid 6, one row each.
            var mid = (bodyStRowIdx + bodyEdRowIdx + 1) / 2;
            // The halves are inner blocks of the body block, not of the table, which is why Clone
            // searches for them under the body block.
            this.TblOddRowTplBlock = this.TblBodyTplBlock.InitInnerBlock(XlTable.OddRowBlockName,
                sheet.Range(bodyStRowIdx, this.LeftColIdx, mid - 1, this.RightColIdx));
            this.TblEvenRowTplBlock = this.TblBodyTplBlock.InitInnerBlock(XlTable.EvenRowBlockName,
                sheet.Range(mid, this.LeftColIdx, bodyEdRowIdx, this.RightColIdx));

            // Defaults to false; when true, PrepareDataRows skips copying the bottom border onto
            // inserted rows and onto the final row.
            this.OneDataOneTable = base.Option.GetBool("", "一データ一表", false);
            return this;
        }

        public override object Clone()
        {
            // Each part present in the original is looked up again in the clone by its DataKind,
            // so the clone's properties refer to blocks found inside the clone; parts that are
            // null in the original stay unset.
            var clone = base.Clone() as XlTable;

            if (this.TblHeaderBlock != null)
            {
                clone.TblHeaderBlock = clone.FindInnerByDataKind<XlBlock>(XlTable.HeaderBlockName);
            }

            if(this.TblBodyTplBlock != null)
            {
                clone.TblBodyTplBlock = clone.FindInnerByDataKind<XlBlock>(XlTable.BodyBlockName);
                var tplBody = clone.TblBodyTplBlock;
                // The search walks forward from the body's first inner block; when nothing
                // matches, the property is left null.
                clone.TblOddRowTplBlock  = tplBody?.InnerBlock?.FindTowardEnd(m => m.DataKind == XlTable.OddRowBlockName, false);
                clone.TblEvenRowTplBlock = tplBody?.InnerBlock?.FindTowardEnd(m => m.DataKind == XlTable.EvenRowBlockName, false);
            }

            return clone;
        }

        /// <summary>
        /// Both templates must still exist. The even rows are deleted, and the odd rows either stay
        /// with cleared contents or are deleted as well; neither property is set to null here.
        /// </summary>
        public virtual void SetNoData(bool keepFirstRow = true)
        {
            this.TblEvenRowTplBlock.Delete(false);

            if (keepFirstRow)
            {
                this.TblOddRowTplBlock.ClearContents();
            }
            else
            {
                this.TblOddRowTplBlock.Delete(false);
            }
        }

        /// <summary>
        /// When the parent is an XlTable and this block is its header, odd, even or body template,
        /// the matching properties of this instance are set to null, with a body match clearing the
        /// odd and even ones too; the base update runs in every case.
        /// </summary>
        public override void UpdateLinkAfterDelete()
        {
            if (this.PBlock is XlTable)
            {
                XlTable pTable = this.PBlock as XlTable;

                if (this == pTable.TblHeaderBlock) this.TblHeaderBlock = null;
                if (this == pTable.TblOddRowTplBlock) this.TblOddRowTplBlock = null;
                if (this == pTable.TblEvenRowTplBlock) this.TblEvenRowTplBlock = null;

                if (this == pTable.TblBodyTplBlock)
                {
                    this.TblBodyTplBlock = null;
                    this.TblOddRowTplBlock = null;
                    this.TblEvenRowTplBlock = null;
                }
            }

            base.UpdateLinkAfterDelete();
        }

        /// <summary>
        /// ブロック自体は残す
        /// </summary>
        public virtual void DeleteAllDataRows()
        {
            // The even template's bottom row, or the odd one's when no even template is left, is
            // the last data row, and its bottom border is captured before deletion.
            if (this.TblEvenRowTplBlock == null && this.TblOddRowTplBlock == null)
                return;

            var bottomRowIdx = (this.TblEvenRowTplBlock ?? this.TblOddRowTplBlock).BottomRowIdx;

            // rowIdx is the row just above the odd template; the captured border is drawn under it
            // once the data rows are gone.
            int rowIdx = this.TblOddRowTplBlock.TopRowIdx - 1;

            var bottomBorders = this.Tpl.GetBottomBorders(this.Tpl.GetSheet(this.SheetName),
                bottomRowIdx, 1, this.RightColIdx);

            // bottomRowIdx > rowIdx
            this.TblEvenRowTplBlock?.Delete(false);
            // The even rows are deleted before the odd rows that lie above them.
            this.TblOddRowTplBlock.Delete(false);

            // 罫線を復元
            this.Tpl.SetBottomBorder(bottomBorders, this.Tpl.GetSheet(this.SheetName), rowIdx, 1, this.RightColIdx);
            this.TblEvenRowTplBlock = null;
            this.TblOddRowTplBlock = null;

            if (this.TblBodyTplBlock != null
                && this.TblBodyTplBlock.RowCount == 0)
            {
                // 明細行がなければ消す
                this.Delete(false);
            }
        }

        /// <summary>
        /// テンプレート行は残し、入力値だけを消す
        /// </summary>
        public virtual void DeleteDataRows()
        {
            // Reduces the body to the odd template alone: the even rows are deleted and the odd
            // rows' template values are replaced with an empty string.
            if (this.TblEvenRowTplBlock == null && this.TblOddRowTplBlock == null)
                return;

            var bottomRowIdx = (this.TblEvenRowTplBlock ?? this.TblOddRowTplBlock).BottomRowIdx;

            int rowIdx = this.TblOddRowTplBlock.TopRowIdx - 1;

            // The border under the last body row is captured before deletion and is drawn again on
            // rowIdx, the row above the odd template, from column 1 to the right edge.
            var bottomBorders = this.Tpl.GetBottomBorders(this.Tpl.GetSheet(this.SheetName),
                bottomRowIdx, 1, this.RightColIdx);

            this.TblEvenRowTplBlock?.Delete(false);
            this.TblEvenRowTplBlock = null;

            // A列にセットされる行番号をクリアする
            this.TblOddRowTplBlock.SetTplValueToSpecified("");

            // 罫線を復元
            this.Tpl.SetBottomBorder(bottomBorders, this.Tpl.GetSheet(this.SheetName), rowIdx, 1, this.RightColIdx);

            // 入れ子になっている場合
            this.TblOddRowTplBlock.VisitInner(block =>
            {
                // Each table nested in the odd row is reduced the same way, recursively.
                if (block is XlTable)
                {
                    (block as XlTable).DeleteDataRows();
                }
            }, true);
        }

        /// <summary>
        /// 行追加
        /// </summary>
        /// <returns></returns>
        public virtual List<XlBlock> PrepareDataRows(int count, bool delOnZero = true)
        {
            // With delOnZero, zero rows leaves one cleared odd row and returns an empty list; with
            // delOnZero false, zero falls through, and the trimming below deletes both templates.
            if (count == 0 && delOnZero)
            {
                this.DeleteDataRows();
                return new List<XlBlock>();
            }

            List<XlBlock> rowBlocks = new List<XlBlock>();

            // The two template halves already count as two rows, so count - 2 rows are inserted,
            // all above the even template, which stays last.
            var appendCount = count - 2;
            if (appendCount > 0)
            {
                rowBlocks = this.TblEvenRowTplBlock.InsertAbove(appendCount);

                // テンプレートの奇数偶数セルに背景色がない場合、追加行に背景色の勝手連鎖をつくる。
                if (!this.IsSameBackground(this.TblOddRowTplBlock, this.TblEvenRowTplBlock))
                {
                    // 今新規行を追加したので、odd偶数
                    List<XlBlock> targerBlocks = new List<XlBlock>();
                    // Rows alternate starting at the odd template in position 0, and new row i
                    // sits at position i + 1. New rows 1, 3, … therefore take the odd colour, and
                    // so does the even template at position count - 1 when count is odd. For count
                    // 5, the targets are new row 1 and the even template, at positions 2 and 4.
                    for (int i = 1; i < appendCount; i += 2)
                    {
                        targerBlocks.Add(rowBlocks[i]);
                    }

                    // 件数が奇数の場合、even行にも背景色をコピー
                    if (count % 2 != 0)
                    {
                        targerBlocks.Add(this.TblEvenRowTplBlock);
                    }

                    this.TblOddRowTplBlock.CopyBackgroundColorTo(targerBlocks);
                }

                if (!this.OneDataOneTable)
                {
                    // テーブルの枠線を新規行にコピー
                    this.TblOddRowTplBlock.CopyBottomBorderTo(rowBlocks);
                }
            }
            // The result is in sheet order, with one block per data row: odd template, inserted
            // rows, even template.
            rowBlocks.Insert(0, this.TblOddRowTplBlock);
            rowBlocks.Add(this.TblEvenRowTplBlock);

            // appendCountは0の場合もある、
            // 新規行を挿入の時、odd/evenテンプレートも含まれるので、(appendCount + 2)で、行数不足を判断すること。
            if (rowBlocks.Count > count)
            {
                // テンプレートの最終行の罫線は残しておく、
                var tplEvenRowBottomBorder = this.Tpl.GetBottomBorders(this.Tpl.GetSheet(this.SheetName),
                    this.TblEvenRowTplBlock.BottomRowIdx, this.TblEvenRowTplBlock.LeftColIdx, this.TblEvenRowTplBlock.RightColIdx);

                // 行削除、形式は挿入と逆にしておきたい
                for (int i = rowBlocks.Count - 1; i >= count; i--)
                {
                    // Only counts below 2 reach this trimming, since for larger counts the list
                    // already holds count blocks. Removing from the end deletes the even template
                    // first, so count 1 leaves just the odd template. Each deleted template
                    // property is set to null.
                    var delBlock = rowBlocks[i];
                    rowBlocks.RemoveAt(i);
                    delBlock.Delete(false);
                    if (delBlock == this.TblEvenRowTplBlock)
                    {
                        this.TblEvenRowTplBlock = null;
                    }
                    else if (delBlock == this.TblOddRowTplBlock)
                    {
                        this.TblOddRowTplBlock = null;
                    }
                }

                // The border captured from the even template moves to the new last row; when every
                // block was deleted, none is drawn.
                if (!this.OneDataOneTable && rowBlocks.Count > 0)
                {
                    // テーブルの枠線を最終行にコピー
                    // TblEvenRowTplBlockにはもうなくなった
                    var lastRowBlock = rowBlocks.Last();
                    this.Tpl.SetBottomBorder(tplEvenRowBottomBorder, this.Tpl.GetSheet(this.SheetName),
                        lastRowBlock.BottomRowIdx, lastRowBlock.LeftColIdx, lastRowBlock.RightColIdx);
                }
            }
            return rowBlocks;
        }

        /// <summary>
        /// Collapses the body to one cleared row. The odd template first takes the even template's
        /// bottom border, because the even template is deleted right after and its border would
        /// otherwise be lost.
        /// </summary>
        public virtual void SetEmptyRow()
        {
            // 入力値が0件の場合, 1行に纏める 
            this.TblOddRowTplBlock.CopyBottomBorderFrom(this.TblEvenRowTplBlock);
            this.TblOddRowTplBlock.ClearContents();
            this.TblEvenRowTplBlock.Delete(false);
            this.TblEvenRowTplBlock = null;
        }

        /// <summary>
        /// Creates totalCount data rows and calls rowCreatedHandler once per batch with the batch's
        /// first data-row index and its row blocks in sheet order, so each batch can be filled
        /// before the next one is inserted.
        /// </summary>
        public virtual void PrepareBatchDataRows(int totalCount, int batchSize, Action<int, List<XlBlock>> rowCreatedHandler)
        {
            switch (totalCount)
            {
                // Zero rows deletes the whole body template, and the handler is never called.
                case 0:
                    this.TblBodyTplBlock.Delete(false);
                    break;
                // One row keeps the odd template with the even template's bottom border; unlike
                // SetEmptyRow, its contents are not cleared.
                case 1:
                    this.TblOddRowTplBlock.CopyBottomBorderFrom(this.TblEvenRowTplBlock);
                    this.TblEvenRowTplBlock.Delete(false);
                    this.TblEvenRowTplBlock = null;
                    rowCreatedHandler(0, new List<XlBlock>() { TblOddRowTplBlock });
                    break;
                case 2:
                    rowCreatedHandler(0, new List<XlBlock>() { TblOddRowTplBlock, TblEvenRowTplBlock });
                    break;
                default:
                    {
                        // A total that fits in one batch goes through PrepareDataRows in a single
                        // call.
                        if (totalCount <= batchSize)
                        {
                            rowCreatedHandler(0, this.PrepareDataRows(totalCount));
                            break;
                        }

                        // バッチは偶数行にする
                        int curBatchSize = (batchSize % 2 == 0 ? batchSize : batchSize - 1);

                        // An even batch size makes every batch start at an even data-row index, so
                        // parity inside a batch matches parity in the table; batchSize 5 gives 4.
                        // Backgrounds are fixed up only when the two templates differ.
                        var isSameBg = this.IsSameBackground(TblOddRowTplBlock, TblEvenRowTplBlock);
                        // Two working rows are inserted between the templates: odd template,
                        // wkOddTplRow, wkEventTplRow, even template. Every batch inserts above
                        // wkOddTplRow, so it lands after the earlier batches. wkEventTplRow takes
                        // the odd template's bottom border.
                        var wkOddTplRow = TblOddRowTplBlock.InsertBelow() as XlBlock;
                        var wkEventTplRow = TblEvenRowTplBlock.InsertAbove() as XlBlock;
                        wkEventTplRow.CopyBottomBorderFrom(TblOddRowTplBlock);
                        // These locals are shared with both lambdas: stIdx is the batch's first
                        // row, nextStIdx the first row after it, newRowCount its size, and
                        // newRowBlocks the blocks passed to the handler.
                        int stIdx = 0, nextStIdx = 0, newRowCount = 0;
                        List<XlBlock> newRowBlocks = null;
                        Action preInsert = () =>
                        {
                            // The first batch is never also the last, since totalCount exceeds
                            // batchSize and therefore the batch size. It reuses the odd template
                            // plus newRowCount - 1 new rows.
                            if (stIdx == 0)
                            {
                                // 最初の行。テンプレートをそのまま使う。
                                newRowBlocks = new List<XlBlock> { TblOddRowTplBlock };
                                newRowBlocks.AddRange(wkOddTplRow.InsertAbove(newRowCount - 1));
                            }
                            else if (nextStIdx >= totalCount)
                            {
                                // 最後の行。テンプレートをそのまま使う。
                                if (newRowCount >= 3)
                                {
                                    // newRowCount - 3 new rows come first, followed by the two
                                    // working rows and the even template, giving newRowCount
                                    // blocks in all.
                                    newRowBlocks = wkOddTplRow.InsertAbove(newRowCount - 3);
                                    newRowBlocks.Add(wkOddTplRow);
                                    newRowBlocks.Add(wkEventTplRow);
                                    newRowBlocks.Add(TblEvenRowTplBlock);
                                }
                                else
                                {
                                    newRowBlocks = new List<XlBlock>();

                                    // 同じregionからblockが2個ができ、消す
                                    switch (newRowCount)
                                    {
                                        // Templates left over by a short final batch are deleted
                                        // so that no empty rows remain.
                                        case 1:
                                            newRowBlocks.Add(wkOddTplRow);
                                            wkEventTplRow.Delete(false);
                                            TblEvenRowTplBlock.Delete(false);
                                            break;
                                        case 2:
                                            newRowBlocks.Add(wkOddTplRow);
                                            newRowBlocks.Add(wkEventTplRow);
                                            TblEvenRowTplBlock.Delete(false);
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // 新規行をバッチ挿入
                                newRowBlocks = wkOddTplRow.InsertAbove(newRowCount);
                            }
                        };

                        Action postInsert = () =>
                        {
                            // A last batch of 1 or 2 rows already alternates, and its even
                            // template has been deleted.
                            if (nextStIdx >= totalCount && newRowCount < 3)
                            {
                                return;
                            }
                            var targerBlocks = new List<XlBlock>();
                            // The second, fourth and later rows of the batch take the even
                            // template's background; because each batch starts at an even index,
                            // this matches the table-wide alternation.
                            for (int i = 1; i < newRowBlocks.Count; i += 2)
                            {
                                targerBlocks.Add(newRowBlocks[i]);
                            }

                            this.TblEvenRowTplBlock.CopyBackgroundColorTo(targerBlocks);
                            if (nextStIdx >= totalCount)
                            {
                                // With an even total, the order wkOddTplRow, wkEventTplRow, even
                                // template falls on even, odd, even positions. The loop above has
                                // given wkOddTplRow the even colour, so wkEventTplRow takes the
                                // odd template's.
                                if (totalCount % 2 == 0)
                                {
                                    TblOddRowTplBlock.CopyBackgroundColorTo(new List<XlBlock> { wkEventTplRow });
                                }
                                else
                                {
                                    // With an odd total, the even template lands on an odd-row
                                    // position. wkOddTplRow sits at an even index, is left
                                    // untouched by the loop, and lends it the odd colour.
                                    wkOddTplRow.CopyBackgroundColorTo(new List<XlBlock> { TblEvenRowTplBlock });
                                }
                            }
                        };

                        // For totalCount 10 and batchSize 4, batches of 4, 4 and 2 start at 0, 4
                        // and 8; the last batch holds the two working rows and the even template
                        // is deleted.
                        while (stIdx < totalCount)
                        {
                            // 作成行数
                            newRowCount = Math.Min(curBatchSize, totalCount - stIdx);
                            nextStIdx = stIdx + newRowCount;

                            // テンプレート行を増す
                            preInsert();

                            // 背景色、最終行下線など追加・調整
                            if (!isSameBg)
                            {
                                postInsert();
                            }

                            // 更新したオブジェクトを外部に渡し操作させる
                            rowCreatedHandler(stIdx, newRowBlocks);

                            stIdx = nextStIdx;
                        }
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// A plain holder of a sheet, two row background colours and the whole, header and data-row
    /// ranges, with no logic of its own.
    /// </summary>
    public class XlTableOutputOption
    {
        public IXLWorksheet Sheet { get; set; }
        public System.Drawing.Color OddRowBgColor { get; set; }
        public System.Drawing.Color EvenRowBgColor { get; set; }

        public IXLRange Range { get; set; }
        public IXLRange HeaderRange { get; set; }
        public IXLRange DataRowRange { get; set; }
    }
}
