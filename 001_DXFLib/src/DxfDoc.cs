using System.Collections.Generic;
using DXFLib.Header;
using DXFLib.Table;

namespace DXFLib {
  /// <summary>
  /// dxfドキュメントクラス 
  /// </summary>
  public class DxfDoc {
    #region HEADER

    /// <summary>
    /// Headerセクション 
    /// </summary>
    public DxfHeader Header { get; set; } = new DxfHeader();

    #endregion HEADER

    #region TABLES

    /// <summary>
    /// 文字スタイルのディクショナリ
    /// </summary>
    public Dictionary<string, DxfStyle> StyleDict { get; set; } = new Dictionary<string, DxfStyle>();

    /// <summary>
    /// 線種のディクショナリ
    /// </summary>
    public Dictionary<string, DxfLType> LTypeDict { get; set; } = new Dictionary<string, DxfLType>();

    /// <summary>
    /// レイヤのディクショナリ
    /// </summary>
    public Dictionary<string, DxfLayer> LayerDict { get; set; } = new Dictionary<string, DxfLayer>();
    #endregion
  }
}
