/*
 * Walks a linked tree of blocks, starting at the header block, and decides for each one whether to
 * add a manual horizontal page break to the sheet's page setup. The public SetPageBreak shrinks
 * the printable page by the vertical margins and a row-height allowance based on paper size, then
 * visits each block and, recursively, its inner blocks. The shared _breakAll flag stops every
 * level of that walk once the end block has been handled. When a break is added under a title
 * block, whether the block's own or an ancestor's, the title rows are copied as new rows at the
 * block's top and a cloned title block is linked in, shifting later blocks down. Glue blocks get
 * no break; their adjustable rows are stretched instead to fill the rest of the page.
 */
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Melmevan.Excel {
    public class XlBlockPageBreakSetter {
        protected XlTemplate _tpl;
        protected IXLWorksheet _sheet;
        protected XlBlock _headerBlock;
        protected XlBlock _endBlock;
        /// <summary>
        /// Set only when the end block is reached and reset only in the constructor, so once true
        /// it also stops any later walk on this instance.
        /// </summary>
        protected bool _breakAll;

        public XlBlockPageBreakSetter(XlTemplate tpl, IXLWorksheet sheet, XlBlock headerBlock, XlBlock endBlock) {
            _tpl = tpl;
            _sheet = sheet;
            _headerBlock = headerBlock;
            _endBlock = endBlock;
            _breakAll = false;
        }

        public virtual void SetPageBreak(SizeF pointPageSize) {
            _tpl.StepMng?.UpdateDetail(Resource.XlTplSettingXxPageBreak, _sheet.Name);

            IXLPageSetup setup = _sheet.PageSetup;
            // Heights are divided by the print scale so they are measured in unscaled sheet
            // points; at Scale 50, k is 0.5 and 40pt of margins counts as 80.
            float k = setup.Scale / 100.0F;
            float widthPadding = 0;
            float heightPadding = XlUtils.ConvertMarginHeight(setup.Margins.Top + setup.Margins.Bottom ) / k;
            float rowHeight = (float)_sheet.Workbook.RowHeight / k;
            // Reserves a margin of two default rows on A4 and three on A3, matched against the
            // PaperSize enum name; for example, a row height of 15 at scale 100 reserves 30 on A4.
            if (setup.PaperSize.ToString().Contains("A3")) {
                rowHeight *= 3;
            } else if (setup.PaperSize.ToString().Contains("A4")) {
                rowHeight *= 2;
            }
            SizeF pageSize = new SizeF(pointPageSize.Width - widthPadding - rowHeight,
                                pointPageSize.Height - heightPadding - rowHeight);

            int blockNo = 0;
            var block = _headerBlock;
            while (block != null && !_breakAll) {
                SetPageBreak(blockNo, block, pageSize);
                // The end block is processed before the walk stops, so its own break and inner
                // blocks are still handled.
                if (_endBlock != null && block == _endBlock) {
                    _breakAll = true;
                    break;
                }
                blockNo++;
                block = block.Next;
            }

        }

        /// <summary>
        /// Handles one block and then its inner blocks in order; blockNo is the block's position
        /// among its counted siblings.
        /// </summary>
        protected void SetPageBreak(int blockNo, XlBlock block, SizeF pageSize) {
            // Glue blocks are only resized: they get no break, and their inner blocks are not
            // visited.
            if (block is XlPageGlueBlock) {
                AdjustPageGlueHeight(block as XlPageGlueBlock, pageSize);
                return;
            }

            if (ShouldInsertManualPageBreak(blockNo, block, pageSize)) {
                InsertManualPageBreak(blockNo, block, pageSize);
            }

            int innerBlockNo = 0;
            var innerBlock = block.InnerBlock;
            while (innerBlock != null && !_breakAll) {
                SetPageBreak(innerBlockNo, innerBlock, pageSize);
                if (_endBlock != null && innerBlock == _endBlock) {
                    _breakAll = true;
                    break;
                }
                // Blocks marked Ignore do not advance the counter, so the next sibling receives
                // the same number.
                if (innerBlock != null && innerBlock.PageBreakType != XlPageBreakType.Ignore)
                    innerBlockNo++;
                innerBlock = innerBlock.Next;
            }
        }

        /// <summary>
        /// The break goes after the row above the block, clamped to row 1, so a block starting at
        /// row 1 breaks after row 1.
        /// </summary>
        private void InsertManualPageBreak(int blockNo, XlBlock block, SizeF pageSize) {
            int rowIdx = Math.Max(1, block.TopRowIdx - 1);

            XlBlock titleBlock = FindTitleBlock(block);
            if (titleBlock == null) {
                _sheet.PageSetup.AddHorizontalPageBreak(rowIdx);
                return;
            }

            // A block that directly follows its title must not get a repeated title. Instead the
            // break moves above the title, or above the nearest ancestor starting at or above the
            // title, as long as that ancestor begins after the last existing break.
            if (titleBlock.BottomRowIdx + 1 == block.TopRowIdx) {
                var pBlock = block.PBlock;
                while (pBlock != null) {
                    if (pBlock.TopRowIdx <= titleBlock.TopRowIdx)
                        break;
                    pBlock = pBlock.PBlock;
                }
                // An empty break list reads as 0, so the break goes above the ancestor.
                if (pBlock != null && _sheet.PageSetup.RowBreaks.LastOrDefault() < pBlock.TopRowIdx) {
                    _sheet.PageSetup.AddHorizontalPageBreak(pBlock.TopRowIdx - 1);
                    return;
                }

                _sheet.PageSetup.AddHorizontalPageBreak(titleBlock.TopRowIdx - 1);
                return;
            }

            // Otherwise the block starts a page without its title, so a copy of the title rows is
            // inserted after the break.
            _sheet.PageSetup.AddHorizontalPageBreak(rowIdx);

            TryToInsertTitlePage(titleBlock, blockNo, block, pageSize);
        }

        /// <summary>
        /// Measures the rows from the current page's start up to the row above the glue block; the
        /// start row is included only when the page starts at row 1. The remaining page height,
        /// minus the glue's fixed rows and 5 points, is then shared evenly by the adjustable rows.
        /// Example: page 700, used 500, fixed rows 45 gives 150, so three adjustable rows get 50
        /// each.
        /// </summary>
        protected virtual void AdjustPageGlueHeight(XlPageGlueBlock block, SizeF pageSize) {
            int topPageBreak = XlUtils.GetCurrentRowBreak(_sheet, block.TopRowIdx);
            double height = topPageBreak == 1 ? XlUtils.CalcRowsHeight(_sheet, topPageBreak, block.TopRowIdx - 1) :
                                XlUtils.CalcRowsHeight(_sheet, topPageBreak + 1, block.TopRowIdx - 1);

            double averageHeight = pageSize.Height - height;

            List<int> list = block.GetAdjustRowIndexes();
            for (int rowIdx = block.TopRowIdx; rowIdx <= block.BottomRowIdx; rowIdx++) {
                if (!list.Contains(rowIdx)) {
                    averageHeight -= _sheet.Row(rowIdx).Height;
                }
            }

            averageHeight -= 5;
            // A page that is already full leaves 0, so the adjustable rows get height 0 rather
            // than a negative height.
            averageHeight = Math.Max(0, averageHeight);
            averageHeight = averageHeight / list.Count;

            foreach (int rowIdx in list) {
                _sheet.Row(rowIdx).Height = averageHeight;
            }
        }

        /// <summary>
        /// Returns the top row of the first InsertForce block found after the given block,
        /// searching inner blocks through recursion, or -1 when none is found.
        /// </summary>
        private int FindNextForceRowBreak(XlBlock glueBlock) {
            var next = glueBlock.Next;
            while (next != null) {
                if (next.PageBreakType == XlPageBreakType.InsertForce) {
                    return next.TopRowIdx;
                }

                int rowBreak = FindNextForceRowBreak(next.InnerBlock);
                if (rowBreak != -1)
                    return rowBreak; ;

                if (next != null)
                    next = next.Next;
                else
                    next = next.PBlock?.Next;
            }

            return -1;
        }

        /// <summary>
        /// Steps run in this order: merged cells crossing the block's top row are split first, then
        /// the title rows are copied in at that row, pushing the block down. After that the block
        /// tree is updated to match, and an optional padding row is inserted above the copied
        /// title.
        /// </summary>
        protected virtual void TryToInsertTitlePage(XlBlock titleBlock, int blockNo, XlBlock block, SizeF pageSize) {
            int rowIdx = block.TopRowIdx;
            CutOverPageMergeCell(rowIdx);

            int topPageBreakRowIdx = rowIdx; 

            // The row ending the previous page takes the title's top border as its bottom border.
            for (int colIdx = titleBlock.LeftColIdx; colIdx <= titleBlock.RightColIdx; colIdx++) {
                IXLCell cell = _sheet.Cell(titleBlock.TopRowIdx, colIdx);
                _sheet.Cell(rowIdx - 1, colIdx).Style.Border.BottomBorder = cell.Style.Border.TopBorder;
            }

            int maxColIdx = block.GetSheetBlockMaxColIdx();
            _tpl.CopyRowRangeAsNewRows(
                                        _sheet,
                                        titleBlock.TopRowIdx, titleBlock.BottomRowIdx,
                                        titleBlock.LeftColIdx, titleBlock.RightColIdx,
                                        maxColIdx, topPageBreakRowIdx, 1);

            InsertNewPageTitleBlock(block, titleBlock, topPageBreakRowIdx, null);

            if (block.ShouldInsertPageBreakPaddingRow) {
                InsertPageBreakPaddingRow(block, topPageBreakRowIdx);
            }
        }

        /// <summary>
        /// Returns the nearest title block: the block's own, otherwise the closest ancestor's, or
        /// null.
        /// </summary>
        private XlBlock FindTitleBlock(XlBlock block) {
            if (block.PageTitleBlock != null)
                return block.PageTitleBlock;

            var pBlock = block.PBlock;
            while (pBlock != null) {
                if (pBlock.PageTitleBlock != null) {
                    return pBlock.PageTitleBlock;
                }
                pBlock = pBlock.PBlock;
            }
            return null;
        }

        /// <summary>
        /// Inserts one blank row above titleRowIdx across columns 1 to maxColIdx and gives it the
        /// block's padding height.
        /// </summary>
        private void InsertPageBreakPaddingRow(XlBlock block, int titleRowIdx) {
            int maxColIdx = block.GetSheetBlockMaxColIdx();

            _sheet.Range(titleRowIdx, 1, titleRowIdx, maxColIdx)
              .InsertRowsAbove(1, false)
              .Clear();
            XlUtils.CorrectRowHeightAfterRngInserted(_sheet, titleRowIdx, titleRowIdx);     // 挿入で下がった行の高さを補正
            // The height is set after the correction above, so the padding height is the one that
            // remains.
            _sheet.Row(titleRowIdx).Height = block.PageBreakPaddingRowHeight;

            // The new title block sits just before the block; it, the block and the blocks after it
            // move down by the padding row, as InsertNewPageTitleBlock moves them by the title rows.
            var newTitleBlock = block.Prev;
            newTitleBlock.Offset(1);
            newTitleBlock.OffsetNextBrother(1);
            newTitleBlock.AdjustPBlockRowCount(1);
        }

        /// <summary>
        /// Splits each merged range that starts above rowIdx and reaches it into an upper part
        /// ending at rowIdx - 1 and a lower part starting at rowIdx. The first value is copied into
        /// the lower part so it shows on both pages. For example, A3:B6 split at row 5 becomes
        /// A3:B4 and A5:B6. Parts that are a single cell are left unmerged, and all changes are
        /// applied after the loop rather than while enumerating MergedRanges.
        /// </summary>
        private void CutOverPageMergeCell(int rowIdx) {
            List<IXLRange> needRemoveMergedRanges = new List<IXLRange>();
            List<IXLRange> needAddMergedRanges = new List<IXLRange>();
            foreach (var rng in _sheet.MergedRanges) {
                if (rng.FirstRow().RowNumber() < rowIdx
                    && rng.LastRow().RowNumber() >= rowIdx) {
                    needRemoveMergedRanges.Add(rng);

                    var r1 = _sheet.Range(rng.FirstRow().RowNumber(), rng.FirstColumn().ColumnNumber(),
                                                rowIdx - 1, rng.LastColumn().ColumnNumber());
                    var r2 = _sheet.Range(rowIdx, rng.FirstColumn().ColumnNumber(),
                                                rng.LastRow().RowNumber(), rng.LastColumn().ColumnNumber());
                    r2.FirstCell().Value = r1.FirstCell().Value;

                    if (r1.RowCount() > 1 ||
                        r1.ColumnCount() > 1) {
                        needAddMergedRanges.Add(r1);
                    }

                    if (r2.RowCount() > 1 ||
                        r2.ColumnCount() > 1) {
                        needAddMergedRanges.Add(r2);
                    }
                }
            }

            needRemoveMergedRanges.ForEach(rng => _sheet.MergedRanges.Remove(rng));
            needAddMergedRanges.ForEach(rng => _sheet.MergedRanges.Add(rng));
        }

        /// <summary>
        /// Clones the title and offsets it to start at rowIdx. For example, a title at rows 3-4
        /// copied to row 20 is shifted by 17 to rows 20-21, while the block (or innerBlock, when
        /// given) and its later siblings move down 2 and their ancestors grow by 2. The clone
        /// shares that block's parent and is linked in before the block.
        /// </summary>
        protected virtual void InsertNewPageTitleBlock(XlBlock block, XlBlock titleBlock,
                                                    int rowIdx, XlBlock innerBlock) {
            var newTitleBlock = titleBlock.Clone() as XlBlock;

            newTitleBlock.Offset(rowIdx - titleBlock.TopRowIdx);

            var noTitleBlock = innerBlock == null ? block : innerBlock;
            noTitleBlock.Offset(titleBlock.RowCount);
            noTitleBlock.OffsetNextBrother(titleBlock.RowCount);
            noTitleBlock.AdjustPBlockRowCount(titleBlock.RowCount);

            newTitleBlock.PBlock = noTitleBlock.PBlock;

            newTitleBlock.UpdateBlockLinkInsertBefore(block);
        }

        /// <summary>
        /// Links the new title before the first inner block of block starting at or below rowIdx,
        /// shifting that block and its later siblings down by the title's row count. With no such
        /// inner block the title is appended after the last inner block, or becomes the only one,
        /// and the parents' row counts then grow by the title's row count.
        /// </summary>
        protected virtual void UpdateNewTitleBlockLink(XlBlock block, XlBlock titleBlock,
                                               int rowIdx, XlBlock innerBlock, XlBlock newTitleBlock) {
            var noTitleInnerBlock = block.FindInner<XlBlock>(b => b.TopRowIdx >= rowIdx);
            if (noTitleInnerBlock == null) {
                var tailChildBlock = block.InnerBlock?.Tail;
                if (tailChildBlock == null) {
                    block.InnerBlock = newTitleBlock;
                }
                else {
                    newTitleBlock.Prev = tailChildBlock;
                    tailChildBlock.Next = newTitleBlock;
                }
            }
            else {
                noTitleInnerBlock.Offset(titleBlock.RowCount);
                noTitleInnerBlock.OffsetNextBrother(titleBlock.RowCount);
                if (noTitleInnerBlock.Prev != null) {
                    newTitleBlock.Prev = innerBlock?.Prev;
                    noTitleInnerBlock.Prev.Next = newTitleBlock;
                }
                newTitleBlock.Next = noTitleInnerBlock;
                noTitleInnerBlock.Prev = newTitleBlock;
            }

            newTitleBlock.AdjustPBlockRowCount(titleBlock.RowCount);
        }

        /// <summary>
        /// InsertForce breaks before any block not at row 1. InsertForceFirst always breaks before
        /// the first block with its Option name and breaks before later ones only on overflow.
        /// InsertFromSecond breaks before every such block except the first. Auto breaks only leaf
        /// blocks that overflow, leaving blocks with inner blocks to their children, and any other
        /// type never breaks.
        /// </summary>
        protected virtual bool ShouldInsertManualPageBreak(int blockNo, XlBlock block, SizeF pageSize) {
            switch (block.PageBreakType) {
                case XlPageBreakType.InsertForce: return block.TopRowIdx > 1;
                case XlPageBreakType.InsertForceFirst:
                    if (block.FindPrev(fb => fb.Option?.Name == block.Option?.Name) == null)
                        return true;
                    return IsOverCurrentPage(block, pageSize);
                case XlPageBreakType.InsertFromSecond: return block.FindPrev(fb => fb.Option?.Name == block.Option?.Name) != null;
                case XlPageBreakType.InsertIfOverCurrentPage:
                    return IsOverCurrentPage(block, pageSize);
                case XlPageBreakType.Auto:
                    return IsOverCurrentPage(block, pageSize) ? block.InnerBlock == null : false;
            }
            return false;
        }

        /// <summary>
        /// A block taller than a whole page returns false, since a break could not make it fit.
        /// Otherwise it is over when the rows from the page start to the block, plus the block
        /// itself, fill the page: page 700, used 650 and block 60 leave -10, so true.
        /// </summary>
        protected virtual bool IsOverCurrentPage(XlBlock block, SizeF pageSize) {
            double totalHeight = XlUtils.CalcRowsHeight(_sheet, block.TopRowIdx, block.BottomRowIdx);
            if (totalHeight.CompareTo(pageSize.Height) > 0)
                return false;
            
            var topPageBreak = XlUtils.GetCurrentRowBreak(_sheet, block.TopRowIdx);
            int topStartIdx = topPageBreak == 1 ? 1 : topPageBreak + 1;
            var height = XlUtils.CalcRowsHeight(_sheet, topStartIdx, block.TopRowIdx - 1);
            double remainPageSpace = pageSize.Height - (height + totalHeight);

            return remainPageSpace.CompareTo(0) <= 0; //使DataGlueBlockPageBreakSetter插入分页行
        }
    }
}
