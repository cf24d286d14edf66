/*
 * Loads an Excel workbook through ClosedXML as a report template, reads its output-option sheet
 * into a tree of output blocks, and fills cells, page headers and footers by replacing
 * "{name|modifier(args)}" placeholders with values from XlOutputData. Load has to run first. It
 * opens the workbook with calculation switched to manual, creates the split-sheet saver and parses
 * the options, and most other members rely on Workbook, OutputOption or OutputOptionSheet being
 * set by it. Placeholder text is rewritten repeatedly until it stops changing, and any modifier
 * after the bar is looked up by name in modifierDict and run on the value. The row-copy,
 * merged-range, picture and border helpers build output blocks on the template, temporary and
 * split sheets, and each split sheet is saved on its own and then deleted. Nested classes place
 * images into blocks and forward block-parsing calls back to this template.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows.Forms;
using ClosedXML.Excel;
using Melmevan;
using Melmevan.Events;
using Melmevan.Excel.Modifiers;
using ClosedXML.Excel.Drawings;


namespace Melmevan.Excel
{
    /// <summary>
    /// エクセルテンプレートオブジェクトをファイルから読み込みます。
    /// </summary>
    public class XlTemplate
    {
        /// <summary>
        /// Raised only through FireMsg, which invokes it with the null-conditional operator, so
        /// with no subscriber the messages are simply dropped.
        /// </summary>
        public event EventHandler<ProcessMsgEventArgs> MsgUpdated;
        /// <summary>
        /// Every use in this class goes through "?.", so leaving StepMng null just skips the
        /// progress text and changes nothing else.
        /// </summary>
        public ProgressStepMng StepMng { get; set; }


        /// <summary>ロードする毎にガーベージコレクションを実施するメモリ使用量（ＭＢ単位）閾値 </summary>
        public int GCLimition { get; set; } = 90;


        /// <summary> テンプレート名取得 </summary>
        public string Name { get; protected set; }

        /// <summary> テンプレートファイル名取得 </summary>
        public string FullFilename { get; protected set; }

        /// <summary> エクセルワークブック取得 </summary>
        public XLWorkbook Workbook { get; protected set; }

        /// <summary> 分割されたシートへの保存オリジナル </summary>
        public SplitSheetSaver SplitSheetSaver { get; protected set; }

        /// <summary> 出力オプションのエクセルワークシート取得 </summary>
        public IXLWorksheet OutputOptionSheet { get; protected set; }

        /// <summary> 出力オプション取得 </summary>
        public XlOutputOption OutputOption { get; protected set; }

        /// <summary> ブロック管理取得 </summary>
        public XlBlockManager BlockManager { get; protected set; }

        /// <summary> 分割された現在の出力用のテンプレートのシート取得 </summary>
        public IXLWorksheet CurrentOutTplSheet { get; protected set; }

        /// <summary> ファイル名に使用できない文字の変更文字を提供する関数取得設定 </summary>
        public Func<string, string> SplitSheetFileNameGenerator { get; set; } = (string sheetName) => 
        {
            // Default mapping from a split sheet name to a file name. Load passes SplitSheetSaver
            // a lambda that reads this property on every call, so a generator assigned after Load
            // is still the one used when a sheet is saved.
            return IOUtils.GetSafeFilename(sheetName);
        };

        /// <summary> ドローイング名生成オブジェクト取得 </summary>
        public XlDrawingNameGenerator DrawingNameGenerator { get; protected set; }

        /// <summary> 丸マーク取得設定 </summary>
        public string Circle { get; set; } = "○";

        /// <summary> ハイフンマーク取得設定 </summary>
        public string Hyphen { get; set; } = "-";

        /// <summary> 修正オブジェクトディクショナリ取得設定 </summary>
        protected Dictionary<string, XlAbstractModifier> modifierDict { get; set; } = new Dictionary<string, XlAbstractModifier>();

        /// <summary> 変数にマッチする正規表現 </summary>
        protected Regex InnerVarRegex = new Regex(@"\{([^\{]*?)\}");

        /// <summary> 変数修正子にマッチする正規表現 </summary>
        protected Regex VarModifierRegex = new Regex(@"([^\|]*)(?:\|([^\|]*))?");

        /// <summary> 修正子名、修正子引数にマッチする正規表現 </summary>
        protected Regex ModifierArgsRegex = new Regex(@"([^(]+)(?:\(([^\)]*)\))?");

        /// <summary> 次のテンポラリシートＩＤ取得 </summary>
        private long nextTmpSheetId = 1;

        /// <summary> シートに貼り付けるデータブロック数の一定を超えると、新しいシートを作成して残り分を貼り付けるとき、ブロック数の上限値 </summary>
        public static int InertTableRowBatchSize = 50;

        /// <summary> データブロックをシートに貼り付けていくとき、ブロック数の一定を超えると、Excelによる再計算事象を発生させてメモリを解放するとき、ブロック数の上限値 </summary>
        public static int ApplyDataBlockBatchSize = 50;



        /// <summary> 出力シートの数が上限に達すると、新しいテンプレートシートへ出力して、これまでのテンプレートシート出力を一時スレッドで転送する時、転送スレッド数の上限値 </summary>
        public static int SpeedUpSplitTmpSheetMaxCount = 30;

        /// <summary> 出力シートの行数が上限に達すると、新しいテンプレートシートへの出力へ切り替わる時、出力シート行数の上限値 </summary>
        public static int SpeedUpTmpSheetMaxRowCount = 2000;


        /// <summary> ページサイズ取得設定 </summary>
        protected SizeF _pageSize;


        /// <summary> Excelのシート１シートあたりの最大行数取得 </summary>
        private int _maxRowCountPerXlSheet = 15000;


        #region コンストラクタ

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public XlTemplate()
        {
            // The block manager gets a back reference to this template, and the parse helpers
            // later use it to register root blocks and to find the first block of each sheet.
            BlockManager = new XlBlockManager(this);  // ブロック管理オブジェクト生成

            DrawingNameGenerator = new XlDrawingNameGenerator();  // ドローイング名生成オブジェクト生成

            // The method is virtual and runs from the base constructor, so an override runs before
            // any subclass constructor body and cannot depend on state that body sets.
            RegistDefaultModifier();    // デフォルト修正子を登録
        }

        #endregion


        #region 修正子

        /// <summary>
        /// 修正子を登録します。
        /// </summary>
        /// <param name="modifier">修正子</param>
        public virtual void RegistModifier(XlAbstractModifier modifier)
        {
            // Keyed by the modifier's own Name through the indexer. Registering a second modifier
            // under the same name replaces the first without an error.
            modifierDict[modifier.Name] = modifier;
        }

        /// <summary>
        /// 名称で指定した修正子を取得します。
        /// </summary>
        /// <param name="name">修正子名</param>
        /// <returns>修正子。</returns>
        public virtual XlAbstractModifier GetModifier(string name)
        {
            // An unknown name gives null rather than an exception. Modify relies on this to report
            // the name as an error message and keep the value unchanged.
            if (!modifierDict.ContainsKey(name)) { return null; }
            return modifierDict[name];
        }

        /// <summary>
        /// デフォルト修正子を登録します。
        /// </summary>
        protected virtual void RegistDefaultModifier()
        {
            // The modifiers are stored by name, so a subclass can replace one of them by
            // registering its own modifier with the same Name after calling the base method.
            RegistModifier(new XlConvertIfModifier(this));          // 文字列に対して、引数で指定した文字列と同じであれば、文字列置換する修正子
            RegistModifier(new XlConvertNumModifier(this));         // 文字列に対して、引数で指定した文字列と同じであれば、文字列置換する修正子
            RegistModifier(new BoolToCSModifier(this));             // 真偽に対して、真偽出力文字列にデフォルト的な記号を出力させる修正子
            RegistModifier(new XlBoolToCHModifier(this));           // 真偽に対して、丸マーク無し文字に変換する修正子
            RegistModifier(new XlBoolToModifer(this));              // 真偽に対して、真偽出力文字列に変換する修正子
            RegistModifier(new XlZeroToHyphenModifier(this));       // 文字列に対して、「０」文字列を引数指定の「ハイフン」文字列に置換する修正子
            RegistModifier(new XlSameToHyphenModifier(this));       // 文字列に対して、前と同じ文字列を引数指定の「ハイフン」文字列に置換する修正子
        }

        #endregion


        /// <summary>
        /// 処理状態を通知します。
        /// </summary>
        /// <param name="evtArgs">通知引数。</param>
        public virtual void FireMsg(string msg, ProcessMsgKind kind = ProcessMsgKind.Info)
        {
            // The kind defaults to Info. Modify and GetBlockRange pass Error to report problems in
            // the template without stopping the run.
            var evtArgs = new ProcessMsgEventArgs(msg, kind);
            MsgUpdated?.Invoke(this, evtArgs);
        }


        #region 読込・保存・解放


        /// <summary>
        /// ファイルからエクセルワークブックを読み込み初期化設定を行います。
        /// （出力オプションシート名がファイル名と同じ場合の出力設定を読み込みます）
        /// </summary>
        public virtual void Load(string filename)
        {
            // The option sheet name is the file name without its extension, so "report.xlsx" looks
            // for an option sheet named "report".
            Load(filename, Path.GetFileNameWithoutExtension(filename));
        }

        /// <summary>
        /// ファイルからエクセルワークブックを読み込み初期化設定を行います。
        /// （出力オプションシート名を引数で指定する場合に使用）
        /// </summary>
        public virtual void Load(string fullFilename, string outputOptSheetName)
        {
            // FullFilename and Name are assigned before the try block, so they hold the new file's
            // values even when the load below fails.
            FullFilename = fullFilename;

            Name = Path.GetFileNameWithoutExtension(fullFilename);          // テンプレート名設定（ファイル名から拡張子を除く）
            try
            {
                FireMsg( // 通知
                    string.Format(Resource.XlTplLoadFileXx, Path.GetFileNameWithoutExtension(fullFilename)),
                    ProcessMsgKind.Info
                    );
                // The workbook is opened from the given path. TryToSave later calls Save with no
                // path, which writes back to this same file.
                Workbook = new XLWorkbook(fullFilename)  // エクセルシートを開く
                {
                    CalculateMode = XLCalculateMode.Manual,     // ブック再計算制御（手動）
                    CalculationOnSave = false,                  // 保存ごとに再計算しない
                    ForceFullCalculation = false,               // 再計算強制フラグＯＦＦ
                    FullCalculationOnLoad = false,              // 開いたときに再計算しない
                };

                // 分割されたシートはテンプレートと同じフォルダへ１シートずつ保存する
                SplitSheetSaver = new SplitSheetSaver(Path.GetDirectoryName(Path.GetFullPath(fullFilename)),
                    (sheetName) => SplitSheetFileNameGenerator(sheetName));

                // The order matters. The parser reads sheets from Workbook, which must already be
                // open, and SetWorkProperties reads the OutputOption that this call assigns.
                ParseOutputOption(outputOptSheetName);          // 出力オプションを解析する

                SetWorkProperties();                // エクセルワークプロパティを設定する
            }
            catch(Exception ex)
            {
                // On any failure the half-opened workbook is disposed and cleared before the
                // exception is rethrown, so callers see Workbook as null. SplitSheetSaver and any
                // option values already assigned are left as they are.
                this.Workbook?.Dispose();       // エクセルワークブックオブジェクトを解放
                this.Workbook = null;           // nullを設定
                throw;                          // 例外を再送出
            }
        }


        /// <summary>
        /// エクセルワークプロパティを設定します
        /// </summary>
        protected virtual void SetWorkProperties()
        {
            // Without a "共通設定" block the document properties stored in the file are left
            // untouched.
            XlBlockOutputOption commonOpt = OutputOption.FindBlockOption("共通設定");
            if (commonOpt == null) { return; }

            // Once the block exists, all eight properties are assigned, each read with an empty
            // first argument and an empty last argument.
            Workbook.Properties.Title = commonOpt.GetString("", "タイトル", "");
            Workbook.Properties.Subject = commonOpt.GetString("", "サブタイトル", "");
            Workbook.Properties.Category = commonOpt.GetString("", "分類", "");
            Workbook.Properties.Author = commonOpt.GetString("", "作成者", "");
            Workbook.Properties.LastModifiedBy = commonOpt.GetString("", "更新者", "");
            Workbook.Properties.Manager = commonOpt.GetString("", "管理者", "");
            Workbook.Properties.Company = commonOpt.GetString("", "会社名", "");
            Workbook.Properties.Comments = commonOpt.GetString("", "コメント", "");
        }


        #endregion


        #region クロールブックのアクション


        /// <summary>
        /// エクセルレンジの左端列インデックスを取得します。
        /// </summary>
        /// <param name="rng">対象エクセルレンジ</param>
        /// <returns>エクセルレンジの左端列のインデックス</returns>
        public virtual int GetLeftColIdx(IXLRange rng)
        {
            // ClosedXML numbers rows and columns from 1. This method and the three that follow
            // feed the 1-based bounds that InitSubBlock and the table builders pass to SetRange.
            return rng.FirstColumn().ColumnNumber();
        }


        /// <summary>
        /// エクセルレンジの右端列インデックスを取得します。
        /// </summary>
        /// <param name="rng">対象エクセルレンジ</param>
        /// <returns>エクセルレンジの右端列のインデックス</returns>
        public virtual int GetRightColIdx(IXLRange rng)
        {
            return rng.LastColumn().ColumnNumber();
        }


        /// <summary>
        /// エクセルレンジの上端行インデックスを取得します。
        /// </summary>
        /// <param name="rng">対象エクセルレンジ</param>
        /// <returns>エクセルレンジの上端行のインデックス</returns>
        public virtual int GetTopRowIdx(IXLRange rng)
        {
            return rng.FirstRow().RowNumber();
        }


        /// <summary>
        /// エクセルレンジの下端行インデックスを取得します。
        /// </summary>
        /// <param name="rng">対象エクセルレンジ</param>
        /// <returns>エクセルレンジの下端行のインデックス</returns>
        public virtual int GetBotRowIdx(IXLRange rng)
        {
            return rng.LastRow().RowNumber();
        }


        /// <summary>
        /// エクセルシートの使用済み最右列インデックスを取得します。
        /// </summary>
        /// <param name="sheet">対象エクセルシート</param>
        /// <remarks>名前のパターンで除外されてるセルも取得に含める</remarks>
        /// <returns>エクセルシートの使用済み最右列インデックス</returns>
        public virtual int GetUsedRightColIdx(IXLWorksheet sheet)
        {
            // A sheet with no used cells gives 1, here and in the three below, so its used range
            // is A1.
            return sheet.ColumnsUsed().LastOrDefault()?.ColumnNumber() ?? 1;
        }


        /// <summary>
        /// エクセルシートの使用済み最左列インデックスを取得します。
        /// </summary>
        /// <param name="sheet">対象エクセルシート</param>
        /// <remarks>名前のパターンで除外されてるセルも取得に含める</remarks>
        /// <returns>エクセルシートの使用済み最左列インデックス</returns>
        public virtual int GetUsedLeftColIdx(IXLWorksheet sheet)
        {
            return sheet.ColumnsUsed().FirstOrDefault()?.ColumnNumber() ?? 1;
        }


        /// <summary>
        /// エクセルシートの使用済み最下行インデックスを取得します。
        /// </summary>
        /// <param name="sheet">対象エクセルシート</param>
        /// <remarks>名前のパターンで除外されてるセルも取得に含める</remarks>
        /// <returns>エクセルシートの使用済み最下行インデックス</returns>
        public virtual int GetUsedBotRowIdx(IXLWorksheet sheet)
        {
            return sheet.RowsUsed().LastOrDefault()?.RowNumber() ?? 1;
        }


        /// <summary>
        /// エクセルシートの使用済み最上行インデックスを取得します。
        /// </summary>
        /// <param name="sheet">対象エクセルシート</param>
        /// <remarks>名前のパターンで除外されてるセルも取得に含める</remarks>
        /// <returns>エクセルシートの使用済み最上行インデックス</returns>
        public virtual int GetUsedTopRowIdx(IXLWorksheet sheet)
        {
            // RowsUsed is enumerated in sheet order, so the first entry is the topmost used row.
            // An empty sheet falls back to row 1.
            return sheet.RowsUsed().FirstOrDefault()?.RowNumber() ?? 1;
        }


        /// <summary>
        /// エクセルワークブックのシートの数を取得します。
        /// </summary>
        /// <returns>エクセルワークブックのシートの数</returns>
        public virtual int GetSheetCount()
        {
            // The count includes the output-option sheet and any "_tmp_" sheets added by
            // NewTmpSheet.
            return Workbook.Worksheets.Count;
        }


        /// <summary>
        /// エクセルワークブックからシート名で指定したエクセルシートを取得します。
        /// </summary>
        /// <param name="sheetName">エクセルシート名</param>
        /// <returns>エクセルワークブックからシート名で指定したエクセルシート</returns>
        public virtual IXLWorksheet GetSheet(string sheetName)
        {
            IXLWorksheet sheet = null;
            // A missing sheet name gives null instead of an exception. GetBlockRange checks for
            // this, while callers such as DuplateTplCellNumberFormat use the result directly.
            if (Workbook.TryGetWorksheet(sheetName, out sheet)) { return sheet; }
            return null;
        }


        /// <summary>
        /// エクセルワークブックからシート番号（１開始）で指定したエクセルシートを取得します。
        /// </summary>
        /// <param name="idx">シート番号（１開始）</param>
        /// <returns>エクセルワークブックからシート番号（１開始）で指定したエクセルシート</returns>
        public virtual IXLWorksheet GetSheetAt(int idx)
        {
            // The position is 1-based, the same as the sheet loops elsewhere in this class that
            // run from 1 to Worksheets.Count.
            return Workbook.Worksheet(idx);
        }


        /// <summary>
        /// エクセルシートの使用済みセルレンジを取得します。
        /// </summary>
        /// <param name="sheet">セルレンジを取得するエクセルシート</param>
        /// <returns>エクセルシートの使用済みセルレンジ</returns>
        public virtual IXLRange GetUsedRange(IXLWorksheet sheet)
        {
            // Built from the used-row and used-column extremes; an empty sheet gives A1.
            return sheet.Range(
                    GetUsedTopRowIdx(sheet),
                    GetUsedLeftColIdx(sheet),
                    GetUsedBotRowIdx(sheet),
                    GetUsedRightColIdx(sheet)
                );
        }


        /// <summary>
        /// レンジのアドレス文字列を取得します。
        /// </summary>
        /// <param name="sheet">対象のエクセルシート</param>
        /// <param name="topRowIdx">上端行インデックス</param>
        /// <param name="leftColIdx">左端列インデックス</param>
        /// <param name="bottomRowIdx">下端行インデックス</param>
        /// <param name="rightColIdx">右端列インデックス</param>
        public virtual string GetRangeAddress(IXLWorksheet sheet, int topRowIdx, int leftColIdx, int bottomRowIdx, int rightColIdx)
        {
            // Adding an empty string calls the range address's ToString. CheckBlockOverlap and
            // CheckInParentBlock put this text into their messages.
            return sheet.Range(topRowIdx, leftColIdx, bottomRowIdx, rightColIdx).RangeAddress + "";
        }


        /// <summary>
        /// 指定したレンジを文字列としてセットするセル範囲に設定します。
        /// </summary>
        /// <param name="sheet">操作対象のエクセルシート</param>
        /// <param name="topRowIdx">セル範囲指定の上端行インデックス</param>
        /// <param name="leftColIdx">セル範囲指定の左端列インデックス</param>
        /// <param name="bottomRowIdx">セル範囲指定の下端行インデックス</param>
        /// <param name="rightColIdx">セル範囲指定の右端列インデックス</param>
        public virtual void SetRangeAsString(IXLWorksheet sheet, int topRowIdx, int leftColIdx, int bottomRowIdx, int rightColIdx)
        {
            // Marks the whole rectangle as text, so values written into it later are stored as
            // strings instead of being converted.
            sheet.Range(topRowIdx, leftColIdx, bottomRowIdx, rightColIdx).DataType = XLDataType.Text;
        }

        /// <summary> 
        /// 現在のエクセルワークブックを指定したファイルに保存します。
        /// </summary>
        public virtual void SaveTo(string filename, bool calculate = false)
        {
            // 進捗管理用
            StepMng?.UpdateStep(Resource.XlTplSavingToFile, "");
            // DoEvents lets the window process the progress update before SaveWorkbook, which can
            // block the UI thread for some time.
            Application.DoEvents();

            // エクセルワークブック保存
            this.SaveWorkbook(filename, calculate);
        }

        /// <summary> 
        /// 現在のエクセルワークブックの保存を実行します。
        /// </summary>
        public virtual void SaveWorkbook(string filename, bool calculate = false)
        {
            // Formula evaluation and the calculation chain follow the calculate flag together, and
            // package validation is always off.
            var saveOptions = new SaveOptions()
            {
                EvaluateFormulasBeforeSaving = calculate,
                GenerateCalculationChain = calculate,
                ValidatePackage = false
            };

            // SaveAs writes to the given path. The loaded template file is not touched.
            Workbook.SaveAs(filename, saveOptions);
        }


        /// <summary>
        /// エクセルワークブックをコピーして、別インスタンスを生成して返します
        /// </summary>
        /// <param name="srcWb">ソースエクセルワークブック</param>
        /// <returns>生成されたエクセルワークブック</returns>
        public virtual XLWorkbook CopyWorkbook(XLWorkbook srcWb)
        {
            // GetTempFileName creates an empty file, and adding ".xlsx" gives a different path.
            // The source is saved there and reopened, which gives an independent copy of the whole
            // workbook.
            string tmpFilename = Path.GetTempFileName() + ".xlsx";
            srcWb.SaveAs(tmpFilename);

            return XLWorkbook.OpenFromTemplate(tmpFilename);
        }


        /// <summary>
        /// エクセルシートをコピーします。
        /// </summary>
        /// <param name="srcSheet">コピー元のエクセルシート</param>
        /// <param name="insertAtBefore">コピー後の挿入指定します</param>
        /// <param name="newName"></param>
        /// <returns>コピーされたエクセルシート</returns>
        public virtual IXLWorksheet CopyWorkSheet(IXLWorksheet srcSheet, bool insertAtBefore, string newName = "")
        {
            // With no name given, the copy takes the next free "(n)" suffix. For example, with
            // "Data(2)" and "Data(5)" in the book, copying "Data" gives "Data(6)".
            if (string.IsNullOrEmpty(newName))
            {
                int maxSheetNameNum = FindMaxSheetNameNum(srcSheet.Name);
                newName = srcSheet.Name + string.Format("({0})", (maxSheetNameNum + 1));
            }

            // Positions are 1-based. Inserting before places the copy at the source's position and
            // pushes the source one place to the right.
            int dstPos = insertAtBefore ? srcSheet.Position : (srcSheet.Position + 1);
            IXLWorksheet newSheet = srcSheet.CopyTo(newName, dstPos);
            return newSheet;
        }


        /// <summary>
        /// シート名に付与されている丸カッコ付数値の中から最大の数値を取得して返します
        /// </summary>
        /// <param name="sheetName"></param>
        /// <returns></returns>
        public virtual int FindMaxSheetNameNum(string sheetName)
        {
            // The sheet name is escaped, so characters such as "(" in it match literally. The
            // pattern is not anchored, so the name followed by "(digits)" is found anywhere inside
            // a sheet name.
            Regex reNumSuffix = new Regex(string.Format(@"{0}\((\d+)\)", Regex.Escape(sheetName)));
            int maxNum = 0;

            for (int i = 1; i <= Workbook.Worksheets.Count; i++)
            {
                var oldSheet = Workbook.Worksheet(i);

                var numFmtMatch = reNumSuffix.Match(oldSheet.Name);
                if (numFmtMatch.Success)
                {
                    var numStr = numFmtMatch.Groups[1].Value;
                    int num = 0;
                    // TryParse skips digit runs that do not fit in an int, so such names never
                    // raise the maximum.
                    if (int.TryParse(numStr, out num))
                    {
                        if (num > maxNum) { maxNum = num; }
                    }
                }
            }

            // The result is 0 when no numbered copy exists, so the first automatic copy of "Data"
            // is named "Data(1)".
            return maxNum;
        }


        /// <summary> 
        /// 現在のエクセルワークブックの保存を試行します。
        /// 保存先のファイルが開かれている場合などの失敗時には、
        /// ユーザー任意の処理実行の成果を踏まえて再試行できます。
        /// </summary>
        public virtual bool TryToSave(Predicate<Exception> retry)
        {
            // 進捗管理用
            this.StepMng?.UpdateDetail(Resource.XlTplSavingToFile);

            // Keeps trying until a save succeeds or the retry predicate returns false. The
            // predicate gets each exception, so it can ask the user to close the file and then
            // allow another try.
            while (true)
            {
                try
                {
                    // Save writes to the file the workbook was opened from, with no formula
                    // evaluation, no calculation chain and no package check.
                    Util.ShowWaitCursorWhile((Action)(() =>
                    {
                        // エクセルワークブック保存
                        Workbook.Save(new SaveOptions()
                        {
                            EvaluateFormulasBeforeSaving = false,     // 保存前計算ＯＦＦ
                            GenerateCalculationChain = false,               // 再計算チェーンの生成を行わない。
                            ValidatePackage = false                      // パッケージの検証を行わない
                        });
                    }));
                    return true;
                }
                catch (Exception ex)
                {
                    // A refused retry returns false instead of rethrowing, so the caller only
                    // learns that the save failed.
                    if (!retry(ex)) { return false; }
                }
            }
        }


        /// <summary> 
        /// 現在のエクセルワークブックを破棄（解放）します。
        /// </summary>
        public virtual void Close()
        {
            // エクセルワークブック破棄
            this.Workbook?.Dispose();

            // エクセルワークブック初期化
            this.Workbook = null;

            // After the workbook is released, the memory helper is asked to clean up once usage
            // passes GCLimition, which is in megabytes with a default of 90.
            Util.CleanMemoryIfOver(GCLimition);
        }

        #endregion


        #region 調整

        /// <summary>
        /// 数値を表す文字列セルに数値情報を設定します
        /// </summary>
        /// <param name="tplNumFmtDict">書式番号をキーにした書式文字列のディクショナリ</param>
        public virtual void SetNumberCellFormat(Dictionary<string, string> tplNumFmtDict)
        {
            // The whole trimmed cell text must be one brace group. Group 1 takes the name up to
            // the first bar or closing brace, so "{price|txt}" gives "price", while "x{price}"
            // does not match.
            Regex reNumFmt = new Regex(@"^\{([^\|\}]*).*\}$");


            // Sheets are walked from last to first, and the output-option sheet is skipped because
            // it holds settings rather than output.
            for (int sheetIdx = Workbook.Worksheets.Count; sheetIdx > 0; sheetIdx--)
            {
                var sheet = Workbook.Worksheets.Worksheet(sheetIdx);
                if (sheet == OutputOptionSheet) { continue; }
                var usedRng = GetUsedRange(sheet);
                int topRowIdx = usedRng.FirstRow().RowNumber();
                int botRowIdx = usedRng.LastRow().RowNumber();
                int leftColIdx = usedRng.FirstColumn().ColumnNumber();
                int rightColIdx = usedRng.LastColumn().ColumnNumber();
                // GetRangeValues takes its bounds as top, bottom, left, right and returns cell
                // text from GetString, so every element read below is a string.
                var values = GetRangeValues(sheet, topRowIdx, botRowIdx, leftColIdx, rightColIdx);
                for (int i = 0, rowIdx = topRowIdx; i < values.Length; i++, rowIdx++)
                {
                    var rows = (object[])values[i];
                    for (int j = 0, colIdx = leftColIdx; j < rows.Length; j++, colIdx++)
                    {
                        var value = ((string)rows[j])?.Trim();
                        if (value != null)
                        {
                            var numFmtMatch = reNumFmt.Match(value);
                            if (numFmtMatch.Success)
                            {
                                var tplGrp = numFmtMatch.Groups[1].Value;

                                string numFmt = "";
                                if (tplNumFmtDict.TryGetValue(tplGrp, out numFmt))
                                {
                                    // Cell(i + 1, j + 1) is relative to the used range. Since
                                    // values were read from that same range, the row i, column j
                                    // entry is the cell at rowIdx, colIdx.
                                    var cell = usedRng.Cell(i + 1, j + 1);
                                    var rng = XlUtils.GetCellRange(cell);       // 結合セルを考慮したセル範囲を取得
                                    var rngFirstAddr = rng.RangeAddress.FirstAddress;
                                    // For a merged area only its top-left cell applies the format,
                                    // to the whole merged range. The hidden cells of the merge are
                                    // skipped.
                                    if (rngFirstAddr.RowNumber == rowIdx && rngFirstAddr.ColumnNumber == colIdx)
                                    {
                                        rng.Style.NumberFormat.SetFormat(numFmt);
                                        // A rich-text cell has its trimmed text written back
                                        // through SetValue after the number format is changed.
                                        if (cell.HasRichText)
                                        {
                                            // HasRichText が false にならないように元に戻す
                                            cell.SetValue(value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
        }


        /// <summary>
        /// 元にしたテンプレートのブロック配下のセル数値形式設定を複写します
        /// </summary>
        /// <param name="srcBlock">複写元のテンプレートブロック</param>
        /// <param name="dstBlock">出力の複写先</param>
        public virtual void DuplateTplCellNumberFormat(XlBlock srcBlock, XlBlock dstBlock)
        {
            // Both blocks are walked with the source block's row and column counts, so the
            // destination needs at least the same size.
            var srcSheet = GetSheet(srcBlock.SheetName);
            var dstSheet = GetSheet(dstBlock.SheetName);

            var srcRowCount = srcBlock.RowCount;
            var srcColCount = srcBlock.ColCount;
            for (int rowIdx = 0; rowIdx < srcRowCount; rowIdx++)
            {
                for (int colIdx = 0; colIdx < srcColCount; colIdx++)
                {
                    var srcCell = srcSheet.Cell(srcBlock.TopRowIdx + rowIdx, srcBlock.LeftColIdx + colIdx);
                    var dstCell = dstSheet.Cell(dstBlock.TopRowIdx + rowIdx, dstBlock.LeftColIdx + colIdx);

                    // When the source cell has no style, the destination style is set to null and
                    // the number format is not copied.
                    if (srcCell.Style == null) {
                        dstCell.Style = null;
                        continue; 
                    }

                    // Only the number format is copied. Fonts, borders and fills on the
                    // destination stay as they are.
                    dstCell.Style.NumberFormat = srcCell.Style.NumberFormat;
                }
            }
        }

        #endregion


        #region 図面調整

        /// <summary>
        /// AddPictureメソッドで追加した図面のモードを明示して調整します
        /// </summary>
        /// <param name="img">図面オブジェクト</param>
        /// <param name="sheet">追加先のエクセルシート</param>
        /// <param name="topRowIdx">追加先レンジの上端行インデックス</param>
        /// <param name="leftColIdx">追加先レンジの左端列インデックス</param>
        /// <param name="botRowIdx">追加先レンジの下端行インデックス</param>
        /// <param name="rightColIdx">追加先レンジの右端列インデックス</param>
        /// <param name="fromOffset">左上セルからのオフセット</param>
        /// <param name="toOffset">右下セルからのオフセット</param>
        public virtual IXLPicture AddPicByMoveAndSizeMode(
            Image img,
            IXLWorksheet sheet,
            int topRowIdx,
            int leftColIdx,
            int botRowIdx,
            int rightColIdx,
            Point fromOffset,
            Point toOffset
            )
        {
            // A null image returns null and leaves the sheet unchanged.
            if (img == null) { return null; }  // 図面オブジェクトがない場合

            // The image is written to a fixed PNG path in the temp folder, loaded into the sheet,
            // and the file is deleted once the picture is placed.
            string tmpFile = Path.Combine(Path.GetTempPath(), "__xlInsertImg__.png");
            img.Save(tmpFile, System.Drawing.Imaging.ImageFormat.Png);
            IXLPicture pic = sheet.AddPicture(tmpFile);

            // Anchoring both corners gives the picture MoveAndSize placement. CopyRangeObjects
            // looks for this placement when it recreates pictures on another range.
            pic.MoveTo(
                sheet.Cell(topRowIdx, leftColIdx), fromOffset,      // 左上
                sheet.Cell(botRowIdx, rightColIdx), toOffset        // 右下
            );
            File.Delete(tmpFile);

            return pic;
        }


        /// <summary>
        /// テンプレートブロックで指定した部分に画像を挿入し、調整します。
        /// 「AddPicture」メソッドを使用した方が速度的に優位ではあるが、サイズ調整不調の場合は「SizeMode」指定をしてサイズ調整します。
        /// </summary>
        /// <param name="pblock">親ブロック</param>
        /// <param name="imgBlockName">親ブロック配下の画像ブロック名</param>
        /// <param name="imgMaker">画像を取得する関数</param>
        /// <param name="allowAdjustSize">ブロックの大きさに合わせる：true、合わせない：false</param>
        /// <returns>追加した図面オブジェクト</returns>
        public virtual IXLPicture InsertPicture(XlBlock pBlock, string imgBlockName, Func<Image> imgMaker, bool allowAdjustSize)
        {
            // The inserter looks up the image block among pBlock's inner blocks by data kind. If
            // none is found, Execute returns null without calling imgMaker.
            ImgInserter inserter = new ImgInserter(this, pBlock, imgBlockName, imgMaker, allowAdjustSize);

            return inserter.Execute();
        }

        /// <summary>
        /// テンプレートブロックで指定した部分に画像を挿入し、調整します。
        /// 「AddPicture」メソッドを使用した方が速度的に優位ではあるが、サイズ調整不調の場合は「SizeMode」指定をしてサイズ調整します。
        /// </summary>
        /// <param name="pblock">親ブロック</param>
        /// <param name="imgBlockName">親ブロック配下の画像ブロック名</param>
        /// <param name="img">挿入する画像オブジェクト</param>
        /// <param name="allowAdjustSize">ブロックの大きさに合わせる：true、合わせない：false</param>
        /// <returns>追加した図面オブジェクト</returns>
        public virtual IXLPicture InsertPicture(XlBlock pBlock, string imgBlockName, Image img, bool allowAdjustSize)
        {
            // The fixed image is wrapped in a delegate. ImgInserter.Execute disposes the image it
            // inserts, so the caller's Image is disposed after this call.
            return InsertPicture(pBlock, imgBlockName, () => img, allowAdjustSize);
        }


        /// <summary>
        /// 画像のＨｅｉｇｈｔサイズに合わせて出力シートの行を行の幅を調整します
        /// </summary>
        /// <param name="imgBlock">画像ブロック</param>
        /// <param name="img">調整に使用する元画像の図面</param>
        /// <param name="paddingName">周辺セルからの余白を指定した出力シートのオプション名</param>
        public virtual void AdjustHeightToFitImage(XlBlock imgBlock, Image img, string paddingName = "余白")
        {
            // Only the block's top row is resized. The height comes from the image height plus the
            // vertical padding in pixels, so a 100-pixel image with 5 pixels above and below sizes
            // the row for 110 pixels.
            var sheet = GetSheet(imgBlock.SheetName);
            var row = sheet.Row(imgBlock.TopRowIdx);
            var padding = imgBlock.Option.GetPadding("", paddingName);

            row.Height = XlUtils.PixelToXlRowHeight(img.Height + padding.Vertical);
        }


        /// <summary>
        /// AddPictureメソッドで追加した図面のモードを明示して調整します
        /// </summary>
        /// <param name="img">図面オブジェクト</param>
        /// <param name="sheet">追加先のエクセルシート</param>
        /// <param name="topRowIdx">追加先レンジの上端行インデックス</param>
        /// <param name="leftColIdx">追加先レンジの左端列インデックス</param>
        /// <param name="fromOffset">左上セルからのオフセット</param>
        public virtual IXLPicture AddPicByMoveMode(Image img, IXLWorksheet sheet, int topRowIdx, int leftColIdx, Point fromOffset)
        {
            // Same steps as AddPicByMoveAndSizeMode, but only the top-left corner is anchored,
            // which gives Move placement. The picture then keeps its own size when rows or columns
            // change.
            if (img == null) { return null; }  // 図面オブジェクトがない場合

            string tmpFile = Path.Combine(Path.GetTempPath(), "__xlInsertImg__.png");
            img.Save(tmpFile, System.Drawing.Imaging.ImageFormat.Png);
            IXLPicture pic = sheet.AddPicture(tmpFile);

            // 指定した行、指定した列で指定したオフセットを設定
            pic.MoveTo(sheet.Cell(topRowIdx, leftColIdx), fromOffset);  // 左上
            File.Delete(tmpFile);

            return pic;
        }


        /// <summary>
        /// 出力オプションの定義から、指定した名前の画像ブロックの最大サイズを取得します。
        /// </summary>
        /// <param name="imgBlock">画像ブロック</param>
        /// <remarks>"最大サイズ" と "回転" のオプションが必要になります。</remarks>
        /// <returns>出力オプションの指定サイズ</returns>
        public virtual Size GetImageSize(XlBlock imgBlock)
        {
            // The size comes from "最大サイズ", with -1, -1 passed as its fallback. A rotation of 90 or
            // -90 swaps width and height, so 200x100 becomes 100x200, because the rotated image
            // occupies the swapped box.
            Size size = imgBlock.Option.GetSize("", "最大サイズ", -1, -1);
            int rotation = imgBlock.Option.GetInt("", "回転");
            if (90 == Math.Abs(rotation))
            {
                size = new Size(size.Height, size.Width);
            }
            return size;
        }


        #endregion

        #region 行・列舞台のコピー機能

        /// <summary>
        /// 出力シート範囲を出力シート内指定した位置にコピーします
        /// </summary>
        /// <param name="sheet">出力シート</param>
        /// <param name="srcTopRowIdx">コピー元範囲の上端行インデックス</param>
        /// <param name="srcBotRowIdx">コピー元範囲の下端行インデックス</param>
        /// <param name="srcLeftColIdx">コピー元範囲の左端列インデックス</param>
        /// <param name="srcRightColIdx">コピー元範囲の右端列インデックス</param>
        /// <param name="sheetMaxColIdx">出力シートの使用済み右端列インデックス</param>
        /// <param name="dstRowIdx">コピー先範囲の上端行インデックス</param>
        /// <param name="copyCnt">コピー回数</param>
        public virtual void CopyRowRangeAsNewRows(IXLWorksheet sheet,
           int srcTopRowIdx, int srcBotRowIdx,
           int srcLeftColIdx, int srcRightColIdx,
           int sheetMaxColIdx, int dstRowIdx, int copyCnt)
        {
            // Rows to insert are the source height times the repeat count. For example, copying
            // rows 5 to 7 three times inserts 9 rows.
            int insCnt = (srcBotRowIdx - srcTopRowIdx + 1) * copyCnt;     // コピー回数分の行数

            // コピー先の行を挿入
            var insRng = sheet.Range(dstRowIdx, 1, dstRowIdx + insCnt - 1, sheetMaxColIdx);
            // The inserted rows run from column 1 to sheetMaxColIdx, so every used column below
            // the insertion point moves down, not just the block's own columns.
            insRng.InsertRowsAbove(insCnt, false);      // コピー先の数だけ行を挿入
            XlUtils.CorrectRowHeightAfterRngInserted(sheet, dstRowIdx, dstRowIdx + insCnt - 1);     // 挿入で下がった行の高さを補正

            IXLRange srcRng = null;
            // A source at or below the insertion point was pushed down by the insert. For example,
            // source rows 10 to 12 with 9 rows inserted at row 8 are read from rows 19 to 21.
            if (srcTopRowIdx >= dstRowIdx)
            {
                // コピー範囲が挿入位置より下の場合、挿入された行数分、位置を下げて取得
                srcRng = sheet.Range(srcTopRowIdx + insCnt, srcLeftColIdx, srcBotRowIdx + insCnt, sheetMaxColIdx);
            }
            else
            {
                // In both branches the source range runs to sheetMaxColIdx, so all used columns of
                // the rows are copied.
                srcRng = sheet.Range(srcTopRowIdx, srcLeftColIdx, srcBotRowIdx, sheetMaxColIdx);
            }

            CopyRange(srcRng, sheet, dstRowIdx, copyCnt);
        }

        /// <summary>
        /// 出力シート範囲を異なる出力シート内指定した位置にコピーします
        /// </summary>
        /// <param name="srcSheet">コピー元出力シート</param>
        /// <param name="srcTopRowIdx">コピー元範囲の上端行インデックス</param>
        /// <param name="srcBotRowIdx">コピー元範囲の下端行インデックス</param>
        /// <param name="srcLeftColIdx">コピー元範囲の左端列インデックス</param>
        /// <param name="srcRightColIdx">コピー元範囲の右端列インデックス</param>
        /// <param name="dstSheet">コピー先出力シート</param>
        /// <param name="dstSheetMaxColIdx">コピー先出力シートの使用済み右端列インデックス</param>
        /// <param name="dstRowIdx">コピー先範囲の上端行インデックス</param>
        /// <param name="copyCnt">コピー回数</param>
        public virtual void CopyRowRangeAsNewRows(IXLWorksheet srcSheet,
           int srcTopRowIdx, int srcBotRowIdx,
           int srcLeftColIdx, int srcRightColIdx,
           IXLWorksheet dstSheet, int dstSheetMaxColIdx, int dstRowIdx, int copyCnt)
        {
            // Copying within one sheet needs the shifted-source handling of the single-sheet
            // overload, so it is handed over to that method.
            if (srcSheet == dstSheet)
            {
                CopyRowRangeAsNewRows(srcSheet, srcTopRowIdx, srcBotRowIdx, srcLeftColIdx, srcRightColIdx, dstSheetMaxColIdx, dstRowIdx, copyCnt);
                return;
            }

            // 異なるシート間のコピーでは入力シートの上から作成しないので、コピー対象行数分を挿入する
            int insCnt = (srcBotRowIdx - srcTopRowIdx + 1) * copyCnt;     // コピー回数分の行数
            int dstBotRowIdx = dstRowIdx + insCnt - 1;
            // A destination sheet with no used cell gets no row insertion, and the copies are
            // written straight from dstRowIdx downward.
            if (dstSheet.LastCellUsed() != null)
            {
                // コピー先の行を挿入
                var insRng = dstSheet.Range(dstRowIdx, 1, dstBotRowIdx, dstSheetMaxColIdx);
                insRng.InsertRowsAbove(insCnt, false);      // コピー先の数だけ行を挿入
                XlUtils.CorrectRowHeightAfterRngInserted(dstSheet, dstRowIdx, dstBotRowIdx);     // 挿入で下がった行の高さを補正
            }

            // The source is read up to the destination's used right column, so both sheets are
            // copied over the same column span.
            var srcRng = srcSheet.Range(srcTopRowIdx, srcLeftColIdx, srcBotRowIdx, dstSheetMaxColIdx);
            CopyRange(srcRng, dstSheet, dstRowIdx, copyCnt);
        }

        /// <summary>
        /// セル範囲内行の高さをコピーします
        /// </summary>
        /// <param name="srcRng">コピー元のセル範囲</param>
        /// <param name="sheet">出力シート</param>
        /// <param name="dstRowIdx">コピー先の上端行インデックス</param>
        /// <param name="copyCnt">コピー回数</param>
        protected virtual void CopyRowHeight(IXLRange srcRng, IXLWorksheet sheet, int dstRowIdx, int copyCnt)
        {
            // Each repetition starts again at the source's first row while the destination row
            // keeps advancing. With 2 source rows and copyCnt 3, six destination rows get heights
            // h1, h2, h1, h2, h1, h2.
            int srcRowCnt = srcRng.RowCount();
            int dstRowIdx2 = dstRowIdx;
            for (int c = 0; c < copyCnt; c++)
            {
                var srcRowIdx = srcRng.FirstRow().RowNumber();
                for (int i = 0; i < srcRowCnt; i++)
                {
                    var srcRow = srcRng.Worksheet.Row(srcRowIdx++);
                    var dstRow = sheet.Row(dstRowIdx2++);

                    // A height is only assigned when it differs, so rows that already match are
                    // not rewritten.
                    if (dstRow.Height.CompareTo(srcRow.Height) != 0)
                    {
                        dstRow.Height = srcRow.Height;  // 行の高さが違う場合はコピー元に合わせる
                    }
                }
            }
        }

        /// <summary>
        /// セル範囲内行をコピーします
        /// </summary>
        /// <param name="srcRng">コピー元のセル範囲</param>
        /// <param name="sheet">出力シート</param>
        /// <param name="dstRowIdx">コピー先の上端行インデックス</param>
        /// <param name="copyCnt">コピー回数</param>
        protected virtual void CopyRange(IXLRange srcRng, IXLWorksheet sheet, int dstRowIdx, int copyCnt)
        {
            // Row heights are set first for all repetitions. The cell copies below do not carry
            // row heights with them.
            CopyRowHeight(srcRng, sheet, dstRowIdx, copyCnt);

            var leftColIdx = srcRng.FirstColumn().ColumnNumber();
            var rightColIdx = srcRng.LastColumn().ColumnNumber();
            int srcRowCnt = srcRng.RowCount();
            int dstRowIdx2 = dstRowIdx;

            for (int i = 0; i < copyCnt; i++)
            {
                // Each repetition is placed directly under the previous one, srcRowCnt rows lower,
                // over the same columns as the source.
                IXLRange dstRng = sheet.Range(dstRowIdx2, leftColIdx, dstRowIdx2 + srcRowCnt - 1, rightColIdx);
                // CopyTo carries values, formulas and formats for the whole block.
                srcRng.CopyTo((IXLRangeBase)dstRng);    // コピー先へコピー

                // スタイルをコピー
                var srcRangeFirstRow = srcRng.Row(1);
                // Only the first row of each copy has its style and plain value applied again.
                // Later rows keep what CopyTo produced.
                var dstRangeFirstRow = dstRng.Row(1);
                // Cell(j) is relative to the range's first column, so the loop runs over the
                // range's own column count.
                for (int j = 1; j <= rightColIdx - leftColIdx + 1; j++)
                {
                    // The same column offset j is used on both sides, so the source and
                    // destination cells line up even when the two ranges sit on different sheets.
                    var srcCell = srcRangeFirstRow.Cell(j);
                    var dstCell = dstRangeFirstRow.Cell(j);
                    CopyStyle(srcCell.Style, dstCell.Style);

                    // 値もコピー（数式はCopyToで複写済みのため上書きしない）
                    if (!srcCell.HasFormula) { dstCell.Value = srcCell.Value; }
                }

                // Moves the next repetition's top row down by the height of one source block.
                dstRowIdx2 += srcRowCnt;
            }
        }

        /// <summary>
        /// エクセルスタイル情報をコピーします。
        /// </summary>
        /// <param name="src">参照元スタイル</param>
        /// <param name="dst">コピー先スタイル</param>
        public virtual void CopyStyle(IXLStyle src, IXLStyle dst)
        {
            // Only borders, font and fill are copied. Number format, alignment and protection of
            // the destination stay as they are.
            CopyBorder(src, dst);

            // The font is assigned as one object, so name, size, colour and the other font
            // settings all follow the source.
            dst.Font = src.Font;

            // FillからPattern～系をコピーしないと背景色が変わらないセルが残る
            CopyFill(src.Fill, dst.Fill);
        }


        /// <summary>
        /// エクセルスタイル情報の罫線部分のみをコピーします。
        /// </summary>
        /// <param name="src">参照元スタイル</param>
        /// <param name="dst">コピー先スタイル</param>
        public virtual void CopyBorder(IXLStyle src, IXLStyle dst)
        {
            // なぜか、罫線がｗセル結合セルの一部しかされないので、下罫線を個別に設定
            dst.Border.SetLeftBorder(src.Border.LeftBorder);
            // All four edges are set one at a time, each from the matching edge of the source.
            dst.Border.SetTopBorder(src.Border.TopBorder);
            dst.Border.SetRightBorder(src.Border.RightBorder);
            dst.Border.SetBottomBorder(src.Border.BottomBorder);
        }

        /// <summary>
        /// エクセルスタイル情報のフィル部分のみをコピーします。
        /// </summary>
        /// <param name="src">参照元スタイル</param>
        /// <param name="dst">コピー先スタイル</param>
        public virtual void CopyFill(IXLFill src, IXLFill dst)
        {
            // The background colour, pattern colour and pattern type are copied together. Copying
            // only the background colour would leave the destination's old pattern settings in
            // place.
            dst.SetBackgroundColor(src.BackgroundColor);
            dst.SetPatternColor(src.PatternColor);
            dst.SetPatternType(src.PatternType);
        }


        /// <summary>
        /// 出力テンプレート上のデータブロックの左上セルを基準にして、全オブジェクトを複写先に複写します
        /// </summary>
        /// <param name="srcRng">複写元のテンプレートデータブロック左上セル</param>
        /// <param name="dstRng">複写先データブロック左上セル</param>
        public virtual void CopyRangeObjects(IXLRange srcRng, IXLRange dstRng)
        {
            // The offsets move every picture anchor from the source block to the destination. For
            // example, with source top-left B3 and destination B20, rows shift by 17 and columns
            // by 0.
            var srcTop = srcRng.FirstRow().RowNumber();
            var srcLeft = srcRng.FirstColumn().ColumnNumber();
            var dstTop = dstRng.FirstRow().RowNumber();
            var dstLeft = dstRng.FirstColumn().ColumnNumber();
            int offsetRow = dstTop - srcTop;
            int offsetCol = dstLeft - srcLeft;

            var srcSheet = srcRng.Worksheet;
            var dstSheet = dstRng.Worksheet;

            foreach (var pic in srcSheet.Pictures)
            {
                // Only pictures overlapping the source range are copied, and the overlap test is
                // done by IsInRange.
                if (IsInRange(srcRng, pic))
                {
                    // 図面データ
                    var img = Image.FromStream(pic.ImageStream);

                    if (pic.Placement == XLPicturePlacement.MoveAndSize)        // 「AddPictureMoveAndSizeMode」メソッドにより追加された図面の配置方法指定を取得
                    {
                        // 変更されるレンジ中に存在するオブジェクトのミニサイズを取得
                        var topLeftAdr = pic.TopLeftCell.Address;
                        var botRightAdr = pic.BottomRightCell.Address;
                        var fromOffset = pic.GetOffset(XLMarkerPosition.TopLeft);       // 左上からのオフセットを保存
                        var toOffset = pic.GetOffset(XLMarkerPosition.BottomRight);     // 右下からのオフセットを保存

                        // Both anchors move by the same offsets and keep their pixel offsets, so
                        // the copy covers the same cells relative to the destination block.
                        AddPicByMoveAndSizeMode( // 図面コピー
                            img,
                            dstSheet,
                            topLeftAdr.RowNumber + offsetRow, topLeftAdr.ColumnNumber + offsetCol,
                            botRightAdr.RowNumber + offsetRow, botRightAdr.ColumnNumber + offsetCol,
                            fromOffset, toOffset
                            );
                    }
                    else if (pic.Placement == XLPicturePlacement.Move)     // 「AddPictureMoveMode」メソッドにより追加された図面の配置方法指定を取得
                    {
                        // 変更されるレンジ中に存在するオブジェクトのミニサイズを取得
                        var topLeftAdr = pic.TopLeftCell.Address;
                        var fromOffset = pic.GetOffset(XLMarkerPosition.TopLeft);       // 左上からのオフセットを保存

                        // Move placement keeps only the shifted top-left anchor and offset.
                        // Pictures with any other placement are not copied by this method.
                        AddPicByMoveMode(
                            img,
                            dstSheet,
                            topLeftAdr.RowNumber + offsetRow, topLeftAdr.ColumnNumber + offsetCol,
                            fromOffset
                            );
                    }
                }
            }
        }


        /// <summary>
        /// シートの下罫線の情報を取得します。
        /// </summary>
        /// <param name="srcSheet">エクセルシート</param>
        /// <param name="srcRowIdx">下罫線情報取得対象セルの表示上の行インデックス</param>
        /// <param name="leftColIdx">下罫線情報取得対象セルの表示上の左端列インデックス</param>
        /// <param name="rightColIdx">下罫線情報取得対象セルの表示上の右端列インデックス</param>
        /// <returns>下罫線情報</returns>
        public virtual List<XLBorderStyleValues> GetBottomBorders(
            IXLWorksheet srcSheet, int srcRowIdx, int leftColIdx, int rightColIdx)
        {
            // The list is ordered from left to right, so index 0 belongs to leftColIdx.
            // SetBottomBorder reads it back in that order.
            var srcBorders = new List<XLBorderStyleValues>();
            for (int i = leftColIdx; i <= rightColIdx; i++)
            {
                var srcCell = srcSheet.Cell(srcRowIdx, i);
                srcBorders.Add(srcCell.Style.Border.BottomBorder);
            }

            return srcBorders;
        }

        /// <summary>
        /// シートの上罫線の情報を取得します。
        /// </summary>
        /// <param name="srcSheet">エクセルシート</param>
        /// <param name="srcRowIdx">上罫線情報取得対象セルの表示上の行インデックス</param>
        /// <param name="leftColIdx">上罫線情報取得対象セルの表示上の左端列インデックス</param>
        /// <param name="rightColIdx">上罫線情報取得対象セルの表示上の右端列インデックス</param>
        /// <returns>上罫線情報</returns>
        public virtual List<XLBorderStyleValues> GetTopBorders(
            IXLWorksheet srcSheet, int srcRowIdx, int leftColIdx, int rightColIdx)
        {
            var srcBorders = new List<XLBorderStyleValues>();
            for (int i = leftColIdx; i <= rightColIdx; i++)
            {
                var srcCell = srcSheet.Cell(srcRowIdx, i);
                srcBorders.Add(srcCell.Style.Border.TopBorder);
            }

            return srcBorders;
        }


        /// <summary>
        /// 下罫線情報をコピー先位置に設定する
        /// </summary>
        /// <param name="srcBorders">コピー元の下罫線情報</param>
        /// <param name="dstSheet">エクセルシート</param>
        /// <param name="dstRowIdx">下罫線設定対象セルの表示上の行インデックス</param>
        /// <param name="leftColIdx">下罫線設定対象セルの表示上の左端列インデックス</param>
        /// <param name="rightColIdx">下罫線設定対象セルの表示上の右端列インデックス</param>
        public virtual void SetBottomBorder(
            List<XLBorderStyleValues> srcBorders, IXLWorksheet dstSheet, int dstRowIdx, int leftColIdx, int rightColIdx)
        {
            int srcPos = 0;
            for (int i = leftColIdx; i <= rightColIdx; i++)
            {
                var dstCell = dstSheet.Cell(dstRowIdx, i);
                // The borders are paired by position, so the list needs at least as many entries
                // as there are columns from leftColIdx to rightColIdx.
                dstCell.Style.Border.BottomBorder = srcBorders[srcPos];
                srcPos++;
            }
        }

        /// <summary>
        /// 下罫線情報をコピー元の行からコピー先の行に複写する
        /// </summary>
        /// <param name="srcSheet">複写元エクセルシート</param>
        /// <param name="srcRowIdx">下罫線複写元対象セルの表示上の行インデックス</param>
        /// <param name="dstSheet">複写先エクセルシート</param>
        /// <param name="dstRowIdx">下罫線複写先セルの表示上の行インデックス</param>
        /// <param name="leftColIdx">下罫線複写対象の表示上の左端列インデックス</param>
        /// <param name="rightColIdx">下罫線複写対象の表示上の右端列インデックス</param>
        public virtual void CopyBottomBorder(
            IXLWorksheet srcSheet, int srcRowIdx,
            IXLWorksheet dstSheet, int dstRowIdx, int leftColIdx, int rightColIdx)
        {
            // All borders are read before any is written, so the source and destination rows may
            // be on the same sheet and even be the same row.
            var srcBorders = GetBottomBorders(srcSheet, srcRowIdx, leftColIdx, rightColIdx);
            SetBottomBorder(srcBorders, dstSheet, dstRowIdx, leftColIdx, rightColIdx);
        }

        /// <summary>
        /// 下罫線情報をコピー先位置に複写する
        /// </summary>
        /// <param name="srcSheet">複写元エクセルシート</param>
        /// <param name="srcRowIdx">下罫線複写元対象セルの表示上の行インデックス</param>
        /// <param name="srcColIdx">下罫線の複写対象の表示上の列インデックス</param>
        /// <param name="dstSheet">複写下罫線エクセルシート</param>
        /// <param name="dstRowIdx">下罫線複写先セルの表示上の行インデックス</param>
        /// <param name="leftColIdx">下罫線複写先セルの表示上の左端列インデックス</param>
        /// <param name="rightColIdx">下罫線複写先セルの表示上の右端列インデックス</param>
        /// <remarks>結合セルの場合の計算処理はシート上は常に結合していないとして処理します。</remarks>
        public virtual void CopyBottomBorder(
            IXLWorksheet srcSheet, int srcRowIdx, int srcColIdx,
            IXLWorksheet dstSheet, int dstRowIdx, int leftColIdx, int rightColIdx)
        {
            // One source cell's bottom border is spread over every destination column from
            // leftColIdx to rightColIdx.
            var srcCell = srcSheet.Cell(srcRowIdx, srcColIdx);
            for (int j = leftColIdx; j <= rightColIdx; j++)
            {
                var dstCell = dstSheet.Cell(dstRowIdx, j);
                dstCell.Style.Border.BottomBorder = srcCell.Style.Border.BottomBorder;
                // For an unmerged cell, or a merged cell on the last row of its merge, the top
                // border of the cell below is cleared. The shared edge then shows only the copied
                // bottom border.
                if (!dstCell.IsMerged() || XlUtils.GetCellRange(dstCell).LastRow().RowNumber() == dstCell.Address.RowNumber)
                {
                    dstCell = dstSheet.Cell(dstRowIdx + 1, j);

                    dstCell.Style.Border.TopBorder = XLBorderStyleValues.None;
                }
            }
        }


        /// <summary>
        /// 複写元ブロックの下罫線を指定したデータブロックの下端に複写します
        /// </summary>
        /// <param name="sheet">複写元のエクセルシート</param>
        /// <param name="srcBlock">複写元シート内の出力データブロック</param>
        /// <param name="dstBlocks">複写先の出力データブロックのリスト</param>
        public virtual void CopyBottomBorder(
            IXLWorksheet sheet, XlBlock srcBlock, List<XlBlock> dstBlocks)
        {
            var srcRowIdx = srcBlock.BottomRowIdx;
            var leftColIdx = srcBlock.LeftColIdx;
            var rightColIdx = srcBlock.RightColIdx;

            // Works column by column over the source block. Each destination block may be on its
            // own sheet, which is looked up by name for every block.
            for (int srcColIdx = leftColIdx; srcColIdx <= rightColIdx; srcColIdx++)
            {
                var srcCell = sheet.Cell(srcRowIdx, srcColIdx);
                foreach (var dstBlock in dstBlocks)
                {
                    var dstSheet = GetSheet(dstBlock.SheetName);
                    var dstRowIdx = dstBlock.BottomRowIdx;
                    // The bottom border is set on each destination block's last row, and the
                    // matching top border of the next row is cleared so the copied style alone
                    // draws that edge.
                    dstSheet.Cell(dstRowIdx, srcColIdx).Style.Border.BottomBorder = srcCell.Style.Border.BottomBorder;
                    dstSheet.Cell(dstRowIdx + 1, srcColIdx).Style.Border.TopBorder = XLBorderStyleValues.None;
                }
            }
        }


        /// <summary>
        /// シート範囲を指定したデータブロックの数だけシート下に複写します
        /// </summary>
        /// <param name="sheet">複写元および複写先のエクセルシート</param>
        /// <param name="srcBlock">複写元シート内の出力データブロック（複写範囲はこのデータブロックの領域）</param>
        /// <param name="dstBlocks">複写後の出力データブロックのリスト（複写後の出力データブロックの数だけ複写します）</param>
        public virtual void CopyBlock(IXLWorksheet sheet, XlBlock srcBlock, List<XlBlock> dstBlocks)
        {
            var srcBotRowIdx = srcBlock.BottomRowIdx;
            var leftColIdx = srcBlock.LeftColIdx;
            var rightColIdx = srcBlock.RightColIdx;

            var srcRng = sheet.Range(srcBlock.TopRowIdx, leftColIdx, srcBlock.BottomRowIdx, rightColIdx);
            for (int i = 0; i < dstBlocks.Count; i++)
            {
                var dstBlock = dstBlocks[i];
                // Each destination range uses its own top and bottom rows with the source's
                // columns. Contents and all formats are cleared first so nothing from an earlier
                // copy is left before CopyTo.
                var dstRng = sheet.Range(dstBlock.TopRowIdx, leftColIdx, dstBlock.BottomRowIdx, rightColIdx);
                dstRng.Clear(XLClearOptions.Contents | XLClearOptions.AllFormats);
                // The source has one block's height, so each destination range should have the
                // same number of rows to receive a one-to-one copy.
                srcRng.CopyTo(dstRng);
            }
        }


        /// <summary>
        /// 図面が指定したレンジと重なっているかを判定します。
        /// </summary>
        /// <param name="srcRng">判定対象のレンジ</param>
        /// <param name="pic">判定対象の図面</param>
        /// <returns>重なっている場合はトルー</returns>
        protected virtual bool IsInRange(IXLRange srcRng, IXLPicture pic)
        {
            // A picture that starts right of or below the range does not overlap it.
            if (pic.TopLeftCell.Address.RowNumber > srcRng.LastRow().RowNumber()) { return false; }
            if (pic.TopLeftCell.Address.ColumnNumber > srcRng.LastColumn().ColumnNumber()) { return false; }
            // The bottom-right anchor cell is reduced by one before the comparison. For a range of
            // rows 5 to 8, a picture from row 2 whose bottom-right cell is row 5 gives 4, which is
            // less than 5, so it counts as outside.
            if (pic.BottomRightCell.Address.RowNumber - 1 < srcRng.FirstRow().RowNumber()) { return false; }
            if (pic.BottomRightCell.Address.ColumnNumber - 1 < srcRng.FirstColumn().ColumnNumber()) { return false; }
            return true;
        }


        /// <summary>
        /// 図面の高さから、図面の下端が掛かる行インデックスを算出します。
        /// </summary>
        /// <param name="pic">対象の図面</param>
        /// <returns>図面の下端の行インデックス</returns>
        public virtual int CalcPicBotRowIdx(IXLPicture pic)
        {
            // Adds row heights from the picture's top row until the total reaches the picture
            // height. With rows of 20, 20 and 20 and a height of 50, the total goes 20, 40, 60, so
            // the result is the top row plus 2.
            int rowIdx = pic.TopLeftCell.Address.RowNumber;
            double totalHeight = 0d;
            while (true)
            {
                totalHeight += XlUtils.CalcRowsHeight(pic.Worksheet, rowIdx, rowIdx);
                if (totalHeight.CompareTo((double)pic.Height) >= 0) { break; }
                rowIdx++;
            }
            return rowIdx;
        }


        /// <summary>
        /// 図面の幅から、図面の右端が掛かる列インデックスを算出します。
        /// </summary>
        /// <param name="pic">対象の図面</param>
        /// <returns>図面の右端の列インデックス</returns>
        public virtual int CalcPicRightColIdx(IXLPicture pic)
        {
            // Same walk as CalcPicBotRowIdx, adding column widths from the picture's left column
            // until they reach its width. The column where the total first reaches the width is
            // returned.
            int colIdx = pic.TopLeftCell.Address.ColumnNumber;
            double totalWidth = 0d;
            while (true)
            {
                totalWidth += XlUtils.CalcRangePixelWidth(pic.Worksheet, colIdx, colIdx);
                if (totalWidth.CompareTo((double)pic.Width) >= 0) { break; }
                colIdx++;
            }
            return colIdx;
        }

        #endregion


        #region 行削除のＯＶＥＲＲＩＤＥ

        /// <summary>
        /// 指定した範囲の行を削除し、図形情報も併せて行削除、または、貼り付けの処理を実行します。
        /// </summary>
        /// <param name="sheet">対象のエクセルシート</param>
        /// <param name="delRngTopRowIdx">削除レンジ上端行インデックス</param>
        /// <param name="delRngBotRowIdx">削除レンジ下端行インデックス</param>
        /// <param name="sheetUsedColIdx">対象のエクセルシートの使用済み最右列インデックス</param>
        public virtual void DeleteRows(IXLWorksheet sheet, int delRngTopRowIdx, int delRngBotRowIdx, int sheetUsedColIdx, bool searchDrawing = false)
        {
            // Pictures are only removed when the caller asks for it. Otherwise pictures over the
            // deleted rows stay on the sheet.
            if (searchDrawing)
            {
                XlUtils.DeletePictureInRange(sheet, delRngTopRowIdx, delRngBotRowIdx, sheetUsedColIdx);
            }

            // Cells are deleted from column 1 to sheetUsedColIdx and shifted up. Columns right of
            // sheetUsedColIdx keep their rows where they are.
            sheet.Range(delRngTopRowIdx, 1, delRngBotRowIdx, sheetUsedColIdx).Delete(XLShiftDeletedCells.ShiftCellsUp);
            XlUtils.CorrectRowHeightAfterRngDeleted(sheet, delRngTopRowIdx, delRngBotRowIdx);      // 削除で上がった行の高さを補正
        }


        /// <summary>
        /// 指定した範囲の列を削除し、図形情報も併せて列削除、または、貼り付けの処理を実行します。
        /// </summary>
        /// <param name="sheet">対象エクセルシート</param>
        /// <param name="delRngLeftColIdx">削除レンジ左端列インデックス</param>
        /// <param name="delRngRightColIdx">削除レンジ右端列インデックス</param>
        /// <param name="sheetUsedRowIdx">対象のエクセルシートの使用済み最右列インデックス</param>
        public virtual void DeleteCols(IXLWorksheet sheet, int delRngLeftColIdx, int delRngRightColIdx, int sheetUsedRowIdx, bool searchDrawing = false)
        {
            if (searchDrawing)
            {
                // Pictures over the columns go; those right of them move left with their anchor cells.
                foreach (var pic in sheet.Pictures.Where(p => p.TopLeftCell.Address.ColumnNumber <= delRngRightColIdx
                    && CalcPicRightColIdx(p) >= delRngLeftColIdx).ToList())
                {
                    // Each matching picture is deleted from the sheet and then disposed. The list
                    // was taken with ToList before the loop, so removing pictures does not change
                    // the sequence being walked.
                    pic.Delete();
                    pic.Dispose();
                }
            }

            // Deletes only rows 1 to sheetUsedRowIdx of the given columns, shifting the cells to
            // their right leftward.
            sheet.Range(1, delRngLeftColIdx, sheetUsedRowIdx, delRngRightColIdx).Delete(XLShiftDeletedCells.ShiftCellsLeft);
        }


        #endregion


        #region 結合セル範囲情報操作

        /// <summary>
        /// Removes every merged range that lies fully inside the box from minRow, minCol to maxRow,
        /// maxCol. Merges that only partly overlap the box are kept. The loop walks a copy of the
        /// list, so removing from sheet.MergedRanges does not disturb it.
        /// </summary>
        public virtual void RemoveMergedRangeIn(IXLWorksheet sheet, int minRowIdx, int minColIdx, int maxRowIdx, int maxColIdx)
        {
            var mergedRanges = new List<IXLRange>(sheet.MergedRanges);
            for (int i = mergedRanges.Count - 1; i >= 0; i--)
            {
                var rng = mergedRanges[i];

                var topRowIdx = rng.FirstRow().RowNumber();
                var botRowIdx = rng.LastRow().RowNumber();
                if (topRowIdx < minRowIdx || maxRowIdx < botRowIdx) { continue; }

                var leftColIdx = rng.FirstColumn().ColumnNumber();
                var rightColIdx = rng.LastColumn().ColumnNumber();
                if (leftColIdx < minColIdx || maxColIdx < rightColIdx) { continue; }

                sheet.MergedRanges.Remove(rng);
            }
        }


        /// <summary>
        /// コピー元レンジとコピー先レンジの情報から、セル範囲情報を補正します
        /// </summary>
        /// <param name="sheet">対象のエクセルシート</param>
        /// <param name="srcTopIdx">コピー元レンジ上端行インデックス</param>
        /// <param name="srcBotIdx">コピー元レンジ下端行インデックス</param>
        /// <param name="srcLeftIdx">コピー元レンジ左端列インデックス</param>
        /// <param name="srcRightIdx">コピー元レンジ右端列インデックス</param>
        /// <param name="instRngTopIdx">挿入したレンジ上端行インデックス</param>
        /// <param name="instRngBotIdx">挿入したレンジ下端行インデックス</param>
        /// <param name="sheetMaxColIdx">シートの使用済み右端列インデックス</param>
        protected virtual void CorrectMergedRangeAfterRngInserted(IXLWorksheet sheet,
            int srcTopIdx, int srcBotIdx, int srcLeftIdx, int srcRightIdx,
            int instRngTopIdx, int instRngBotIdx, int sheetMaxColIdx)
        {
            // The choice depends on where the source sits relative to the inserted rows. A source
            // above the insertion has its merges extended downward, while one at or below it has
            // its merges extended upward.
            if (srcTopIdx < instRngTopIdx)
            {
                // コピー元の領域が挿入先の範囲より上にある場合 => 結合範囲を広げるのみ
                CorrectMergedRangeInsertBelow(sheet, srcTopIdx, srcBotIdx, srcLeftIdx, srcRightIdx, instRngTopIdx, instRngBotIdx);
            }
            else
            {
                // コピー元の領域が挿入先の範囲より下にある場合 => 座標をずらすのみ
                CreateMergedRangeInsertAbove(sheet, srcTopIdx, srcBotIdx, srcLeftIdx, srcRightIdx, instRngTopIdx, instRngBotIdx);
            }
        }


        /// <summary>
        /// コピー元レンジとコピー先レンジの情報から、セル範囲情報を補正します（コピー元より下に挿入）
        /// </summary>
        /// <param name="sheet">対象のエクセルシート</param>
        /// <param name="srcTopIdx">コピー元レンジ上端行インデックス</param>
        /// <param name="srcBotIdx">コピー元レンジ下端行インデックス</param>
        /// <param name="srcLeftIdx">コピー元レンジ左端列インデックス</param>
        /// <param name="srcRightIdx">コピー元レンジ右端列インデックス</param>
        /// <param name="instRngTopIdx">挿入したレンジ上端行インデックス</param>
        /// <param name="instRngBotIdx">挿入したレンジ下端行インデックス</param>
        protected virtual void CorrectMergedRangeInsertBelow(IXLWorksheet sheet,
            int srcTopIdx, int srcBotIdx, int srcLeftIdx, int srcRightIdx,
            int instRngTopIdx, int instRngBotIdx)
        {
            // Merges to re-add are gathered first and added after the loop, so the walk over
            // sheetMerges never sees ranges it has created itself.
            var addMerge = new List<IXLRange>();
            var sheetMerges = new List<IXLRange>(sheet.MergedRanges);
            int insCnt = instRngBotIdx - instRngTopIdx + 1;     // コピー先回数

            // 後ろから補正していく
            for (int i = sheetMerges.Count - 1; i >= 0; i--)
            {
                var rng = sheetMerges[i];

                var mergedLeftColIdx = rng.FirstColumn().ColumnNumber();
                var mergedRightColIdx = rng.LastColumn().ColumnNumber();
                // Merges that lie entirely within the source's columns are skipped here.
                if (srcLeftIdx <= mergedLeftColIdx && mergedRightColIdx <= srcRightIdx) { continue; }

                var mergedTopRowIdx = rng.FirstRow().RowNumber();
                // Merges starting below the inserted block do not touch it and are skipped.
                if (instRngBotIdx < mergedTopRowIdx) { continue; }

                // 挿入分、下端を下にずらす
                var newBotRowIdx = rng.LastRow().RowNumber() + insCnt;
                // Merges ending above the row just over the inserted block are left alone.
                if (rng.LastRow().RowNumber() + 1 < instRngTopIdx) { continue; }

                // The top row stays the same while the bottom grows by the inserted count. With
                // rows 10 to 12 inserted, a merge A5:A9 becomes A5:A12, but A5:A7 is skipped
                // because 7 + 1 is less than 10.
                var newTopRowIdx = mergedTopRowIdx;

                var newRng = sheet.Range(newTopRowIdx, mergedLeftColIdx, newBotRowIdx, mergedRightColIdx);
                var oldFirstCell = rng.FirstCell();
                var newFirstCell = newRng.FirstCell();
                // The first cell's style and value are copied to the new range's first cell before
                // the old merge is removed, so the text and format stay on the merge anchor.
                newFirstCell.Style = oldFirstCell.Style;
                newFirstCell.Value = oldFirstCell.Value;
                addMerge.Add(newRng);
                sheet.MergedRanges.Remove(rng);
            }

            foreach (var rng in addMerge)
            {
                // A range that shrank to a single cell is not re-added as a merge.
                if (rng.RowCount() == 1 && rng.ColumnCount() == 1) { continue; }
                sheet.MergedRanges.Add(rng);
            }
        }


        /// <summary>
        /// コピー元レンジとコピー先レンジの情報から、セル範囲情報を補正します（コピー元より上に挿入）
        /// </summary>
        /// <param name="sheet">対象のエクセルシート</param>
        /// <param name="srcTopIdx">コピー元レンジ上端行インデックス</param>
        /// <param name="srcBotIdx">コピー元レンジ下端行インデックス</param>
        /// <param name="srcLeftIdx">コピー元レンジ左端列インデックス</param>
        /// <param name="srcRightIdx">コピー元レンジ右端列インデックス</param>
        /// <param name="instRngTopIdx">挿入したレンジ上端行インデックス</param>
        /// <param name="instRngBotIdx">挿入したレンジ下端行インデックス</param>
        protected virtual void CreateMergedRangeInsertAbove(IXLWorksheet sheet,
            int srcTopIdx, int srcBotIdx, int srcLeftIdx, int srcRightIdx,
            int instRngTopIdx, int instRngBotIdx)
        {
            var addMerge = new List<IXLRange>();
            var sheetMerges = new List<IXLRange>(sheet.MergedRanges);
            int insCnt = instRngBotIdx - instRngTopIdx + 1;     // コピー先回数

            // 後ろから補正していく
            for (int i = sheetMerges.Count - 1; i >= 0; i--)
            {
                var rng = sheetMerges[i];

                var mergedLeftColIdx = rng.FirstColumn().ColumnNumber();
                var mergedRightColIdx = rng.LastColumn().ColumnNumber();
                if (srcLeftIdx <= mergedLeftColIdx && mergedRightColIdx <= srcRightIdx) { continue; }

                var mergedTopRowIdx = rng.FirstRow().RowNumber();
                // Merges whose shifted top row lies below the inserted block are left alone, and
                // so are those whose shifted bottom row lies above it.
                if (instRngBotIdx < mergedTopRowIdx - insCnt) { continue; }

                var mergedBotRowIdx = rng.LastRow().RowNumber();
                if (mergedBotRowIdx - insCnt < instRngTopIdx) { continue; }

                // 挿入分、開始位置を上にずらして高さを広げる
                var newBotRowIdx = mergedBotRowIdx;
                // The merge's top row is pulled up by the inserted count. With rows 5 to 7
                // inserted, A8:A12 becomes A5:A12.
                var newTopRowIdx = mergedTopRowIdx - insCnt;

                var newRng = sheet.Range(newTopRowIdx, mergedLeftColIdx, newBotRowIdx, mergedRightColIdx);
                var oldFirstCell = rng.FirstCell();
                var newFirstCell = newRng.FirstCell();
                newFirstCell.Style = oldFirstCell.Style;
                newFirstCell.Value = oldFirstCell.Value;
                addMerge.Add(newRng);
                sheet.MergedRanges.Remove(rng);
            }

            foreach (var rng in addMerge)
            {
                if (rng.RowCount() == 1 && rng.ColumnCount() == 1) { continue; }
                sheet.MergedRanges.Add(rng);
            }
        }


        /// <summary>
        /// セル範囲の情報を削除した後の結合セル内行範囲情報を補正します
        /// </summary>
        /// <param name="sheet">対象のエクセルシート</param>
        /// <param name="delRngTopIdx">削除対象の行範囲上端</param>
        /// <param name="delRowBotIdx">削除対象の行範囲下端</param>
        protected virtual void CorrectMergedRangeAfterRngDeleted(IXLWorksheet sheet,
            int delRngTopIdx, int delRowBotIdx)
        {
            var addMerge = new List<IXLRange>();
            var mergedRanges = new List<IXLRange>(sheet.MergedRanges);
            int delRowCnt = delRowBotIdx - delRngTopIdx + 1;

            // 後ろから補正していく
            for (int i = mergedRanges.Count - 1; i >= 0; i--)
            {
                var rng = mergedRanges[i];

                var mergedBotRowIdx = rng.LastRow().RowNumber();
                // Merges that end above the deleted rows, or start below them, are skipped.
                if (mergedBotRowIdx < delRngTopIdx) { continue; }

                var mergedTopRowIdx = rng.FirstRow().RowNumber();
                if (delRowBotIdx < mergedTopRowIdx) { continue; }


                // 削除部分と重複している部分の高さを減らす
                if (mergedTopRowIdx < delRngTopIdx || mergedBotRowIdx > delRowBotIdx)
                {
                    // Rows below the deleted ones move up by their count, and a merge that starts
                    // among them now starts at the first deleted row. Deleting rows 5–7 turns 3–10
                    // into 3–7, 6–10 into 5–7 and 1–6 into 1–4.
                    var newBotRowIdx = mergedBotRowIdx > delRowBotIdx ? mergedBotRowIdx - delRowCnt : delRngTopIdx - 1;
                    var mergedLeftColIdx = rng.FirstColumn().ColumnNumber();
                    var mergedRightColIdx = rng.LastColumn().ColumnNumber();

                    // The new merge starts at the earlier of its own top and the first deleted
                    // row, so a merge that began among the deleted rows now starts where they
                    // were.
                    var newRng = sheet.Range(Math.Min(mergedTopRowIdx, delRngTopIdx), mergedLeftColIdx, newBotRowIdx, mergedRightColIdx);
                    addMerge.Add(newRng);
                    sheet.MergedRanges.Remove(rng);
                }
            }

            foreach (var rng in addMerge)
            {
                if (rng.RowCount() == 1 && rng.ColumnCount() == 1) { continue; }
                sheet.MergedRanges.Add(rng);
            }
        }

        #endregion


        #region 出力オプション


        /// <summary>
        /// 出力オプションエクセルシートから出力シートの項目情報を解析し、設定します
        /// </summary>
        /// <param name="outputOptSheetName">出力オプションが記録されているエクセルシート名</param>
        protected virtual void ParseOutputOption(string outputOptSheetName)
        {
            // The parser reads the option sheet from this template, and the parsed options and the
            // sheet it used are then stored on the template.
            XlOutputOptionParser parser = new XlOutputOptionParser(this);

            parser.ParseOutputOption(outputOptSheetName);
            OutputOption = parser.OutputOption;
            OutputOptionSheet = parser.OutputOptionSheet;
        }

        #endregion


        #region 出力範囲重複チェック


        /// <summary>
        /// 出力対象領域記載が不正になっている範囲はないか確認
        /// </summary>
        /// <param name="checkRlt">確認結果のメッセージを設定するリスト</param>
        protected virtual void CheckOutputRange(List<string> checkRlt)
        {
            // Each sheet and block pair from the block manager is checked, and the messages are
            // added to the same list.
            BlockManager.Visit((sheet, block) =>
            {
                CheckOutputRange(sheet, block, checkRlt);
            });
        }


        /// <summary>
        /// 出力対象領域記載が不正になっている範囲はないか確認
        /// </summary>
        /// <param name="blocks">対象の出力ブロックのリスト</param>
        /// <param name="checkRlt">確認結果のメッセージを設定するリスト</param>
        protected virtual void CheckOutputRange(List<XlBlock> blocks, List<string> checkRlt)
        {
            // Blocks whose sheet is not in the workbook are skipped without a message.
            foreach (var block in blocks)
            {
                IXLWorksheet sheet = null;
                if (Workbook.Worksheets.TryGetWorksheet(block.SheetName, out sheet))
                {
                    CheckOutputRange(sheet, block, checkRlt);
                }
            }
        }

        /// <summary>
        /// 出力対象領域記載が不正になっている範囲はないか確認
        /// </summary>
        /// <param name="sheet">対象のエクセルシート</param>
        /// <param name="block">対象の出力ブロック</param>
        /// <param name="checkRlt">確認結果のメッセージを設定するリスト</param>
        protected virtual void CheckOutputRange(IXLWorksheet sheet, XlBlock block, List<string> checkRlt)
        {
            // Compares the block with the next one in its chain, checks that its inner block fits
            // inside it, then recurses into the inner chain and on along the next chain. Only
            // neighbouring blocks are compared for overlap.
            if (block == null) { return; }

            if (block.Next != null)
            {
                CheckBlockOverlap(sheet, block, block.Next, checkRlt);
            }

            XlBlock inner = block.InnerBlock;
            if (inner != null)
            {
                CheckInParentBlock(sheet, block, inner, checkRlt);
                CheckOutputRange(sheet, inner, checkRlt);
            }

            if (block.Next != null)
            {
                CheckOutputRange(sheet, block.Next, checkRlt);
            }
        }


        /// <summary>
        /// ２つの出力シートブロックの指定範囲が重なってないか確認する
        /// </summary>
        /// <param name="sheet">対象のエクセルシート</param>
        /// <param name="block">判定対象出力ブロック</param>
        /// <param name="next">隣に位置すべき出力ブロック</param>
        /// <param name="checkRlt">生成したメッセージの受け渡しリスト</param>
        private void CheckBlockOverlap(IXLWorksheet sheet, XlBlock block, XlBlock next, List<string> checkRlt)
        {
            // Blocks overlap when the first ends on or below the next one's top. Blocks on rows 3
            // to 8 and 8 to 10 are reported because they share row 8.
            if (block.BottomRowIdx >= next.TopRowIdx)
            {
                string msg = string.Format(Resource.XlTplErrorBlockRangeOverlapped,
                    sheet.Name,
                    next.Option?.Name + "[" + GetRangeAddress(next) + "]",
                    block.Option?.Name + "[" + GetRangeAddress(block) + "]");
                checkRlt.Add(msg);
            }
        }


        /// <summary>
        /// 子出力シートブロックの指定が、親出力シートブロック指定からはみ出してないか確認する。
        /// </summary>
        /// <param name="sheet">対象のエクセルシート</param>
        /// <param name="block">判定対象出力ブロック</param>
        /// <param name="innerBock">子出力ブロック</param>
        /// <param name="checkRlt">生成したメッセージの受け渡しリスト</param>
        private void CheckInParentBlock(IXLWorksheet sheet, XlBlock block, XlBlock innerBock, List<string> checkRlt)
        {
            // The child is reported if any of its four edges falls outside the parent's rows or
            // columns.
            if (block.TopRowIdx > innerBock.TopRowIdx ||
                block.BottomRowIdx < innerBock.BottomRowIdx ||
                block.LeftColIdx > innerBock.LeftColIdx ||
                block.RightColIdx < innerBock.RightColIdx)
            {
                // A parent with no option is named by its anchor block name in the message.
                string parentName = block.Option == null ? block.AncorBlockName : block.Option?.Name;
                string msg = string.Format(Resource.XlTplErrorBlockRangeOutofParent,
                    sheet.Name,
                    innerBock.Option.Name + "[" + GetRangeAddress(innerBock) + "]",
                    parentName + "[" + GetRangeAddress(block) + "]");
                checkRlt.Add(msg);
            }
        }


        #endregion


        #region データ適用


        /// <summary>
        /// 出力レンジにデータを当て込む
        /// </summary>
        /// <param name="data">出力レンジに当て込むデータ</param>
        public virtual void ApplyDataToBook(XlOutputData data)
        {
            // エクセルワーク集の適用
            ApplyDataToWorkbookProperties(data);

            // Sheets are filled in workbook order, and the output-option sheet is skipped so its
            // settings are not treated as placeholders.
            for (int i = 1; i <= Workbook.Worksheets.Count; i++)
            {
                var sheet = Workbook.Worksheets.Worksheet(i);
                if (sheet == OutputOptionSheet) { continue; }
                ApplyDataToWorkSheet(data, sheet);
            }
        }



        /// <summary>
        /// テーブルブロック配下に、指定した行データリストで取得できる行ブロックリストを設定し、返します
        /// </summary>
        /// <param name="tblBlock">行ブロックの元になるテーブルブロック</param>
        /// <param name="rowDataes">行ブロック作成に使用する行ブロック取得用データのリスト</param>
        /// <returns>作成した行ブロックのリスト</returns>
        public virtual List<XlBlock> CreateTableRowData(XlTable tblBlock, List<XlOutputData> rowDataes)
        {
            // All row blocks are prepared at once. The count of blocks returned decides how many
            // data items are applied, through ApplyBlocksData.
            List<XlBlock> rowBlocks = tblBlock.PrepareDataRows(rowDataes.Count, true);   // ブロック行を一括で作成し、初期一時シートにデータを設定する

            // An empty table returns the empty list at once, so nothing is applied.
            if (rowBlocks.Count == 0) { return rowBlocks; }

            ApplyBlocksData(rowBlocks, rowDataes);      // ブロックリストにリスト内の値を設定する

            return rowBlocks;
        }


        /// <summary>
        /// テーブルブロック配下に、指定した行数分の行ブロックを一定数ずつ作成し、行データを設定します。
        /// </summary>
        /// <param name="tblBlock">行ブロックの元になるテーブルブロック</param>
        /// <param name="totalRowCount">作成される行ブロックの数</param>
        /// <param name="rowDataCreator">行ブロック作成に使用する行ブロック取得用データ作成する関数</param>
        public virtual void CreateTableRowData(XlTable tblBlock, int totalRowCount, Func<int, XlOutputData> rowDataCreator)
        {
            // タイミング単位ごとに行ブロック値設定し、行ブロックに値を設定
            tblBlock.PrepareBatchDataRows(totalRowCount, 100, (startIdx, rowBlocks) =>
            {
                // The row blocks arrive in batches of 100. A batch starting at index 200 with 100
                // blocks shows "(201～300/total)".
                StepMng?.UpdateDetail($"({startIdx + 1}～{startIdx + rowBlocks.Count}/{totalRowCount})");

                int rowIdx = startIdx;
                for (int i = 0; i < rowBlocks.Count; i++, rowIdx++)
                {
                    // The data creator receives the absolute row index across all batches, not the
                    // index within the current batch.
                    XlOutputData rowData = rowDataCreator(rowIdx);
                    rowBlocks[i].ApplyData(rowData);        // ブロックに値を設定する
                }
            });
        }


        /// <summary>
        /// 指定したブロック範囲をアドレス表示形式で取得します。
        /// </summary>
        /// <param name="block">出力ブロック</param>
        /// <returns></returns>
        public string GetRangeAddress(XlBlock block)
        {
            // The block's sheet is looked up by name, and the address text is built from its four
            // bounds.
            IXLWorksheet sheet = GetSheet(block.SheetName);
            return GetRangeAddress(sheet, block.TopRowIdx, block.LeftColIdx, block.BottomRowIdx, block.RightColIdx);
        }



        /// <summary>
        /// 二次元配列で指定したされている値を行列で指定した範囲に設定します
        /// </summary>
        /// <param name="sheet">出力シート</param>
        /// <param name="rowIdx">書き込みの開始行のインデックス</param>
        /// <param name="lColIdx">左端書き込み列のインデックス</param>
        /// <param name="rColIdx">右端書き込み列のインデックス</param>
        /// <param name="allValues">二次元配列の値</param>
        public virtual void SetRangeValue(IXLWorksheet sheet, int rowIdx, int lColIdx, int rColIdx, object[] allValues)
        {
            int i = rowIdx;
            foreach (var row in allValues)
            {
                // Every element of allValues must itself be an object array holding one row of
                // values.
                var rowValues = row as object[];
                for (int colIdx = lColIdx, j = 0; j < rowValues.Length; colIdx++, j++)
                {
                    var cell = sheet.Cell(i, colIdx);
                    if (cell.IsMerged())
                    {
                        // 結合起点セル以外、値を設定しない
                        var rng = XlUtils.GetCellRange(cell);
                        // Inside a merged area only the top-left cell receives a value. Values
                        // meant for the other cells of the merge are dropped.
                        if (rng.FirstRow().RowNumber() != i || rng.FirstColumn().ColumnNumber() != colIdx)
                        {
                            continue;
                        }
                    }

                    cell.Value = rowValues[j];
                }
                i++;
            }
        }


        #endregion


        #region ユーティリティ


        /// <summary>
        /// 指定したブロックをまとめる
        /// </summary>
        /// <param name="blocks">ラップ対象のブロック</param>
        public virtual XlBlock Wrap(List<XlBlock> blocks)
        {
            // The caller's list is sorted in place by top row. The first block after sorting gives
            // the top and the last gives the bottom of the wrapper.
            blocks.Sort(new XlBlock.TopIdxSorter());

            string newDataKind = "";
            XlBlock topBlock = blocks.First();
            XlBlock botBlock = blocks.Last();

            int leftColIdx = topBlock.LeftColIdx;
            int rightColIdx = topBlock.RightColIdx;
            // The wrapper's columns cover the widest span of all blocks. For example, blocks on
            // B:D and A:C give a wrapper on A:D.
            blocks.ForEach(b => {
                leftColIdx = Math.Min(leftColIdx, b.LeftColIdx);
                rightColIdx = Math.Max(rightColIdx, b.RightColIdx);
            });

            var newBlock = new XlBlock(topBlock.Tpl, topBlock.SheetName)
            {
                PBlock = topBlock.PBlock,           // 親ブロックを継承
                 Prev = topBlock.Prev,
                TopRowIdx = topBlock.TopRowIdx,     // 上端行インデックスを継承
                LeftColIdx = leftColIdx,            // 左端列インデックスを継承
                BottomRowIdx = botBlock.BottomRowIdx,  // 下端の最終行
                RightColIdx = rightColIdx,          // 右端は複数ブロックを横まとめようとして列幅がブロックで異なるケースもあり得る
                Next = botBlock.Next                // 次チェーン情報を継承
            };

            // The wrapper takes the top block's place in the chain. The parent's inner pointer and
            // both neighbours are redirected to it.
            if (topBlock.PBlock?.InnerBlock == topBlock) { topBlock.PBlock.InnerBlock = newBlock; }
            if (topBlock.Prev != null) { topBlock.Prev.Next = newBlock; }
            if (botBlock.Next != null) { botBlock.Next.Prev = newBlock; }

            // The wrapped blocks keep their own chain among themselves, and the ends are cut so
            // that chain begins and ends inside the wrapper.
            newBlock.InnerBlock = topBlock;
            topBlock.Prev = null;
            botBlock.Next = null;

            blocks.ForEach(b =>
            {
                // Data kinds are joined with "&" in sorted order, so blocks of kinds "A" and "B"
                // give a wrapper of kind "A&B".
                if (newDataKind != "") { newDataKind += "&"; }
                newDataKind += b.DataKind;
                b.PBlock = newBlock;
            });

            newBlock.DataKind = newDataKind;

            return newBlock;
        }


        /// <summary>
        /// 指定した範囲のセルの中身を消去します。
        /// </summary>
        /// <param name="sheet">対象のエクセルシート</param>
        /// <param name="topRowIdx">クリア対象セル上端行インデックス</param>
        /// <param name="leftColIdx">クリア対象セル左端列インデックス</param>
        /// <param name="bottomRowIdx">クリア対象セル下端行インデックス</param>
        /// <param name="rightColIdx">クリア対象セル右端列インデックス</param>
        public virtual void ClearContents(IXLWorksheet sheet, int topRowIdx, int leftColIdx, int bottomRowIdx, int rightColIdx)
        {
            // Only contents are cleared. Formats, borders and merges stay in place.
            sheet.Range(topRowIdx, leftColIdx, bottomRowIdx, rightColIdx).Clear(XLClearOptions.Contents);
        }


        /// <summary>
        /// 指定した範囲のセルの中身の情報を取得します。
        /// </summary>
        /// <param name="sheet">対象エクセルシート</param>
        /// <param name="sRowIdx">上端行インデックス</param>
        /// <param name="eRowIdx">下端行インデックス</param>
        /// <param name="sColIdx">左端列インデックス</param>
        /// <param name="eColIdx">右端列インデックス</param>
        /// <returns>指定範囲のセル値の二次元配列</returns>
        public virtual object[] GetCellValues(IXLWorksheet sheet, int sRowIdx, int sColIdx, int eRowIdx, int eColIdx)
        {
            // The bounds are given as top, left, bottom, right, which differs from the order
            // GetRangeValues uses. The raw cell Values are returned as one object array per row.
            int rowCount = eRowIdx - sRowIdx + 1;
            int colCount = eColIdx - sColIdx + 1;

            object[] values = new object[rowCount];
            for (int i = 0; i < rowCount; i++)
            {
                int rowIdx = sRowIdx + i;

                var rows = new object[colCount];
                for (int j = 0; j < colCount; j++)
                {
                    int colIdx = sColIdx + j;

                    var cell = sheet.Cell(rowIdx, colIdx);
                    rows[j] = cell.Value;
                }
                values[i] = rows;
            }

            return values;
        }


        /// <summary>
        /// レンジ内のセルの背景色を色オブジェクトをもとに変更します
        /// </summary>
        /// <param name="rng">変更するレンジ</param>
        /// <param name="bgColor">背景色</param>
        public virtual void SetBgColor(IXLRange rng, Color bgColor)
        {
            // The equality is System.Drawing's, which also compares whether a colour is a named
            // one, so an ARGB value equal to transparent but not created as Color.Transparent
            // takes the else branch.
            if (bgColor == Color.Transparent)
            {
                // 透明色を指定されたらの場合は、色を透明にする
                rng.Style.Fill.BackgroundColor = XLColor.Transparent;
            }
            else
            {
                // 指定された背景色でエクセルをスタイリング
                rng.Style.Fill.BackgroundColor = XLColor.FromColor(bgColor);
            }
        }


        /// <summary>
        /// 指定したレンジの背景色を色オブジェクトをもとに変更します
        /// </summary>
        /// <param name="sheet">変更するセルが存在しているエクセルシート</param>
        /// <param name="topRowIdx">変更していレンジの上端行インデックス</param>
        /// <param name="bottomRowIdx">変更していレンジの下端行インデックス</param>
        /// <param name="leftColIdx">変更していレンジの左端列インデックス</param>
        /// <param name="rightColIdx">変更していレンジの右端列インデックス</param>
        /// <param name="bgColor">背景色</param>
        public virtual void SetBgColor(IXLWorksheet sheet, int topRowIdx, int bottomRowIdx, int leftColIdx, int rightColIdx, Color bgColor)
        {
            var rng = sheet.Range(topRowIdx, leftColIdx, bottomRowIdx, rightColIdx);
            SetBgColor(rng, bgColor);
        }


        /// <summary>
        /// 指定したレンジの文字色を色オブジェクトをもとに変更します
        /// </summary>
        /// <param name="sheet">変更するセルが存在しているエクセルシート</param>
        /// <param name="topRowIdx">変更対象セルの上端行インデックス</param>
        /// <param name="bottomRowIdx">変更対象セルの下端行インデックス</param>
        /// <param name="leftColIdx">変更対象セルの左端列インデックス</param>
        /// <param name="rightColIdx">変更対象セルの右端列インデックス</param>
        /// <param name="bgColor">文字色</param>
        public virtual void SetColor(IXLWorksheet sheet, int topRowIdx, int bottomRowIdx, int leftColIdx, int rightColIdx, Color bgColor)
        {
            // Transparent has no meaning for text, so it is mapped to black.
            var color = (bgColor == Color.Transparent) ? XLColor.Black : XLColor.FromColor(bgColor);

            foreach (var cell in sheet.Range(topRowIdx, leftColIdx, bottomRowIdx, rightColIdx).Cells())
            {
                // Rich-text cells carry their colour on each run, so the colour is set on the
                // runs. Other cells get it through the cell style.
                if (cell.HasRichText)
                {
                    cell.RichText.SetFontColor(color);
                }
                else
                {
                    cell.Style.Font.SetFontColor(color);
                }
            }
        }


        /// <summary>
        /// 指定した単一セルの文字色を色オブジェクトをもとに変更します
        /// </summary>
        /// <param name="cell">変更対象のセル</param>
        /// <param name="color">文字色</param>
        public virtual void SetColor(IXLCell cell, Color color)
        {
            // For a merged cell the colour is applied to the whole merged range.
            var rng = XlUtils.GetCellRange(cell);       // 結合セルを考慮したセル範囲を取得
            SetColor(rng, color);
        }


        /// <summary>
        /// 指定したレンジの文字色を色オブジェクトをもとに変更します
        /// </summary>
        /// <param name="rng">変更対象セルレンジ</param>
        /// <param name="color">文字色</param>
        public virtual void SetColor(IXLRange rng, Color color)
        {
            // The range's bounds are passed on in the top, bottom, left, right order that SetColor
            // expects.
            SetColor(rng.Worksheet, rng.FirstRow().RowNumber(), rng.LastRow().RowNumber(),
                rng.FirstColumn().ColumnNumber(), rng.LastColumn().ColumnNumber(), color);
        }


        #endregion


        #region プロパティ適用


        /// <summary>
        /// エクセルワークブックのプロパティに出力レンジのデータを当て込む
        /// </summary>
        /// <param name="data">出力レンジに当て込むデータ</param>
        public virtual void ApplyDataToWorkbookProperties(XlOutputData data)
        {
            // Among the workbook properties only Author goes through placeholder replacement here.
            Workbook.Author = ConvertVarAsString(data, Workbook.Author);
        }


        /// <summary>
        /// エクセルワークシートに出力レンジのデータを当て込む
        /// </summary>
        /// <param name="data">出力レンジに当て込むデータ</param>
        /// <param name="sheet">当て込み対象の出力シート</param>
        public virtual void ApplyDataToWorkSheet(XlOutputData data, IXLWorksheet sheet)
        {
            // Headers and footers are filled first, then every cell of the used range, which an
            // empty sheet gives as A1.
            ApplyDataToSheetProperties(data, sheet);  // 指定されたワークシートに適用

            var usedRng = GetUsedRange(sheet);
            ApplyDataToRange(data, usedRng);      // セル範囲にデータを当て込む
        }


        /// <summary>
        /// エクセルワークシートのプロパティに出力レンジのデータを当て込む
        /// </summary>
        /// <param name="data">出力レンジに当て込むデータ</param>
        /// <param name="sheet">出力シートのプロパティ部分に当て込む</param>
        public virtual void ApplyDataToSheetProperties(XlOutputData data, IXLWorksheet sheet)
        {
            // 該当範囲のHeader/Footer取得
            var pageSetup = sheet.PageSetup;
            // All six header and footer sections are processed the same way.
            ApplyDataToHFItem(data, pageSetup.Header.Left);     // セルの情報を適用する。
            ApplyDataToHFItem(data, pageSetup.Header.Center);   // セルの情報を適用する。
            ApplyDataToHFItem(data, pageSetup.Header.Right);    // セルの情報を適用する。
            ApplyDataToHFItem(data, pageSetup.Footer.Left);     // セルの情報を適用する。
            ApplyDataToHFItem(data, pageSetup.Footer.Center);   // セルの情報を適用する。
            ApplyDataToHFItem(data, pageSetup.Footer.Right);    // セルの情報を適用する。
        }


        /// <summary>
        /// ヘッダー・フッターの項目にデータを適用する。
        /// </summary>
        /// <param name="data">適用するデータオブジェクト</param>
        /// <param name="hfItem">適用するヘッダー・フッターの項目</param>
        public virtual void ApplyDataToHFItem(XlOutputData data, IXLHFItem hfItem)
        {
            // Every occurrence in the XLHFOccurrence enum is rewritten, so placeholders in
            // first-page, odd and even texts are all replaced.
            foreach (XLHFOccurrence hfo in Enum.GetValues(typeof(XLHFOccurrence)))
            {
                var org = hfItem.GetText(hfo);                                // セルの表示データを取得する。
                // A space is put between a "&digits" code and a following "{". For "&12{name}"
                // this gives "&12 {name}", so a value that begins with a digit cannot run into the
                // number.
                org = Regex.Replace(org, @"&(\d+)\{", @"&$1 {");      // 数値フォーマット指定の後のスペースを養成する
                // The header/footer flag makes replaced values double each "&", because in header
                // text "&" starts a formatting code.
                var n = ConvertVarAsString(data, org, true);                // セルの表示データを取得する。

                // The text is compared after the spacing step, so a header that only gained that
                // space is not rewritten.
                if (org != n)
                {
                    hfItem.Clear(hfo);
                    hfItem.AddText(n, hfo);
                }
            }
        }


        /// <summary>
        /// 指定したレンジにデータを当て込む
        /// </summary>
        /// <param name="data">出力レンジに当て込むデータ</param>
        /// <param name="rng">出力対象のセル範囲</param>
        public virtual void ApplyDataToRange(XlOutputData data, IXLRange rng)
        {
            var sheet = rng.Worksheet;
            var sRowIdx = rng.FirstRow().RowNumber();
            var eRowIdx = rng.LastRow().RowNumber();
            var sColIdx = rng.FirstColumn().ColumnNumber();
            var eColIdx = rng.LastColumn().ColumnNumber();

            ApplyDataToRange(data, sheet, sRowIdx, eRowIdx, sColIdx, eColIdx);
        }


        /// <summary>
        /// 指定した範囲のセルの見たままの情報を取得します。
        /// </summary>
        /// <param name="sheet">対象エクセルシート</param>
        /// <param name="sRowIdx">上端行インデックス</param>
        /// <param name="eRowIdx">下端行インデックス</param>
        /// <param name="sColIdx">左端列インデックス</param>
        /// <param name="eColIdx">右端列インデックス</param>
        /// <returns>指定範囲のセル値の二次元配列</returns>
        public virtual object[] GetRangeValues(IXLWorksheet sheet, int sRowIdx, int eRowIdx, int sColIdx, int eColIdx)
        {
            int rowCount = eRowIdx - sRowIdx + 1;
            int colCount = eColIdx - sColIdx + 1;

            object[] values = new object[rowCount];
            for (int i = 0; i < rowCount; i++)
            {
                int rowIdx = sRowIdx + i;

                var rows = new object[colCount];
                for (int j = 0; j < colCount; j++)
                {
                    int colIdx = sColIdx + j;

                    var cell = sheet.Cell(rowIdx, colIdx);
                    rows[j] = cell.GetString();
                }
                values[i] = rows;
            }

            return values;
        }


        /// <summary>
        /// 指定したレンジのセル情報の「変数表示文字列」を指定文字列に変換し、
        /// 変換結果でセルの中身を書き換えます。数式セルは書き換えません。
        /// </summary>
        /// <param name="sheet">書き換えの対象の出力対象シート</param>
        /// <param name="sRowIdx">書き換えの対象範囲の左上セルの行インデックス</param>
        /// <param name="sColIdx">書き換えの対象範囲の左上セルの列インデックス</param>
        /// <param name="eRowIdx">書き換えの対象範囲の右下セルの行インデックス</param>
        /// <param name="eColIdx">書き換えの対象範囲の右下セルの列インデックス</param>
        /// <param name="specified">データクリア時の変更用文字列</param>
        public virtual void SetTplValueToSpecified(IXLWorksheet sheet, int sRowIdx, int sColIdx, int eRowIdx, int eColIdx, string specified = "")
        {
            // Builds the full grid of new values first and writes it with one InsertData call.
            // Formula and rich-text cells are then put back over the pasted text.
            int rowCount = eRowIdx - sRowIdx + 1;
            int colCount = eColIdx - sColIdx + 1;

            object[] orgValues = new object[rowCount];  // 変換前の値
            object[] newValues = new object[rowCount];  // 変換後の値

            // The keys are new arrays compared by reference, so these dictionaries are only
            // enumerated to restore cells and never looked up.
            Dictionary<int[], string> fList = new Dictionary<int[], string>();  // 出力範囲中の数式を保存しておく用
            Dictionary<int[], IXLRichText> rtList = new Dictionary<int[], IXLRichText>();  // 出力範囲中のリッチテキストを保存しておく用
            for (int i = 0, rowIdx = sRowIdx; i < rowCount; i++, rowIdx++)
            {
                object[] rows = new object[colCount];  // 行データ（一時用）
                object[] orgRows = new object[colCount];  // 行データ（一時用）

                for (int j = 0, colIdx = sColIdx; j < colCount; j++, colIdx++)
                {
                    object orgValue, newValue;

                    var cell = sheet.Cell(rowIdx, colIdx);
                    if (cell.HasFormula)
                    {
                        // 数式の場合はクリアしない
                        orgValue = cell.FormulaA1;
                        newValue = orgValue;

                        // 数式を保存しておき・・・
                        fList[new int[] { rowIdx, colIdx }] = cell.FormulaA1;
                    }
                    else
                    {
                        // 数式以外の場合はクリアする
                        ConvertCellValueToSpecified(cell, specified, out orgValue, out newValue);
                    }
                    // InsertData (ClosedXML 0.95.4) cannot write rich text, so it is pasted as text and
                    // put back afterwards
                    if (newValue is IXLRichText)
                    {
                        rtList[new int[] { rowIdx, colIdx }] = (IXLRichText)newValue;
                        newValue = newValue.ToString();
                    }

                    rows[j] = newValue;
                    orgRows[j] = orgValue;
                }

                orgValues[i] = orgRows;
                newValues[i] = rows;
            }

            // 変換後のデータを同位置に貼り付ける
            var rng = sheet.Range(sRowIdx, sColIdx, eRowIdx, eColIdx);
            // InsertData writes the rows downward from the top-left cell, replacing every cell in
            // the rectangle, including formula cells, with the prepared values.
            sheet.Cell(sRowIdx, sColIdx).InsertData(newValues);

            // fListに退避された数式を書き戻す
            foreach (int[] k in fList.Keys)
            {
                // Formulas are restored after the paste, since InsertData wrote their text in as
                // plain values.
                sheet.Cell(k[0], k[1]).FormulaA1 = fList[k];
            }

            // rtListに退避されたリッチテキストを書き戻す
            foreach (int[] k in rtList.Keys)
            {
                // Rich-text values are put back after the paste, since they went in as plain
                // strings.
                sheet.Cell(k[0], k[1]).Value = rtList[k];
            }
        }


        /// <summary>
        /// セルの情報の変数を指定文字列に変換し、変換前後の値を提供します
        /// </summary>
        /// <param name="cell">対象のセル</param>
        /// <param name="specified">指定文字列</param>
        /// <param name="orgValue">変換前のセルの値</param>
        /// <param name="newValue">変換後のセルの値</param>
        /// <returns>変換を適用した場合にTRUE、そうでない場合にFALSE</returns>
        public virtual bool ConvertCellValueToSpecified(IXLCell cell, string specified, out object orgValue, out object newValue)
        {
            orgValue = null;
            newValue = null;

            IXLRichText richText = null;
            // Rich-text cells are handled run by run, so the formatting of each run is kept.
            if (cell.HasRichText && cell.TryGetValue(out richText)) { return ConvertCellRichTextToSpecified(cell, richText, specified, out orgValue, out newValue); }


            orgValue = cell.Value;
            newValue = orgValue;
            var org = orgValue as string;

            // Cells that are not strings, such as numbers and dates, and empty strings keep their
            // value and report false.
            if (string.IsNullOrEmpty(org))
            {
                return false;
            }

            var n = ConvertVarToSpecified(org, specified);

            // 値が単純数値なら数値にして設定する
            double v = 0;
            // A result that parses as a number after commas are removed is stored as a double, so
            // "1,234" becomes 1234. A result that parses to infinity stays as text.
            if (double.TryParse(n.Replace(",", ""), out v))
            {
                if (!double.IsInfinity(v))
                {
                    newValue = v;
                    return true;
                }
            }

            // 変換結果文字列をセルに設定
            newValue = n;
            return true;
        }


        /// <summary>
        /// 文字列中の変数を指定文字列に変換します。
        /// </summary>
        /// <param name="txt">変換元の文字列</param>
        /// <param name="specified">指定文字列</param>
        /// <param name="forHFItem">ヘッダーフッター設定用の場合はトルー</param>
        /// <returns>データ変換した文字列</returns>
        public virtual string ConvertVarToSpecified(string txt, string specified, bool forHFItem = false)
        {
            var cnv = txt;
            while (true)
            {
                // Replacement is repeated until the text stops changing. Placeholders that become
                // whole only after an inner one is replaced are replaced on a later pass.
                string tmp = ApplySpecifiedToStringInnerVar(specified, cnv, forHFItem);
                if (tmp == cnv) { return tmp; }
                cnv = tmp;
            }
        }


        /// <summary>
        /// テキストリッチオブジェクトを持つセルの変数を指定文字列に変換し、変換前後の値を提供します
        /// </summary>
        /// <param name="cell">対象のセル</param>
        /// <param name="newRichText">テキストリッチオブジェクト</param>
        /// <param name="specified">変換によって生成される文字列</param>
        /// <param name="orgValue">変換前のセルの値</param>
        /// <param name="newValue">変換後のセルの値</param>
        /// <returns>変換を適用した場合にTRUE、そうでない場合にFALSE</returns>
        protected virtual bool ConvertCellRichTextToSpecified(IXLCell cell, IXLRichText newRichText, 
            string specified, out object orgValue, out object newValue)
        {
            orgValue = newRichText.ToString();
            newValue = newRichText;

            var changed = false;
            // Each run is converted on its own, so a placeholder split across two differently
            // formatted runs is not recognised.
            foreach (var subText in newRichText)
            {
                var n = ConvertVarToSpecified(subText.Text, specified);
                if (n == subText.Text) { continue; }
                changed = true;
                subText.Text = n;
            }

            if (!changed) { return false; }

            return true;
        }


        /// <summary>
        /// 文字列に含まれる変数文字列を指定文字列に変更
        /// </summary>
        /// <param name="specified">指定文字列</param>
        /// <param name="txt">変換対象の文字列</param>
        /// <returns>変更処理された文字列</returns>
        protected virtual string ApplySpecifiedToStringInnerVar(string specified, string txt, bool forHFItem)
        {
            // InnerVarRegex matches brace groups that contain no "{", so in "{a{b}}" only "{b}" is
            // found on the first pass.
            var matches = this.InnerVarRegex.Matches(txt);
            if (matches.Count == 0) { return txt; }

            var nTxt = txt;
            for (int i = 0; i < matches.Count; i++)
            {
                // Each match is applied with string Replace on the current text, so all copies of
                // the same placeholder are replaced in one step.
                nTxt = ApplySpecifiedToStringInnerVar(specified, nTxt, matches[i], forHFItem);
            }

            return nTxt;
        }


        /// <summary>
        /// 情報で特定した文字列を指定文字列に変更
        /// </summary>
        /// <param name="specified">指定文字列</param>
        /// <param name="srcTxt">変換対象の文字列</param>
        /// <param name="innerVarMatch">特定の文字列の正規表現情報</param>
        /// <returns>変更処理された文字列</returns>
        protected virtual string ApplySpecifiedToStringInnerVar(string specified, string srcTxt, Match innerVarMatch, bool forHFItem)
        {
            string wrapTxt = innerVarMatch.Groups[0].Value;
            string body = innerVarMatch.Groups[1].Value;

            var varModifierMatch = this.VarModifierRegex.Match(body);
            if (!varModifierMatch.Success) { return srcTxt; }

            // The specified text replaces the whole placeholder whatever its variable name,
            // including any modifier part.
            var n = specified;
            if (forHFItem && n != null)
            {
                n = n.Replace("&", "&&");
            }

            // If the replacement equals the placeholder itself, the text is returned unchanged so
            // the fixed-point loop in ConvertVarToSpecified can stop.
            if(n == wrapTxt) { return srcTxt; }

            return srcTxt.Replace(wrapTxt, n);
        }

        /// <summary>
        /// 指定範囲のセルにデータを当て込みます。
        /// </summary>
        /// <param name="data">当て込むデータ</param>
        /// <param name="sheet">対象エクセルシート</param>
        /// <param name="sRowIdx">上端行インデックス</param>
        /// <param name="eRowIdx">下端行インデックス</param>
        /// <param name="sColIdx">左端列インデックス</param>
        /// <param name="eColIdx">右端列インデックス</param>
        public virtual void ApplyDataToRange(XlOutputData data, IXLWorksheet sheet, int sRowIdx, int eRowIdx, int sColIdx, int eColIdx)
        {
            int rowCount = eRowIdx - sRowIdx + 1;
            int colCount = eColIdx - sColIdx + 1;

            object[] orgValues = new object[rowCount];  // 当て込み前の値
            object[] newValues = new object[rowCount];  // 当て込み後の値

            Dictionary<int[], string> fList = new Dictionary<int[], string>();  // 出力範囲中の数式を保存しておく用
            Dictionary<int[], IXLRichText> rtList = new Dictionary<int[], IXLRichText>();  // 出力範囲中のリッチテキストを保存しておく用
            for (int i = 0, rowIdx = sRowIdx; i < rowCount; i++, rowIdx++)
            {
                object[] rows = new object[colCount];  // 行データ（一時用）
                object[] orgRows = new object[colCount];  // 行データ（一時用）

                for (int j = 0, colIdx = sColIdx; j < colCount; j++, colIdx++)
                {
                    object orgValue, newValue;

                    var cell = sheet.Cell(rowIdx, colIdx);
                    // Formula cells are not converted. Their formulas are stored in fList and
                    // rewritten after the paste.
                    if (cell.HasFormula)
                    {
                        orgValue = cell.FormulaA1;
                        newValue = orgValue;

                        // 数式を保存しておき・・・
                        fList[new int[] { rowIdx, colIdx }] = cell.FormulaA1;
                    }
                    else
                    {
                        ConvertCellValue(cell, data, out orgValue, out newValue);
                    }
                    // InsertData (ClosedXML 0.95.4) cannot write rich text, so it is pasted as text and
                    // put back afterwards
                    if (newValue is IXLRichText)
                    {
                        rtList[new int[] { rowIdx, colIdx }] = (IXLRichText)newValue;
                        newValue = newValue.ToString();
                    }

                    rows[j] = newValue;
                    orgRows[j] = orgValue;
                }

                orgValues[i] = orgRows;
                newValues[i] = rows;
            }

            // 当て込み後のデータを同位置に貼り付ける
            var rng = sheet.Range(sRowIdx, sColIdx, eRowIdx, eColIdx);
            // The whole rectangle is written in one InsertData call instead of cell by cell.
            sheet.Cell(sRowIdx, sColIdx).InsertData(newValues);

            // fListに退避された数式を書き戻す
            foreach (int[] k in fList.Keys)
            {
                sheet.Cell(k[0], k[1]).FormulaA1 = fList[k];
            }

            // rtListに退避されたリッチテキストを書き戻す
            foreach (int[] k in rtList.Keys)
            {
                sheet.Cell(k[0], k[1]).Value = rtList[k];
            }

            // FireApplied gets the range and the before and after grids, which are laid out the
            // same way. AbstractSheetExporter.SetCellAsString walks events of this shape.
            data.FireApplied(rng, orgValues, newValues);
        }


        /// <summary>
        /// 指定したブロックリストのそれぞれに、対応するデータを設定します
        /// </summary>
        /// <param name="blocks">データ設定作業をするデータブロックのリスト</param>
        /// <param name="dataes">設定するデータのリスト</param>
        public virtual void ApplyBlocksData(List<XlBlock> blocks, List<XlOutputData> dataes)
        {
            // Runs over the data list's length, so the block list needs at least as many entries.
            // Extra blocks receive no data.
            for (int i = 0; i < dataes.Count; i++) { blocks[i].ApplyData(dataes[i]); }
        }


        /// <summary>
        /// 文字列中の変数を変換します。
        /// </summary>
        /// <param name="data">出力データ</param>
        /// <param name="txt">変換対象の文字列</param>
        /// <param name="forHFItem">ヘッダーフッター設定用の場合はトルー</param>
        /// <returns>データ変換した文字列</returns>
        public virtual string ConvertVarAsString(XlOutputData data, string txt, bool forHFItem = false)
        {
            var org = txt;
            while (true)
            {
                // Runs placeholder replacement until the text stops changing. With y = "z",
                // "{x{y}}" first becomes "{xz}", and the next pass replaces "{xz}" if the data has
                // that name.
                string tmp = ApplyDataToStringInnerVar(data, org, forHFItem);
                if (tmp == org) { return tmp; }
                org = tmp;
            }
        }


        /// <summary>
        /// セルの情報にデータを当て込み、新しいセル、及び、当て込んだ値を提供します
        /// </summary>
        /// <param name="cell">データを当て込むセル</param>
        /// <param name="data">当て込むデータ</param>
        /// <param name="orgValue">当て込む前のセルの値</param>
        /// <param name="newValue">当て込んだ後のセルの値</param>
        /// <returns>セルの情報に当て込むデータを適用した場合にTRUE、そうでない場合にFALSE</returns>
        public virtual bool ConvertCellValue(IXLCell cell, XlOutputData data, out object orgValue, out object newValue)
        {
            orgValue = null;
            newValue = null;

            IXLRichText richText = null;
            // Rich-text cells are replaced run by run so their formatting survives.
            if (cell.HasRichText && cell.TryGetValue(out richText))
            {
                return ConvertCellRichText(cell, richText, data, out orgValue, out newValue);
            }

            orgValue = cell.Value;
            newValue = orgValue;
            var org = orgValue as string;

            // Only string values are processed. Numbers, dates and empty cells keep their value
            // and report false.
            if (string.IsNullOrEmpty(org))
            {
                return false;
            }

            var n = ConvertVarAsString(data, org);

            // The check is on the original text, so a "{code|txt}" cell whose value is "007" stays
            // the text "007" instead of becoming the number 7.
            if (org.Contains("|txt"))
            {
                newValue = n;
                return true;
            }

            // 値が単純数値なら数値にして設定する
            double v = 0;
            // A result that parses as a number after commas are removed is stored as a double, so
            // "1,200" becomes 1200. Infinity stays as text.
            if (double.TryParse(n.Replace(",", ""), out v))
            {
                if (!double.IsInfinity(v))
                {
                    newValue = v;
                    return true;
                }
            }

            // 変換結果文字列をセルに設定
            newValue = n;
            return true;
        }


        /// <summary>
        /// テキストリッチオブジェクトを持つセルの情報にデータを当て込み、新しいセル、及び、当て込んだ値を提供します
        /// </summary>
        /// <param name="cell">データを当て込むセル</param>
        /// <param name="newRichText">新しいテキストリッチオブジェクト</param>
        /// <param name="data">当て込むデータ</param>
        /// <param name="orgValue">当て込む前のセルの値</param>
        /// <param name="newValue">当て込んだ後のセルの値</param>
        /// <returns>セルの情報に当て込むデータを適用した場合にTRUE、そうでない場合にFALSE</returns>
        protected virtual bool ConvertCellRichText(IXLCell cell, IXLRichText newRichText, XlOutputData data,
            out object orgValue, out object newValue)
        {
            orgValue = newRichText.ToString();
            newValue = newRichText;

            var changed = false;
            // Each run is converted on its own, so a placeholder split over differently formatted
            // runs is not replaced.
            foreach (var subText in newRichText)
            {
                var n = ConvertVarAsString(data, subText.Text);
                if (n == subText.Text) { continue; }
                changed = true;
                subText.Text = n;
            }

            if (!changed) { return false; }

            return true;
        }


        /// <summary>
        /// 文字列に含まれる変数文字列を当て込んだ文字列に変更
        /// </summary>
        /// <param name="data">出力データ</param>
        /// <param name="txt">変換対象の文字列</param>
        /// <param name="forHFItem">ヘッダーフッター設定用の場合はトルー</param>
        /// <returns>変更処理された文字列</returns>
        protected virtual string ApplyDataToStringInnerVar(XlOutputData data, string txt, bool forHFItem)
        {
            var matches = this.InnerVarRegex.Matches(txt);
            if (matches.Count == 0) { return txt; }

            var nTxt = txt;
            for (int i = 0; i < matches.Count; i++)
            {
                nTxt = ApplyDataToStringInnerVar(data, nTxt, matches[i], forHFItem);
            }

            return nTxt;
        }


        /// <summary>
        /// 情報で特定した文字列を変換後の文字列に変更
        /// </summary>
        /// <param name="data">出力データ</param>
        /// <param name="srcTxt">変換対象の文字列</param>
        /// <param name="innerVarMatch">特定の文字列の正規表現情報</param>
        /// <returns>変更処理された文字列</returns>
        protected virtual string ApplyDataToStringInnerVar(XlOutputData data, string srcTxt, Match innerVarMatch, bool forHFItem)
        {
            string wrapTxt = innerVarMatch.Groups[0].Value;
            string body = innerVarMatch.Groups[1].Value;

            // 変数指定が雑だったら処理対象外
            Match varModifierMatch = this.VarModifierRegex.Match(body);
            if (!varModifierMatch.Success) { return srcTxt; }


            // 変数値を修正
            string varName = varModifierMatch.Groups[1].Value;
            // A name the data does not contain leaves the placeholder as written, so "{unknown}"
            // stays in the cell.
            if (!data.Exist(varName)) { return srcTxt; }    // データに該当する変数が存在しなければ処理対象外

            string varValue = data.GetString(varName);     // 変数値を取得
            // Any modifier after the bar is applied to the data's string value before it is
            // inserted.
            varValue = Modify(varValue, varModifierMatch);


            // 置きかえる
            var n = varValue;
            // In header and footer text each "&" in the value is doubled so it prints as a literal
            // ampersand instead of starting a code.
            if (forHFItem && n != null)
            {
                n = n.Replace("&", "&&");
            }

            // A value equal to its own placeholder returns the text unchanged, so the fixed-point
            // loop in ConvertVarAsString stops instead of running forever.
            if(n == wrapTxt)
            {
                return srcTxt;
            }

            return srcTxt.Replace(wrapTxt, n);
        }


        /// <summary>
        /// 文字列の値に「修正子」に基づいた変更を行います
        /// </summary>
        /// <param name="varValue">修正前の文字列</param>
        /// <param name="modifierMatch">文字列の変更に用いられる記述</param>
        /// <returns>変更された文字列の値</returns>
        protected virtual string Modify(string varValue, Match modifierMatch)
        {
            if (modifierMatch.Groups.Count < 3) { return varValue; }
            // Group 2 is the text after the first bar, up to the next bar. "{price}" gives "" and
            // keeps the value, and in "{a|b|c}" only "b" is used.
            string modifierBody = modifierMatch.Groups[2].Value;    // 文字列の修正を解釈するための文字列（「修正子」」）
            if (modifierBody == "") { return varValue; }


            // 修正子を解釈
            Match modifierArgsMatch = ModifierArgsRegex.Match(modifierBody);
            if (!modifierArgsMatch.Success)
            {
                this.FireMsg(
                    string.Format(Resource.XlTplParseModifierXxParamFailed, modifierBody), 
                    ProcessMsgKind.Error
                    );
                return varValue;
            }
            string modifierName = modifierArgsMatch.Groups[1].Value;


            // 修正子オブジェクトを取得
            var modifier = GetModifier(modifierName);
            // An unknown modifier name is reported as an error, and the value is passed through
            // unchanged.
            if (modifier == null)
            {
                this.FireMsg(
                    string.Format(Resource.XlTplModifierXxNotFound, modifierName),
                    ProcessMsgKind.Error
                    );
                return varValue;
            }


            // 0番目にオリジナル文字列をセットして、以下、修正子の引数を配列設定
            var args = new List<string>() { varValue };
            if (modifierArgsMatch.Groups.Count > 2)
            {
                string paramSepaList = modifierArgsMatch.Groups[2].Value;
                if (!string.IsNullOrEmpty(paramSepaList))
                {
                    // The arguments are split on commas with no trimming or escaping, so "x, y"
                    // gives "x" and " y". Index 0 of the list is always the value itself.
                    var prms = paramSepaList.Split(',');
                    args.AddRange(prms);
                }
            }


            // 引数を持たせて修正子を実行
            modifier.Execute(args);
            return modifier.Result;
        }

        #endregion


        #region 印刷の区切（改ページ）処理


        /// <summary>
        /// 出力シート内のテンプレートブロック配下の項目から改ページ設定値を読み取り、改ページ場所を決める
        /// </summary>
        /// <param name="blocks">処理対象のテンプレートブロック群</param>
        protected virtual void InitPageBreakTitleRow(List<XlBlock> blocks)
        {
            // Each block sets up its own page-title block from its options.
            foreach (var block in blocks)
            {
                block.InitPageTitleBlock();
            }
        }


        /// <summary>
        /// エクセルテンプレート出力シート上で必要に応じて改ページ設定を行う
        /// </summary>
        /// <param name="hBlock">先頭ブロック</param>
        /// <param name="endBlock">終端ブロック</param>
        /// <returns>改ページ数が変化した場合はトルー</returns>
        public virtual bool SetPageBreak(XlBlock hBlock, XlBlock endBlock = null)
        {
            // The paper name is read per sheet from "シート設定" inside "共通設定". It falls back to "A4"
            // when either block or the key is missing.
            var sheet = GetSheet(hBlock.SheetName);

            // 用紙サイズを取得
            string usePaper = this.OutputOption.FindBlockOption("共通設定")
                ?.GetSubBlockOption("シート設定")
                ?.GetString(sheet.Name, "用紙サイズ", "A4") ?? "A4";

            // 用紙サイズごとに書く行サイズを取得
            _pageSize = XlUtils.GetPrintPagePointPageSize(sheet, usePaper);

            // 改ページ
            var pageSetup = sheet.PageSetup;
            // Only "A4" and "A3" change the page setup's paper size. Any other name keeps the
            // sheet's current paper size, though it is still used for the page size calculated
            // above.
            if(usePaper == "A4")
            {
                pageSetup.PaperSize = XLPaperSize.A4Paper;
            }
            else if (usePaper == "A3")
            {
                pageSetup.PaperSize = XLPaperSize.A3Paper;
            }

            int lastSetCount = pageSetup.RowBreaks.Count;

            SetPageBreak(sheet, hBlock, endBlock, _pageSize);

            // Reports true only when the number of row breaks changed. Breaks that were moved
            // without changing the count report false.
            return lastSetCount != pageSetup.RowBreaks.Count;
        }


        /// <summary>
        /// 用紙サイズに応じて改ページを設定する
        /// </summary>
        /// <param name="sheet">印刷対象のエクセルシート</param>
        /// <param name="hBlock">印刷対象の出力ブロック（ヘッター行）</param>
        /// <param name="endBlock">印刷対象の出力ブロック（終端行）</param>
        /// <param name="pageSize">用紙サイズ</param>
        protected void SetPageBreak(IXLWorksheet sheet, XlBlock hBlock, XlBlock endBlock, SizeF pageSize)
        {
            // The page-break setter is given the template, the sheet and both end blocks, and
            // places the breaks for the calculated page size.
            XlBlockPageBreakSetter breaker = new XlBlockPageBreakSetter(this, sheet, hBlock, endBlock);

            breaker.SetPageBreak(pageSize);
        }

        #endregion


        #region シート複写

        /// <summary>
        /// Each read returns the current id and increments it, so every read, including one from a
        /// debugger, uses up a number.
        /// </summary>
        public long NextTmpSheetId { get { return this.nextTmpSheetId++; } }

        /// <summary>
        /// 新規のテンポラリシートを作成します
        /// </summary>
        public IXLWorksheet NewTmpSheet()
        {
            // Sheets are named "_tmp_1", "_tmp_2" and so on, so names within one template instance
            // do not repeat.
            return Workbook.AddWorksheet("_tmp_" + NextTmpSheetId);
        }

        /// <summary>
        /// テンプレートシートの行サイズをもとにして、指定したテンポラリシート上に該当する範囲を貼り付けます
        /// </summary>
        /// <param name="srcBlock">コピー元テンプレートの出力ブロック</param>
        /// <param name="dstSheet">貼り付け先のテンポラリシート</param>
        /// <param name="dstRowIdx">貼り付け先の行位置</param>
        /// <param name="insert">行を挿入する場合はトルー</param>
        /// <returns></returns>
        public virtual XlBlock CopyBlockRowsToSheet(XlBlock srcBlock, IXLWorksheet dstSheet, int dstRowIdx, bool insert)
        {
            var srcSheetName = srcBlock.SheetName;
            var topRowIdx = srcBlock.TopRowIdx;
            var botRowIdx = srcBlock.BottomRowIdx;
            var rowCount = botRowIdx - topRowIdx + 1;

            var srcSheet = GetSheet(srcSheetName);
            // Whole rows are copied from column 1 to the larger of the block's widest column and
            // the destination's last used column.
            int leftColIdx = 1;
            // 対象シートの最右列インデックス取得
            IXLColumn lastColumn = dstSheet.LastColumnUsed(true);
            int usedMaxColCount = Math.Max(
                srcBlock.GetSheetBlockMaxColIdx(),
                lastColumn != null ? lastColumn.ColumnNumber() : 1);
            var srcRng = srcSheet.Range(topRowIdx, leftColIdx, botRowIdx, usedMaxColCount);

            var dstRng = dstSheet.Range(dstRowIdx, leftColIdx, dstRowIdx + rowCount - 1, usedMaxColCount);
            if (insert)
            {
                // With insert set, rows are opened at dstRowIdx first so existing content moves
                // down instead of being overwritten. The range is then taken again over the new
                // rows.
                dstRng.InsertRowsAbove(rowCount, false);
                XlUtils.CorrectRowHeightAfterRngInserted(dstSheet, dstRowIdx, dstRowIdx + rowCount - 1);     // 挿入で下がった行の高さを補正
                dstRng = dstSheet.Range(dstRowIdx, leftColIdx, dstRowIdx + rowCount - 1, usedMaxColCount);
            }

            // Cell contents and formats are copied first, then row heights and pictures, which
            // CopyTo leaves out.
            srcRng.CopyTo(dstRng);


            CopyRowHeight(srcRng, dstSheet, dstRowIdx, 1);
            CopyRangeObjects(srcRng, dstRng);


            // The clone is moved to the destination sheet and shifted by the row difference. A
            // block at row 10 copied to row 3 is offset by -7.
            XlBlock newBlock = srcBlock.Clone() as XlBlock;
            newBlock.UpdateSheetName(dstSheet.Name);
            int offset = dstRowIdx - srcBlock.TopRowIdx;
            newBlock.Offset(offset);

            return newBlock;
        }


        #endregion


        #region シート退避処理


        /// <summary>
        /// 指定した出力シートの段組の設定をした上でファイル指定にしたがって保存し、そして、破棄する
        /// </summary>
        /// <param name="sheet">保存対象のテンプレート出力シート</param>
        public void SaveOutTplSheet(IXLWorksheet sheet, string outSheetName = "")
        {
            string saveSheetName = string.IsNullOrEmpty(outSheetName) ? sheet.Name : outSheetName;

            // Both flags are true only for the sheet at position 2.
            XlUtils.SetAsStandardView(sheet, (sheet.Position == 2), (sheet.Position == 2));
            StepMng?.UpdateDetail(string.Format("{0}を保存します...", saveSheetName));

            // The sheet is renamed before saving, so the saver and its file-name generator see the
            // output name.
            sheet.Name = saveSheetName;
            // The sheet is saved before it is deleted. SplitSheetSaver is created by Load.
            this.SplitSheetSaver.Save(sheet);
            sheet.Delete();

            // After the sheet is removed, memory is cleaned up once usage passes GCLimition.
            Util.CleanMemoryIfOver(this.GCLimition);
        }


        #endregion


        #region 分割シート処理


        /// <summary>
        /// Excelのシート１シートあたりの最大行数取得
        /// </summary>
        public virtual int MaxRowCountPerXlSheet
        {
            get
            {
                // Zero, negative values and values above 16383 all read as 16383. The field starts
                // at 15000, and the setter stores any value unchanged.
                if(_maxRowCountPerXlSheet <= 0 || _maxRowCountPerXlSheet > 16383)
                {
                    return 16383;
                }
                return _maxRowCountPerXlSheet;
            }
            set
            {
                _maxRowCountPerXlSheet = value;
            }
        }


        /// <summary>
        /// 分割したシートの連番をつけたシート名を提供します
        /// </summary>
        /// <param name="sheetName">シート名</param>
        /// <param name="splitNameIndex">シート名に付与する連番</param>
        /// <returns>連番付シート名</returns>
        public virtual string NewSplitSheetName(string sheetName, out int splitNameIndex)
        {
            // "Data" gives "Data(2)" with index 2, and "Data(12)" gives "Data(13)". "(5)" alone
            // does not match, because ".+" needs at least one character before the parenthesis,
            // and becomes "(5)(2)".
            splitNameIndex = 2;
            var basicName = sheetName;
            var re = new Regex(@"(.+)\((\d+)\)$");
            var m = re.Match(sheetName);
            if (m.Success)
            {
                basicName = m.Groups[1].Value;
                splitNameIndex = int.Parse(m.Groups[2].Value) + 1;
            }

            return string.Format("{0}({1})", basicName, splitNameIndex);
        }


        /// <summary>
        /// エクセルシートを分割したときのイベント
        /// </summary>
        public event EventHandler<TplSheetSplittedEventArgs> TplSheetSplited;


        /// <summary>
        /// 現在指定しているエクセルシートから新しいシートを切り出す
        /// （ただし、切り出したシートの全データを退避してるわけではない。）
        /// データ切り出してもOKな瞬間を見極めて切り出し処理をしないと不正なパターンが起きる可能性がある。
        /// </summary>
        /// <param name="oldSheet">最初に切り出し元にしていたシート</param>
        /// <param name="newSheet">これから使用する新しいシート</param>
        public virtual void SplitOutTplSheet(IXLWorksheet oldSheet, IXLWorksheet newSheet)
        {
            // Handlers run before CurrentOutTplSheet changes, so during the event it still points
            // to the old sheet.
            this.TplSheetSplited?.Invoke(this, new TplSheetSplittedEventArgs(oldSheet, newSheet));
            CurrentOutTplSheet = newSheet;
        }

        #endregion


        #region プライベート


        /// <summary>
        /// 1つのテキストブロックに対する処理
        /// </summary>
        /// <param name="blockOpt">出力オプション</param>
        protected virtual void ParseTextBlock(XlBlockOutputOption blockOpt)
        {
            // A sheet block is created from the option, then a sub-block for each sub-option
            // visited.
            var block = CreateSheetBlock(blockOpt);
            blockOpt.VisitSubOption((subBlockOpt) =>
            {
                CreateSubBlock(block, subBlockOpt);
            });
        }


        /// <summary>
        /// オプション定義から該当ブロックの出力範囲を取得して返します。
        /// </summary>
        /// <param name="blockOpt">出力オプション</param>
        /// <returns>出力範囲</returns>
        protected virtual IXLRange GetBlockRange(XlBlockOutputOption blockOpt)
        {
            return GetBlockRange(blockOpt, "");
        }


        /// <summary>
        /// オプション定義から指定したブロックの出力範囲を取得して返します。
        /// </summary>
        /// <param name="blockOpt">出力オプション</param>
        /// <param name="subBlockName">出力範囲要素が記述された子ブロックの名前</param>
        /// <returns>出力範囲</returns>
        protected virtual IXLRange GetBlockRange(XlBlockOutputOption blockOpt, string subBlockName)
        {
            // The sheet name comes from the root option's "シート" item. An empty name returns null
            // without a message, while a name with no matching sheet is reported as an error and
            // also returns null.
            string sheetName = blockOpt.Root.GetString("", "シート", "");
            if (string.IsNullOrEmpty(sheetName))
            {
                return null;
            }

            IXLWorksheet nominalSheet = GetSheet(sheetName);
            if (nominalSheet == null)
            {
                this.FireMsg(
                    string.Format(Resource.ErrorBlockXx1WorksheetXx2NotFound,
                        blockOpt.Name,
                        sheetName),
                    ProcessMsgKind.Error);
                return null;
            }

            // The range comes from the "出力範囲" item under the named sub-block and is null when that
            // item is missing.
            var rng = blockOpt.GetRangeItem(subBlockName, "出力範囲");
            return rng?.Range;
        }


        /// <summary>
        /// シートに対するテンプレートブロックを作成して設定します
        /// </summary>
        /// <param name="blockOpt">出力オプション</param>
        /// <returns>作成したテンプレートブロック</returns>
        protected virtual XlBlock CreateSheetBlock(XlBlockOutputOption blockOpt)
        {
            var rng = GetBlockRange(blockOpt);
            if(rng == null) { return null; }

            string sheetName = rng.Worksheet.Name;

            // New blocks are linked into the sheet's chain by position. FindPrevAt finds the block
            // this one follows, and with no such block it is put in front of the current first
            // block.
            XlBlock header = BlockManager.GetHeader(sheetName);     // 該当エクセルシートのすでに存在しているブロック全体の最初のブロック（無ければNull）
            var block = new XlBlock(this, sheetName, blockOpt.Name) {
                Option = blockOpt
            };

            block.SetRange(rng);

            var prev = header?.FindPrevAt(rng);
            block.UpdateBlockLinkInsertAfter(prev);     // ブロック全体分のチェーン修正

            if (prev == null && header != null)
            {
                block.Next = header;
                header.Prev = block;
            }

            // The block is registered as a root with the manager after it has been linked into the
            // chain.
            BlockManager.AddRootBlock(block);   // ルートブロックとして入れていく。

            FindAndCreateSubPageGlueBlock(block);

            return block;
        }


        /// <summary>
        /// 指定したブロックオプションの下位オプション中に改ページグルー用の下位オプションを作成する
        /// </summary>
        /// <param name="block">対象の出力ブロック</param>
        protected virtual void FindAndCreateSubPageGlueBlock(XlBlock block)
        {
            XlBlockOutputOption blockOpt = block.Option;
            // A block named "PageGlue" does not look for PageGlue options of its own.
            if (blockOpt.Name == "PageGlue")
            {
                // 問題が起きないように、万が一、下位のブロックオプションまで再帰的に読み込まないようにしている
                return;
            }

            // Every sub-option named "PageGlue" becomes a glue block under this block.
            foreach (var glueOpt in blockOpt.GetSubBlockOptions("PageGlue"))
            {
                CreatePageGlueBlock(block, glueOpt);
            }
        }


        protected virtual XlBlock CreatePageGlueBlock(XlBlock pBlock, XlBlockOutputOption subBlockOpt)
        {
            // The glue block is placed into the parent's inner chain by InitSubBlock, the same way
            // as an ordinary sub-block.
            var blockRng = GetBlockRange(subBlockOpt);
            if (blockRng == null) { return null; }

            string sheetName = blockRng.Worksheet.Name;
            var block = new XlPageGlueBlock(this, sheetName, subBlockOpt.Name)
            {
                Option = subBlockOpt
            };

            InitSubBlock(pBlock, block, blockRng);
            

            return block;
        }


        /// <summary>
        /// 指定したブロックオプションの下位オプションをテンプレートブロックにして親ブロックに追加する。
        /// </summary>
        /// <param name="pBlock">親ブロック</param>
        /// <param name="subBlockOpt">下位ブロックのブロックオプション</param>
        protected virtual XlBlock CreateSubBlock(XlBlock pBlock, XlBlockOutputOption subBlockOpt)
        {
            // A sub-option without a usable range is skipped and returns null. Otherwise the block
            // is linked under its parent and checked for its own PageGlue options.
            var wrappedBlockRng = GetBlockRange(subBlockOpt);
            if(wrappedBlockRng == null) { return null; }

            string sheetName = wrappedBlockRng.Worksheet.Name;
            var wrappedBlock = new XlBlock(this, sheetName, subBlockOpt.Name)
            {
                Option = subBlockOpt
            };

            InitSubBlock(pBlock, wrappedBlock, wrappedBlockRng);
            FindAndCreateSubPageGlueBlock(wrappedBlock);

            return wrappedBlock;
        }


        /// <summary>
        /// 指定した名前のブロックオプションを対象のブロックの子要素として作成し、追加します。
        /// </summary>
        /// <typeparam name="T">作成するブロック（必要に応じて XlBlock を内包したサブクラスのタイプを指定できます）</typeparam>
        /// <param name="pBlock">親ブロック</param>
        /// <param name="subBlockName">子ブロックのブロックオプション名</param>
        protected virtual void CreateSubBlock<T>(XlBlock pBlock, string subBlockName) where T : XlBlock
        {
            // Calls the three-argument overload and ignores both its result and the created block.
            T subBlock;
            CreateSubBlock<T>(pBlock, subBlockName, out subBlock);
        }


        /// <summary>
        /// 指定した名前のブロックオプションを対象のブロックの子要素として作成し、追加します。
        /// </summary>
        /// <typeparam name="T">作成するブロック（必要に応じて XlBlock を内包したサブクラスのタイプを指定できます）</typeparam>
        /// <param name="pBlock">親ブロック</param>
        /// <param name="subBlockName">子ブロックのブロックオプション名</param>
        /// <param name="subBlock">作成されたブロック</param>
        protected virtual bool CreateSubBlock<T>(XlBlock pBlock, string subBlockName, out T subBlock) where T : XlBlock
        {
            subBlock = null;
            if (pBlock == null) { return false; }

            // The sub-option is looked up by name under the parent's option. A missing option
            // returns false.
            var subBlockOpt = pBlock.Option.GetSubBlockOption(subBlockName);
            if (subBlockOpt == null) { return false; }


            // テーブルブロックの場合はテーブルブロックとして作成する
            if (typeof(T) == typeof(XlTable))
            {
                // When T is exactly XlTable, the table overload builds a table with header and
                // data-row templates. Any other T uses the plain sub-block path.
                subBlock = CreateTableBlock(pBlock, subBlockOpt) as T;
            }
            else
            {
                subBlock = CreateSubBlock(pBlock, subBlockOpt) as T;
            }

            // True only means the option was found. subBlock can still be null if its range could
            // not be read or the created block is not a T.
            return true;
        }


        /// <summary>
        /// 子ブロックの作成結果を親ブロック要素に初期設定保存する
        /// </summary>
        /// <param name="pBlock">親ブロック</param>
        /// <param name="subBlock">作成した子ブロック</param>
        /// <param name="blockRng">出力範囲</param>
        protected virtual void InitSubBlock(XlBlock pBlock, XlBlock subBlock, IXLRange blockRng)
        {
            // Bounds are taken from the range through the GetTopRowIdx, GetLeftColIdx,
            // GetBotRowIdx and GetRightColIdx helpers, so subclass overrides of them apply here
            // too.
            subBlock.SetRange(GetTopRowIdx(blockRng), GetLeftColIdx(blockRng), GetBotRowIdx(blockRng), GetRightColIdx(blockRng));

            XlBlock currPrev = pBlock.InnerBlock?.FindPrevAt(blockRng);
            // 親ブロックと作成したブロックのチェーン接続修正
            subBlock.UpdateBlockLinkInsertAfter(currPrev);
            // With no preceding sibling, the new block becomes the head of the parent's inner
            // chain, and the old head is linked after it.
            if (currPrev == null)
            {
                if(pBlock.InnerBlock != null)
                {
                    pBlock.InnerBlock.Prev = subBlock;
                    subBlock.Next = pBlock.InnerBlock;
                }
                pBlock.InnerBlock = subBlock;
            }

            // The parent link is set in every case, whether the block was put first or after a
            // sibling.
            subBlock.PBlock = pBlock;
        }


        /// <summary>
        /// 指定したオプション定義から、出力テーブルブロックを作成して、返します
        /// </summary>
        /// <param name="tblOpt">テーブルブロックの設定が記述された出力オプション</param>
        /// <returns>テーブルブロック</returns>
        protected virtual XlTable CreateTableBlock(XlBlockOutputOption tblOpt)
        {
            string subBlockName = "";
            // The range comes from the table option's own "出力範囲" item. Without it, no table is
            // created.
            var rngItem = tblOpt.GetRangeItem(subBlockName, "出力範囲");
            if(rngItem == null) { return null; }

            var rng = rngItem.Range;
            var sheet = rng.Worksheet;
            string sheetName = sheet.Name;

            var table = new XlTable(this, sheetName, tblOpt.Name) {
                Option = tblOpt 
            };

            table.SetRange(GetTopRowIdx(rng), GetLeftColIdx(rng), GetBotRowIdx(rng), GetRightColIdx(rng));

            XlBlock header = BlockManager.GetHeader(sheetName);     // 該当エクセルシートのすでに存在しているブロック全体の最初のブロック（無ければNull）

            // The table is registered as a root block, and its header and data-row templates are
            // created from the same option.
            BlockManager.AddRootBlock(table);   // ルートブロックとして入れていく。

            InitTableBlockInnerBlocks(table, tblOpt, subBlockName);

            return table;
        }


        /// <summary>
        /// 指定したオプションから奇数行・偶数行用の出力テーブルブロックを作成します
        /// </summary>
        /// <param name="pTable">親テーブルブロック</param>
        /// <param name="subTblOptName">作成する下位テーブルブロックのブロックオプション名</param>
        /// <param name="forceExist">指定したオプションが存在しない場合に例外を発生させる場合は true（trueでないと処理は無視される）</param>
        protected virtual void CreateTableRowInnerTable(XlTable pTable, string subTblOptName, bool forceExist)
        {
            XlBlockOutputOption pTableOption = pTable.Option;
            XlBlockOutputOption subTableOption = pTableOption.GetSubBlockOption(subTblOptName);
            // A missing sub-option is ignored unless forceExist is set, in which case an exception
            // names the option path and the missing name.
            if (subTableOption == null)
            {
                // forceExistが true だった場合にのみ例外発生させる
                if(forceExist)
                {
                    throw new Exception(string.Format( 
                        Resource.XlErrorOptionNotFound, 
                        pTableOption.GetPath(), 
                        subTblOptName));
                }
                return;
            }

            // The odd-row table is built under the parent's odd-row template block. If it cannot
            // be built, the even-row table is not built either.
            var tableOdd = CreateTableBlock(pTable.TblOddRowTplBlock, subTableOption);
            if(tableOdd == null)
            {
                return;
            }

            // 行オプションを取得
            var evenRowOpt = subTableOption.Clone() as XlBlockOutputOption;
            // 範囲指定を奇数行テンプレートの行数分ずらす
            new List<string>() { "出力範囲", "ヘッダー", "データ行" }.ForEach(i =>
            {
                XlOutputRangeOptionItem rangeOpt = evenRowOpt.GetRangeItem("", i);
                if (rangeOpt != null)
                {
                    rangeOpt.Offset(pTable.TblOddRowTplBlock.RowCount);
                }
            });

            CreateTableBlock(pTable.TblEvenRowTplBlock, evenRowOpt);
        }


        /// <summary>
        /// 指定したブロック名で、親ブロックの下に作成するウィジェットを作ります。
        /// </summary>
        /// <param name="pBlock">親出力ブロック</param>
        /// <param name="tblOpt">テーブルブロックの設定が記述された出力オプション</param>
        /// <param name="subBlockName">親ブロックオプションのオプション名（空白の場合は自ブロック設定）</param>
        /// <returns>出力テーブルブロック</returns>
        protected virtual XlTable CreateTableBlock(XlBlock pBlock, XlBlockOutputOption tblOpt, string subBlockName = "")
        {
            var rngItem = tblOpt.GetRangeItem(subBlockName, "出力範囲");
            if (rngItem == null) { return null; }

            var rng = rngItem.Range;
            string sheetName = rng.Worksheet.Name;

            var table = new XlTable(this, sheetName, tblOpt.Name) {
                Option = tblOpt,
                PBlock = pBlock
            };

            table.SetRange(GetTopRowIdx(rng), GetLeftColIdx(rng), GetBotRowIdx(rng), GetRightColIdx(rng));

            // With no sibling before it, the table is placed at the head of the parent's inner
            // chain. Otherwise it is linked right after the sibling found.
            XlBlock currPrev = pBlock.InnerBlock?.FindPrevAt(rng);
            // 親ブロックと作成したブロックのチェーン接続修正
            if (currPrev == null)
            {
                table.UpdateBlockLinkInsertBefore(pBlock.InnerBlock);
                pBlock.InnerBlock = table;
            }
            else
            {
                table.UpdateBlockLinkInsertAfter(currPrev);
            }

            InitTableBlockInnerBlocks(table, tblOpt, subBlockName);

            return table;
        }


        /// <summary>
        /// 出力テーブルブロックの構成要素となっている下位ブロックのブロックオプションから、下位ブロックを作成して、テーブルブロックに設定する。
        /// </summary>
        /// <param name="tblBlock">親ブロック</param>
        /// <param name="tblOpt">親ブロックのブロックオプション</param>
        /// <param name="subBlockName"></param>
        protected virtual void InitTableBlockInnerBlocks(XlTable tblBlock, XlBlockOutputOption tblOpt, string subBlockName)
        {
            // The header and the data-row template are both optional, and each is set up only when
            // its range item exists.
            var headerItem = tblOpt.GetRangeItem(subBlockName, "ヘッダー");
            if (headerItem != null) { tblBlock.InitHeaderBlock(headerItem.Range); }

            var bodyItem = tblOpt.GetRangeItem(subBlockName, "データ行");
            if (bodyItem != null) { tblBlock.InitBodyTplBlock(bodyItem.Range); }
        }


        #endregion


        #region インナークラス


        /// <summary>
        /// Puts one image into a named image block under a parent block. Execute makes the image,
        /// rotates it, optionally enlarges it to the block size, draws a border, and anchors it
        /// over the block with padding offsets. The inserted image is disposed at the end.
        /// </summary>
        protected class ImgInserter
        {
            /// <summary>
            /// Back reference used to read sheets and to add the picture.
            /// </summary>
            protected XlTemplate _xlTpl;

            protected XlBlock _pBlock;
            /// <summary>
            /// Null when the parent has no inner block of the given data kind, in which case
            /// Execute does nothing.
            /// </summary>
            protected XlBlock _imgBlock;
            /// <summary>
            /// Called only when the image block exists, so no image is created for a missing block.
            /// </summary>
            protected Func<Image> _imgMaker;
            protected bool _allowAdjustSize;


            public ImgInserter(XlTemplate xlTpl, XlBlock pBlock, string imgBlockName, Func<Image> imgMaker, bool allowAdjustSize)
            {
                _xlTpl = xlTpl;
                _pBlock = pBlock;
                // The image block is looked up by data kind among the parent's inner blocks.
                _imgBlock = pBlock.FindInnerByDataKind<XlBlock>(imgBlockName);
                _imgMaker = imgMaker;
                _allowAdjustSize = allowAdjustSize;
            }


            public IXLPicture Execute()
            {
                if(_imgBlock == null) { return null; }

                var img = _imgMaker();

                // The rotation comes from the block's "回転" option and is applied before any
                // resizing, so the resizing works on the rotated image.
                int rotation = _imgBlock.Option.GetInt("", "回転");
                RotateImage(img, rotation);

                var padding = _imgBlock.Option.GetPadding("", "余白");

                if (_allowAdjustSize)
                {
                    // 元画像を拡張して、出力シート範囲に合う大きさの画像に変更している。
                    img = TryToAdjustImgSizeSameAsBlock(img, padding);
                }


                // The border is drawn on the final image, so after enlarging it frames the whole
                // canvas instead of the original picture.
                TryToAddBorder(img);


                // MoveとSizeモードで図面のサイズを設定してサイズ調整して挿入している。
                var pic = _xlTpl.AddPicByMoveAndSizeMode(
                            img, _xlTpl.GetSheet(_imgBlock.SheetName),         // 図面オブジェクト、追加先シート
                            _imgBlock.TopRowIdx, _imgBlock.LeftColIdx,          // 追加先位置（左上行位置、左上列位置）
                            _imgBlock.BottomRowIdx + 1, _imgBlock.RightColIdx + 1,      // 追加先位置（右下行位置、右下列位置）
                            new Point(padding.Left, padding.Top),               // 配置左上位置（左上セルから＋ずれ）
                            new Point(-padding.Right, -padding.Bottom)          // 配置右下位置（右下セルから－ずれ）
                            );
                // The inserted image is disposed here, whether it came from the caller or was
                // created by the enlarging step.
                img.Dispose();

                return pic;
            }


            /// <summary>
            /// 枠線を書く処理
            /// </summary>
            /// <param name="img">画像</param>
            protected virtual void TryToAddBorder(Image img)
            {
                // 枠線幅取得
                int borderWidth = _imgBlock.Option.GetInt("", "枠幅");
                // A width of zero or less, including a missing "枠幅" value, draws no border.
                if(borderWidth <= 0) { return; }


                // 枠線を付ける
                using (Graphics g = Graphics.FromImage(img))
                {
                    var borderColor = _imgBlock.Option.GetColor("", "枠色", Color.Black);
                    // The rectangle starts at (1,1) and is shrunk by twice the pen width. A 100x80
                    // image with width 3 gets a 94x74 rectangle, drawn in "枠色", or black by
                    // default.
                    g.DrawRectangle(new Pen(borderColor, borderWidth), 1, 1, 
                        (img.Width - borderWidth * 2), (img.Height - borderWidth * 2));
                }
            }


            /// <summary>
            /// 画像を回転させる場合
            /// </summary>
            /// <param name="img">回転させたい画像</param>
            /// <param name="rotation">回転角度</param>
            protected virtual void RotateImage(Image img, int rotation)
            {
                // 90 rotates the image by 270 degrees, -90 by 90 and 180 by 180. Any other value
                // leaves it as it is. RotateFlip changes the passed image in place.
                if (90 == rotation) { img.RotateFlip(RotateFlipType.Rotate270FlipNone); }
                else if (-90 == rotation) { img.RotateFlip(RotateFlipType.Rotate90FlipNone); }
                else if (180 == rotation) { img.RotateFlip(RotateFlipType.Rotate180FlipNone); }
            }


            /// <summary>
            /// 画像を出力テンプレートエリアに合わせて調整する
            /// （白い背景の画像を出力ブロックエリアの大きさで作成し、元画像を配置指定に従って描画する）
            /// </summary>
            /// <param name="img">元画像</param>
            /// <returns>調整された画像</returns>
            protected virtual Image TryToAdjustImgSizeSameAsBlock(Image img, Padding padding)
            {
                // 出力ブロックのピクセルサイズを算出
                Size blockSize = _imgBlock.CalculatePixelSize();
                // The original image is kept when the space it leaves in the block is no larger
                // than the padding in both directions. A 300x200 block with 20 pixels of padding
                // each way keeps a 285x185 image but enlarges a 200x185 one.
                if ((blockSize.Width - img.Size.Width) <= padding.Size.Width && (blockSize.Height - img.Size.Height) <= padding.Size.Height)
                {
                    // 画像オブジェクトが出力ブロック範囲を超えない場合はオリジナルの画像を返す
                    return img;
                }

                // The canvas is at least as large as the image and at least the block size minus
                // padding, so the image is never cropped.
                Bitmap bitmap = new Bitmap(
                    Math.Max(img.Width, blockSize.Width - (int)padding.Size.Width),
                    Math.Max(img.Height, blockSize.Height - (int)padding.Size.Height)
                    );


                Graphics g = Graphics.FromImage(bitmap);
                g.Clear(Color.White);   // 背景を白にする

                // "配置" holds the horizontal then the vertical alignment, with a default of
                // "Near,Near". Near and unknown values put the image at 0. Center on a 280-pixel
                // canvas with a 200-pixel image gives ceil(40) = 40.
                var align = _imgBlock.Option.GetString("", "配置", "Near,Near").Split(',');
                Point pos = new Point(0, 0);

                if (align[0] == "Center") { pos.X = (int)Math.Ceiling((bitmap.Width - img.Size.Width) / 2f); }
                else if (align[0] == "Far") { pos.X = (bitmap.Width - img.Size.Width); }

                if (align[1] == "Center") { pos.Y = (int)Math.Ceiling((bitmap.Height - img.Size.Height) / 2f); }
                else if (align[1] == "Far") { pos.Y = (bitmap.Height - img.Size.Height); }

                g.DrawImage(img, pos);
                g.Dispose();
                // The original image is disposed once it is drawn, and the new bitmap replaces it
                // for the rest of Execute.
                img.Dispose();

                return bitmap;
            }
        }


        /// <summary>
        /// Base for parsers that build blocks from option entries. Subclasses implement Parse, and
        /// every helper forwards to the outer template's members, so parsers share its workbook,
        /// options and block manager.
        /// </summary>
        protected abstract class AbstractSheetBlockParser
        {
            protected XlTemplate _outer;

            public abstract void Parse(XlBlockOutputOption blockOpt);

            protected AbstractSheetBlockParser(XlTemplate outer) { _outer = outer; }

            protected IXLWorksheet OutputOptionSheet { get { return _outer.OutputOptionSheet; } }
            protected XlOutputOption OutputOption { get { return _outer.OutputOption; } }
            protected XlBlockManager BlockManager { get { return _outer.BlockManager; } }
            protected XLWorkbook Workbook { get { return _outer.Workbook; } }


            /// <summary>
            /// Each helper delegates to the outer template, so overrides of the template's virtual
            /// methods also apply to calls made from parsers.
            /// </summary>
            protected int GetLeftColIdx(IXLRange rng) { return _outer.GetLeftColIdx(rng); }
            protected int GetRightColIdx(IXLRange rng) { return _outer.GetRightColIdx(rng); }
            protected int GetTopRowIdx(IXLRange rng) { return _outer.GetTopRowIdx(rng); }
            protected int GetBotRowIdx(IXLRange rng) { return _outer.GetBotRowIdx(rng); }
            protected int GetUsedRightColIdx(IXLWorksheet sheet) { return _outer.GetUsedRightColIdx(sheet); }
            protected int GetUsedLeftColIdx(IXLWorksheet sheet) { return _outer.GetUsedLeftColIdx(sheet); }
            protected int GetUsedBotRowIdx(IXLWorksheet sheet) { return _outer.GetUsedBotRowIdx(sheet); }
            protected int GetUsedTopRowIdx(IXLWorksheet sheet) { return _outer.GetUsedTopRowIdx(sheet); }
            protected int GetSheetCount() { return _outer.GetSheetCount(); }
            protected IXLWorksheet GetSheet(string sheetName) { return _outer.GetSheet(sheetName); }

            protected virtual void FireMsg(string msg, ProcessMsgKind kind = ProcessMsgKind.Info) { _outer.FireMsg(msg, kind); }


            protected IXLRange GetBlockRange(XlBlockOutputOption blockOpt, string subBlockName) { return _outer.GetBlockRange(blockOpt, subBlockName); }



            protected virtual void FindAndCreateSubPageGlueBlock(XlBlock block) { _outer.FindAndCreateSubPageGlueBlock(block); }


            protected virtual XlBlock CreateSheetBlock(XlBlockOutputOption blockOpt)
            {
                return _outer.CreateSheetBlock(blockOpt);
            }


            protected virtual XlBlock CreateSubBlock(XlBlock pBlock, XlBlockOutputOption subBlockOpt)
            {
                return _outer.CreateSubBlock(pBlock, subBlockOpt);
            }


            protected virtual void CreateSubBlock<T>(XlBlock pBlock, string subBlockName) where T : XlBlock
            {
                _outer.CreateSubBlock<T>(pBlock, subBlockName);
            }


            protected virtual bool CreateSubBlock<T>(XlBlock pBlock, string subBlockName, out T subBlock) where T : XlBlock
            {
                return _outer.CreateSubBlock<T>(pBlock, subBlockName, out subBlock);
            }


            protected virtual void InitSubBlock(XlBlock pBlock, XlBlock subBlock, IXLRange blockRng)
            {
                _outer.InitSubBlock(pBlock, subBlock, blockRng);
            }


            protected virtual XlTable CreateTableBlock(XlBlockOutputOption tblOpt)
            {
                return _outer.CreateTableBlock(tblOpt);
            }


            protected virtual void CreateTableRowInnerTable(XlTable pTable, string subTblOptName, bool forceExist)
            {
                _outer.CreateTableRowInnerTable(pTable, subTblOptName, forceExist);
            }


            protected virtual XlTable CreateTableBlock(XlBlock pBlock, XlBlockOutputOption tblOpt, string subBlockName="")
            {
                return _outer.CreateTableBlock(pBlock, tblOpt, subBlockName);
            }


            protected virtual void InitTableBlockInnerBlocks(XlTable tblBlock, XlBlockOutputOption tblOpt, string subBlockName)
            {
                _outer.InitTableBlockInnerBlocks(tblBlock, tblOpt, subBlockName);
            }
        }


        /// <summary>
        /// Base for sheet exporters that keep a typed reference to their template, expose the sheet
        /// they write and run through Execute.
        /// </summary>
        protected abstract class AbstractSheetExporter<T> where T : XlTemplate
        {
            protected T _outer;

            protected AbstractSheetExporter(T outer) { _outer = outer; }

            public abstract IXLWorksheet Sheet { get; }

            public abstract void Execute();

            protected void SetCellAsString(IXLCell cell, string orgValue, string newValue, HashSet<string> asStringValues)
            {
                // Only cells whose original text is in the given set are rewritten, with the new
                // value stored as text.
                if (!asStringValues.Contains(orgValue)) { return; }
                cell.SetValue(newValue);
            }

            protected void SetCellAsString(XlDataAppliedEventArgs evt, HashSet<string> asStringValues)
            {
                // The event grids match the range cell for cell, so Cell(i + 1, j + 1) is the cell
                // each value came from. A null new value is written as an empty string.
                for (int i = 0; i < evt.OrgValues.Length; i++)
                {
                    object[] orgRowValues = (object[])evt.OrgValues[i];
                    object[] newRowValues = (object[])evt.NewValues[i];
                    for (int j = 0; j < orgRowValues.Length; j++)
                    {
                        var cell = evt.Range.Cell(i + 1, j + 1);
                        var orgValue = orgRowValues[j] as string;
                        SetCellAsString(cell, orgValue, newRowValues[j]?.ToString() ?? "", asStringValues);
                    }
                }
            }
        }

        #endregion
    }
}
