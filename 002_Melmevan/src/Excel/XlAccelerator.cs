/*
 * Speeds up repeated insertion of template block copies by doing the inserts on a small temporary
 * sheet, where each insert shifts few rows, and copying the finished rows back above SrcBlock in
 * one step. The single-call DoInsertAbove prepares the temporary sheet, runs the caller's action
 * on TmpBlock, copies back and then deletes the sheet. The batch overload keeps one temporary
 * sheet across calls and runs each item through a nested accelerator. It flushes at the last item
 * or at a row limit, and moves the remaining rows to a new sheet when the row total passes the
 * per-sheet maximum. SrcSheet, ContainerSheet, OrgSheetName and TmpSheet change as batches flush
 * and sheets split.
 */
using ClosedXML.Excel;
using Melmevan.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melmevan.Excel {
    /// <summary>
    /// テンプレートブロックの挿入を加速させるアクセラレーター
    /// </summary>
    /// <remarks>
    /// ブロックの挿入処理では、挿入により下側に繰り下がった行に対しオフセットを行うためにシート行数分の処理がループを回る。
    /// 行数が多い場合、挿入処理が加速的に遅くなるためアクセラレーター(一時的なシートを挿入)することで劇的に改善する。
    /// </remarks>
    public class XlAccelerator {

        /// <summary>
        /// 一時シートを出力完了後に削除せず残すか
        /// </summary>
        public static bool KeepTempSheet { get; set; } = false;

        /// <summary>
        /// アクセラレーターを制御するTPLファイル
        /// </summary>
        public XlTemplate XlTpl { get; protected set; }

        /// <summary>
        /// アクセラレーターター初期化時に指定したTPLブロック
        /// </summary>
        public XlBlock SrcBlock { get; protected set; }

        /// <summary>
        /// アクセラレーターター初期化開始時のブロック格納先シート
        /// </summary>
        public IXLWorksheet SrcSheet { get; protected set; }

        /// <summary>
        /// ブロック挿入の加速を開始した時のシート名
        /// </summary>
        public string OrgSheetName { get; protected set; }

        /// <summary>
        /// TPLブロックの挿入先となる本来のシート
        /// </summary>
        public IXLWorksheet ContainerSheet { get; protected set; }

        /// <summary>
        /// 加速のために作成された一時シート
        /// </summary>
        public IXLWorksheet TmpSheet { get; protected set; }

        /// <summary>
        /// 加速のために一時シート内の指定座標へコピーされたTPLブロック
        /// </summary>
        public XlBlock TmpBlock { get; protected set; }

        /// <summary>
        /// 加速のために作成された仮の入れ物のTPLブロック
        /// </summary>
        public XlBlock TmpPBlock { get; protected set; }

        /// <summary>
        /// First block copied back since the last SetNewBlockPageBlock call; it is set only while
        /// null, so it marks where the range still needing page breaks begins.
        /// </summary>
        protected XlBlock _unpagedBlock;

        /// <summary>
        /// ブロック挿入加速をコントロールするオブジェクトを初期化する
        /// </summary>
        /// <param name="tpl">TPLテンプレートファイル</param>
        /// <param name="orgSheetName">ブロック挿入加速を開始した時のシート名</param>
        /// <param name="srcBlock">加速取得を開始した時の対象TPLブロック</param>
        public XlAccelerator(XlTemplate tpl, string orgSheetName, XlBlock srcBlock) {
            XlTpl = tpl;
            OrgSheetName = orgSheetName;
            SrcBlock = srcBlock;

            SrcSheet = XlTpl.GetSheet(SrcBlock.SheetName);
            ContainerSheet = SrcSheet;
        }


        private XlBlock _newFirstBlock;
        private XlBlock _newLastBlock;

        /// <summary>
        /// Prepare must come first, because the action receives TmpBlock and the copy reads
        /// TmpPBlock; the finally block removes the temporary sheet even when the action or the
        /// copy throws, unless KeepTempSheet is set.
        /// </summary>
        public List<XlBlock> DoInsertAbove(Action<XlBlock> action) {
            try {
                Prepare();
                action(TmpBlock);
                return CopyResultToContainerSheet();
            } finally {
                DeleteTmpSheet();
            }
        }



        /// <summary>
        /// Batch mode: blocks build up on one temporary sheet and are flushed at the last item, or
        /// once the output sheet's rows plus TmpBlock's row reach the row limit (at most 2500 rows
        /// a batch). Past the limit, the rest moves to a new sheet and the full one is saved out.
        /// </summary>
        public void DoInsertAbove(int totalCount, int currentIdx, Action<XlBlock> action) {
            if (totalCount < 1) {
                return;
            }

            // TmpSheet is null on the first call and after each flush, so each batch starts on a
            // fresh temporary sheet and later items reuse it.
            if (TmpSheet == null) {
                Prepare();
            }

            //一時シートのTmpBlockを元ブロックとして、その上に挿入する
            var accel = new XlAccelerator(XlTpl, OrgSheetName, TmpBlock);
            accel.DoInsertAbove(action);

            // 出力シートの使用行数と一時シートの行数の合計が上限に達すると貼り付ける
            int idxMax = Math.Min(XlTpl.MaxRowCountPerXlSheet - CalcTotalRowCountWithSrcSheet(), 2500);

            if (currentIdx != totalCount-1 && TmpBlock.TopRowIdx <= idxMax) {
                return;
            }
            // The template copy TmpBlock is deleted before the batch is copied back; the
            // single-call overload does not do this.
            TmpBlock.Delete(false);

            CopyResultToContainerSheet();

            DeleteTmpSheet();

            // 上限を超えたら、残りを新しいシートへ移し、満杯のシートを保存する
            if (currentIdx != totalCount - 1 && CalcTotalRowCountWithSrcSheet() > XlTpl.MaxRowCountPerXlSheet) {
                SplitContainerSheet();
            }
        }

        /// <summary>
        /// 新しいContainerシートを作成して元ブロック以降の行を移し、入れ替える
        /// </summary>
        /// <returns>常にtrue</returns>
        private bool SplitContainerSheet() {
            var orgSheetName = SrcSheet.Name;

            int idx;

            // idx is the number NewSplitSheetName gives the new sheet; with idx 2 the saved-out
            // sheet gets the "(1)" suffix below.
            var splitSheetName = XlTpl.NewSplitSheetName(orgSheetName,out idx);

            var wkSheets = new List<IXLWorksheet>(XlTpl.Workbook.Worksheets);

            var newSrcSheet = XlTpl.Workbook.AddWorksheet(splitSheetName, SrcSheet.Position+1);

            var orgSheetMaxColIdx = SrcBlock.GetSheetBlockMaxColIdx();
            var orgSheetLastRowIdx = this.SrcSheet.LastRowUsed().RowNumber();


            XlUtils.CopyColWidth(SrcSheet, newSrcSheet, orgSheetMaxColIdx);
            XlUtils.CopyPageSetup(SrcSheet.PageSetup, newSrcSheet.PageSetup);

            var targetRowIdx = 1;
            XlBlock newTitleBlock = null;
            // A page title block is repeated at the top of the new sheet, and the moved rows start
            // right under it; without one they start at row 1.
            if (SrcBlock.PageTitleBlock != null) {
                newTitleBlock = XlTpl.CopyBlockRowsToSheet(SrcBlock.PageTitleBlock, newSrcSheet, targetRowIdx, false);
                targetRowIdx += newTitleBlock.RowCount;
            }


            XlTpl.CopyRowRangeAsNewRows(SrcSheet, SrcBlock.TopRowIdx, orgSheetLastRowIdx, 1, orgSheetMaxColIdx, newSrcSheet, orgSheetMaxColIdx, targetRowIdx, 1);
            SrcSheet.Rows(SrcBlock.TopRowIdx, orgSheetLastRowIdx).Delete();
            var sheetName = SrcSheet.Name;
            if (idx == 2) {
                sheetName = sheetName + "(1)";
            }
            XlTpl.SaveOutTplSheet(SrcSheet, sheetName);
            XlTpl.SplitOutTplSheet(SrcSheet, newSrcSheet);
            SrcBlock.CutAboveBlock();
            // Example: SrcBlock at row 950 with a 3-row title block gives targetRowIdx 4 and
            // offset -946.
            var offset = targetRowIdx - SrcBlock.TopRowIdx;
            SrcBlock.Offset(offset);
            SrcBlock.OffsetNextBrother(offset);
            SrcBlock.OffsetPBlock(offset);
            SrcBlock.PageTitleBlock = newTitleBlock;

            OrgSheetName = newSrcSheet.Name;
            SrcSheet = newSrcSheet;
            ContainerSheet = newSrcSheet;

            return true;
        }

        /// <summary>
        /// 1枚目のシートから開始時のシートまでの使用行数の合計を算出する。
        /// </summary>
        /// <returns></returns>
        protected virtual int CalcTotalRowCountWithSrcSheet() {
            // Example: sheets with 120 and 300 used rows, where OrgSheetName names the second,
            // give 420; if no sheet has that name, every sheet is summed.
            int total = 0;
            for (int i = 1; i <= XlTpl.Workbook.Worksheets.Count; i++) {
                var sheet = XlTpl.Workbook.Worksheet(i);
                total += sheet.LastRowUsed().RowNumber();
                if (sheet.Name == this.OrgSheetName) {
                    break;
                }
            }
            return total;
        }


        /// <summary>
        /// Copies the batch back but keeps the temporary sheet in use: the last copied block is
        /// dropped from the container sheet and the list, and the rows above TmpBlock are removed.
        /// </summary>
        private List<XlBlock> CopyResultToContainerSheetKeepTmpBlock() {
            var blocks = CopyResultToContainerSheet();
            blocks[blocks.Count - 1].Delete(false);
            blocks.RemoveAt(blocks.Count - 1);
            //ofsとして一時シートの出力ブロックの開始行番号のマイナス１を取得
            var ofs = TmpBlock.TopRowIdx-1;

            //出力用シートへコピー済みの出力ブロックを一時シートの先頭行から開始行番号のマイナス１までの行を削除
            var rows = TmpSheet.Rows(1, ofs);
            // Example: TmpBlock at row 41 gives ofs 40, so rows 1 to 40 go and TmpBlock, its later
            // siblings and the parent's row count shift up by 40.
            rows.Clear();
            rows.Delete();

            // Delete後、TmpBlockを起点にTmpBlock以下のブロックをofs分上にオフセットする。
            TmpBlock.Offset(-ofs);
            TmpBlock.OffsetNextBrother(-ofs);
            TmpBlock.AdjustPBlockRowCount(-ofs);

            return blocks;
        }


        /// <summary>
        /// Copies SrcBlock to row 1 of a new temporary sheet as TmpBlock and wraps it in TmpPBlock,
        /// which spans row 1 to TmpBlock's bottom row and column 1 to its right edge.
        /// </summary>
        protected virtual void Prepare() {

            TmpSheet = XlTpl.NewTmpSheet();
            XlUtils.CopyColWidth(SrcSheet, TmpSheet, SrcBlock.GetSheetBlockMaxColIdx());

            TmpBlock = XlTpl.CopyBlockRowsToSheet(SrcBlock, TmpSheet, 1, false);
            TmpPBlock = new XlBlock(XlTpl, TmpSheet.Name) {
                DataKind = SrcBlock.PBlock?.DataKind ?? "TmpPBlock",
                TopRowIdx = 1,
                BottomRowIdx = TmpBlock.BottomRowIdx,
                LeftColIdx = 1,
                RightColIdx = TmpBlock.RightColIdx,
                InnerBlock = TmpBlock,
            };

            // The parent's title block is cloned and shifted by the amount that moves the parent's
            // top row to row 1; for example, a parent and title both at row 10 put the clone at
            // row 1.
            if (SrcBlock.PBlock?.PageTitleBlock != null) {
                TmpPBlock.PageTitleBlock = SrcBlock.PBlock.PageTitleBlock.Clone() as XlBlock;
                TmpPBlock.PageTitleBlock.Offset(TmpPBlock.TopRowIdx - SrcBlock.PBlock.TopRowIdx);
            }


            TmpBlock.PBlock = TmpPBlock;
        }

        /// <summary>
        /// Same layout as Prepare, except that an existing temporary sheet is deleted first, no
        /// column widths are copied, and the title block comes from SrcBlock itself, cloned without
        /// offset.
        /// </summary>
        protected virtual void PrepareAsContainer() {

            if(TmpSheet != null) {
                DeleteTmpSheet();
            }

            TmpSheet = XlTpl.NewTmpSheet();

            TmpBlock = XlTpl.CopyBlockRowsToSheet(SrcBlock, TmpSheet, 1, false);
            TmpPBlock = new XlBlock(XlTpl, TmpSheet.Name) {
                DataKind = SrcBlock.PBlock?.DataKind ?? "TmpPBlock",
                PageTitleBlock = SrcBlock.PageTitleBlock?.Clone() as XlBlock,
                TopRowIdx = 1,
                BottomRowIdx = TmpBlock.BottomRowIdx,
                LeftColIdx = 1,
                RightColIdx = TmpBlock.RightColIdx,
                InnerBlock = TmpBlock,
            };

            TmpBlock.PBlock = TmpPBlock;
        }


        /// <summary>
        /// 改ページ未設定の先頭ブロックから最後に挿入したブロックまでに改ページを設定する
        /// </summary>
        public virtual void SetNewBlockPageBlock() {
            if (_unpagedBlock == null) {
                return;
            }
            XlTpl.SetPageBreak(_unpagedBlock, _newLastBlock);
            _unpagedBlock = null;
        }

        /// <summary>
        /// The rows are copied at SrcBlock's top row, so the new blocks land directly above
        /// SrcBlock and are re-parented to SrcBlock's parent.
        /// </summary>
        protected virtual List<XlBlock> CopyResultToContainerSheet() {

            if (TmpPBlock.RowCount<=0) {
                return new List<XlBlock>();
            }
            var newPBlock = XlTpl.CopyBlockRowsToSheet(TmpPBlock, ContainerSheet, SrcBlock.TopRowIdx,true);
            var newBlocks = newPBlock.GetSubBlocks();
            newBlocks.ForEach(b => b.PBlock = SrcBlock.PBlock);
            var offset = newPBlock.RowCount;

            _newFirstBlock = newBlocks[0];
            _newLastBlock = newBlocks[newBlocks.Count - 1];

            if (_unpagedBlock == null) {
                _unpagedBlock = _newFirstBlock;
            }

            // The new blocks are spliced in between SrcBlock.Prev and SrcBlock; if SrcBlock was
            // first, the parent's InnerBlock points to the first new block instead.
            if (SrcBlock.Prev != null) {
                _newFirstBlock.Prev = SrcBlock.Prev;
                SrcBlock.Prev.Next = _newFirstBlock;
            } else if (SrcBlock.PBlock != null) {//元のSrcBlockが先頭ブロックだった場合は、親ブロックの子ブロックを更新
                SrcBlock.PBlock.InnerBlock = _newFirstBlock;
            }
            _newLastBlock.Next = SrcBlock;
            SrcBlock.Prev = _newLastBlock;

            // Example: SrcBlock at row 20 and 15 copied rows put the new blocks on rows 20 to 34
            // and move SrcBlock to row 35.
            SrcBlock.Offset(offset);
            SrcBlock.OffsetNextBrother(offset);
            SrcBlock.AdjustPBlockRowCount(offset);

            return newBlocks;

        }

        protected virtual void DeleteTmpSheet() {
            if (KeepTempSheet) {
                return;
            }
            if(TmpSheet == null) {
                return;
            }
            XlTpl.Workbook.Worksheets.Delete(TmpSheet.Name);
            // Clearing TmpSheet is what makes the batch overload call Prepare again.
            TmpSheet = null;
        }

    }
}
