/*
 * The STYLE table, which holds DxfStyle records in insertion order.
 */
namespace DXFLib.Table
{
    public class DxfStyleTable : DxfTable<DxfStyle>
    {
        public override string TableName { get { return "STYLE"; } }
    }
}
