/*
 * Base for table records: the name used as the lookup key, handle and owner id, plus a code name,
 * subclass marker and writer that each record type supplies.
 */
namespace DXFLib.Table
{
    public abstract class DxfTableElement
    {
        public abstract string CodeName { get; }
        public abstract string SubClassMarker { get; }
        public string Name { get; set; }
        public string Hdl { get; set; }
        public string InOwnerDictId { get; set; }
        public virtual string TableRecordMarker { get { return "AcDbSymbolTableRecord"; } }
        public abstract void Write(DxfWriter writer);
    }
}
