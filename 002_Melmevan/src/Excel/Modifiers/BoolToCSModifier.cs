/*
 * Modifier named "BoolToCS" that outputs the template's Circle string for a true first argument
 * and an empty string for a false one. A first argument other than "true" or "false" in any letter
 * case, such as "1" or "yes", is output unchanged.
 */
namespace Melmevan.Excel.Modifiers
{
    using System.Collections.Generic;
    public class BoolToCSModifier : XlAbstractModifier
    {
        public BoolToCSModifier(XlTemplate tpl) : base(tpl) { }

        public override string Name => "BoolToCS";

        public override void Execute(List<string> args)
        {
            base.Execute(args);
            if (args.Count > 0 && !this.IsBoolString(args[0]))
            {
                this.Result = args[0];
                return;
            }

            // With an empty argument list the check above is skipped, and GetBool(0) throws
            // ArgumentOutOfRangeException.
            if (this.GetBool(0))
            {
                this.Result = this.Tpl.Circle;
            }
            else
            {
                this.Result = "";
            }
        }
    }
}
