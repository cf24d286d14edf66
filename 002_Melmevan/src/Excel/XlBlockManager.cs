/*
 * Keeps, for each worksheet, the root template blocks in row order, with each block's Prev and
 * Next links matching the list order. AddRootBlock places blocks by row and DelRootBlock removes
 * them, while header and DataKind lookups read these lists. A handler on the template's
 * TplSheetSplited event renames the blocks to the new sheet and files them under it.
 */
using ClosedXML.Excel;
using System;
using System.Collections.Generic;

namespace Melmevan.Excel
{
    /// <summary>
    /// 出力データのシート配置規整を行うマネージャー
    /// シート内のブロックの左上座標を取得したり新しいブロックを作成したり
    /// </summary>
    public class XlBlockManager
    {

        protected Dictionary<IXLWorksheet, List<XlBlock>> SheetBlockTplDict { get; set; } = new Dictionary<IXLWorksheet, List<XlBlock>>();

        protected XlTemplate Tpl { get; set; }

        protected XLWorkbook Workbook { get { return Tpl.Workbook; }}

        public XlBlockManager(XlTemplate tpl) {
            Tpl = tpl;
            tpl.TplSheetSplited += OnTplSheetSplited;
        }

        /// <summary>
        /// The old sheet's entry stays, so after a split both sheets map to the same list.
        /// </summary>
        private void OnTplSheetSplited(object sender, TplSheetSplittedEventArgs e) {
            if (!SheetBlockTplDict.ContainsKey(e.OldSheet)) {
                return;
            }
            var blocks = SheetBlockTplDict[e.OldSheet];
            foreach (XlBlock block in blocks) {
                block.UpdateSheetName(e.NewSheet.Name);
            }
            SheetBlockTplDict[e.NewSheet] = blocks;
        }


        /// <summary>
        /// Returns the header from the first key whose name matches, or null when no listed sheet
        /// has that name.
        /// </summary>
        public XlBlock GetHeader(string sheetName) {
            foreach (var sheet in SheetBlockTplDict.Keys) {
                if (sheet.Name!= sheetName) {
                    continue;
                }
                return GetHeader(sheet);
            }
            return null;
        }

        public XlBlock GetHeader(IXLWorksheet sheet) {
            if (sheet == null) {
                return null;
            }
            if (!SheetBlockTplDict.ContainsKey(sheet)) {
                return null;
            }
            // An emptied list gives null, as an unknown sheet does; otherwise the header comes
            // from the block with the lowest row.
            if (SheetBlockTplDict[sheet].Count == 0) {
                return null;
            }
            return SheetBlockTplDict[sheet][0].Header;
        }

        /// <summary>
        /// Every listed sheet is visited once; a sheet with an empty list is visited with a null
        /// header.
        /// </summary>
        public virtual void Visit(Action<IXLWorksheet, XlBlock> sheetBlockVisitor) {
            foreach (IXLWorksheet sheet in SheetBlockTplDict.Keys) {
                sheetBlockVisitor(sheet, GetHeader(sheet));
            }
        }

        public virtual void AddRootBlock(XlBlock block) {
            if (block.PBlock != null) {
                throw new Exception(string.Format("{0} is not root block.", block));
            }

            // The first block of a sheet starts its list without links; later blocks are placed by
            // row.
            var sheet = Workbook.Worksheet(block.SheetName);

            if (!SheetBlockTplDict.ContainsKey(sheet)) {
                SheetBlockTplDict[sheet] = new List<XlBlock> { block };
                return;
            }

            InsertBlockAndUpdateLinkInfo(sheet, block);
        }

        /// <summary>
        /// The list entry is removed and the neighbours' Prev/Next links are joined around the block.
        /// </summary>
        public virtual bool DelRootBlock(XlBlock block) {
            if (block.PBlock != null) {
                throw new Exception(string.Format("{0} is not root block.", block));
            }

            var sheet = Workbook.Worksheet(block.SheetName);

            if (!SheetBlockTplDict.ContainsKey(sheet)) {
                return false;
            }

            // When the sheet is unknown or the block is not in the list, false is returned and no
            // links change.
            var removed = SheetBlockTplDict[sheet].Remove(block);
            if (removed) {
                if (block.Prev != null) {
                    block.Prev.Next = block.Next;
                }
                if (block.Next != null) {
                    block.Next.Prev = block.Prev;
                }
            }
            return removed;
        }


        protected virtual void InsertBlockAndUpdateLinkInfo(IXLWorksheet sheet,XlBlock block) {
            var blocks = SheetBlockTplDict[sheet];


            // Finds the first block that starts on or below the new block's bottom row. Example:
            // with blocks on rows 1–3 and 10–12, a new block on rows 5–8 goes before the row-10
            // block. With no such block, the new block is appended last.
            var idx = blocks.FindIndex(b => b.TopRowIdx >= block.BottomRowIdx);

            if (idx == -1) {
                var prev = blocks[blocks.Count - 1];
                prev.Next = block;
                block.Prev = prev;
                blocks.Add(block);
            } else {
                var next = blocks[idx];
                // If the following block was first, the new block becomes first and gets no Prev.
                if (next.Prev != null) {
                    next.Prev.Next = block;
                    block.Prev = next.Prev;
                }
                block.Next = next;
                next.Prev = block;
                blocks.Insert(idx, block);
            }
        }

        /// <summary>
        /// Searches the lists of all sheets and stops at the first block whose DataKind matches.
        /// </summary>
        public virtual bool ExistTplBlock(string dataKind) {

            foreach (var sheet in SheetBlockTplDict.Keys) {
                var blocks = SheetBlockTplDict[sheet];
                var blockItem = blocks.Find(i => i.DataKind == dataKind);
                if (blockItem != null) {
                    return true;
                }
            }
            return false;
        }

        public virtual List<XlBlock> FindTplBlocks(string blockKind) {
            var blockItems = new List<XlBlock>();
            foreach (var sheet in SheetBlockTplDict.Keys) {
                blockItems.AddRange(SheetBlockTplDict[sheet].FindAll(i => i.DataKind == blockKind));
            }
            return blockItems;
        }

        /// <summary>
        /// An unknown sheet gives an empty list; blockId is compared with DataKind.
        /// </summary>
        public virtual List<XlBlock> FindTplBlocks(IXLWorksheet  sheet,string blockId) {
            var blockItems = new List<XlBlock>();
            if (!SheetBlockTplDict.ContainsKey(sheet)) {
                return blockItems;
            }
            blockItems.AddRange(SheetBlockTplDict[sheet].FindAll(i => i.DataKind == blockId));
            return blockItems;
        }


    }


}
