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
            // Arguments are compared as text: when 1 equals 2 the output is argument 3, otherwise
            // argument 0.
            if (this.GetParams(1) == this.GetParams(2))
            {
                this.Result = this.GetParams(3);
            }
            else
            {
                this.Result = this.GetParams(0);
            }
        }
    }
}
