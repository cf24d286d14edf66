/*
 * Describes output options read from sheet ranges as a tree: XlOutputOption keeps a flat list of
 * top-level blocks, and each XlBlockOutputOption records the row and column span of its range, its
 * named items and its child blocks. XlOutputOptionItem holds one name/value pair whose text is
 * parsed on demand. Blocks and items are found by name, and the first match wins. Lookups through
 * a sub-block name go only one level down. Offset forwards a row shift through items and
 * sub-blocks, and Clone copies the tree so a copy's lists can change without touching the
 * original.
 */
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ClosedXML.Excel.Drawings;
using static Melmevan.Excel.XlUtils;
using static Melmevan.Util;




namespace Melmevan.Excel
{
    /// <summary>
    ///  출력 옵션
    /// </summary>
    public class XlOutputOption : ICloneable
    {
        /// <summary>
        /// Blocks are kept in insertion order, and names need not be unique, which is why
        /// FindAllBlockOptions sits beside FindBlockOption.
        /// </summary>
        protected List<XlBlockOutputOption> BlockOptions { get; set; } = new List<XlBlockOutputOption>();

        public virtual void Add(XlBlockOutputOption blockOpt)
        {
            this.BlockOptions.Add(blockOpt);
        }

        public virtual XlBlockOutputOption FindBlockOption(string name)
        {
            // Returns the first block with this name, or null when none matches.
            return this.BlockOptions.Find(i => i.Name == name);
        }

        public virtual List<XlBlockOutputOption> FindAllBlockOptions(string name)
        {
            return this.BlockOptions.FindAll(i => i.Name == name);
        }

        public IEnumerator<XlBlockOutputOption> Enumerator() { return this.BlockOptions.GetEnumerator(); }

        /// <summary>
        /// Stops at the first block for which visitor returns true and reports true; false means
        /// every block was visited without a match.
        /// </summary>
        public virtual bool Visit(Predicate<XlBlockOutputOption> visitor)
        {
            for (int i = 0; i < BlockOptions.Count; i++)
            {
                if (visitor(BlockOptions[i]))
                    return true;
            }
            return false;
        }
        public virtual void Visit(Action<XlBlockOutputOption> visitor)
        {
            for (int i = 0; i < BlockOptions.Count; i++)
            {
                visitor(BlockOptions[i]);
            }
        }

        public virtual int Remove(Predicate<XlBlockOutputOption> m)
        {
            var ret = 0;
            // Walking from the end lets RemoveAt run without shifting the indexes still to be
            // checked; the return value counts the removed blocks.
            for (int i = BlockOptions.Count - 1; i >= 0; i--)
            {
                if (m(BlockOptions[i]))
                {
                    BlockOptions.RemoveAt(i);
                    ret++;
                }
            }
            return ret;
        }

        public virtual object Clone()
        {
            // MemberwiseClone alone would share the list, so a new list is filled with clones of
            // each block.
            var clone = this.MemberwiseClone() as XlOutputOption;
            clone.BlockOptions = new List<XlBlockOutputOption>();
            this.BlockOptions.ForEach(i => clone.BlockOptions.Add(i.Clone() as XlBlockOutputOption));
            return clone;
        }
    }

    /// <summary>
    /// 출력 옵션
    /// </summary>
    public class XlBlockOutputOption : ICloneable
    {
        /// <summary>
        /// 옵션 이름
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// 열 시작 인덱스
        /// </summary>
        public int StartColIdx { get; protected set; }

        /// <summary>
        /// 열 끝 인덱스
        /// </summary>
        public int EndColIdx { get; protected set; }

        /// <summary>
        /// 행 시작 인덱스
        /// </summary>
        public int StartRowIdx { get; protected set; }

        /// <summary>
        /// 행 끝 인덱스
        /// </summary>
        public int EndRowIdx { get; protected set; }

        /// <summary>
        /// 페이지 나누기
        /// </summary>
        public XlPageBreakType PageBreakType { get; set; }

        /// <summary>
        /// 페이지 나누기시 추가되는 행수 높이
        /// </summary>
        public int PageBreakPaddingRowHeight { get; set; } = 0;

        /// <summary>
        /// 부모
        /// </summary>
        public XlBlockOutputOption Parent { get; protected set; } = null;
        /// <summary>
        /// Follows Parent links up to the block that has none; a top-level block is its own root.
        /// </summary>
        public XlBlockOutputOption Root { get {
                var curr = this;
                while (curr.Parent != null)
                    curr = curr.Parent;
                return curr;
            }
        }


        protected List<XlOutputOptionItem> Items { get; set; } = new List<XlOutputOptionItem>();
        protected List<XlBlockOutputOption> SubBlockOptions { get; set; } = new List<XlBlockOutputOption>();


        public XlBlockOutputOption(IXLRange rng)
        {
            // The block takes its name from the text of the range's first cell.
            this.Name = rng.FirstCell().GetString();
            this.StartRowIdx = this.EndRowIdx = rng.FirstRow().RowNumber();
            // The block spans every row and column of the (merged) kind cell; ClosedXML 0.95.4 does
            // not count the rows a merge covers as used, so the range's own edges are taken.
            this.EndRowIdx = rng.LastRow().RowNumber();
            this.StartColIdx = rng.FirstColumn().ColumnNumber();
            this.EndColIdx = rng.LastColumn().ColumnNumber();
        }

        /// <summary>
        /// Joins names from the root down with '/': for root A, child B and grandchild C, the path
        /// of C is "A/B/C".
        /// </summary>
        public string GetPath()
        {
            var path = this.Name;
            var curr = this.Parent;
            while(curr != null)
            {
                path = curr.Name + "/" + path;
                curr = curr.Parent;
            }
            return path;
        }

        public virtual void AddItem(XlOutputOptionItem item)
        {
            this.Items.Add(item);
        }

        /// <summary>
        /// The new block is linked both ways: it names this block as Parent and is listed among
        /// this block's sub-blocks, which Root, GetPath, Offset and Clone rely on.
        /// </summary>
        public virtual XlBlockOutputOption CreateSubBlockOpt(IXLRange rng)
        {
            var subBlock = new XlBlockOutputOption(rng);
            subBlock.Parent = this;
            this.SubBlockOptions.Add(subBlock);
            return subBlock;
        }

        /// <summary>
        /// An empty or null subBlockName checks this block's own items; otherwise only the first
        /// direct sub-block with that name is searched, and a missing sub-block gives false.
        /// </summary>
        public virtual bool ExistItem(string subBlockName, string name)
        {
            if (string.IsNullOrEmpty(subBlockName))
                return this.Items.Find(i => i.Name == name) != null;
            var subb = this.GetSubBlockOption(subBlockName);
            if (subb == null)
                return false;
            return subb.ExistItem("", name);
        }

        public virtual XlBlockOutputOption GetSubBlockOption(string subBlockName)
        {
            return this.SubBlockOptions.Find(i => i.Name == subBlockName);
        }

        public virtual List<XlBlockOutputOption> GetSubBlockOptions(string subBlockName)
        {
            return this.SubBlockOptions.FindAll(i => i.Name == subBlockName);
        }

        public virtual void VisitSubOption(Action<XlBlockOutputOption> visitor)
        {
            foreach (var sub in this.SubBlockOptions)
            {
                visitor(sub);
            }
        }
        public virtual XlOutputOptionItem GetItem(string name)
        {
            return this.Items.Find(i => i.Name == name);
        }

        /// <summary>
        /// Uses the same lookup rule as ExistItem and returns null when either the sub-block or the
        /// item is missing.
        /// </summary>
        public virtual XlOutputOptionItem GetItem(string subBlockName, string name)
        {
            if (string.IsNullOrEmpty(subBlockName))
                return this.Items.Find(i => i.Name == name);

            var subOpt = this.GetSubBlockOption(subBlockName);
            if (subOpt == null)
                return null;
            return subOpt.Items.Find(i => i.Name == name);
        }
        public virtual XlOutputRangeOptionItem GetRangeItem(string name) { return this.GetItem(name) as XlOutputRangeOptionItem; }
        public virtual XlOutputRangeOptionItem GetRangeItem(string subBlockName, string name) { return this.GetItem(subBlockName, name) as XlOutputRangeOptionItem; }
        public virtual string GetString(string subBlockName, string name, string def = "") { return this.GetItem(subBlockName, name)?.Value ?? def; }
        /// <summary>
        /// A missing item gives def, but a present item whose text does not parse makes the typed
        /// property throw rather than fall back to def.
        /// </summary>
        public virtual bool GetBool(string subBlockName, string name, bool def = false) { return this.GetItem(subBlockName, name)?.BoolValue ?? def; }
        public virtual int GetInt(string subBlockName, string name, int def = 0) { return this.GetItem(subBlockName, name)?.IntValue ?? def; }
        public virtual long GetLong(string subBlockName, string name, long def = 0) { return this.GetItem(subBlockName, name)?.LongValue ?? def; }
        public virtual double GetDouble(string subBlockName, string name, double def = 0) { return this.GetItem(subBlockName, name)?.DoubleValue ?? def; }
        public virtual float GetFloat(string subBlockName, string name, float def = 0) { return this.GetItem(subBlockName, name)?.FloatValue ?? def; }
        public virtual Color GetColor(string subBlockName, string name, Color def) { return this.GetItem(subBlockName, name)?.ColorValue ?? def; }
        public virtual double[] GetDoubleArr(string subBlockName, string name)
        {
            // A missing item becomes an empty string, which splits into one empty entry, so the
            // result then has length 1, not 0.
            var strArr = this.GetString(subBlockName, name, "").Split(',');
            var intArr = new double[strArr.Length];
            for (int i = 0; i < strArr.Length; i++)
            {
                double val = 0;
                // Entries that do not parse, blanks included, become 0: "3,,x" gives [3, 0, 0].
                double.TryParse(strArr[i], out val);
                intArr[i] = val;
            }
            return intArr;
        }
        public virtual int[] GetIntArr(string subBlockName, string name)
        {
            var strArr = this.GetString(subBlockName, name, "").Split(',');
            var intArr = new int[strArr.Length];
            for(int i=0;i<strArr.Length;i++)
            {
                int val = 0;
                int.TryParse(strArr[i], out val);
                intArr[i] = val;
            }
            return intArr;
        }
        public virtual Point GetPoint(string subBlockName, string name, int defX = 0, int defY = 0)
        {
            var arr = this.GetIntArr(subBlockName, name);
            // Exactly two numbers are needed: "10,20" gives (10, 20), while a missing item (one
            // entry) or "1,2,3" falls back to the defaults.
            if (arr.Length != 2)
                return new Point(defX, defY);
            return new Point(arr[0], arr[1]);
        }
        public virtual Size GetSize(string subBlockName, string name, int defW = 0, int defH = 0)
        {
            var arr = this.GetIntArr(subBlockName, name);
            if (arr.Length != 2)
                return new Size(defW, defH);
            return new Size(arr[0], arr[1]);
        }
        public virtual Padding GetPadding(string subBlockName, string name, int left = 0, int top = 0, int right = 0, int bottom = 0)
        {
            var arr = this.GetIntArr(subBlockName, name);
            // Four numbers map to left, top, right and bottom in that order; any other count uses
            // the defaults.
            if (arr.Length != 4)
                return new Padding(left, top, right, bottom);
            return new Padding(arr[0], arr[1], arr[2], arr[3]);
        }
        /// <summary>
        /// Forwards the shift to every item and, recursively, to every sub-block; the base item
        /// ignores it, so only item types that override Offset react.
        /// </summary>
        public virtual void Offset(int offsetRowCnt)
        {
            this.Items.ForEach(i => i.Offset(offsetRowCnt));
            this.SubBlockOptions.ForEach(i => i.Offset(offsetRowCnt));
        }

        public virtual object Clone()
        {
            // Items and sub-blocks are cloned one by one so the copy owns separate lists; other
            // fields, Parent included, are copied as they are by MemberwiseClone.
            var clone = this.MemberwiseClone() as XlBlockOutputOption;
            clone.Items = new List<XlOutputOptionItem>();
            this.Items.ForEach(i => clone.Items.Add(i.Clone() as XlOutputOptionItem));
            clone.SubBlockOptions = new List<XlBlockOutputOption>();
            this.SubBlockOptions.ForEach(i => clone.SubBlockOptions.Add(i.Clone() as XlBlockOutputOption));
            return clone;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }

    public class XlOutputOptionItem : ICloneable
    {
        public string Name { get; set; }
        public virtual string Value { get; set; }
        /// <summary>
        /// These properties parse Value each time they are read; a null or badly formed Value makes
        /// the numeric ones throw.
        /// </summary>
        public bool BoolValue { get { return StrToBool(this.Value); } }
        public int IntValue { get { return Int32.Parse(Value); } }
        public long LongValue { get { return Int64.Parse(Value); } }
        public float FloatValue { get { return Single.Parse(this.Value); } }
        public double DoubleValue { get { return Double.Parse(this.Value); } }
        public Color ColorValue { get {  return StringToColor(this.Value); } }

        public XlOutputOptionItem() { }

        public XlOutputOptionItem(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        /// <summary>
        /// Does nothing for plain name/value items; it is virtual so derived item types can react
        /// to a row shift.
        /// </summary>
        public virtual void Offset(int offsetRowCnt) { }

        public override string ToString()
        {
            return Name + " : "+Value;
        }

        public virtual object Clone()
        {
            // A shallow copy is used, which leaves the clone sharing the same Name and Value
            // strings.
            return (XlOutputOptionItem)this.MemberwiseClone();
        }
    }
}
