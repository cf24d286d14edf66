/*
 * Keeps one process-wide map from ClosedXML worksheets to XlAccelerator objects, reached through
 * the static Instance because the constructor is protected. Save overwrites any entry already held
 * for a sheet. Find and Delete report a missing sheet as null or false instead of throwing.
 * FindToSrcSheetChain starts at a sheet and follows each accelerator's ContainerSheet, collecting
 * accelerators until it reaches a sheet with no entry or a null container.
 */
using System.Collections.Generic;
using ClosedXML.Excel;

namespace Melmevan.Excel
{
    /// <summary>
    /// Excelシートの加速装置管理クラスを定義します。
    /// </summary>
    public class XlAcceleratorMng
    {
        /// <summary>
        /// Created eagerly on first use of the class; this is the only instance the class creates
        /// itself.
        /// </summary>
        private static XlAcceleratorMng instance = new XlAcceleratorMng();
        /// <summary>
        /// シートと加速装置の対応表を取得または設定します。
        /// </summary>
        protected Dictionary<IXLWorksheet, XlAccelerator> SheetAccelDict
        {
            get;
            set;
        } = new Dictionary<IXLWorksheet, XlAccelerator>();

        /// <summary>
        /// シートに対応する加速装置を登録します。
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="accel"></param>
        public virtual void Save(IXLWorksheet sheet, XlAccelerator accel)
        {
            // Indexer assignment replaces an existing entry instead of throwing on a duplicate
            // key, so saving a sheet again keeps only the latest accelerator.
            this.SheetAccelDict[sheet] = accel;
        }
        
        /// <summary>
        /// シートに対応する加速装置を検索します。
        /// </summary>
        /// <param name="sheet"></param>
        public virtual XlAccelerator Find(IXLWorksheet sheet)
        {
            if (!this.SheetAccelDict.ContainsKey(sheet))
            {
                return null;
            }
            return this.SheetAccelDict[sheet];
        }

        /// <summary>
        /// シートに対応する加速装置を削除します。
        /// </summary>
        /// <param name="sheet"></param>
        public virtual bool Delete(IXLWorksheet sheet)
        {
            if (!this.SheetAccelDict.ContainsKey(sheet))
            {
                return false;
            }
            this.SheetAccelDict.Remove(sheet);
            return true;
        }

        /// <summary>
        /// シートから元シートまで辿った加速装置の一覧を取得します。
        /// </summary>
        /// <param name="sheet"></param>
        public virtual List<XlAccelerator> FindToSrcSheetChain(IXLWorksheet sheet)
        {
            var acclList = new List<XlAccelerator>();
            var currSheet = sheet;
            // Example: if sheet A maps to an accelerator whose ContainerSheet is B, and B maps to
            // one whose ContainerSheet is null, the result is [accel(A), accel(B)]. An
            // unregistered starting sheet gives an empty list.
            while (currSheet != null)
            {
                if (!this.SheetAccelDict.ContainsKey(currSheet))
                {
                    break;
                }
                var accl = this.SheetAccelDict[currSheet];
                acclList.Add(accl);
                currSheet = accl.ContainerSheet;
            }
            return acclList;
        }

        /// <summary>
        /// XlAcceleratorMngのインスタンスを生成します。
        /// </summary>
        protected XlAcceleratorMng()
        {
        }
        public static XlAcceleratorMng Instance { get { return instance; } }
    }
}
