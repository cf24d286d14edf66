using SfcLib.Parser;

namespace SfcLib.Model
{
    /// <summary>
    /// SXF シート図形の出力方向区分
    /// </summary>
    public enum SfcSheetOrientType
    {
        /// <summary>
        /// Zero-based, unlike the other kind enums here, which start at 1.
        /// </summary>
        Vertical = 0,
        Horizental = 1
    }
}
