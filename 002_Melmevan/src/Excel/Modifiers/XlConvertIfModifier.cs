/*
 * Modifier named "ConvertIf" that outputs a replacement text when its value matches a given text,
 * and the value itself otherwise.
 */
namespace Melmevan.Excel.Modifiers
{
    using System.Collections.Generic;
    public class XlConvertIfModifier : XlAbstractModifier
    {
        public XlConvertIfModifier(XlTemplate tpl) : base(tpl) { }

        public override string Name => "ConvertIf";

        public override void Execute(List<string> args)
        {
            base.Execute(args);
            // Arguments are compared as text: when 0 equals 1 the output is argument 2, otherwise
            // argument 0.
            if (this.GetParams(0) == this.GetParams(1))
            {
                // Argument 2 is read only on a match, so two arguments are enough when they
                // differ. Missing arguments raise the GetParams exception.
                this.Result = this.GetParams(2);
            }
            else
            {
                this.Result = this.GetParams(0);
            }
        }
    }
}
