using DXFLib.Table;
using System.Drawing;

namespace DXFLib.Entity
{
    /// <summary>
    /// DXFファイル内の図形の抽象クラス
    /// </summary>
    public abstract  class DxfEntity
    {
        /// <summary>
        /// DXF図形情報をコントロールファイルへ出力する際の接頭辞
        /// </summary>
        public abstract string SubClsName { get; }
        /// <summary>
        /// DXF図形情報のヘッダタグ名
        /// </summary>
        public abstract string CodeName { get; }

        /// <summary>
        /// DXFファイルへの出力
        /// </summary>
        /// <param name="writer"></param>
        public abstract void Write(DxfWriter writer);

        /// <summary>
        /// 図形共通の属性の出力
        /// </summary>
        /// <param name="writer">DXFファイルへのライター</param>
        protected virtual void WriteCommonAttribs(DxfWriter writer)
        {
            // The entity name comes first, then the layer name, so Layer must be non-null.
            writer.WriteLine(0, CodeName, false);
            writer.WriteLine(8, Layer.Name, true);
            // ColorIndex defaults to 256 and TrueColor defaults to -1, so with the defaults both
            // records carry those values.
            writer.WriteLine(62, ColorIndex);
            writer.WriteLine(420, TrueColor);
        }

        /// <summary>
        /// ハンドル
        /// </summary>
        public string Hdl { get; set; }
        /// <summary>
        /// 所属ディクショナリのハンドル
        /// </summary>
        public string InOwnerDictId { get; set; }
        /// <summary>
        /// ブロックレコードのハンドル
        /// </summary>
        public string BlockRecId { get; set; }
        /// <summary>
        /// レイヤーの色番号(8 bit, CAD色番号)
        /// </summary>
        public int ColorIndex { get; set; } = 256;
        /// <summary>
        /// True Color serial no.
        /// -許容範囲 0x02000000 to 0x020000FF
        /// </summary>
        public int TrueColor { get; set; } = -1;
        /// <summary>
        /// 色
        /// </summary>
        public Color Color { get { if (TrueColor != -1) return DxfColor.FromTrueColor(TrueColor); else if (ColorIndex == 256) return Layer.Color; else if (ColorIndex == 0) return Layer.Color; else return DxfColor.FromIndex(ColorIndex); } }
        /// <summary>
        /// 線の太さ
        /// </summary>
        public double LineWidth { get; set; }
        /// <summary>
        /// 線種の尺度
        /// </summary>
        public double LTypeScale { get; set; } = 1;
        /// <summary>
        /// 図形が見えるかどうか
        /// </summary>
        public bool Visible { get; set; } = true;
        /// <summary>
        /// 線種
        /// </summary>
        public DxfLType LType { get; set; }
        /// <summary>
        /// 所属レイヤー
        /// </summary>
        public DxfLayer Layer { get; set; }
    }
}
