/*
 * Base for line type table entries that adds a Name and maps the entry to a drawing DashStyle;
 * unless a subclass overrides ToDashStyle, every entry draws as solid.
 */
using System.Drawing.Drawing2D;

namespace SfcLib.Model
{
    public abstract class SfcDefinedLinetype : SfcTable
    {
        /// <summary>
        /// the human-interpretable name for this line type
        /// </summary>
        public string Name { get; set; }

        public SfcDefinedLinetype()
        {

        }

        public override int ParamCount()
        {
            return base.ParamCount();
        }

        public virtual DashStyle ToDashStyle()
        {
            return DashStyle.Solid;
        }
    }
}
