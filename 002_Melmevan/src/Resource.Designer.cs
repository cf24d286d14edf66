namespace Melmevan {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]

    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Melmevan.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static System.Drawing.Bitmap Ascending {
            get {
                object obj = ResourceManager.GetObject("Ascending", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ascending1 {
            get {
                object obj = ResourceManager.GetObject("Ascending1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ascending2 {
            get {
                object obj = ResourceManager.GetObject("Ascending2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Ascending3 {
            get {
                object obj = ResourceManager.GetObject("Ascending3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap BlackArrow {
            get {
                object obj = ResourceManager.GetObject("BlackArrow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap blod {
            get {
                object obj = ResourceManager.GetObject("blod", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap blod_w {
            get {
                object obj = ResourceManager.GetObject("blod_w", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string BtnClose {
            get {
                return ResourceManager.GetString("BtnClose", resourceCulture);
            }
        }
        
        public static string BtnNext {
            get {
                return ResourceManager.GetString("BtnNext", resourceCulture);
            }
        }
        
        public static string BtnOK {
            get {
                return ResourceManager.GetString("BtnOK", resourceCulture);
            }
        }
        
        public static string ConfirmOnMoveFileXx1ToXx2Failed {
            get {
                return ResourceManager.GetString("ConfirmOnMoveFileXx1ToXx2Failed", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Descending {
            get {
                object obj = ResourceManager.GetObject("Descending", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Descending1 {
            get {
                object obj = ResourceManager.GetObject("Descending1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Descending2 {
            get {
                object obj = ResourceManager.GetObject("Descending2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Descending3 {
            get {
                object obj = ResourceManager.GetObject("Descending3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ErrCompareFaileForDiffElementCount {
            get {
                return ResourceManager.GetString("ErrCompareFaileForDiffElementCount", resourceCulture);
            }
        }
        
        public static string ErrorBlockXx1WorksheetXx2NotFound {
            get {
                return ResourceManager.GetString("ErrorBlockXx1WorksheetXx2NotFound", resourceCulture);
            }
        }
        
        public static string ErrorConvertToXlsFailedForXx {
            get {
                return ResourceManager.GetString("ErrorConvertToXlsFailedForXx", resourceCulture);
            }
        }
        
        public static string ErrorDuplicateKey {
            get {
                return ResourceManager.GetString("ErrorDuplicateKey", resourceCulture);
            }
        }
        
        public static string ErrorFailedToDeleteService {
            get {
                return ResourceManager.GetString("ErrorFailedToDeleteService", resourceCulture);
            }
        }
        
        public static string ErrorFailedToRegisterService {
            get {
                return ResourceManager.GetString("ErrorFailedToRegisterService", resourceCulture);
            }
        }
        
        public static string ErrorFailedToStartService {
            get {
                return ResourceManager.GetString("ErrorFailedToStartService", resourceCulture);
            }
        }
        
        public static string ErrorFailedToStopService {
            get {
                return ResourceManager.GetString("ErrorFailedToStopService", resourceCulture);
            }
        }
        
        public static string ErrorLoadFileFailed {
            get {
                return ResourceManager.GetString("ErrorLoadFileFailed", resourceCulture);
            }
        }

        public static string ErrorRowIdxXx1OutOfBlockXx2RangeXx3Xx4 {
            get {
                return ResourceManager.GetString("ErrorRowIdxXx1OutOfBlockXx2RangeXx3Xx4", resourceCulture);
            }
        }
        
        public static string ErrorSaveFileFailed {
            get {
                return ResourceManager.GetString("ErrorSaveFileFailed", resourceCulture);
            }
        }
        
        public static string ExceptionMethodNotFound {
            get {
                return ResourceManager.GetString("ExceptionMethodNotFound", resourceCulture);
            }
        }
        
        public static string ExceptionStackPopEmpty {
            get {
                return ResourceManager.GetString("ExceptionStackPopEmpty", resourceCulture);
            }
        }
        
        public static string ExceptionStackPopTooMany {
            get {
                return ResourceManager.GetString("ExceptionStackPopTooMany", resourceCulture);
            }
        }
        
        public static string FillByColor {
            get {
                return ResourceManager.GetString("FillByColor", resourceCulture);
            }
        }
        
        public static string FillByGradient {
            get {
                return ResourceManager.GetString("FillByGradient", resourceCulture);
            }
        }
        
        public static string FillByHatchStyle {
            get {
                return ResourceManager.GetString("FillByHatchStyle", resourceCulture);
            }
        }
        
        public static string FillNone {
            get {
                return ResourceManager.GetString("FillNone", resourceCulture);
            }
        }
        
        public static string FontComboBoxSelItem {
            get {
                return ResourceManager.GetString("FontComboBoxSelItem", resourceCulture);
            }
        }
        
        public static string FontStyleBlodItalic {
            get {
                return ResourceManager.GetString("FontStyleBlodItalic", resourceCulture);
            }
        }
        
        public static string FontStyleBold {
            get {
                return ResourceManager.GetString("FontStyleBold", resourceCulture);
            }
        }
        
        public static string FontStyleItalic {
            get {
                return ResourceManager.GetString("FontStyleItalic", resourceCulture);
            }
        }
        
        public static string FontStyleRegular {
            get {
                return ResourceManager.GetString("FontStyleRegular", resourceCulture);
            }
        }
        
        public static string FontStyleStrikeout {
            get {
                return ResourceManager.GetString("FontStyleStrikeout", resourceCulture);
            }
        }
        
        public static string FontStyleUnderline {
            get {
                return ResourceManager.GetString("FontStyleUnderline", resourceCulture);
            }
        }
        
        public static string HistoryColorNewItem {
            get {
                return ResourceManager.GetString("HistoryColorNewItem", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap italic {
            get {
                object obj = ResourceManager.GetObject("italic", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap italic_w {
            get {
                object obj = ResourceManager.GetObject("italic_w", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string LogTypeDebug {
            get {
                return ResourceManager.GetString("LogTypeDebug", resourceCulture);
            }
        }
        
        public static string LogTypeError {
            get {
                return ResourceManager.GetString("LogTypeError", resourceCulture);
            }
        }
        
        public static string LogTypeInfo {
            get {
                return ResourceManager.GetString("LogTypeInfo", resourceCulture);
            }
        }
        
        public static string LogTypeWarnning {
            get {
                return ResourceManager.GetString("LogTypeWarnning", resourceCulture);
            }
        }
        
        public static string MsgConfirmOverwriteXx {
            get {
                return ResourceManager.GetString("MsgConfirmOverwriteXx", resourceCulture);
            }
        }
        
        public static string MsgLoadFileFailedAndTryAgain {
            get {
                return ResourceManager.GetString("MsgLoadFileFailedAndTryAgain", resourceCulture);
            }
        }
        
        public static string MsgSaved {
            get {
                return ResourceManager.GetString("MsgSaved", resourceCulture);
            }
        }
        
        public static string ShouldCancelDownload {
            get {
                return ResourceManager.GetString("ShouldCancelDownload", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap strike {
            get {
                object obj = ResourceManager.GetObject("strike", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap strike_w {
            get {
                object obj = ResourceManager.GetObject("strike_w", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string TitleConfirm {
            get {
                return ResourceManager.GetString("TitleConfirm", resourceCulture);
            }
        }
        
        public static string TitleConfirmOverwrite {
            get {
                return ResourceManager.GetString("TitleConfirmOverwrite", resourceCulture);
            }
        }
        
        public static string TitleError {
            get {
                return ResourceManager.GetString("TitleError", resourceCulture);
            }
        }
        
        public static string Transparent {
            get {
                return ResourceManager.GetString("Transparent", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap underline {
            get {
                object obj = ResourceManager.GetObject("underline", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap underline_w {
            get {
                object obj = ResourceManager.GetObject("underline_w", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string XlCmpDiffSheetFound {
            get {
                return ResourceManager.GetString("XlCmpDiffSheetFound", resourceCulture);
            }
        }

        public static string XlCmpSheetXx0DiffCellXx1StyleXxx2Found {
            get {
                return ResourceManager.GetString("XlCmpSheetXx0DiffCellXx1StyleXxx2Found", resourceCulture);
            }
        }

        public static string XlCmpSheetXx0DiffCellXx1ValueFound {
            get {
                return ResourceManager.GetString("XlCmpSheetXx0DiffCellXx1ValueFound", resourceCulture);
            }
        }

        public static string XlCmpWorkbookXx0SheetXx1NotFound {
            get {
                return ResourceManager.GetString("XlCmpWorkbookXx0SheetXx1NotFound", resourceCulture);
            }
        }
        
        public static string XlErrorOptionNotFound {
            get {
                return ResourceManager.GetString("XlErrorOptionNotFound", resourceCulture);
            }
        }

        public static string XlTplErrorBlockRangeOutofParent {
            get {
                return ResourceManager.GetString("XlTplErrorBlockRangeOutofParent", resourceCulture);
            }
        }

        public static string XlTplErrorBlockRangeOverlapped {
            get {
                return ResourceManager.GetString("XlTplErrorBlockRangeOverlapped", resourceCulture);
            }
        }
        
        public static string XlTplErrorSheetX1BlockX2RangeX3Invaliable {
            get {
                return ResourceManager.GetString("XlTplErrorSheetX1BlockX2RangeX3Invaliable", resourceCulture);
            }
        }

        public static string XlTplErrorSheetXxNotFound {
            get {
                return ResourceManager.GetString("XlTplErrorSheetXxNotFound", resourceCulture);
            }
        }

        public static string XlTplLoadFileXx {
            get {
                return ResourceManager.GetString("XlTplLoadFileXx", resourceCulture);
            }
        }
        
        public static string XlTplLoadingOutputOption {
            get {
                return ResourceManager.GetString("XlTplLoadingOutputOption", resourceCulture);
            }
        }
        
        public static string XlTplLoadXx1FailedForXx2 {
            get {
                return ResourceManager.GetString("XlTplLoadXx1FailedForXx2", resourceCulture);
            }
        }
        
        public static string XlTplModifierXx1IndexXx2ParamNotFound {
            get {
                return ResourceManager.GetString("XlTplModifierXx1IndexXx2ParamNotFound", resourceCulture);
            }
        }
        
        public static string XlTplModifierXxNotFound {
            get {
                return ResourceManager.GetString("XlTplModifierXxNotFound", resourceCulture);
            }
        }
        
        public static string XlTplOpeningSavedFile {
            get {
                return ResourceManager.GetString("XlTplOpeningSavedFile", resourceCulture);
            }
        }
        
        public static string XlTplOutputOptionSheetXxNotFound {
            get {
                return ResourceManager.GetString("XlTplOutputOptionSheetXxNotFound", resourceCulture);
            }
        }
        
        public static string XlTplParseModifierXxParamFailed {
            get {
                return ResourceManager.GetString("XlTplParseModifierXxParamFailed", resourceCulture);
            }
        }
        
        public static string XlTplParseOutputOptionDone {
            get {
                return ResourceManager.GetString("XlTplParseOutputOptionDone", resourceCulture);
            }
        }
        
        public static string XlTplSaveToXx1FailedForXx2 {
            get {
                return ResourceManager.GetString("XlTplSaveToXx1FailedForXx2", resourceCulture);
            }
        }
        
        public static string XlTplSavingSheetXxToFile {
            get {
                return ResourceManager.GetString("XlTplSavingSheetXxToFile", resourceCulture);
            }
        }
        
        public static string XlTplSavingToFile {
            get {
                return ResourceManager.GetString("XlTplSavingToFile", resourceCulture);
            }
        }

        public static string XlTplSettingXxPageBreak {
            get {
                return ResourceManager.GetString("XlTplSettingXxPageBreak", resourceCulture);
            }
        }
    }
}
