/*
 * Reads an output option sheet into XlOutputOption, adding one XlBlockOutputOption per top-level
 * block. The header row is the one whose column A reads 区分, and the item-name column is found in
 * that row. Starting two rows below it, each block begins at a non-blank column A cell, whose cell
 * range gives the block's rows. Labelled cells between column A and the item column open nested
 * sub-blocks. Each row's item name, with the value in the next column, becomes an option item.
 * Progress and errors go through the template's FireMsg.
 */
using ClosedXML.Excel;
using Melmevan.Events;
using System;
using System.Collections.Generic;
using System.Text;

namespace Melmevan.Excel {
    /// <summary>
    /// 出力オプションシートのパーサー
    /// </summary>
    public class XlOutputOptionParser {

        /// <summary>
        /// 出力元となるExcelテンプレートファイル
        /// </summary>
        public XlTemplate XlTpl { get; set; }

        /// <summary>
        /// OutputOptionSheetを解析して取得した出力テンプレートブロック単位の出力オプションコレクション
        /// </summary>
        public XlOutputOption OutputOption { get; protected set; }
                
        /// <summary>
        /// 出力オプション設定シート
        /// </summary>
        public IXLWorksheet OutputOptionSheet { get; protected set; }

        /// <summary>
        /// OutputOptionSheetが含まれるExcelブック
        /// </summary>
        protected XLWorkbook Workbook { get { return XlTpl.Workbook; }}

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="xlTpl">出力オプションシートが含まれるExcelブック</param>
        public XlOutputOptionParser(XlTemplate xlTpl) {
            XlTpl = xlTpl;
        }

        /// <summary>
        /// 出力オプションシートの解析を行う
        /// </summary>
        /// <param name="outputOptSheetName"></param>
        public virtual void ParseOutputOption (string outputOptSheetName){

            // OutputOption is replaced on every call; a blank sheet name skips the lookup.
            OutputOption = new XlOutputOption();

            if (outputOptSheetName.Trim() != "") {            
                OutputOptionSheet = XlTpl.GetSheet(outputOptSheetName);
                // A missing sheet is reported as an error and leaves the option empty instead of
                // throwing.
                if (OutputOptionSheet == null) {
                    XlTpl.FireMsg(string.Format(Resource.XlTplOutputOptionSheetXxNotFound, outputOptSheetName), ProcessMsgKind.Error);
                }
            }

            if (OutputOptionSheet == null) {//出力オプションシートが指定されなかったとき
                return;
            }
            XlTpl.FireMsg(Resource.XlTplLoadingOutputOption, ProcessMsgKind.Info);

            int kindTblHeadeRow = GetKindTblHeaderRowIdx();
            int itemNameCol = GetItemNameColIdx(kindTblHeadeRow);

            int blockStRow = kindTblHeadeRow+2;//区分表＆項目見出し行以下のデータ行を取得

            // Each block starts on the row after the previous block's last row; parsing stops at
            // the first blank column A cell.
            while (blockStRow > 0) {
                XlBlockOutputOption blokOpt = ParseOutputOption(blockStRow,itemNameCol);
                if (blokOpt == null) {//出力範囲が空データであれば構文解析を終了して結果を返却する
                    break;
                }
                OutputOption.Add(blokOpt);
                blockStRow = blokOpt.EndRowIdx+1;
            }
            XlTpl.FireMsg(Resource.XlTplParseOutputOptionDone, ProcessMsgKind.Info);
        }

        /// <summary>
        /// 出力オプションブロック区分見出しの行番号を取得
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        protected virtual int GetKindTblHeaderRowIdx() {
            // Column A is checked from row 1 up to, but not including, the last used row.
            int lastRow = OutputOptionSheet.LastRowUsed().RowNumber();

            for (int lr = 1; lr < lastRow; lr++) {
                if (OutputOptionSheet.Cell(lr, 1).GetString() == "区分") {
                    return lr;
                }
            }
            throw new Exception(OutputOptionSheet.Name + "の設定が正しくありません\n「区分」行を見つかりませんでした");
        }

        protected virtual int GetItemNameColIdx(int kindTblHeaderRowIdx) {
            // Scans the header row up to column 99, jumping past the whole range GetCellRange
            // returns for each cell, so a merged heading is read once; only a string value can
            // match.
            for (int cl = 1; cl < 100;) {
                var cell = OutputOptionSheet.Cell(kindTblHeaderRowIdx, cl);
                if (cell.Value as string == XlOptionName.OptionItemName) {
                    return cl;
                }
                cl = XlUtils.GetCellRange(cell).LastColumn().ColumnNumber()+1;
            }
            throw new Exception(OutputOptionSheet.Name + "の設定が正しくありません\n「設定項目」列を見つかりませんでした");
        }


        /// <summary>
        /// blkIdで指定した区分の出力オプション定義を行ごとに読み取り、
        /// blkId区分の出力オプションを返します。
        /// </summary>
        /// <param name="blockRowIdx">出力オプション区分,開始行</param>
        /// <param name="itemNameColIdx"></param>
        /// <returns></returns>
        protected virtual XlBlockOutputOption ParseOutputOption(int blockRowIdx, int itemNameColIdx) {


            var tankeyCell = OutputOptionSheet.Cell(blockRowIdx, 1);
            // A null result ends the loop in ParseOutputOption(string).
            if (tankeyCell.GetString() == "") {
                return null;
            }


            var kind1Opt = new XlBlockOutputOption(XlUtils.GetCellRange(tankeyCell));

            ParseKind1Item(kind1Opt, itemNameColIdx);
            return kind1Opt;
        }


        protected virtual void ParseKind1Item(XlBlockOutputOption kind1Opt, int itemNameColIdx) {
            // The stack holds the chain of block options that contain the current row, with the
            // outermost at the bottom.
            var kindOptStack = new Stack<XlBlockOutputOption>();
            kindOptStack.Push(kind1Opt);

            for (int r = kind1Opt.StartRowIdx; r <= kind1Opt.EndRowIdx; r++) {
                var kind1ItemName = OutputOptionSheet.Cell(r, itemNameColIdx).GetString().Trim();
                if (kind1ItemName == "") {
                    continue;
                }
                var blockOpt = GetOwnerBlockOption(r, itemNameColIdx,kindOptStack);
                var kind1Item = ParseItem(blockOpt, kind1ItemName, r, itemNameColIdx);
                // Items with a null result, such as range items with an empty value, are not
                // added.
                if (kind1Item == null) {
                    continue;
                }
                blockOpt.AddItem(kind1Item);
            }
        }

        protected virtual XlBlockOutputOption GetOwnerBlockOption(int r, int itemNameColIdx, Stack<XlBlockOutputOption> optStack) {
            //今の行が適用範囲外のオプションブロックをスタックから取り除く
            while (optStack.Count > 0) {
                if (optStack.Peek().EndRowIdx >= r) {
                    break;
                }
                optStack.Pop();
            }
            if (optStack.Count == 0) {
                return null;
            }


            //次のオプションブロック区分列から設定項目列までの間のセル結合しているセルにブロック区分が指定されてるときそのセル組み合わせ部分をオプションブロックを生成
            for (int blockColIdx = optStack.Peek().EndColIdx + 1; blockColIdx < itemNameColIdx;) {
                var columnCell = OutputOptionSheet.Cell(r, blockColIdx);
                var blockCell = XlUtils.GetCellRange(columnCell);

                if (!String.IsNullOrEmpty(blockCell.FirstCell().GetString())) {
                    var blkOpt = optStack.Peek().CreateSubBlockOpt(blockCell);
                    optStack.Push(blkOpt);
                }

                // The scan jumps past the last column of the (merged) range.
                blockColIdx = blockCell.LastColumn().ColumnNumber() + 1;

            }
            return optStack.Peek();
        }


        protected virtual XlOutputOptionItem ParseItem(XlBlockOutputOption blockOpt, string itemName, int rowIdx, int itemNameColIdx) {
            // The value is the cell right of the item-name column.
            var itemValueStr = OutputOptionSheet.Cell(rowIdx, itemNameColIdx + 1).GetString();
            return ParseOutputOptionItem(blockOpt, itemName, itemValueStr);
        }


        protected virtual XlOutputOptionItem ParseOutputOptionItem(XlBlockOutputOption blockOpt, string itemName, string itemValue) {

            switch (itemName) {
                case XlOptionName.OutputRange:
                case XlOptionName.TblHeader:
                case XlOptionName.TblDataRow:
                case XlOptionName.PageBreakTitleRow:
                    // Range-type items with an empty value are dropped; otherwise the sheet comes
                    // from the root option's OutputSheet item.
                    if (string.IsNullOrEmpty(itemValue)) {
                        return null;
                    }
                    var outputSheetName = blockOpt.Root.GetString("",XlOptionName.OutputSheet, "");
                    if (string.IsNullOrEmpty(outputSheetName)) {
                        // Without an output sheet name the value stays a plain item; a named sheet
                        // that does not exist throws.
                        break;
                    }
                    IXLWorksheet targetSheet = null;
                    if (!Workbook.TryGetWorksheet(outputSheetName, out targetSheet)) {
                        throw new Exception(string.Format(Resource.XlTplOutputOptionSheetXxNotFound, outputSheetName));
                    }
                    return new XlOutputRangeOptionItem(targetSheet,itemName,itemValue);
                
                // Page-break settings are stored on the block option and are also kept as plain
                // items; a non-numeric padding height makes int.Parse throw.
                case XlOptionName.PageBreak:
                    blockOpt.PageBreakType = ParsePageBreakType(itemValue);                    
                    break;
                case XlOptionName.PageBreakPaddingRowHeight:
                    blockOpt.PageBreakPaddingRowHeight = int.Parse(itemValue);
                    break;

            }
            return new XlOutputOptionItem(itemName, itemValue);
        }


        /// <summary>
        /// Any text not listed, including an empty value, maps to Auto.
        /// </summary>
        protected virtual XlPageBreakType ParsePageBreakType(string itemValue) {
            switch (itemValue) {
                case "強制挿入":
                    return XlPageBreakType.InsertForce;
                case "1番目強制挿入":
                    return XlPageBreakType.InsertForceFirst;
                case "2番目以降強制挿入":
                    return XlPageBreakType.InsertFromSecond;
                case "現在のページに収まれない場合挿入":
                    return XlPageBreakType.InsertIfOverCurrentPage;
                case "無視":
                    return XlPageBreakType.Ignore;
                default:
                    return XlPageBreakType.Auto;
            }
        }



    }
}
