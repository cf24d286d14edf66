/*
 * Models one linetype record: a name, a description and an optional dash pattern, with the element
 * count and the summed absolute length derived on demand. Write emits the record with fixed flag
 * values and, when a pattern exists, its count, total length and one code 49 per element.
 */
using System;

namespace DXFLib.Table
{
    public class DxfLType : DxfTableElement
    {
        public override string CodeName { get { return "LTYPE"; } }
        public override string SubClassMarker { get { return "AcDbLinetypeTableRecord"; } }

        public string Descrip { get; set; }
        public float[] Pattern { get; set; }
        public int ElemCount { get { return Pattern?.Length ?? 0; } }
        /// <summary>
        /// Example: the pattern 0.5, -0.25 gives ElemCount 2 and PatternLenSum 0.75; a null pattern
        /// gives 0 for both.
        /// </summary>
        public float PatternLenSum
        {
            get
            {
                if (Pattern == null) return 0;
                var ret = 0f;
                foreach (var elem in Pattern) ret += Math.Abs(elem);
                return ret;
            }
        }

        public DxfLType() { }
        public DxfLType(string name, string descrip = null) { Name = name; Descrip = descrip; }

        public override void Write(DxfWriter writer)
        {
            writer.WriteLine(0, CodeName, false)
                .WriteLine(2, Name, true)
                .WriteLine(70, (short)64)
                .WriteLine(3, Descrip, true);
            if (Pattern != null)
            {
                writer.WriteLine(72, 65)
                .WriteLine(73, ElemCount)
                .WriteLine(40, PatternLenSum);
                foreach (var elem in Pattern) writer.WriteLine(49, elem);
            }
        }
    }
}
