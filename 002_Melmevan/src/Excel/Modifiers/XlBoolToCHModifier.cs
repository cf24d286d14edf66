/*
 * Modifier named "BoolToCH" mapping a true first argument to the template's Circle string and a
 * false one to Hyphen. Text that is not "true" or "false" in any letter case, such as "1", is
 * output unchanged.
 */
namespace Melmevan.Excel.Modifiers
{
    using System.Collections.Generic;

    public class XlBoolToCHModifier : XlAbstractModifier
    {
        public XlBoolToCHModifier(XlTemplate tpl) : base(tpl) { }

        public override string Name => "BoolToCH";

        public override void Execute(List<string> args)
        {
            base.Execute(args);
            if (args.Count > 0 && !this.IsBoolString(args[0]))
            {
                this.Result = args[0];
                return;
            }

            // A case variant such as "tRUE" passes IsBoolString but is not a TrueMap key, so it
            // yields Hyphen.
            if (this.GetBool(0))
            {
                this.Result = this.Tpl.Circle;
            }
            else
            {
                this.Result = this.Tpl.Hyphen;
            }
        }
    }
}
