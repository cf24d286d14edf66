/*
 * A layer record holding a colour index, a linetype name, a line-width value and the entities the
 * reader attached through their code 8 layer name. Write emits the name, a fixed flag, the colour
 * index and the linetype name.
 */
using System.Collections.Generic;
using System.Drawing;
using DXFLib.Entity;

namespace DXFLib.Table
{
    public class DxfLayer : DxfTableElement
    {
        public override string CodeName { get { return "LAYER"; } }
        public override string SubClassMarker { get { return "AcDbLayerTableRecord"; } }

        public int ColorIndex { get; set; }
        /// <summary>
        /// Color is a view over ColorIndex, converted through DxfColor in both directions; only the
        /// index is stored and written.
        /// </summary>
        public Color Color
        {
            get { return DxfColor.FromIndex(this.ColorIndex); }
            set { ColorIndex = DxfColor.FromColor(value); }
        }
        public string LineStyle { get; set; }
        public int LineWidthEnum { get; set; }
        public List<DxfEntity> Entities { get; set; } = new List<DxfEntity>();

        public override void Write(DxfWriter writer)
        {
            writer.WriteLine(0, CodeName, false)
                .WriteLine(2, Name, true)
                .WriteLine(70, (short)64)
                .WriteLine(62, ColorIndex)
                .WriteLine(6, LineStyle, true);
        }
    }
}
