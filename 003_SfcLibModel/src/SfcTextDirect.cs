/*
 * Output direction of a text string: 1 horizontal, 2 vertical.
 */
using SfcLib.Parser;

namespace SfcLib.Model
{
    /// <summary>
    /// SXF図面の文字列の出力向きキーワード
    /// </summary>
    public enum SfcTextDirect
    {
        Horizontal = 1,
        Vertical = 2
    }
}
