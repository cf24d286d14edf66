/*
 * Holds an option whose value is a range address on a given sheet, stored as its top-left and
 * bottom-right cells. Row and column numbers, counts and Range are derived from those two cells on
 * each access. Offset moves both corners by whole rows, and the Value getter rebuilds the text
 * from the current corners, so it follows any offset.
 */
using ClosedXML.Excel;
using System;

namespace Melmevan.Excel {
    /// <summary>
    /// 出力オプションの範囲定義※ブロックに対し範囲指定の出力オプション値が存在する場合にCollecionに格納される
    /// </summary>
    public class XlOutputRangeOptionItem : XlOutputOptionItem {

        /// <summary>
        /// 出力オプションが適用されるシート
        /// </summary>
        public IXLWorksheet Sheet { get; protected set; }

        /// <summary>
        /// 左上のセル。ここから右下のセルまでが出力オプションが適用される範囲となる。
        /// </summary>
        public IXLCell LTCell { get; protected set; }

        public int TopRowIdx { get { return LTCell.WorksheetRow().RowNumber();  } }

        public int LeftColIdx{ get { return LTCell.WorksheetColumn().ColumnNumber();  } }

        /// <summary>
        /// 右下のセル。ここから左上のセルまでが出力オプションが適用される範囲となる。
        /// </summary>
        public IXLCell RBCell { get; protected set; }

        public int BottomRowIdx{ get { return RBCell.WorksheetRow().RowNumber();  } }

        public int RightColIdx { get { return RBCell.WorksheetColumn().ColumnNumber();  } }

        /// <summary>
        /// Example: rows 3 to 5 give 3.
        /// </summary>
        public int RowCount { get { return BottomRowIdx - TopRowIdx + 1; } }

        public int ColCount { get { return RightColIdx - LeftColIdx + 1; } }

        /// <summary>
        /// このオプションが適用される対象の範囲
        /// </summary>
        public virtual IXLRange Range{ get { return Sheet.Range(LTCell, RBCell);}}

        public XlOutputRangeOptionItem() { }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="sheet">出力オプションが適用されるシート</param>
        /// <param name="name">出力オプション名称</param>
        /// <param name="value">出力オプション値</param>
        /// <exception cref="Exception"></exception>
        public XlOutputRangeOptionItem(IXLWorksheet sheet, string name, string value)
            : base(name, value){
            // Any failure to read the value as a range is rethrown as one exception naming the
            // sheet, item and value, without the inner exception.
            Sheet = sheet;
            try{
                UpdateRange(value);
            }catch{
                throw new Exception(string.Format(Resource.XlTplErrorSheetX1BlockX2RangeX3Invaliable, sheet.Name, name, value));
            }
        }
        /// <summary>
        /// 出力オプション値
        /// </summary>
        public override string Value {
            get {
                return this.Range.ToString();
            }
            set {
                base.Value = value;
                // While Sheet is unset, only the base value is stored and the corners stay
                // unchanged.
                if (Sheet != null) {
                    UpdateRange(value);
                }
            }
        }

        /// <summary>
        /// 出力オプション値を行単位でオフセットする
        /// </summary>
        /// <param name="offsetRowCnt">オフセット行数</param>
        public override void Offset(int offsetRowCnt) {
            //出力オプションの変数値を行単位でオフセットさせる
            LTCell = Sheet.Cell(TopRowIdx + offsetRowCnt, LeftColIdx);
            // Example: B3:D5 offset by 2 becomes B5:D7; a negative count moves the range up.
            RBCell = Sheet.Cell(BottomRowIdx + offsetRowCnt, RightColIdx);
        }


        protected void UpdateRange(string value) {
            // A single-cell address gives equal corners.
            var rng = Sheet.Range(value);
            this.LTCell = rng.FirstCell();
            this.RBCell = rng.LastCell();
        }


        /// <summary>
        /// 出力オプションの複製を作成して返却する
        /// </summary>
        /// <returns>複製作成した出力オプション</returns>
        public override object Clone() {
            // The corners are fetched again by address, so the copy starts at the same position
            // but can be offset without moving the original.
            var newObj = base.Clone() as XlOutputRangeOptionItem;
            newObj.LTCell = Sheet.Cell(this.LTCell.Address);
            newObj.RBCell = Sheet.Cell(this.RBCell.Address);
            return newObj;
        }


    }
}
