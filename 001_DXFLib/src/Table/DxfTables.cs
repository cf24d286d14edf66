/*
 * Groups the linetype, layer and style tables and writes them in that order inside one TABLES
 * section, returning the writer for chaining.
 */
namespace DXFLib.Table
{
    public class DxfTables
    {
        public DxfLTypeTable LTypes { get; set; } = new DxfLTypeTable();
        public DxfLayerTable Layers { get; set; } = new DxfLayerTable();
        public DxfStyleTable Styles { get; set; } = new DxfStyleTable();

        public DxfWriter Write(DxfWriter writer)
        {
            writer.WriteSectionStart("TABLES");
            LTypes.Write(writer);
            Layers.Write(writer);
            Styles.Write(writer);
            writer.WriteSectionEnd();
            return writer;
        }
    }
}
