/*
 * Modifier named "BoolTo" that outputs its second or third argument depending on how the first
 * reads. For example, ["1","Yes","No"] gives "Yes", while ["yes","Yes","No"] gives "No".
 */
namespace Melmevan.Excel.Modifiers
{
    using System.Collections.Generic;

    public class XlBoolToModifer : XlAbstractModifier
    {
        protected static readonly int TrueIdx = 1;
        protected static readonly int FalseIdx = 2;

        public XlBoolToModifer(XlTemplate tpl) : base(tpl) { }

        public override string Name => "BoolTo";

        public override void Execute(List<string> args)
        {
            base.Execute(args);
            // Arguments are indexed directly, so a list lacking the chosen index throws
            // ArgumentOutOfRangeException.
            if (this.GetBool(0))
            {
                this.Result = this.Arguments[TrueIdx];
            }
            else
            {
                this.Result = this.Arguments[FalseIdx];
            }
        }
    }
}
