/*
 * Carries the data, the target range and the evaluated values before and after HTML entity
 * replacement to handlers, once output data has been written into a cell range. The row and column
 * number properties read the range's corners on each access. VisitCellValues walks the
 * pre-replacement values and hands each string cell to every handler.
 */
using ClosedXML.Excel;
using System;
using System.Collections.Generic;

namespace Melmevan.Excel
{
    /// <summary>
    /// セル範囲に出力データを貼り付けたイベントの引数クラス
    /// </summary>
    public class XlDataAppliedEventArgs : EventArgs
    {

        /// <summary>
        /// 貼り付けた出力データ
        /// </summary>
        public XlOutputData Data { get; protected set; }

        /// <summary>
        /// 出力データの値を貼り付けたセル範囲
        /// </summary>
        public IXLRange Range { get; protected set; }

        /// <summary>
        /// セル範囲の一番上の行のワークシート上の行番号を取得する
        /// </summary>
        public int FirstRowNumber { get { return Range.FirstRow().RowNumber(); } }

        /// <summary>
        /// セル範囲の一番下の行のワークシート上の行番号を取得する
        /// </summary>
        public int LastRowNumber { get { return Range.LastRow().RowNumber(); } }

        /// <summary>
        /// セル範囲の一番左の列のワークシート上の列論理番号を取得する
        /// </summary>
        public int FirstColNumber { get { return Range.FirstColumn().ColumnNumber(); } }
        /// <summary>
        /// セル範囲の一番右の列のワークシート上の列論理番号を取得する
        /// </summary>
        public int LastColNumber { get { return Range.LastColumn().ColumnNumber(); } }

        /// <summary>
        /// 式を評価した結果値 ※文字列の結果値の場合、HTML実体参照置換前の値)
        /// </summary>
        public Object[] OrgValues { get; protected set; }

        /// <summary>
        /// 文字列の結果値の場合、HTML実体参照置換後の値)
        /// </summary>
        public Object[] NewValues { get; protected set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data">出力データ</param>
        /// <param name="rng">貼り付けたセル範囲</param>
        /// <param name="orgValues">式を評価した結果値(HTML実体参照置換前)</param>
        /// <param name="newValues">式を評価した結果値(HTML実体参照置換後)</param>
        public XlDataAppliedEventArgs(XlOutputData data, IXLRange rng, Object[] orgValues, Object[] newValues) {
            Data = data;
            Range = rng;
            OrgValues = orgValues;
            NewValues = newValues;
        }

        /// <summary>
        /// OrgValues is read as rows, each cast to an object array of columns, and a row that is
        /// not one throws. Only string cells reach the handlers, in list order, with zero-based row
        /// and column indexes. Example: rows {"a", 5} and {null, "b"} give calls for "a" at (0,0)
        /// and for "b" at (1,1).
        /// </summary>
        public void VisitCellValues(List<Action<XlDataAppliedEventArgs,string, int,int>> cellPostHandlers) {
            if (cellPostHandlers.Count == 0) {
                return;
            }
            for (int r = 0; r < OrgValues.Length; r++) {
                Object[] columns = (Object[])OrgValues[r];

                for (int c = 0; c < columns.Length; c++) {
                    string orgCellValue = columns[c]  as string;
                    if (orgCellValue==null) {
                        continue;
                    }
                    cellPostHandlers.ForEach(h => h(this,orgCellValue, r, c));
                }
            }

        }

    }

}
