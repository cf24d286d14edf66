/*
 * Models a rectangular region of a worksheet as a node in a tree of blocks. Each block holds its
 * parent (PBlock), its first child (InnerBlock) and its neighbours in a doubly linked Prev/Next
 * sibling chain, all keyed to 1-based sheet row and column numbers. Structural operations
 * (inserting copies, appending children, deleting rows) first change the sheet through the
 * template object Tpl, then shift the row indices of later siblings, ancestors and the ancestors'
 * later siblings so the tree stays aligned with the sheet. Searches walk the sibling chain, the
 * subtree or the ancestor chain with caller-supplied predicates. Cloning copies a block with its
 * subtree but detaches it from parent and siblings, so callers must relink every copy.
 */
using ClosedXML.Excel;
using Melmevan.Events;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Melmevan.Excel
{
    /// <summary>
    /// Most members are virtual, so a call made through this type may run overriding behaviour. Row
    /// bounds are inclusive, and every mutation below keeps the invariant that later siblings start
    /// below earlier ones by shifting them whenever rows are added or removed.
    /// </summary>
    public class XlBlock : ICloneable
    {
        /// <summary>
        /// Raised by Delete after the rows are gone and the links are updated, and by DeleteRows
        /// only when the block ends with no rows left. The argument carries the block itself.
        /// </summary>
        public event EventHandler<TagEventArgs<XlBlock>> Deleted;
        /// <summary>
        /// 模板对象.
        /// </summary>
        public XlTemplate Tpl { get; protected set; }
        /// <summary>
        ///工作表名称
        /// </summary>
        public string SheetName { get; protected set; }
        /// <summary>
        /// 输出选项
        /// </summary>
        public XlBlockOutputOption Option { get; set; }
        /// <summary>
        /// Falls back to Auto when no output option is set.
        /// </summary>
        public XlPageBreakType PageBreakType => Option?.PageBreakType ?? XlPageBreakType.Auto;
        /// <summary>
        /// 改页标题行 Block
        /// </summary>
        public XlBlock PageTitleBlock { get; set; }
        /// <summary>
        /// 分页预留空行高.为0时不插入分页预留空行
        /// </summary>
        public int PageBreakPaddingRowHeight => Math.Max(0, Option?.PageBreakPaddingRowHeight ?? 0);
        /// <summary>
        /// PageBreakPaddingRowHeight clamps a missing or negative option value to 0, so this is
        /// true only for a strictly positive configured height.
        /// </summary>
        public bool ShouldInsertPageBreakPaddingRow => PageBreakPaddingRowHeight > 0;
        /// <summary>
        /// Parent block, or null for a root. Every child in a sibling chain carries the same
        /// PBlock, but the parent's InnerBlock points only at the first of them, so the other
        /// children are reached through Next.
        /// </summary>
        public XlBlock PBlock { get; set; }
        /// <summary>
        ///数据类型
        /// </summary>
        public string DataKind { get; set; } = "";
        /// <summary>
        /// 前一个同级块
        /// </summary>
        public XlBlock Prev { get; set; }
        /// <summary>
        /// 后一个同级块
        /// </summary>
        public XlBlock Next { get; set; }
        /// <summary>
        /// 下级块
        /// </summary>
        public XlBlock InnerBlock { get; set; }
        public bool ExistInnerBlock => InnerBlock != null;

        /// <summary>
        /// Follows Prev links to the first block of this sibling chain, or returns the block itself
        /// when it has no Prev. The cost is linear in the number of earlier siblings.
        /// </summary>
        public XlBlock Header
        {
            get
            {
                var brother = this;
                while (brother.Prev != null)
                {
                    brother = brother.Prev;
                }
                return brother;
            }
        }
        /// <summary>
        /// Mirrors Header along Next links, returning the last sibling in the chain.
        /// </summary>
        public XlBlock Tail
        {
            get
            {
                var brother = this;
                while (brother.Next != null)
                {
                    brother = brother.Next;
                }
                return brother;
            }
        }
        /// <summary>
        /// Follows PBlock to the topmost ancestor. This gives the ancestor on this block's path,
        /// not necessarily the first block of the top-level chain, which is why
        /// GetSheetBlockMaxColIdx also applies Header.
        /// </summary>
        public XlBlock RootBlock
        {
            get
            {
                var parent = this;
                while (parent.PBlock != null)
                {
                    parent = parent.PBlock;
                }
                return parent;
            }
        }
        /// <summary>
        /// Starts at the parent, so the block's own Option is never used. Ancestors without an
        /// Option are skipped, and the Name of the nearest one that has an Option is returned, or
        /// an empty string if none does.
        /// </summary>
        public string AncorBlockName
        {
            get
            {
                XlBlock parent = PBlock;
                while (parent != null)
                {
                    if (parent.Option != null)
                    {
                        return parent.Option.Name;
                    }
                    parent = parent.PBlock;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// 上段
        /// </summary>
        public int TopRowIdx { get; set; }
        /// <summary>
        ///下段
        /// </summary>
        public int BottomRowIdx { get; set; }
        /// <summary>
        /// Both bounds count, so rows 5 to 7 give 3. After DeleteRows removes every row,
        /// BottomRowIdx drops below TopRowIdx and this becomes 0 or less.
        /// </summary>
        public int RowCount => BottomRowIdx - TopRowIdx + 1;
        /// <summary>
        ///左列
        /// </summary>
        public int LeftColIdx { get; set; } = 1;
        /// <summary>
        ///右列
        /// </summary>
        public int RightColIdx { get; set; }
        /// <summary>
        /// Same inclusive rule as RowCount. Because LeftColIdx defaults to 1, a block with only
        /// RightColIdx set spans columns 1 to RightColIdx.
        /// </summary>
        public int ColCount => RightColIdx - LeftColIdx + 1;

        /// <summary>
        /// Row bounds start at 0 here; callers fill them through SetRange or object initialisers.
        /// </summary>
        public XlBlock(XlTemplate tpl, string sheetName)
        {
            Tpl = tpl;
            SheetName = sheetName;
        }
        public XlBlock(XlTemplate tpl, string sheetName, string dataKind)
            : this(tpl, sheetName)
        {
            DataKind = dataKind;
        }

        /// <summary>
        /// The early return compares only this block's own name. Otherwise the method renames this
        /// block, its page title block, and every descendant reachable through InnerBlock with
        /// their title blocks. Siblings of this block are left unchanged.
        /// </summary>
        public virtual void UpdateSheetName(string newSheetName)
        {
            if (SheetName == newSheetName)
            {
                return;
            }
            UpdateSelfSheetNameOnly(newSheetName);
            VisitInner(i => i.UpdateSelfSheetNameOnly(newSheetName), true);
        }
        protected virtual void UpdateSelfSheetNameOnly(string newSheetName)
        {
            // PageTitleBlock's setter is protected, but it can be assigned here because the code
            // is inside the same class.
            SheetName = newSheetName;
            if (PageTitleBlock != null)
            {
                PageTitleBlock.SheetName = newSheetName;
            }
        }
        /// <summary>
        /// 访问下级块
        /// </summary>
        /// <param name="visitor">访问者</param>
        /// <param name="all">是否递归所有下级块</param>
        public virtual void VisitInner(Action<XlBlock> visitor, bool all)
        {
            // Pre-order depth-first walk. Each child is visited, then its own subtree when all is
            // true, then the walk moves to the child's Next. With all false only direct children
            // are visited.
            XlBlock inner = InnerBlock;
            while (inner != null)
            {
                visitor(inner);
                if (all)
                {
                    inner.VisitInner(visitor, all);
                }
                inner = inner.Next;
            }
        }
        public virtual XlBlock FindPrev(Predicate<XlBlock> m)
        {
            // Starts at Prev, so the block itself is never tested. Returns the nearest earlier
            // sibling that matches, or null.
            var prev = this.Prev;
            while (prev != null)
            {
                if (m(prev))
                {
                    return prev;
                }
                prev = prev.Prev;
            }
            return null;
        }
        public virtual object[] GetCellValues()
        {
            // The result is read by the finders below as one object[] per row, each holding that
            // row's column values from left to right.
            return Tpl.GetCellValues(Tpl.GetSheet(SheetName), TopRowIdx, LeftColIdx, BottomRowIdx, RightColIdx);
        }
        /// <summary>
        /// Scans row by row. Exact mode compares ToString output with ==, while like mode
        /// lower-cases both sides and tests containment. Null cells read as empty text. The address
        /// adds the scan offsets to the block's origin: a block starting at column 3, row 10 with a
        /// match at row offset 1, column offset 2 gives column 5, i.e. "E11". Returns an empty
        /// string when nothing matches.
        /// </summary>
        public virtual string FindFirstValueAddress(string dstValue, bool like = false)
        {
            var val = like ? dstValue.ToLower() : dstValue;
            var cellValues = GetCellValues();
            for (int row = 0; row < cellValues.Length; row++)
            {
                var colVals = (object[])cellValues[row];
                for (int col = 0; col < colVals.Length; col++)
                {
                    var flag = false;
                    if (like)
                    {
                        var valStr = colVals[col]?.ToString().ToLower() ?? "";
                        flag = valStr.Contains(val);
                    }
                    else
                    {
                        var valStr = colVals[col]?.ToString() ?? "";
                        flag = valStr == val;
                    }

                    if (flag)
                    {
                        string colName = XLHelper.GetColumnLetterFromNumber(LeftColIdx + col);
                        return $"{colName}{TopRowIdx + row}";
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Uses the same matching rules as FindFirstValueAddress but collects every match in
        /// row-major order. Returns an empty list when nothing matches.
        /// </summary>
        public virtual List<string> FindValueAddresses(string dstValue, bool like = false)
        {
            var rlt = new List<string>();
            var val = like ? dstValue.ToLower() : dstValue;
            var cellValues = GetCellValues();
            for (int row = 0; row < cellValues.Length; row++)
            {
                var colVals = (object[])cellValues[row];
                for (int col = 0; col < colVals.Length; col++)
                {
                    var flag = false;
                    if (like)
                    {
                        var valStr = colVals[col]?.ToString().ToLower() ?? "";
                        flag = valStr.Contains(val);
                    }
                    else
                    {
                        var valStr = colVals[col]?.ToString() ?? "";
                        flag = valStr == val;
                    }

                    if (flag)
                    {
                        string colName = XLHelper.GetColumnLetterFromNumber(LeftColIdx + col);
                        rlt.Add($"{colName}{TopRowIdx + row}");
                    }
                }
            }
            return rlt;
        }
        public void SetRange(int topRowIdx, int leftColIdx, int botRowIdx, int rightColIdx)
        {
            // Stores all four bounds without checking them. The argument order is top, left,
            // bottom, right.
            TopRowIdx = topRowIdx;
            LeftColIdx = leftColIdx;
            BottomRowIdx = botRowIdx;
            RightColIdx = rightColIdx;
        }
        public void SetRange(IXLRange rng)
        {
            // Converts a ClosedXML range into the four bounds through Tpl's index helpers.
            SetRange(Tpl.GetTopRowIdx(rng), Tpl.GetLeftColIdx(rng), Tpl.GetBotRowIdx(rng), Tpl.GetRightColIdx(rng));
        }
        /// <summary>
        /// 从指定表指定行复制底边框
        /// </summary>
        /// <param name="srcBlock"></param>
        public virtual void CopyBottomBorderFrom(XlBlock srcBlock)
        {
            // Copies the border from the source block's last row onto this block's last row. The
            // column span always starts at column 1 and ends at this block's RightColIdx, whatever
            // LeftColIdx is.
            Tpl.CopyBottomBorder(Tpl.GetSheet(srcBlock.SheetName), srcBlock.BottomRowIdx, Tpl.GetSheet(SheetName), BottomRowIdx, 1, RightColIdx);
        }
        public virtual void CopyBottomBorderFrom(string srcSheetName, int rowIdx, int colIdx)
        {
            // Same as the overload above, but the source sheet, row and column are given
            // explicitly instead of being taken from a block.
            Tpl.CopyBottomBorder(Tpl.GetSheet(srcSheetName), rowIdx, colIdx, Tpl.GetSheet(SheetName), BottomRowIdx, 1, RightColIdx);
        }
        /// <summary>
        /// 复制底边框到指定行
        /// </summary>
        /// <param name="dstBlocks"></param>
        public virtual void CopyBottomBorderTo(List<XlBlock> dstBlocks)
        {
            // Tpl performs the copy with this block as source; this block's sheet is looked up by
            // name.
            Tpl.CopyBottomBorder(Tpl.GetSheet(SheetName), this, dstBlocks);
        }
        public virtual void CopyTo(XlBlock dstBlock)
        {
            // Wraps the single target in a list and goes through the same Tpl.CopyBlock path as
            // the list overload, reading from this block's sheet.
            Tpl.CopyBlock(Tpl.GetSheet(SheetName), this, new List<XlBlock>() { dstBlock });
        }
        public virtual void CopyTo(List<XlBlock> dstBlocks)
        {
            Tpl.CopyBlock(Tpl.GetSheet(SheetName), this, dstBlocks);
        }
        /// <summary>
        /// 向当前兄弟节点的Next方向查找指定类型的 Block
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="searchInner">搜索是否要包含 Inner Block</param>
        /// <returns></returns>
        public virtual T FindTowardEnd<T>(Predicate<XlBlock> m, bool searchInner = false) where T : XlBlock
        {
            // The search starts at this block itself, not at Next, and moves only forward, so
            // earlier siblings are never examined. With searchInner each candidate's subtree is
            // searched depth-first before moving on to the next sibling.
            if (searchInner)
            {
                return FindWithInner<T>(m);
            }
            return FindWithoutInner<T>(m);
        }
        public virtual XlBlock FindTowardEnd(Predicate<XlBlock> m, bool searchInner = false)
        {
            // Non-generic form; any block type qualifies.
            return FindTowardEnd<XlBlock>(m, searchInner);
        }
        public virtual T FindInner<T>(Predicate<XlBlock> m) where T : XlBlock
        {
            // The block itself is not tested. The search runs over the first child's whole chain,
            // descending into each child. Returns null when there are no children.
            var inner = this.InnerBlock;
            if (inner == null)
            {
                return default(T);
            }
            return inner.FindWithInner<T>(m);
        }
        public virtual T FindInnest<T>(Predicate<XlBlock> m, Predicate<XlBlock> shouldBreak) where T : XlBlock
        {
            // Only leaf blocks (those without InnerBlock) can be returned. Called on a leaf, the
            // method tests the block itself against T and m.
            if (InnerBlock == null)
            {
                if (this is T && m.Invoke(this))
                {
                    return this as T;
                }
                return default(T);
            }

            var inner = InnerBlock;
            while (inner != null)
            {
                // When shouldBreak accepts a child, that child and all later siblings at this
                // level are skipped without being searched, and null is returned unless an earlier
                // child produced a match.
                if (shouldBreak.Invoke(inner))
                {
                    break;
                }
                var val = inner.FindInnest<T>(m, shouldBreak);
                if(val != null)
                {
                    return val;
                }
                inner = inner.Next;
            }
            return default(T);
        }

        public virtual T FindByDataKind<T>(string dataKind) where T : XlBlock
        {
            // Exact DataKind match through FindTowardEnd without descent, so only this block and
            // its later siblings are considered.
            return FindTowardEnd<T>(b => b.DataKind == dataKind);
        }
        public virtual T FindInnerByDataKind<T>(string dataKind) where T : XlBlock
        {
            // Searches the whole subtree below this block, not the block itself.
            return FindInner<T>(b => b.DataKind == dataKind);
        }
        /// <summary>
        /// 查找指定行的前一个兄弟Block
        /// </summary>
        /// <param name="rowIdx"></param>
        /// <returns></returns>
        public virtual XlBlock FindPrevAt(int rowIdx)
        {
            // Returns the sibling after which a block starting at rowIdx belongs, or null when it
            // belongs before the first. A row equal to TopRowIdx or inside this block gives Prev.
            // A row above gives the nearest earlier sibling whose top is below rowIdx. Example
            // with siblings A 1-2, B 3-4, C 5-6: calling on A with row 5 walks forward and stops
            // when B.Next (C) starts at 5, so it returns B. Row 7 returns C, the tail.
            var diff = rowIdx - TopRowIdx;
            if (diff == 0)
            {
                return Prev;
            }
            if (diff < 0)
            {
                var prev = Prev;
                while (prev != null)
                {
                    if (prev.TopRowIdx < rowIdx)
                    {
                        return prev;
                    }
                    prev = prev.Prev;
                }
                return null;
            }
            else if (rowIdx <= BottomRowIdx)
            {
                return Prev;
            }

            var next = this;
            while (next.Next != null)
            {
                if (next.Next.TopRowIdx >= rowIdx)
                {
                    return next;
                }
                next = next.Next;
            }
            return next;
        }
        public virtual XlBlock FindPrevAt(IXLRange rng)
        {
            // Uses only the first row number of the range; columns are ignored.
            return FindPrevAt(rng.FirstRow().RowNumber());
        }

        protected virtual T FindWithInner<T>(Predicate<XlBlock> m) where T : XlBlock
        {
            // For each sibling from this one onward, the sibling is tested first, then its subtree
            // through FindInner, which recurses back here for the child chain. The result is a
            // pre-order depth-first search.
            var search = this;
            while (search != null)
            {
                if (m(search) && search is T)
                {
                    return search as T;
                }
                var val = search.FindInner<T>(m);
                if (val != null)
                {
                    return val;
                }
                search = search.Next;
            }
            return default(T);
        }
        protected virtual T FindWithoutInner<T>(Predicate<XlBlock> m) where T : XlBlock
        {
            // Tests this block and its later siblings only, never their children.
            var search = this;
            while (search != null)
            {
                if (m(search) && search is T)
                {
                    return search as T;
                }
                search = search.Next;
            }
            return default(T);
        }
        public virtual List<XlBlock> GetSubBlocks()
        {
            // Direct children only, in link order. A new list is built on each call, so changing
            // the list does not change the links.
            var rlt = new List<XlBlock>();
            XlBlock inner = InnerBlock;
            while (inner != null)
            {
                rlt.Add(inner);
                inner = inner.Next;
            }
            return rlt;
        }
        public virtual XlBlock InsertBelow()
        {
            // With a count of 1, InsertAbove returns exactly one element, so index 0 always
            // exists.
            return InsertBelow(1)[0];
        }
        public virtual XlBlock InsertAbove()
        {
            return InsertAbove(1)[0];
        }
        public virtual List<XlBlock> InsertBelow(int insertBlockCnt, Func<int, string> idMaker = null)
        {
            // The target is the row just under this block, so the copies land directly beneath it.
            var dstRowIdx = BottomRowIdx + 1;
            return InsertAbove(dstRowIdx, insertBlockCnt, idMaker);
        }
        public virtual List<XlBlock> InsertAbove(int insertBlockCnt, Func<int, string> idMaker = null)
        {
            var dstRowIdx = TopRowIdx;
            return InsertAbove(dstRowIdx, insertBlockCnt, idMaker);
        }

        /// <summary>
        /// 创建若干模板副本.在指定位置之上连续插入
        /// </summary>
        /// <param name="dstRowIdx"></param>
        /// <param name="insertBlockCnt"></param>
        /// <param name="idMaker"></param>
        /// <returns></returns>
        public virtual List<XlBlock> InsertAbove(int dstRowIdx, int insertBlockCnt, Func<int, string> idMaker = null)
        {
            // Inserts insertBlockCnt consecutive copies of this block starting at dstRowIdx, then
            // repairs indices and links. Returns the copies from top to bottom, or an empty list
            // when the count is below 1.
            var rlt = new List<XlBlock>();
            if (insertBlockCnt < 1)
            {
                return rlt;
            }
            var sheet = Tpl.GetSheet(SheetName);
            // Sheet rows are copied before any index changes, so Tpl sees this block's current
            // bounds. The widest top-level column is passed along with the block's own columns.
            Tpl.CopyRowRangeAsNewRows(sheet, TopRowIdx, BottomRowIdx, LeftColIdx, RightColIdx, GetSheetBlockMaxColIdx(), dstRowIdx, insertBlockCnt);

            // Example: a 3-row block inserted twice adds 6 rows, so every ancestor's bottom grows
            // by 6 and the ancestors' later siblings move down by 6.
            var chgRowCount = insertBlockCnt * RowCount;
            AdjustPBlockRowCount(chgRowCount);

            // The sibling found here is the one the copies will follow, and everything after it
            // moves down. When there is none, the copies take the head of the chain, so this block
            // and its later siblings move down instead.
            var prev = FindPrevAt(dstRowIdx);
            if (prev != null)
            {
                prev.OffsetNextBrother(chgRowCount);
            }
            else
            {
                this.Offset(chgRowCount);
                this.OffsetNextBrother(chgRowCount);
            }

            XlBlock prevCopy = prev;
            var cpTopRowIdx = dstRowIdx;
            for (int i = 0; i < insertBlockCnt; i++)
            {
                // Each copy clones this block's current, possibly already shifted, bounds and
                // subtree. The offset then places its top exactly at cpTopRowIdx. Example: this
                // block at 10-12 inserted above itself as first sibling shifts to 13-15, and the
                // copy is moved by 10-13=-3 back to 10-12.
                XlBlock cpy = Clone() as XlBlock;
                cpy.PBlock = this.PBlock;
                if (idMaker != null)
                {
                    // idMaker receives the copy's zero-based position among the inserted copies.
                    cpy.DataKind = idMaker(i);
                }
                cpy.Offset(cpTopRowIdx - TopRowIdx);
                // Each copy links after the previous one. When prev is null, the first copy's call
                // returns without linking, and the chain is attached to this block below.
                cpy.UpdateBlockLinkInsertAfter(prevCopy);

                prevCopy = cpy;
                cpTopRowIdx += RowCount;
                rlt.Add(cpy);
            }

            // When the copies lead the chain, the first copy becomes the parent's InnerBlock and
            // the last copy is linked directly before this block.
            if (prev == null)
            {
                if (PBlock != null)
                {
                    PBlock.InnerBlock = rlt[0];
                }
                prevCopy.Next = this;
                Prev = prevCopy;
            }

            return rlt;
        }
        public virtual XlBlock CreateInnerBlock(string id, int rowIdx, int rowCnt)
        {
            // Both the first and the last row of the new child must lie within this block, or an
            // exception is thrown. Only the tree changes here; no sheet rows are touched, and the
            // child takes this block's columns.
            CheckRowIdxInBlock(rowIdx);
            CheckRowIdxInBlock(rowIdx + rowCnt - 1);
            // FindPrevAt runs on the first child. Example: with children at 3-4 and 7-8, a new
            // child at row 5 walks forward from the first child, stops because 7 >= 5, and is
            // linked between the two.
            var prev = InnerBlock?.FindPrevAt(rowIdx);
            var rlt = new XlBlock(Tpl, SheetName, id)
            {
                PBlock = this,
                TopRowIdx = rowIdx,
                BottomRowIdx = rowIdx + rowCnt - 1,
                LeftColIdx = LeftColIdx,
                RightColIdx = RightColIdx,
            };
            if (prev == null)
            {
                if(InnerBlock != null)
                {
                    // UpdateBlockLinkInsertBefore already makes the new block the parent's
                    // InnerBlock when the old first child has no Prev. The assignment below also
                    // covers the case where there were no children.
                    rlt.UpdateBlockLinkInsertBefore(InnerBlock);
                }
                InnerBlock = rlt;
            }
            else
            {
                rlt.UpdateBlockLinkInsertAfter(prev);
            }
            return rlt;
        }
        public virtual XlBlock InitInnerBlock(string id, IXLRange rng)
        {
            // Only the range's first row and row count are used; the columns come from this block.
            return CreateInnerBlock(id, rng.FirstRow().RowNumber(), rng.RowCount());
        }
        public virtual void UpdateBlockLinkInsertAfter(XlBlock preBlock)
        {
            // Splices this block in after preBlock and updates both neighbours' links. A null
            // preBlock leaves everything unchanged. PBlock is not set here, so callers assign it
            // themselves.
            if (preBlock == null)
            {
                return;
            }
            Next = preBlock.Next;
            if (preBlock.Next != null)
            {
                preBlock.Next.Prev = this;
            }
            Prev = preBlock;
            preBlock.Next = this;
        }
        public virtual void UpdateBlockLinkInsertBefore(XlBlock nextBlock)
        {
            // If nextBlock is a first child, the parent's InnerBlock is redirected to this block.
            // A null nextBlock changes nothing, and PBlock is again left to the caller.
            if(nextBlock == null)
            {
                return;
            }
            if (nextBlock.Prev != null)
            {
                nextBlock.Prev.Next = this;
            }
            else if(nextBlock.PBlock != null)
            {
                nextBlock.PBlock.InnerBlock = this;
            }
            Prev = nextBlock.Prev;
            Next = nextBlock;
            nextBlock.Prev = this;
        }
        /// <summary>
        /// 创建一个模板下级块的副本.追加到块的末尾
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="innerTpl"></param>
        /// <returns></returns>
        public virtual T AppendNewInnerBlock<T>(T innerTpl) where T : XlBlock
        {
            // With a count of 1 the returned list has exactly one element.
            return AppendNewInnerBlocks(innerTpl, 1)[0];
        }
        public virtual List<T> AppendNewInnerBlocks<T>(T innerTpl, int copyCnt) where T : XlBlock
        {
            var sheet = Tpl.GetSheet(SheetName);
            // The template block may live on another sheet. Its rows are copied from that sheet
            // into this block's sheet, copyCnt times, starting just below this block.
            var tplSheet = SheetName == innerTpl.SheetName ? sheet : Tpl.GetSheet(innerTpl.SheetName);
            var cpDstRowIdx = BottomRowIdx + 1;
            var maxColIdx = GetSheetBlockMaxColIdx();
            Tpl.CopyRowRangeAsNewRows(tplSheet, innerTpl.TopRowIdx, innerTpl.BottomRowIdx, innerTpl.LeftColIdx, innerTpl.RightColIdx, sheet, maxColIdx, cpDstRowIdx, copyCnt);

            var rlt = new List<T>();
            for (int i = 0; i < copyCnt; i++)
            {
                // Clone brings the template's subtree along. Each copy is re-parented to this
                // block and renamed to this sheet together with its descendants.
                var cpy = (T)innerTpl.Clone();
                cpy.PBlock = this;
                cpy.UpdateSheetName(sheet.Name);
                cpy.Prev = null;
                cpy.Next = null;
                // Example: a template at rows 4-5 with this block ending at 20 gives a start row
                // of 21. Copy 0 moves by 17 to 21-22, and copy 1 moves by 19 to 23-24.
                var offset = cpDstRowIdx - cpy.TopRowIdx + innerTpl.RowCount * i;
                cpy.Offset(offset);
                if (InnerBlock == null)
                {
                    InnerBlock = cpy;
                }
                else
                {
                    // Appending after the current Tail keeps the copies in insertion order after
                    // any existing children.
                    cpy.UpdateBlockLinkInsertAfter(InnerBlock.Tail);
                }
                rlt.Add(cpy);
            }

            // The copies lie below the old BottomRowIdx until this point. Ancestors grow, this
            // block's bottom is extended to cover the copies, and this block's later siblings move
            // down by the same amount.
            var chgRowCount = innerTpl.RowCount * copyCnt;
            AdjustPBlockRowCount(chgRowCount);
            BottomRowIdx += chgRowCount;
            OffsetNextBrother(chgRowCount);
            return rlt;
        }
        /// <summary>
        /// The given row range is expected to lie within this block. If no rows remain afterwards,
        /// the block is unlinked and Deleted is raised. Either way all the following siblings move
        /// up.
        /// </summary>
        public void DeleteRows(int sRowIdx, int eRowIdx, bool searchDrawing = false)
        {
            // Does nothing when the sheet lookup yields null.
            if (Tpl.GetSheet(SheetName) == null)
            {
                return;
            }
            var maxColIdx = GetSheetBlockMaxColIdx();
            // Sheet rows are removed before any index is updated.
            Tpl.DeleteRows(Tpl.GetSheet(SheetName), sRowIdx, eRowIdx, maxColIdx, searchDrawing);

            var deletedCount = (eRowIdx - sRowIdx + 1);
            // Only the bottom shrinks. Example: a block at 10-14 losing rows 12-13 becomes 10-12,
            // and its later siblings move up by 2.
            BottomRowIdx -= deletedCount;
            OffsetNextBrother(-deletedCount);
            // When exactly the block's own rows were removed, RowCount is 0 at this point, so the
            // shifts inside UpdateLinkAfterDelete are zero and do not repeat the shift above.
            if(BottomRowIdx < TopRowIdx)
            {
                UpdateLinkAfterDelete();
                Deleted?.Invoke(this, new TagEventArgs<XlBlock>(this));
            }
            // Ancestors shrink by the deleted count whether or not the block was unlinked.
            AdjustPBlockRowCount(-deletedCount);
        }

        public virtual T FindFirstAncestor<T>(Predicate<T> m = null) where T : XlBlock
        {
            // Returns the nearest ancestor of type T that satisfies m, where a null m accepts any.
            // The block itself is never tested.
            var parent = PBlock;
            while (parent != null) 
            { 
                if(parent is T)
                {
                    if(m == null || m(parent as T))
                    {
                        return parent as T;
                    }
                }
                parent = parent.PBlock;
            }
            return default(T);
        }
        public virtual T FindLastAncestor<T>(Predicate<T> m = null) where T : XlBlock
        {
            // Walks all the way to the root and keeps the last match, so the outermost qualifying
            // ancestor is returned.
            var parent = PBlock;
            var rlt = default(T);
            while (parent != null)
            {
                if (parent is T)
                {
                    if (m == null || m(parent as T))
                    {
                        rlt = parent as T;
                    }
                }
                parent = parent.PBlock;
            }
            return rlt;
        }

        public virtual void Delete(bool searchDrawing = false)
        {
            // Does nothing when the sheet lookup yields null.
            if (Tpl.GetSheet(SheetName) == null)
            {
                return;
            }
            var rootBottomRowIdx = RootBlock.BottomRowIdx;
            // When an outer table exists, the bottom borders of this block's last row, over
            // columns 1 to RightColIdx, are saved before the rows disappear.
            var outerTable = FindLastAncestor<XlTable>();
            var bk = default(List<XLBorderStyleValues>);
            if (outerTable != null)
            {
                bk = Tpl.GetBottomBorders(Tpl.GetSheet(SheetName), BottomRowIdx, 1, RightColIdx);
            }
            var maxColIdx = GetSheetBlockMaxColIdx();
            Tpl.DeleteRows(Tpl.GetSheet(SheetName), TopRowIdx, BottomRowIdx, maxColIdx, searchDrawing);

            // Unlinking shifts later siblings, ancestors and lower page title blocks by -RowCount,
            // using the block's still-unchanged bounds.
            UpdateLinkAfterDelete();
            // TopRowIdx still holds its pre-deletion value, so TopRowIdx - 1 is the row just above
            // the removed rows. The saved border is applied there only when that row still belongs
            // to the outer table, that is, when the block did not start at the table's top.
            if (bk != null && TopRowIdx > outerTable.TopRowIdx) 
            {
                Tpl.SetBottomBorder(bk, Tpl.GetSheet(SheetName), TopRowIdx - 1, 1, RightColIdx);
            }
            RecoveryUnknownError(rootBottomRowIdx, maxColIdx);
            // Subscribers are notified after the sheet, the links and the indices are all updated.
            // The block keeps its own old bounds.
            Deleted?.Invoke(this, new TagEventArgs<XlBlock>(this));
        }
        private int RecoveryUnknownError(int bakMaxBotIdx, int sheetUsedMaxColIdx)
        {
            var sheet = Tpl.GetSheet(SheetName);
            var maxRowIdx = RootBlock.BottomRowIdx;
            var objs = Tpl.GetCellValues(Tpl.GetSheet(SheetName), maxRowIdx + 1, 1, bakMaxBotIdx, sheetUsedMaxColIdx);
            return objs.Length;
        }
        public virtual void UpdateLinkAfterDelete()
        {
            // The neighbours bypass this block, but its own Prev and Next are left in place, which
            // lets OffsetNextBrother below still reach the former later siblings.
            if (Prev != null) 
            { 
                Prev.Next = Next;
            }
            if (Next != null)
            {
                Next.Prev = Prev;
            }
            OffsetNextBrother(-RowCount);
            AdjustPBlockRowCount(-RowCount);
            // Page title blocks anywhere on the sheet that start below this block move up by the
            // removed row count.
            AdjustPageTitleAfterDelete(-RowCount);
            // If this block was the first child, the parent's first-child pointer moves on to
            // Next, or becomes null when none remains.
            if (PBlock != null && PBlock.InnerBlock == this)
            {
                PBlock.InnerBlock = Next;
            }
        }
        protected virtual void AdjustPageTitleAfterDelete(int rowCount)
        {
            // rowCount is negative when called for a delete. Only title blocks starting strictly
            // below BottomRowIdx move, and only their own bounds change.
            var pgtb = FindAllTitlePageBlocksUnder(BottomRowIdx);
            pgtb.ForEach(b => b.OffsetSelfOnly(rowCount));
        }
        private List<XlBlock> FindAllTitlePageBlocksUnder(int rowIdx)
        {
            // Candidates come from the sheet's header block returned by BlockManager, every block
            // below the header through InnerBlock, and the header's own siblings.
            var rlt = new List<XlBlock>();
            Action<XlBlock> addDstPageTitleBlock = (b) =>
            {
                if (b?.PageTitleBlock != null && b.PageTitleBlock.TopRowIdx > rowIdx)
                {
                    rlt.Add(b.PageTitleBlock);
                }
            };
            var root = Tpl.BlockManager.GetHeader(Tpl.GetSheet(SheetName));
            if(root == null)
            {
                // Returns an empty list when the sheet has no header block.
                return rlt;
            }
            addDstPageTitleBlock(root);
            root.VisitInner(b => addDstPageTitleBlock(b), true);
            root.VisitBrother(b => addDstPageTitleBlock(b));
            return rlt;
        }
        /// <summary>
        /// 访问兄弟块
        /// </summary>
        /// <param name="visitor"></param>
        public virtual void VisitBrother(Action<XlBlock> visitor)
        {
            // Visits every sibling except this block: earlier ones from nearest to farthest, then
            // later ones in order.
            XlBlock findTarget = this.Prev;
            while (findTarget != null)
            {
                visitor(findTarget);
                findTarget = findTarget.Prev;
            }

            findTarget = this.Next;
            while (findTarget != null)
            {
                visitor(findTarget);
                findTarget = findTarget.Next;
            }
        }

        public virtual int GetSheetBlockMaxColIdx()
        {
            // Starts from the first block of the top-level chain and compares it with every
            // sibling, so inner blocks are not considered. Example: top-level right columns 5, 8
            // and 6 give 8. The result sets the column extent for row copies and deletes on the
            // sheet.
            var root = RootBlock.Header;
            var maxColIdx = root.RightColIdx;
            root.VisitBrother((b) => {
                if (b.RightColIdx > maxColIdx)
                {
                    maxColIdx = b.RightColIdx;
                }
            });
            return maxColIdx;
        }
        public virtual int GetSheetBlockMaxRowIdx()
        {
            // Bottom row of the last top-level block in the chain that contains this block's root.
            return this.RootBlock.Tail.BottomRowIdx;
        }
        /// <summary>
        /// These delegations pass the block's rectangle in two orders: ClearContents and
        /// SetTplValueToSpecified use top, left, bottom, right, while ApplyData and SetBgColor use
        /// top, bottom, left, right.
        /// </summary>
        public virtual void ClearContents()
        {
            Tpl.ClearContents(Tpl.GetSheet(SheetName), TopRowIdx, LeftColIdx, BottomRowIdx, RightColIdx);
        }
        public virtual void SetTplValueToSpecified(string specified = "")
        {
            Tpl.SetTplValueToSpecified(Tpl.GetSheet(SheetName), TopRowIdx, LeftColIdx, BottomRowIdx, RightColIdx, specified);
        }
        public virtual void ApplyData(XlOutputData data)
        {
            Tpl.ApplyDataToRange(data, Tpl.GetSheet(SheetName), TopRowIdx, BottomRowIdx, LeftColIdx, RightColIdx);
        }
        public virtual void SetBgColor(Color bgColor)
        {
            Tpl.SetBgColor(Tpl.GetSheet(SheetName), TopRowIdx, BottomRowIdx, LeftColIdx, RightColIdx, bgColor);
        }
        public override string ToString()
        {
            // Shows DataKind followed by the address that Tpl builds for this block.
            return $"{DataKind}:[{Tpl.GetRangeAddress(this)}]";
        }
        /// <summary>
        /// 克隆当前块及下级块.
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            // MemberwiseClone shares Tpl and Option with the original, and the copy starts with
            // the same Deleted subscribers because the event's delegate field is copied. Inner
            // blocks and the page title block are cloned separately, and all three links are
            // cleared.
            var cpy = MemberwiseClone() as XlBlock;
            CloneInnerBlocks(cpy);
            cpy.PageTitleBlock = PageTitleBlock?.Clone() as XlBlock;
            cpy.PBlock = null;
            cpy.Prev = null;
            cpy.Next = null;
            return cpy;
        }
        /// <summary>
        /// 克隆当前块,当前块同级的后续兄弟块,父级块,父级块的后续兄弟块
        /// </summary>
        /// <returns></returns>
        public XlBlock CloneWithUnderBlock()
        {
            // Builds a detached copy of this block and its later siblings, then wraps it level by
            // level in shallow copies of each ancestor, each followed by clones of that ancestor's
            // later siblings. Returns the copy of this block.
            var cpy = this.Clone() as XlBlock;
            var copy_cur = cpy;
            for (var cur = this.Next; cur != null; cur = cur.Next)
            {
                var copy = cur.Clone() as XlBlock;
                copy_cur.Next = copy;
                copy.Prev = copy_cur;
                copy_cur = copy;
            }
            var parent = this.PBlock;
            var copy_inner = cpy;
            while (parent != null)
            {
                var copy = parent.MemberwiseClone() as XlBlock;
                // Each ancestor copy starts where its copied inner chain starts, so rows above
                // this block are left out of the copied ancestors.
                copy.TopRowIdx = copy_inner.TopRowIdx;
                copy.InnerBlock = copy_inner;
                copy_inner.PBlock = copy;
                var copy_underBlock = copy;
                for (var underBlock = parent.Next; underBlock != null; underBlock = underBlock.Next)
                {
                    var cc = underBlock.Clone() as XlBlock;
                    copy_underBlock.Next = cc;
                    cc.Prev = copy_underBlock;
                    copy_underBlock = cc;
                }
                copy_inner = copy;
                parent = parent.PBlock;
            }
            return cpy;
        }
        public virtual void CutUnderBlock()
        {
            // Drops the later siblings at this level and at every ancestor level, and sets each
            // ancestor's bottom to this block's bottom.
            this.Next = null;
            var outer = PBlock;
            while (outer != null)
            {
                outer.Next = null;
                outer.BottomRowIdx = BottomRowIdx;
                outer = outer.PBlock;
            }
        }
        public virtual void CutAboveBlock()
        {
            // At each level the current block becomes its parent's first child, and the parent's
            // top is moved to that block's top. Prev is cleared on this block and on every
            // ancestor except the root.
            var inner = this;
            var outer = PBlock;
            while (outer != null)
            {
                inner.Prev = null;
                outer.InnerBlock = inner;
                outer.TopRowIdx = inner.TopRowIdx;
                inner = outer;
                outer = outer.PBlock;
            }
        }
        protected virtual void CloneInnerBlocks(XlBlock clone)
        {
            // Each child is cloned with its own subtree through Clone, re-parented to the copy,
            // and relinked in the original order.
            if (InnerBlock == null)
            {
                return;
            }
            clone.InnerBlock = InnerBlock.Clone() as XlBlock;
            clone.InnerBlock.PBlock = clone;
            var innerCopyPrev = clone.InnerBlock;
            XlBlock inner = InnerBlock.Next;
            while (inner != null)
            {
                var cc = inner.Clone() as XlBlock;
                cc.PBlock = clone;
                innerCopyPrev.Next = cc;
                cc.Prev = innerCopyPrev;
                innerCopyPrev = cc;
                inner = inner.Next;
            }
        }
        /// <summary>
        ///顺藤摸瓜调整父辈节点包括边界.
        /// </summary>
        /// <param name="chgRowCount"></param>
        public virtual void AdjustPBlockRowCount(int chgRowCount)
        {
            // Each ancestor's bottom moves while its top stays. Example: a child growing by 2
            // inside a parent at 1-10 whose next sibling is at 11-15 leaves the parent at 1-12 and
            // the sibling at 13-17, and the same applies one level up.
            var parent = this.PBlock;
            while (parent != null)
            {
                parent.BottomRowIdx += chgRowCount;
                parent.OffsetNextBrother(chgRowCount);
                parent = parent.PBlock;
            }
        }
        /// <summary>
        /// 顺藤摸瓜调整父辈节点
        /// </summary>
        /// <param name="chgRowCount">偏移数</param>
        public virtual void OffsetPBlock(int chgRowCount)
        {
            // Unlike AdjustPBlockRowCount, both bounds of each ancestor move, so the ancestors
            // shift as a whole, and their later siblings move with them.
            var parent = this.PBlock;
            while (parent != null)
            {
                parent.TopRowIdx += chgRowCount;
                parent.BottomRowIdx += chgRowCount;
                parent.OffsetNextBrother(chgRowCount);
                parent = parent.PBlock;
            }
        }
        /// <summary>
        /// 偏移所有后续兄弟节点
        /// </summary>
        /// <param name="chgRowCount"></param>
        public virtual void OffsetNextBrother(int chgRowCount)
        {
            // Each later sibling is moved with Offset, so its subtree and any title blocks it
            // contains move too. This block itself stays where it is.
            var currBrother = Next;
            while (currBrother != null)
            {
                currBrother.Offset(chgRowCount);
                currBrother = currBrother.Next;
            }
        }
        /// <summary>
        /// 偏移当前节点
        /// </summary>
        /// <param name="chgRowCount"></param>
        public virtual void Offset(int chgRowCount)
        {
            // Title blocks are tested against the block's bounds before those bounds move.
            // Reversing the order would judge containment against the already-shifted rows.
            if (chgRowCount == 0)
            {
                return;
            }
            OffsetPageTitleBlock(chgRowCount);
            OffsetSelfOnly(chgRowCount);
            OffsetInnerBlock(chgRowCount);
        }
        protected virtual void OffsetSelfOnly(int chgRowCount)
        {
            this.TopRowIdx += chgRowCount;
            this.BottomRowIdx += chgRowCount;
        }
        protected virtual void OffsetPageTitleBlock(int chgRowCount)
        {
            // A title block moves only when it lies within this block's rows; title blocks
            // elsewhere stay put.
            if (PageTitleBlock != null && Contains(PageTitleBlock))
            {
                PageTitleBlock.OffsetSelfOnly(chgRowCount);
            }
            OffsetInnerBlockPageTitleBlock(chgRowCount);
        }
        protected virtual void OffsetInnerBlockPageTitleBlock(int chgRowCount)
        {
            var inner = InnerBlock;
            while (inner != null)
            {
                // Each child's title block is checked against the bounds of the block running this
                // method, which is that child's parent. Deeper levels are checked against their
                // own parents through the recursive call.
                if (inner.PageTitleBlock != null && Contains(inner.PageTitleBlock))
                {
                    inner.PageTitleBlock.OffsetSelfOnly(chgRowCount);
                }
                inner.OffsetInnerBlockPageTitleBlock(chgRowCount);
                inner = inner.Next;
            }
        }

        public virtual bool Contains(XlBlock subBlock)
        {
            // Compares rows only, inclusively; columns are ignored. Returns false for null.
            if (subBlock == null)
            {
                return false;
            }
            if (TopRowIdx > subBlock.TopRowIdx)
            {
                return false;
            }
            if (BottomRowIdx < subBlock.BottomRowIdx)
            {
                return false;
            }
            return true;
        }
        protected virtual void OffsetInnerBlock(int chgRowCount)
        {
            // Moves the bounds of every descendant. The descendants' title blocks are handled
            // separately by OffsetPageTitleBlock.
            XlBlock innerBlock = InnerBlock;
            while (innerBlock != null)
            {
                innerBlock.OffsetSelfOnly(chgRowCount);
                innerBlock.OffsetInnerBlock(chgRowCount);
                innerBlock = innerBlock.Next;
            }
        }
        protected virtual void CheckRowIdxInBlock(int rowIdx)
        {
            // The range is inclusive. The message comes from a resource string formatted with the
            // row, DataKind (or "(unnamed)" when it is null), and the block's top and bottom.
            if (rowIdx < TopRowIdx || rowIdx > BottomRowIdx)
            {
                throw new Exception(string.Format(Resource.ErrorRowIdxXx1OutOfBlockXx2RangeXx3Xx4, rowIdx, DataKind ?? "(unnamed)", TopRowIdx, BottomRowIdx));
            }
        }

        public virtual void InitPageTitleBlock()
        {
            // Looks up a range item under a fixed name through Option. When found, a title block
            // is built with the item's name as DataKind and the item's range. Otherwise any
            // existing PageTitleBlock is kept.
            var rngItem = Option?.GetRangeItem("", "改ページタイトル行");
            if (rngItem != null)
            {
                var title = new XlBlock(Tpl, SheetName, rngItem.Name);
                title.SetRange(rngItem.Range);
                PageTitleBlock = title;
            }
            // Descendants are processed even when this block has no Option.
            XlBlock inner = InnerBlock;
            while (inner != null)
            {
                inner.InitPageTitleBlock();
                inner = inner.Next;
            }
        }
        /// <summary>
        /// 逻辑同生草化：每行背景色相同的项不同的表格化插入用
        /// </summary>
        public virtual bool IsSameBackground(XlBlock src, XlBlock dst) //XlBlock BackgroundColor比较
        {
            // Compares cell by cell over src's size, reading both src and dst cells from src's
            // sheet. Returns false at the first differing fill pattern, or at a differing
            // background colour when the pattern is not None.
            var srcSheet = Tpl.GetSheet(src.SheetName);
            for (int i = 0; i < src.RowCount; i++)
            {
                for (int j = 0; j < src.ColCount; j++)
                {
                    var srcCl = srcSheet.Cell(src.TopRowIdx + i, src.LeftColIdx + j);
                    var dstCl = srcSheet.Cell(dst.TopRowIdx + i, dst.LeftColIdx + j);
                    var srcFill = srcCl.Style.Fill;
                    var dstFill = dstCl.Style.Fill;
                    if (srcFill.PatternType != dstFill.PatternType)
                    {
                        return false;
                    }
                    else if (srcFill.PatternType != XLFillPatternValues.None && !srcFill.BackgroundColor.Equals(dstFill.BackgroundColor))
                    {
                        return false;
                    }

                }
            }
            return true;
        }
        /// <summary>
        /// 将当前背景色复制到其它XlBlock
        /// </summary>
        public virtual void CopyBackgroundColorTo(List<XlBlock> dstList)
        {
            // For every cell of this block, copies the fill pattern to the cell at the same offset
            // in each target, all on this block's sheet. The background colour is copied only when
            // the pattern is not None.
            var curSheet = Tpl.GetSheet(SheetName);
            for (int i = 0; i < RowCount; i++)
            {
                for (int j = 0; j < ColCount; j++)
                {
                    var srcCl = curSheet.Cell(TopRowIdx + i, LeftColIdx + j);
                    foreach (var item in dstList)
                    {
                        var dstCl = curSheet.Cell(item.TopRowIdx + i, item.LeftColIdx + j);
                        dstCl.Style.Fill.PatternType = srcCl.Style.Fill.PatternType;
                        if (dstCl.Style.Fill.PatternType != XLFillPatternValues.None)
                        {
                            dstCl.Style.Fill.SetBackgroundColor(srcCl.Style.Fill.BackgroundColor);
                        }
                    }
                }
            }
        }
       
        /// <summary>
        /// 计算当前块像素尺寸
        /// </summary>
        /// <returns>像素</returns>
        public Size CalculatePixelSize()
        {
            // Width and height are each rounded up on their own, so 100.2 by 40.0 pixels gives 101
            // by 40.
            var sheet = Tpl.GetSheet(this.SheetName);
            double width = XlUtils.CalcRangePixelWidth(sheet, this.LeftColIdx, this.RightColIdx);
            double height = XlUtils.CalcRowsPixelHeight(sheet, this.TopRowIdx, this.BottomRowIdx);
            return new Size((int)Math.Ceiling(width), (int)Math.Ceiling(height));
        }
        /// <summary>
        /// Orders blocks by ascending TopRowIdx by subtracting one top from the other. Equal tops
        /// compare as 0.
        /// </summary>
        public class TopIdxSorter : IComparer<XlBlock>
        {
            public int Compare(XlBlock x, XlBlock y)
            {
                return x.TopRowIdx - y.TopRowIdx;
            }
        }
    }
}
