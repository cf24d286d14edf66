/*
 * Holds the line definitions of a hatch pattern and a lazily filled table of such definitions per
 * System.Drawing HatchStyle. DxfHatchPatternData writes one pattern line: its angle, base point,
 * offset and dash lengths. DxfHatchStylePatternDict keeps one static instance, and Get looks a
 * style up through the indexer, which builds the list on first request from a registered creator
 * or stores an empty list.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace DXFLib.Entity
{
    /// <summary>
    /// ハッチパターンデータ
    /// </summary>
    public class DxfHatchPatternData
    {
        /// <summary>
        /// 回転角
        /// </summary>
        public double Angle { get; set; }
        /// <summary>
        /// ベースポジション
        /// </summary>
        public DxfPoint2D BasePos { get; set; }
        /// <summary>
        /// オフセット
        /// </summary>
        public DxfPoint3D Offset { get; set; }
        /// <summary>
        /// ダッシュ数
        /// </summary>
        public int DashLengthCount { get { return DashLenthes.Count; } }
        /// <summary>
        /// ダッシュの長さ配列
        /// </summary>
        public List<double> DashLenthes { get; set; } = new List<double>();

        /// <summary>
        /// ファイルへの出力
        /// </summary>
        /// <param name="writer">DXFファイルへのライター</param>
        public virtual void Write(DxfWriter writer)
        {
            writer.WriteLine(53, Angle);
            writer.WriteXy(43, 44, BasePos);
            writer.WriteXy(45, 46, Offset);
            // The dash count is derived from the list, so it always equals the number of 49 lines
            // written after it; an empty list writes 0 and no dashes.
            writer.WriteLine(79, DashLengthCount);
            foreach (var l in DashLenthes)
            {
                writer.WriteLine(49, l);
            }
        }
    }

    /// <summary>
    /// ハッチスタイルに対するハッチパターンの辞書
    /// </summary>
    public class DxfHatchStylePatternDict
    {
        /// <summary>
        /// ハッチスタイルに対するハッチパターン列挙
        /// </summary>
        protected Dictionary<HatchStyle, List<DxfHatchPatternData>> StylePatternDataDict { get; set; }
        /// <summary>
        /// ハッチスタイルに対するパターン生成メソッド
        /// </summary>
        protected Dictionary<HatchStyle, PatterDataCreator> StylePatternCreatorDict { get; set; }

        /// <summary>
        /// ハッチスタイルに対するハッチパターン列挙への参照
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        protected List<DxfHatchPatternData> this[HatchStyle style]
        {
            get
            {
                // The first lookup of a style builds its list, and later lookups return the stored
                // list. A creator therefore runs at most once per style, and callers share, and
                // can modify, the same list object.
                if (StylePatternDataDict.ContainsKey(style) == false)
                {
                    if (StylePatternCreatorDict.ContainsKey(style))
                    {
                        StylePatternDataDict[style] = StylePatternCreatorDict[style]();
                    }
                    else
                    {
                        // A style without a creator gets an empty list that is also cached, so it
                        // is not retried even if a creator is added later.
                        StylePatternDataDict[style] = new List<DxfHatchPatternData>();
                    }
                }

                return StylePatternDataDict[style];
            }
        }

        /// <summary>
        /// 辞書の初期化
        /// </summary>
        protected DxfHatchStylePatternDict()
        {
            StylePatternDataDict = new Dictionary<HatchStyle, List<DxfHatchPatternData>>();
            // Both tables start empty, so with this constructor alone every style resolves to an
            // empty list until creators are added.
            StylePatternCreatorDict = new Dictionary<HatchStyle, PatterDataCreator>();
        }

        /// <summary>
        /// 生成メソッドのデリゲート
        /// </summary>
        protected delegate List<DxfHatchPatternData> PatterDataCreator();
        /// <summary>
        /// 唯一のインスタンス
        /// </summary>
        protected static DxfHatchStylePatternDict Instance = new DxfHatchStylePatternDict();
        /// <summary>
        /// DXFファイル用出力データ取得用のスタティックメソッド
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public static List<DxfHatchPatternData> Get(HatchStyle style)
        {
            return Instance[style];
        }
    }
}
