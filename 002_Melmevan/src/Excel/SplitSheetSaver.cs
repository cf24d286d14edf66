using ClosedXML.Excel;
using System;
using System.IO;

namespace Melmevan.Excel
{
    /// <summary>
    /// 分割されたシートを１シートずつ別ファイルへ保存します。
    /// </summary>
    public class SplitSheetSaver
    {
        /// <summary> 保存先フォルダ取得 </summary>
        public string Folder { get; protected set; }

        /// <summary> シート名からファイル名を作成する関数取得 </summary>
        public Func<string, string> FileNameGenerator { get; protected set; }

        public SplitSheetSaver(string folder, Func<string, string> fileNameGenerator)
        {
            this.Folder = folder;
            this.FileNameGenerator = fileNameGenerator;
        }

        /// <summary>
        /// 指定したシートを「シート名.xlsx」の新しいブックとして保存します。
        /// </summary>
        /// <param name="sheet">保存対象のシート</param>
        public virtual void Save(IXLWorksheet sheet)
        {
            using (var book = new XLWorkbook())
            {
                sheet.CopyTo(book, sheet.Name);
                book.SaveAs(Path.Combine(this.Folder, this.FileNameGenerator(sheet.Name) + ".xlsx"));
            }
        }
    }
}
