/*
 * Modifier named "ConvertNum" that outputs the third argument when the first two are numerically
 * equal. Otherwise it outputs the first argument as its original text.
 */
namespace Melmevan.Excel.Modifiers
{
    using System;
    using System.Collections.Generic;
    public class XlConvertNumModifier : XlAbstractModifier
    {
        public XlConvertNumModifier(XlTemplate tpl) : base(tpl) { }

        public override string Name => "ConvertNum";

        public override void Execute(List<string> args)
        {
            base.Execute(args);
            string arg0 = this.GetParams(0);   // 被轉換的目標
            string arg1 = this.GetParams(1);   // 參照值
            string arg2 = this.GetParams(2);   // 轉換值

            // All three arguments are read before comparing, so three are needed even without a
            // match. "1.0" and "1" count as equal, and non-numeric text throws FormatException.
            var val0 = Double.Parse(arg0);
            var val1 = Double.Parse(arg1);
            this.Result = (val0.CompareTo(val1) == 0) ? arg2 : arg0;
        }
    }
}
