/*
 * Two modifiers that replace a value with the template's Hyphen string. SameToHyphen does this
 * when its first two arguments are equal as ordinal text, and ZeroToHyphen when its first argument
 * parses to zero.
 */
namespace Melmevan.Excel.Modifiers
{
    using System;
    using System.Collections.Generic;

	//  相同輸出為 Tpl.Hyphen，不相同為 第一個參數
    public class XlSameToHyphenModifier : XlAbstractModifier
    {
        public XlSameToHyphenModifier(XlTemplate tpl) : base(tpl) { }

        public override string Name => "SameToHyphen";

        public override void Execute(List<string> args)
        {
            base.Execute(args);
            // Both reads go through GetParams, so fewer than two arguments raise the
            // resource-formatted exception.
            var arg0 = GetParams(0);
            var arg1 = GetParams(1);
            this.Result = (arg0 == arg1) ? this.Tpl.Hyphen : arg0;
        }
    }

	//  0 輸出為 Tpl.Hyphen
    public class XlZeroToHyphenModifier : XlAbstractModifier
    {
        public XlZeroToHyphenModifier(XlTemplate tpl) : base(tpl) { }

        public override string Name => "ZeroToHyphen";

        public override void Execute(List<string> args)
        {
            base.Execute(args);
            string sDbl = GetParams(0);
            // The comparison is numeric, so "0", "0.00" and "-0" all give Hyphen. Any other number
            // is output as its original text, and non-numeric text makes Double.Parse throw
            // FormatException.
            var val = Double.Parse(sDbl);
            this.Result = (val.CompareTo(0.0) == 0) ? this.Tpl.Hyphen : sDbl;
        }
    }
}
