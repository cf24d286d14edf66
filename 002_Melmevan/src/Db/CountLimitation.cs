/*
 * Describes one page of rows as an offset and a row count, and renders it as the LIMIT clause that
 * DbAdapter's SELECT builder appends. Next and Previous return new pages and leave this one
 * unchanged.
 */
using System;
using System.Linq;

namespace Melmevan.Db
{
    public class CountLimitation
    {
        public int Offset { get; set; }
        public int RowCount { get; set; } = 100;

        public CountLimitation() {
        }
        public CountLimitation(int offset, int rowCount)
        {
            Offset = offset;
            RowCount = rowCount;
        }
       
        public virtual CountLimitation Next()
        {
            // With offset 0 and count 100 this gives offset 100.
            return new CountLimitation(Offset + RowCount, RowCount);
        }
        public virtual CountLimitation Previous()
        {
            // The offset is clamped at zero, so offset 30 with count 100 gives offset 0.
            return new CountLimitation(Math.Max(0, Offset - RowCount), RowCount);
        }
        public virtual string GetLimitString()
        {
            return $"LIMIT {Offset}, {RowCount}";
        }
        public override string ToString()
        {
            return GetLimitString();
        }
    }
}
