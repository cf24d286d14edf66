/*
 * Base for colour table entries; Init derives Code as Id divided by ten with truncation, so Id 170
 * or 179 both give 17.
 */
using System.Drawing;

namespace SfcLib.Model
{
    public abstract class SfcDefinedColour : SfcTable
    {
        public long Code { get; set; }

        public SfcDefinedColour()
        {
        }

        public override void Init()
        {
            base.Init();
            this.Code = this.Id / 10;
        }

        public virtual Color ToColor()
        {
            return (default);
        }
    }
}
