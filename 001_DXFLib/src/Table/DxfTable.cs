/*
 * A generic ordered list of table records, written as a TABLE wrapper around each record's own
 * Write. Add, Find and Get are virtual, so a table can merge duplicates, as the linetype table
 * does. The public GetEnumerator lets foreach walk the records.
 */
using System;
using System.Collections.Generic;

namespace DXFLib.Table
{
    public abstract class DxfTable<T> where T : DxfTableElement
    {
        public string Hdl { get; set; }
        public string InOwnerDictId { get; set; }
        public virtual string SubClassMarker { get { return "AcDbSymbolTable"; } }
        public int ElementCount { get { return Elements.Count; } }
        public abstract string TableName { get; }
        protected List<T> Elements { get; set; } = new List<T>();

        /// <summary>
        /// Indexes the list directly, so an index outside 0 to ElementCount - 1 throws.
        /// </summary>
        public virtual T Get(int index) { return Elements[index]; }
        public virtual void Add(T e) { Elements.Add(e); }
        public virtual T Find(Predicate<T> m) { return Elements.Find(m); }
        public IEnumerator<T> GetEnumerator() { return Elements.GetEnumerator(); }

        public virtual void Write(DxfWriter writer)
        {
            WriteTableStart(writer);
            Elements.ForEach(e => e.Write(writer));
            WriteTableEnd(writer);
        }

        protected virtual void WriteTableStart(DxfWriter writer)
        {
            // The code 70 count is taken from Elements as it stands now, matching the records
            // written right after it.
            writer.WriteLine(0, "TABLE", false)
                .WriteLine(2, TableName, false)
                .WriteLine(70, Elements.Count);
        }
        protected virtual void WriteTableEnd(DxfWriter writer)
        {
            writer.WriteLine(0, "ENDTAB", false);
        }
    }
}
