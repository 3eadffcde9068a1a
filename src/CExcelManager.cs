/*
 * Moves tabular data between a DataGridView with its DataTable and Excel workbooks through Excel
 * COM interop. ImportExcel and ExportExcel first check that Excel is registered. They then pick a
 * file with a dialog, store the file name, format index, work type and data type in fields, and
 * open a modal status window. The actual work runs in that window's command callback, which reads
 * those fields and reports progress and the result back to the window. Import reads sheet rows
 * from row 2, matches them to DataTable rows by one or two integer key columns, and either
 * replaces all rows or merges into existing ones, capped per data type. Export writes visible grid
 * cells below a header row, with a separate layout for the "Ingredient" name that spreads
 * multi-line values across columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Data;
using System.Windows.Forms;
using CASUC;

using CASApplication;
using CASCommon;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelManager
{
    /// <summary>
    /// Holds the state of one operation at a time: the fields set by ImportExcel or ExportExcel are
    /// read later by the status-window callback, so a second call overwrites them.
    /// </summary>
    public class CExcelManager
    {
        /// <summary>
        /// Used only by the Ingredient export path: CreateExcelFile sets these three and
        /// SaveExcelFile quits and releases them. ProcImportExcelFile and ProcExportExcelFile
        /// declare locals with the same names that hide them.
        /// </summary>
        Excel.Application xlApp;
        Excel.Workbook xlWorkBook;
        Excel.Worksheet xlWorkSheet;
        /// <summary>
        /// One past the rightmost sheet column written by InsertDataToExcel. It is raised only
        /// through GetMaxColumnIndex and never reset in this class, so it keeps the largest value
        /// seen by this instance. SetColumnsName reads it to decide how many header cells to write.
        /// </summary>
        int m_maxColumIndex;
        /// <summary>
        /// Set by ImportExcel or ExportExcel and read by the status-window callback to choose
        /// between import and export.
        /// </summary>
        ExcelWorkType m_nExcelWorkType;
        /// <summary>
        /// Taken from the file dialog's 1-based FilterIndex; SaveExcelFile and ProcExportExcelFile
        /// switch on it to pick the save format.
        /// </summary>
        ExcelExtentionIndex m_ExcelExtIndex;

        public string m_strExcelFileName;
        public int m_nExcelVersion;
        /// <summary>
        /// Name of the sheet ProcImportExcelFile reads. This class never assigns it; it is public
        /// and the import dialog receives this instance.
        /// </summary>
        public string m_strSheetName;
        /// <summary>
        /// Maps a grid column index to a 1-based sheet column index for import; a missing key or a
        /// negative value leaves that grid column unread. InitializeExcelInfo replaces it with an
        /// empty dictionary on each import or export.
        /// </summary>
        public Dictionary<int, int> m_mapAppFieldToXlField;
        string m_strExportName;
        /// <summary>
        /// Set only after the user confirms the dialogs. It picks the import row cap and the
        /// text-formatted columns of the Discount export.
        /// </summary>
        public AppDefines.DataType m_DataType { get; set; }
        frmStatusWindow m_dlgExcelStatus;

        /// <summary>
        /// Import target table; its PrimaryKey decides whether sheet rows are matched on one or two
        /// key columns.
        /// </summary>
        DataTable m_dtData;
        DataGridView m_dgvDataView;
        /// <summary>
        /// Grid column index of the single key column, looked up in m_mapAppFieldToXlField to find
        /// the key column of the sheet.
        /// </summary>
        int m_keyColumnIndex;

        /// <summary>
        /// Runs at the start of each import and export, so a fresh mapping is used and the presence
        /// of Excel is checked again each time.
        /// </summary>
        private void InitializeExcelInfo()
        {
            m_nExcelVersion = GetExcelVersion();
            m_mapAppFieldToXlField = new Dictionary<int, int>();
        }

        /// <summary>
        /// Reads the default value of the CurVer key under HKEY_CLASSES_ROOT\Excel.Application. A
        /// value with three dot-separated parts, such as X.Y.14, gives 14. A missing key, an empty
        /// value or any other part count gives -1, which callers treat as Excel not being
        /// installed. A third part that is not a number makes Convert.ToInt32 throw.
        /// </summary>
        private int GetExcelVersion()
        {
            int nRet = -1;
            string strExcelVersion = string.Empty;
            Microsoft.Win32.RegistryKey key;
            key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Excel.Application\\CurVer");
            if (key != null)
            {
                strExcelVersion = key.GetValue(string.Empty).ToString();
                key.Close();

                if (!string.IsNullOrEmpty(strExcelVersion))
                {
                    string[] arrVersions = strExcelVersion.Split('.');
                    if (arrVersions.Count() == 3)
                        nRet = Convert.ToInt32(arrVersions[2]);
                }
            }

            return nRet;
        }

        /// <summary>
        /// Builds the open/save dialog filter: .xls for any detected version, with .xlsx appended
        /// only when the version number is above 11. The order matters because the dialogs' 1-based
        /// FilterIndex is cast straight to ExcelExtentionIndex. With no detected version it returns
        /// an empty string.
        /// </summary>
        public string GetFileDialogFilterString()
        {
            string strFilter = string.Empty;

            if (m_nExcelVersion > 0)
            {
                strFilter = "Excel 97 - 2003 Document(*.xls)|*.xls";
                if (m_nExcelVersion > 11)
                    strFilter += "|Excel Documents(*.xlsx)|*.xlsx";
            }
            return strFilter;
        }
        /// <summary>
        /// Collects everything the import needs and opens the status window. The rows are not read
        /// here but in ProcImportExcelFile, reached through the window's command callback. Nothing
        /// is stored when Excel is not detected, and cancelling either dialog returns without
        /// setting m_DataType.
        /// </summary>
        public void ImportExcel(AppDefines.DataType DataType, DataGridView dgv, int keyColumnIndex, DataTable dt)
        {
            InitializeExcelInfo();

            if (m_nExcelVersion < 0)
            {
                string strMsg = AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "MSG_EXCEL_NOT_EXIST", "Excel does not exist.");
                MessageBox.Show(strMsg, "CL-Works Pro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            m_dtData = dt;
            m_dgvDataView = dgv;
            m_keyColumnIndex = keyColumnIndex;
            m_nExcelWorkType = ExcelWorkType.ImportExcel;

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "EXCEL_IMPORT_TITLE", "Import data from excel file");
            openFileDialog.Filter = GetFileDialogFilterString();

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                frmExcelImport excelimport = new frmExcelImport(this);
                excelimport.m_strExcelImportFileName = openFileDialog.FileName;
                m_strExcelFileName = openFileDialog.FileName;
                // FilterIndex is recorded for import too, though only the export paths switch on
                // it.
                m_ExcelExtIndex = (ExcelExtentionIndex)openFileDialog.FilterIndex;
                excelimport.m_arrListPairInfor.Clear();
                // Grid column 0 is skipped here, in the import field loop and in the export cell
                // loops, so it is never offered for mapping, imported or exported as a cell.
                // Hidden columns are left out of the list too.
                for (int i = 1; i < dgv.Columns.Count; i++)
                {
                    if (!dgv.Columns[i].Visible)
                        continue;

                    StPairList pairList;
                    pairList.strListColName = dgv.Columns[i].HeaderText;
                    // Convert.ToInt32 turns a null Tag into 0 and throws on a Tag that is not
                    // numeric.
                    pairList.nPLUCode = Convert.ToInt32(dgv.Columns[i].Tag);
                    excelimport.m_arrListPairInfor.Add(pairList);
                }

                // The import dialog holds this instance; the import reads m_strSheetName and
                // m_mapAppFieldToXlField only after this dialog closes with OK.
                if (excelimport.ShowDialog() == DialogResult.OK)
                {
                    m_DataType = DataType;
                    ProcShowExcelStaus(ExcelWorkType.ImportExcel, m_strExcelFileName);
                }
            }
        }

        /// <summary>
        /// Prepares an export. The default file name comes from the data type unless a name is
        /// passed, and that name later also chooses the export layout and the sheet name. The rows
        /// are written by the status window's callback, not here.
        /// </summary>
        public void ExportExcel(AppDefines.DataType DataType, DataGridView dgv, string name = "")
        {
            InitializeExcelInfo();

            if (m_nExcelVersion < 0)
            {
                string strMsg = AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "MSG_EXCEL_NOT_EXIST", "Excel does not exist.");
                MessageBox.Show(strMsg, "CL-Works Pro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (string.IsNullOrEmpty(name))
            {
                m_strExportName = SetStrExportFileName(DataType);
            }
            else
                m_strExportName = name;

            m_dgvDataView = dgv;
            m_nExcelWorkType = ExcelWorkType.ExportExcel;

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "EXCEL_EXPORT_TITLE", "Save data to excel file");
            // The default name has no extension, so the dialog adds the chosen filter's one. The
            // filter index alone decides the format on save.
            saveFileDialog.FileName = m_strExportName;
            saveFileDialog.Filter = GetFileDialogFilterString();
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                if (string.IsNullOrEmpty(saveFileDialog.FileName))
                    return;

                m_DataType = DataType;
                m_strExcelFileName = saveFileDialog.FileName;
                m_ExcelExtIndex = (ExcelExtentionIndex)saveFileDialog.FilterIndex;
                ProcShowExcelStaus(ExcelWorkType.ExportExcel, m_strExcelFileName);
            }
        }

        /// <summary>
        /// Maps a data type to the default export file and sheet name; types not listed fall back
        /// to "Data". The "Ingredient" result also routes the export to the column-spreading layout
        /// in the status callback.
        /// </summary>
        private string SetStrExportFileName(AppDefines.DataType dataType)
        {
            string strExportName = string.Empty;

            switch (dataType)
            {
                case AppDefines.DataType.DATA_PRODUCT_DEPARTMENT:
                    strExportName = "Department";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_GROUP:
                    strExportName = "Group";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_TAXRATE:
                    strExportName = "Taxrate";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_SALEMESSAGE:
                    strExportName = "SaleMessage";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_ORIGIN:
                    strExportName = "Origin";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_BARCODE:
                    strExportName = "Barcode";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_TARE:
                    strExportName = "Tare";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_PAKCUNIT:
                    strExportName = "PCS";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_DISCOUNT:
                    strExportName = "Discount";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_INGRE:
                    strExportName = "Ingredient";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_NUTRITION:
                    strExportName = "Nutrition";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_TRACE_HISTORY:
                    strExportName = "Tracebility";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_TRACE_COUNTRY:
                    strExportName = "Country";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_TRACE_SLAUGHTERHOUSE:
                    strExportName = "Slaughterhouse";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_TRACE_CUTTINGHALL:
                    strExportName = "Cuttinghall";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_KTRACE_HISTORY:
                    strExportName = "KTracebility";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_KTRACE_GRADE:
                    strExportName = "kGrade";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_KTRACE_SLAUGHTER:
                    strExportName = "kSlaughter";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_KTRACE_USE:
                    strExportName = "kUse";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_KTRACE_PART:
                    strExportName = "kPart";
                    break;
                case AppDefines.DataType.DATA_STORE:
                    strExportName = "Store";
                    break;
                case AppDefines.DataType.DATA_USER_CLERK:
                    strExportName = "Clerk";
                    break;
                case AppDefines.DataType.DATA_USER_CUSTOMER:
                    strExportName = "Customer";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_TICKER:
                    strExportName = "ScrollMessage";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_SCANNERMAP:
                    strExportName = "ScannerMap";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_MOVIE:
                    strExportName = "Movie";
                    break;
                case AppDefines.DataType.DATA_SYSTEM_LABELCAPTION:
                    strExportName = "LabelCaption";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_CATEGORY:
                    strExportName = "Category";
                    break;
                case AppDefines.DataType.DATA_PRODUCT_SLIDESHOW:
                    strExportName = "Slideshow";
                    break;
                default:
                    strExportName = "Data";
                    break;
            }

            return strExportName;
        }

        /// <summary>
        /// Shows the modal progress window that drives the whole operation. The window's
        /// OnRecvCommand event calls back into m_dlgExcelStatus_OnRecvCommand, which does the work
        /// while the window is open and reports progress and the result to it. The handler is
        /// attached only when a new window is created, and the window is disposed and cleared once
        /// ShowDialog returns, so each operation gets a fresh window with one subscription.
        /// </summary>
        void ProcShowExcelStaus(ExcelWorkType nWorkType, string strFileName)
        {
            string strCaption = string.Empty;
            string strMessage = string.Empty;
            if (m_dlgExcelStatus == null)
            {
                m_dlgExcelStatus = new frmStatusWindow();
                m_dlgExcelStatus.OnRecvCommand += new frmStatusWindow.delOnRecvCommand(m_dlgExcelStatus_OnRecvCommand);
            }

            switch (nWorkType)
            {
                case ExcelWorkType.ImportExcel:
                    strCaption = AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "TITLE_EXCEL_IMPORT", "Excel Import");
                    strMessage = AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "MSG_EXCEL_IMPORT", "Import data from excel file...");
                    break;

                case ExcelWorkType.ExportExcel:
                    strCaption = AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "TITLE_EXCEL_EXPORT", "Excel Export");
                    strMessage = AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "MSG_EXCEL_EXPORT", "Export data to excel file...");
                    break;
            }

            m_dlgExcelStatus.SetTitle(strCaption);
            m_dlgExcelStatus.SetMessage(strMessage);
            m_dlgExcelStatus.ShowInTaskbar = false;
            // Blocks until the user closes the window; the import or export runs inside this call
            // through the event handler.
            m_dlgExcelStatus.ShowDialog();
            m_dlgExcelStatus.Dispose();
            m_dlgExcelStatus = null;
        }

        /// <summary>
        /// Runs the operation chosen by m_nExcelWorkType, using the fields set before the window
        /// opened.
        /// </summary>
        void m_dlgExcelStatus_OnRecvCommand()
        {
            switch (m_nExcelWorkType)
            {
                case ExcelWorkType.ImportExcel:
                    // An OK from the upload choice dialog merges into existing rows. Any other
                    // result, including closing the dialog, runs the overwrite mode, which first
                    // deletes every existing row.
                    frmSelUpload dlg = new frmSelUpload(false);
                    dlg.StartPosition = FormStartPosition.CenterParent;
                    if (dlg.ShowDialog() == DialogResult.OK)
                        ProcImportExcelFile(false);
                    else
                        ProcImportExcelFile(true);
                    break;

                case ExcelWorkType.ExportExcel:
                    // The check is on the export name, so a caller that passes "Ingredient" as the
                    // name gets this layout whatever the data type.
                    if (m_strExportName.Equals("Ingredient"))
                        ProcExportExcelFile_CLWorksStyle();
                    else
                        ProcExportExcelFile();
                    break;
            }
        }
    
        /// <summary>
        /// Opens the chosen workbook in a hidden Excel instance, finds the sheet named
        /// m_strSheetName and copies rows 2 onward into m_dtData, taking row 1 as headers. In
        /// overwrite mode all existing rows are deleted first and each keyed sheet row is added. In
        /// merge mode a row whose key already exists updates that row, and the other rows are
        /// added. Errors inside the try block are reported through the status window, and
        /// afterwards the workbook is closed without saving.
        /// </summary>
        bool ProcImportExcelFile(bool blOverWrite)
        {
            bool blRet = false;
            m_dgvDataView.ClearSelection();
            Dictionary<int, int> mapDataField = m_mapAppFieldToXlField;
            Excel.Application xlApp;
            Excel.Workbook xlWorkBook;
            Excel.Worksheet xlWorkSheet = null;
            object misValue = System.Reflection.Missing.Value;

            xlApp = new Excel.Application();
            xlApp.Visible = false;
            xlWorkBook = xlApp.Workbooks.Open(m_strExcelFileName, misValue, misValue, misValue, misValue, misValue, misValue, misValue, misValue, misValue, misValue, misValue, misValue, misValue, misValue);
            // Sheet names are compared with CompareTo, which is case-sensitive and culture-aware.
            // Sheets passed over are released as the loop goes; the matched one is kept and
            // released at the end.
            foreach (Excel.Worksheet xlWs in xlWorkBook.Worksheets)
            {
                if (xlWs.Name.CompareTo(m_strSheetName) == 0)
                {
                    xlWorkSheet = xlWs;
                    break;
                }

                releaseObject(xlWs);
            }

            // When the sheet is missing, the workbook is closed and Excel quits before returning.
            if (xlWorkSheet == null)
            {
                m_dlgExcelStatus.SetResult(false, AppFunctions.GetCaption(AppDefines.AppCaptionCategory.EXCEPTION, "ERR_XLIMPORT_NOSHEET", "Could not find excel sheet."));
                xlWorkBook.Close(false, Type.Missing, Type.Missing);
                xlApp.Quit();
                releaseObject(xlWorkBook);
                releaseObject(xlApp);
                return blRet;
            }

            try
            {
                int i = 0;
                // Clearing formats makes date cells read back as plain numbers, which
                // ReMakeDataFromExcelFile needs for BeginDate and EndDate. The change is not
                // saved, since the workbook is closed with SaveChanges false.
                xlWorkSheet.Columns.ClearFormats();
                xlWorkSheet.Rows.ClearFormats();
                Excel.Range XlRange = xlWorkSheet.UsedRange;

                // A used range with one row or fewer holds only headers, so the import reports
                // success without touching m_dtData.
                if (XlRange.Rows.Count > 1)
                {
                    int nKeyFieldValue1; // Key field value1
                    int nKeyFieldIndex1; // index of key field value1
                    int nKeyFieldValue2; // Key field value2
                    int nKeyFieldIndex2; // index of key field value2

                    string strPrimaryKeyFiledName1;
                    string strPrimaryKeyFiledName2;
                    string strKeyFiledFilter;
                    int nImportItemCount;
                    DataRow[] dataRowsFound;
                    
                    // Rows are deleted from the end. Rows in the Added state leave the collection
                    // at once on Delete, so deleting backwards keeps the indexes still to be
                    // visited valid. Other rows stay in Rows, marked Deleted, until changes are
                    // accepted.
                    if (blOverWrite == true && m_dtData.Rows.Count > 0)
                    {
                        for (int ii = m_dtData.Rows.Count - 1; ii >= 0; ii--)
                            m_dtData.Rows[ii].Delete();
                    }
                    // The bar runs from 0 to the number of data rows below the header.
                    m_dlgExcelStatus.SetMinMax(i, XlRange.Rows.Count - 1);

                    nKeyFieldValue1 = 0;
                    nKeyFieldValue2 = 0;
                    nKeyFieldIndex1 = 0;
                    nKeyFieldIndex2 = 0;
                    int nMaxItemCount = GetDataLimitCount(this.m_DataType);
                    // The cap counts only rows added by this import. With a limit of 99 and 10
                    // rows in Rows, the loop stops once Rows holds 109. Merged updates add no
                    // rows, so they never reach the cap.
                    int nLimitImportCount = nMaxItemCount + m_dtData.Rows.Count;
                    DataColumn[] primaryKeyColumns = m_dtData.PrimaryKey;
                    strPrimaryKeyFiledName1 = string.Empty;
                    strPrimaryKeyFiledName2 = string.Empty;
                    strKeyFiledFilter = string.Empty;
                    nImportItemCount = 0;
                    dataRowsFound = null;
                    // With one key column, the sheet column comes from the user's mapping of the
                    // key grid column; a key column missing from the mapping makes the dictionary
                    // throw, which the catch reports. With two key columns, the sheet columns are
                    // the table columns' ordinals plus one, so the sheet must follow the table's
                    // column order. Any other key count leaves both indexes at 0, and every row is
                    // then skipped.
                    if (m_dtData.PrimaryKey.Length == 1)
                    {
                        nKeyFieldIndex1 = mapDataField[m_keyColumnIndex];
                        strPrimaryKeyFiledName1 = primaryKeyColumns[0].ColumnName;
                    }
                    else if (m_dtData.PrimaryKey.Length == 2)
                    {
                        nKeyFieldIndex2 = m_dtData.Columns[primaryKeyColumns[0].ColumnName].Ordinal + 1;
                        nKeyFieldIndex1 = m_dtData.Columns[primaryKeyColumns[1].ColumnName].Ordinal + 1;
                        strPrimaryKeyFiledName2 = primaryKeyColumns[0].ColumnName;
                        strPrimaryKeyFiledName1 = primaryKeyColumns[1].ColumnName;
                    }
                    
                    // Row 1 holds headers, and j is the 1-based sheet row. i counts processed rows
                    // for the progress bar, skipped ones included.
                    for (int j = 2; j <= XlRange.Rows.Count; j++)
                    {
                        // The warning shows once and the remaining rows are not read; the rows
                        // already imported stay.
                        if (m_dtData.Rows.Count >= nLimitImportCount)
                        {
                            string strMsg = string.Empty;
                            m_dlgExcelStatus.SetValue(i);
                            strMsg = string.Format("{0}    Max : {1}", AppFunctions.GetCaption(AppDefines.AppCaptionCategory.EXCEPTION, "MSG_IMPORT_COUNT_OVER", "Number of Importable data count is exceeded."), nMaxItemCount);
                            MessageBox.Show(strMsg, "CL-Works Pro", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            break;
                        }

                        // Rows whose key cell does not parse as an integer, or is empty, are
                        // skipped without a message.
                        if (nKeyFieldIndex1 > 0 && nKeyFieldIndex2 == 0 && int.TryParse(Convert.ToString(xlWorkSheet.Cells[j, nKeyFieldIndex1].Value), out nKeyFieldValue1))
                        {
                            // NewRow gives a detached row with column defaults. In overwrite mode
                            // nothing is looked up, nImportItemCount stays 0 and the row is added.
                            DataRow drNew = m_dtData.NewRow();
                            if (!blOverWrite)
                            {
                                // The filter compares the key column to the integer in DataTable
                                // expression syntax, for example Key = 5. Select leaves out rows
                                // marked Deleted.
                                strKeyFiledFilter = string.Format("{0} = {1}", strPrimaryKeyFiledName1, nKeyFieldValue1);
                                dataRowsFound = m_dtData.Select(strKeyFiledFilter);
                                nImportItemCount = dataRowsFound.Count();
                            }

                            // In merge mode a key that already exists is not added. drNew stays
                            // detached, starts as a copy of the found row, is filled below, and
                            // then its values are copied over the found row.
                            if (blOverWrite || (!blOverWrite && nImportItemCount == 0))
                            {
                                drNew[strPrimaryKeyFiledName1] = nKeyFieldValue1;
                                // Adding a key that is already in the table breaks the primary-key
                                // constraint and throws, which ends the import through the catch,
                                // with the rows added so far kept. This happens in overwrite mode
                                // when the sheet repeats a key; in merge mode a repeated key finds
                                // the earlier row and updates it.
                                m_dtData.Rows.Add(drNew);
                            }
                            else
                                drNew.ItemArray = dataRowsFound[0].ItemArray;

                            string strFieldName = string.Empty;
                            string strFieldValue = string.Empty;

                            for (int k = 1; k < m_dgvDataView.ColumnCount; k++)//Iterate columns
                            {
                                strFieldName = m_dgvDataView.Columns[k].DataPropertyName;

                                // Hidden grid columns of new rows are stored as 0, whatever the
                                // sheet holds. Rows merged into existing ones keep their values.
                                if (!m_dgvDataView.Columns[k].Visible)
                                {
                                    if (blOverWrite || nImportItemCount == 0)
                                        drNew[strFieldName] = 0;
                                    continue;
                                }

                                // Columns with no mapping, or mapped to a negative index, keep the
                                // new row's defaults, or in merge mode the found row's values.
                                if (!mapDataField.ContainsKey(k))
                                    continue;

                                int nXlFieldIndex = mapDataField[k];

                                if (nXlFieldIndex < 0)
                                    continue;

                                strFieldName = m_dgvDataView.Columns[k].DataPropertyName;

                                // Date, time and IngText fields get special reads in
                                // ReMakeDataFromExcelFile.
                                strFieldValue = ReMakeDataFromExcelFile(xlWorkSheet, strFieldName, j, nXlFieldIndex);

                                // GetConvertedValue only replaces empty text with a typed default.
                                // Non-empty text is assigned as it is, and the DataRow converts it
                                // to the column type; text such as abc for an int column throws
                                // and ends the import in the catch.
                                drNew[strFieldName] = GetConvertedValue(strFieldValue, m_dgvDataView.Columns[k].ValueType);
                            }

                            if (!blOverWrite && nImportItemCount > 0)
                            {
                                // Clone gives the found row its own array. Assigning ItemArray
                                // sets every column of the found row, the key included, which
                                // stays the same because drNew started as a copy of it.
                                dataRowsFound[0].ItemArray = drNew.ItemArray.Clone() as object[];
                            }
                        }
                        else if (nKeyFieldIndex1 > 0 && nKeyFieldIndex2 > 0 && int.TryParse(Convert.ToString(xlWorkSheet.Cells[j, nKeyFieldIndex1].Value), out nKeyFieldValue1) && int.TryParse(Convert.ToString(xlWorkSheet.Cells[j, nKeyFieldIndex2].Value), out nKeyFieldValue2))
                        {
                            // Two-key rows follow the same steps as the single-key branch,
                            // matching on both integers. A row is used only when both key cells
                            // parse.
                            DataRow drNew = m_dtData.NewRow();
                            if (!blOverWrite)
                            {
                                // Both names and values go into the filter: key values 2 and 7
                                // give A = 2 and B = 7.
                                strKeyFiledFilter = string.Format("{0} = {1} and {2} = {3}", strPrimaryKeyFiledName2, nKeyFieldValue2, strPrimaryKeyFiledName1, nKeyFieldValue1);
                                dataRowsFound = m_dtData.Select(strKeyFiledFilter);
                                nImportItemCount = dataRowsFound.Count();
                            }

                            if (blOverWrite || (!blOverWrite && nImportItemCount == 0))
                            {
                                drNew[strPrimaryKeyFiledName2] = nKeyFieldValue2;
                                drNew[strPrimaryKeyFiledName1] = nKeyFieldValue1;
                                m_dtData.Rows.Add(drNew);
                            }
                            else
                                drNew.ItemArray = dataRowsFound[0].ItemArray;

                            string strFieldName = string.Empty;
                            string strFieldValue = string.Empty;

                            for (int k = 1; k < m_dgvDataView.ColumnCount; k++)//Iterate columns
                            {
                                strFieldName = m_dgvDataView.Columns[k].DataPropertyName;

                                if (!m_dgvDataView.Columns[k].Visible)
                                {
                                    if (blOverWrite || nImportItemCount == 0)
                                        drNew[strFieldName] = 0;
                                    continue;
                                }

                                if (!mapDataField.ContainsKey(k))
                                    continue;

                                int nXlFieldIndex = mapDataField[k];

                                if (nXlFieldIndex < 0)
                                    continue;
                                
                                strFieldName = m_dgvDataView.Columns[k].DataPropertyName;

                                strFieldValue = ReMakeDataFromExcelFile(xlWorkSheet, strFieldName, j, nXlFieldIndex);

                                drNew[strFieldName] = GetConvertedValue(strFieldValue, m_dgvDataView.Columns[k].ValueType);
                            }

                            if (!blOverWrite && nImportItemCount > 0)
                            {
                                dataRowsFound[0].ItemArray = drNew.ItemArray.Clone() as object[];
                            }
                        }

                        // Progress is updated for every sheet row, keyed or skipped, and DoEvents
                        // lets the status window repaint during the long loop.
                        m_dlgExcelStatus.SetValue(i);
                        i++;
                        Application.DoEvents();
                    }
                }

                m_dlgExcelStatus.SetValue(i);
                m_dlgExcelStatus.SetResult(true, AppFunctions.GetCaption(AppDefines.AppCaptionCategory.EXCEPTION, "MSG_XLIMPORE_COMPLETE", "Excel import complete."));
            }
            catch (Exception ex)
            {
                // Any exception inside the try, from COM calls, the key lookup or row conversion,
                // ends the import here with its message. Rows already changed in m_dtData stay
                // changed.
                m_dlgExcelStatus.SetResult(false, ex.Message);
            }

            // Cleanup runs after both success and a caught error: close without saving, quit, then
            // release the sheet, workbook and application wrappers.
            xlWorkBook.Close(false, Type.Missing, Type.Missing);
            xlApp.Quit();

            releaseObject(xlWorkSheet);
            releaseObject(xlWorkBook);
            releaseObject(xlApp);

            return blRet;
        }

        /// <summary>
        /// Parses the key cell of a row, at 1-based column nKeyIndex, into nKeyValue and returns
        /// true on success. When that fails, it parses the nDepartNoIndex cell into DeptNo and the
        /// key cell again. Both values are returned through ref parameters.
        /// </summary>
        bool GetKeyValueByKeyIndex(Excel.Worksheet xlWorkSheet, int nXlRowIndex, int nKeyIndex, int nDepartNoIndex, ref int nKeyValue, ref int DeptNo)
        {
            bool blRet = false;

            if (int.TryParse(xlWorkSheet.Cells[nXlRowIndex, nKeyIndex].Value.ToString(), out nKeyValue))
                blRet = true;
            else
            {
                if (int.TryParse(xlWorkSheet.Cells[nXlRowIndex, nDepartNoIndex].Value.ToString(), out DeptNo) && int.TryParse(xlWorkSheet.Cells[nXlRowIndex, nKeyIndex].Value.ToString(), out nKeyValue))
                {
                    blRet = true;
                }
            }

            return blRet;
        }

        /// <summary>
        /// Gives empty sheet text a default by target type: an empty string for strings, DBNull for
        /// DateTime, false for bool, and the string "0" for anything else, which a numeric column
        /// then converts to zero. Non-empty text comes back unchanged.
        /// </summary>
        object GetConvertedValue(string strValue, System.Type type)
        {
            object convertedVal = strValue;

            if (string.IsNullOrEmpty(strValue))
            {
                if (type == typeof(string))
                    convertedVal = "";
                else if (type == typeof(System.DateTime))
                    convertedVal = DBNull.Value;
                else if (type == typeof(bool))
                    convertedVal = false;
                else
                    convertedVal = "0";
            }

            return convertedVal;
        }

        /// <summary>
        /// Writes the Ingredient layout into the workbook held in fields. The order is required:
        /// data is written first because it sets m_maxColumIndex, which SetColumnsName needs for
        /// the header width, and saving closes and releases Excel.
        /// </summary>
        bool ProcExportExcelFile_CLWorksStyle()
        {

            CreateExcelFile();

            InsertDataToExcelAndShowProgress();

            SetColumnsName();

            return SaveExcelFile();
        }

        /// <summary>
        /// Names column 1 Code, column 2 Text, and the rest Text_1, Text_2 and so on up to the last
        /// written column. For example, data reaching sheet column 4 leaves m_maxColumIndex at 5,
        /// so the loop runs iCol 2 and 3 and writes Text_1 in column 3 and Text_2 in column 4.
        /// </summary>
        void SetColumnsName()
        {
            xlWorkSheet.Cells[1, 1] = "Code";
            xlWorkSheet.Cells[1, 2] = "Text";
            for(int iCol=2; iCol<m_maxColumIndex-1; iCol++)
            {
                xlWorkSheet.Cells[1, iCol+1] = "Text_" + (iCol-1);
            }
        }

        /// <summary>
        /// Starts Excel with alerts off, so the later SaveAs overwrites an existing file without
        /// asking. It then adds a workbook whose first sheet the export writes to.
        /// </summary>
        void CreateExcelFile()
        {
            object misValue = System.Reflection.Missing.Value;

            xlApp = new Excel.Application();
            xlApp.DisplayAlerts = false;
            xlWorkBook = xlApp.Workbooks.Add(misValue);

            xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets[1];
        }

        /// <summary>
        /// Writes one grid row per sheet row from row 2, leaving row 1 for SetColumnsName. The bar
        /// runs from 0 to the grid's row count.
        /// </summary>
        void InsertDataToExcelAndShowProgress()
        {
            int nXlRowIndex = 2;
            int nXlColIndex = 1;

            int i = 0;
            m_dlgExcelStatus.SetMinMax(i, m_dgvDataView.Rows.Count);
            foreach (DataGridViewRow dgvRow in m_dgvDataView.Rows)
            {
                InsertDataToExcel(dgvRow, nXlRowIndex, nXlColIndex);
                nXlRowIndex++;
                nXlColIndex = 1;
                i++;
                m_dlgExcelStatus.SetValue(i);
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Writes the visible cells of a grid row from column 1 onward, leaving no gaps for hidden
        /// cells. A value containing a line feed is split on CRLF and each piece takes its own
        /// column, so a CRLF between a and b fills two cells. ReMakeDataFromExcelFile joins such
        /// runs back together for IngText on import.
        /// </summary>
        void InsertDataToExcel(DataGridViewRow dgvRow, int nXlRowIndex, int nXlColIndex)
        {
            string strFieldValue = string.Empty;

            for (int i = 1; i < dgvRow.Cells.Count; i++)
            {
                if (!dgvRow.Cells[i].Visible)
                    continue;

                strFieldValue = MakeValue(dgvRow, i);

                // A value with a bare LF and no CRLF passes this test but splits into one piece,
                // so it stays in one cell.
                if (strFieldValue.Contains('\n'))
                {
                    foreach (var str in strFieldValue.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                    {
                        xlWorkSheet.Cells[nXlRowIndex, nXlColIndex] = str;
                        nXlColIndex++;
                    }
                }
                else
                {
                    xlWorkSheet.Cells[nXlRowIndex, nXlColIndex] = strFieldValue;
                    nXlColIndex++;
                }

                // Updated after each cell, so m_maxColumIndex ends one past the rightmost column
                // used by any row.
                m_maxColumIndex = GetMaxColumnIndex(nXlColIndex);
            }
        }

        /// <summary>
        /// Returns the larger of the stored maximum and the given index; callers store the result.
        /// </summary>
        int GetMaxColumnIndex(int nXlColIndex)
        {
            if (m_maxColumIndex < nXlColIndex)
                return nXlColIndex;

            return m_maxColumIndex;
        }

        /// <summary>
        /// Saves the workbook held in fields as .xls or .xlsx by m_ExcelExtIndex, autofits the
        /// columns and closes with SaveChanges true, so the autofit reaches the saved file. On
        /// success or a caught error, Excel is quit, the three wrappers are released and the status
        /// window gets the result. True is returned only on success.
        /// </summary>
        bool SaveExcelFile()
        {
            bool blRet = false;
            object misValue = System.Reflection.Missing.Value;

            try
            {
                // A m_ExcelExtIndex that matches neither case skips SaveAs.
                switch (m_ExcelExtIndex)
                {
                    case ExcelExtentionIndex.EXT_XLS: xlWorkBook.SaveAs(m_strExcelFileName, Excel.XlFileFormat.xlWorkbookNormal, misValue, misValue, misValue, misValue, Excel.XlSaveAsAccessMode.xlExclusive, misValue, misValue, misValue, misValue, misValue); break;
                    case ExcelExtentionIndex.EXT_XLSX: xlWorkBook.SaveAs(m_strExcelFileName, Excel.XlFileFormat.xlOpenXMLWorkbook, misValue, misValue, misValue, misValue, Excel.XlSaveAsAccessMode.xlExclusive, misValue, misValue, misValue, misValue, misValue); break;
                }
                
                xlWorkSheet.Columns.AutoFit();                
                xlWorkBook.Close(true, misValue, misValue);
                xlApp.Quit();

                releaseObject(xlWorkSheet);
                releaseObject(xlWorkBook);
                releaseObject(xlApp);

                m_dlgExcelStatus.SetResult(true, AppFunctions.GetCaption(AppDefines.AppCaptionCategory.EXCEPTION, "MSG_XLEXPORT_COMPLETE", "Excel export complete."));

                blRet = true;
            }
            catch (Exception ex)
            {
                m_dlgExcelStatus.SetResult(false, ex.Message);

                xlWorkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                xlApp.Quit();

                releaseObject(xlWorkSheet);
                releaseObject(xlWorkBook);
                releaseObject(xlApp);
            }
            return blRet;
        }

        /// <summary>
        /// DateTime cells go through ReMakeDataFromDGV for fixed date and time text. Other cells
        /// use Convert.ToString, which turns null into an empty string.
        /// </summary>
        string MakeValue(DataGridViewRow dgvRow, int i)
        {
            string strFieldValue = string.Empty;
            if (dgvRow.Cells[i].ValueType == typeof(System.DateTime))
            {
                strFieldValue = ReMakeDataFromDGV(dgvRow, i);
            }
            else
            {
                strFieldValue = Convert.ToString(dgvRow.Cells[i].Value);
            }

            return strFieldValue;
        }

        /// <summary>
        /// Standard export: starts its own Excel instance, names the first sheet after the export
        /// name, writes visible header texts to row 1 and visible grid cells from row 2, then saves
        /// by m_ExcelExtIndex. Unlike the Ingredient layout, each value stays in one cell even when
        /// it has line breaks.
        /// </summary>
        bool ProcExportExcelFile()
        {
            bool blRet = false;
            int i = 0;
            List<string> listHeader = new List<string>();
            foreach (DataGridViewColumn dc in m_dgvDataView.Columns)
            {
                if (!string.IsNullOrEmpty(dc.HeaderText) && dc.Visible)
                    listHeader.Add(dc.HeaderText);
            }

            Excel.Application xlApp;
            Excel.Workbook xlWorkBook;
            Excel.Worksheet xlWorkSheet;
            object misValue = System.Reflection.Missing.Value;

            xlApp = new Excel.Application();
            xlApp.DisplayAlerts = false;
            xlWorkBook = xlApp.Workbooks.Add(misValue);

            xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets[1];
            // The sheet takes the export name, which is either the data type's default or the
            // caller's name.
            xlWorkSheet.Name = m_strExportName;

            for (int j = 0; j < listHeader.Count(); j++)
            {
                xlWorkSheet.Cells[1, j + 1] = listHeader[j];
            }

            int nXlRowIndex = 2;
            int nXlColIndex = 1;
            string strFieldValue = string.Empty;

            if (m_DataType == AppDefines.DataType.DATA_PRODUCT_DISCOUNT)
            {
                xlWorkSheet.Columns["F:I", Type.Missing].NumberFormat = "@";
            }

            m_dlgExcelStatus.SetMinMax(i, m_dgvDataView.Rows.Count);

            foreach (DataGridViewRow dgvRow in m_dgvDataView.Rows)
            {
                for (int nCellIdx = 1; nCellIdx < dgvRow.Cells.Count; nCellIdx++)
                {
                    if (!dgvRow.Cells[nCellIdx].Visible)
                        continue;
                    if (dgvRow.Cells[nCellIdx].ValueType == typeof(System.DateTime))
                        strFieldValue = ReMakeDataFromDGV(dgvRow, nCellIdx);
                    else
                        strFieldValue = Convert.ToString(dgvRow.Cells[nCellIdx].Value);
                    xlWorkSheet.Cells[nXlRowIndex, nXlColIndex] = strFieldValue;
                    nXlColIndex++;
                }

                nXlRowIndex++;
                nXlColIndex = 1;

                // SetValue runs before i++, so the bar lags one row; the final SetValue after
                // saving moves it to the full count.
                m_dlgExcelStatus.SetValue(i);
                i++;
                Application.DoEvents();
            }

            try
            {
                switch (m_ExcelExtIndex)
                {
                    case ExcelExtentionIndex.EXT_XLS: xlWorkBook.SaveAs(m_strExcelFileName, Excel.XlFileFormat.xlWorkbookNormal, misValue, misValue, misValue, misValue, Excel.XlSaveAsAccessMode.xlExclusive, misValue, misValue, misValue, misValue, misValue); break;
                    case ExcelExtentionIndex.EXT_XLSX: xlWorkBook.SaveAs(m_strExcelFileName, Excel.XlFileFormat.xlOpenXMLWorkbook, misValue, misValue, misValue, misValue, Excel.XlSaveAsAccessMode.xlExclusive, misValue, misValue, misValue, misValue, misValue); break;
                }
                
                // AutoFit runs after SaveAs, and Close with SaveChanges true writes it into the
                // saved file.
                xlWorkSheet.Columns.AutoFit();
                xlWorkBook.Close(true, misValue, misValue);
                xlApp.Quit();

                releaseObject(xlWorkSheet);
                releaseObject(xlWorkBook);
                releaseObject(xlApp);

                m_dlgExcelStatus.SetValue(i);
                m_dlgExcelStatus.SetResult(true, AppFunctions.GetCaption(AppDefines.AppCaptionCategory.EXCEPTION, "MSG_XLEXPORT_COMPLETE", "Excel export complete."));

                blRet = true;
            }
            catch (Exception ex)
            {
                m_dlgExcelStatus.SetResult(false, ex.Message);
                xlWorkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                xlApp.Quit();

                releaseObject(xlWorkSheet);
                releaseObject(xlWorkBook);
                releaseObject(xlApp);
            }
            return blRet;
        }

        /// <summary>
        /// Drops the interop wrapper's reference with ReleaseComObject and then forces a garbage
        /// collection, so Excel can exit once all wrappers are gone. Setting obj to null clears
        /// only this parameter, not the caller's variable. A failure is shown in a message box
        /// instead of being thrown.
        /// </summary>
        private void releaseObject(object obj)
        {
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;

            }
            catch (Exception ex)
            {
                obj = null;
                MessageBox.Show("Exception Occured while releasing object " + ex.ToString());
            }
            finally
            {
                GC.Collect();
            }
        }

        /// <summary>
        /// Turns a DateTime grid cell into text by the column's DataPropertyName. BeginDate and
        /// EndDate give the current culture's short date. BeginTime and EndTime give the AM/PM
        /// designator followed by 24-hour time, for example PM 14:05:09. Other columns use
        /// Convert.ToString, and DBNull gives an empty string.
        /// </summary>
        string ReMakeDataFromDGV(DataGridViewRow dgvRow, int nCellIndex)
        {
            string strFieldValue = string.Empty;

            if (dgvRow.Cells[nCellIndex].Value != DBNull.Value && m_dgvDataView.Columns[dgvRow.Cells[nCellIndex].ColumnIndex].DataPropertyName != null)
            {
                if (m_dgvDataView.Columns[dgvRow.Cells[nCellIndex].ColumnIndex].DataPropertyName == "BeginDate" ||
                    m_dgvDataView.Columns[dgvRow.Cells[nCellIndex].ColumnIndex].DataPropertyName == "EndDate")
                {
                    DateTime dt = (DateTime)dgvRow.Cells[nCellIndex].Value;
                    dt = dt.Date;
                    strFieldValue = dt.ToShortDateString();
                }
                else if (m_dgvDataView.Columns[dgvRow.Cells[nCellIndex].ColumnIndex].DataPropertyName == "BeginTime" ||
                    m_dgvDataView.Columns[dgvRow.Cells[nCellIndex].ColumnIndex].DataPropertyName == "EndTime")
                {
                    DateTime dt = (DateTime)dgvRow.Cells[nCellIndex].Value;
                    strFieldValue = dt.ToString("tt HH:mm:ss");
                }
                else
                    strFieldValue = Convert.ToString(dgvRow.Cells[nCellIndex].Value);
            }

            return strFieldValue;
        }

        /// <summary>
        /// Reads one sheet cell as text for the field named strFieldName, with 1-based row and
        /// column. The result goes to GetConvertedValue, so an empty result becomes the column's
        /// default.
        /// </summary>
        string ReMakeDataFromExcelFile(Excel.Worksheet xlWorkSheet, string strFieldName, int nXlRowIndex, int nXlColIndex)
        {
            string strFieldValue = string.Empty;

            if (strFieldName == "BeginDate" || strFieldName == "EndDate")
            {
                // A date cell must hold a whole-number serial, which the import gets by clearing
                // formats. The serial counts days from the same base as OLE Automation dates, so a
                // serial of 1 gives the day after the base. A fractional or non-numeric value
                // makes int.Parse throw and ends the import.
                if (xlWorkSheet.Cells[nXlRowIndex, nXlColIndex].Value != null)
                {
                    strFieldValue = new DateTime(1899, 12, 30).AddDays(int.Parse(xlWorkSheet.Cells[nXlRowIndex, nXlColIndex].Value.ToString())).ToString();
                }
            }
            else if (strFieldName == "BeginTime" || strFieldName == "EndTime")
            {
                if (xlWorkSheet.Cells[nXlRowIndex, nXlColIndex].Value != null)
                {
                    DateTime result;
                    // Text that DateTime.TryParse rejects leaves the value empty, which becomes
                    // DBNull for a DateTime column.
                    if (DateTime.TryParse(xlWorkSheet.Cells[nXlRowIndex, nXlColIndex].Value.ToString(), out result))
                        strFieldValue = result.ToString();
                }
            }
            else if (strFieldName == "IngText")
            {
                // Gathers the run of non-empty cells from the mapped column rightward, joining
                // them with CRLF and stopping at the first empty cell: cells a, b, then an empty
                // cell give a CRLF b. This undoes the column spreading of the Ingredient export.
                int fieldIndex = nXlColIndex;
                while (true)
                {
                    object objvalue = xlWorkSheet.Cells[nXlRowIndex, fieldIndex].Value;

                    if (objvalue == null)
                    {
                        strFieldValue = strFieldValue.Trim();
                        break;
                    }
                    else
                        strFieldValue += Convert.ToString(objvalue);

                    if (xlWorkSheet.Cells[nXlRowIndex, fieldIndex + 1].Value != null)
                        strFieldValue += "\r\n";
                    fieldIndex++;
                }
            }
            else
            {
                strFieldValue = Convert.ToString(xlWorkSheet.Cells[nXlRowIndex, nXlColIndex].Value);
                // Small numbers that convert to text in exponent form, such as 1E-05, are
                // rewritten with up to five decimals, giving 0.00001. Only the E-05 exponent is
                // handled.
                if (strFieldValue != null && strFieldValue.Contains("E-05"))
                    strFieldValue = xlWorkSheet.Cells[nXlRowIndex, nXlColIndex].Value.ToString("0.#####");
            }

            return strFieldValue;
        }

        /// <summary>
        /// Returns the most rows an import may add for each data type; types not listed get 999.
        /// ProcImportExcelFile adds this to the current row count to get its stop point and shows
        /// the value in the over-limit warning.
        /// </summary>
        private int GetDataLimitCount(AppDefines.DataType DataType)
        {
            int nRet = 0;
            switch (DataType)
            {
                case AppDefines.DataType.DATA_PRODUCT_PLU:
                    nRet = 999999;
					break;

                case AppDefines.DataType.DATA_PRODUCT_DEPARTMENT:
                case AppDefines.DataType.DATA_PRODUCT_GROUP:
                case AppDefines.DataType.DATA_PRODUCT_SALEMESSAGE:
                case AppDefines.DataType.DATA_PRODUCT_BARCODE:
                case AppDefines.DataType.DATA_PRODUCT_TARE:
                case AppDefines.DataType.DATA_PRODUCT_KTRACE_HISTORY:
                case AppDefines.DataType.DATA_PRODUCT_KTRACE_GRADE:
                case AppDefines.DataType.DATA_PRODUCT_KTRACE_USE:
                case AppDefines.DataType.DATA_PRODUCT_KTRACE_PART:
                case AppDefines.DataType.DATA_PRODUCT_MOVIE:
                    nRet = 99;
                    break;
                    
                case AppDefines.DataType.DATA_PRODUCT_TRACE_HISTORY:
                case AppDefines.DataType.DATA_PRODUCT_TRACE_COUNTRY:
                case AppDefines.DataType.DATA_PRODUCT_TRACE_SLAUGHTERHOUSE:
                case AppDefines.DataType.DATA_PRODUCT_TRACE_CUTTINGHALL:
                case AppDefines.DataType.DATA_PRODUCT_KTRACE_SLAUGHTER:
                    nRet = 999;
                    break;

                case AppDefines.DataType.DATA_PRODUCT_TAXRATE:
                case AppDefines.DataType.DATA_PRODUCT_TICKER:
                    nRet = 9;
                    break;

                case AppDefines.DataType.DATA_PRODUCT_ORIGIN:
                case AppDefines.DataType.DATA_PRODUCT_NUTRITION:
                    nRet = 500;
                    break;

                case AppDefines.DataType.DATA_PRODUCT_PAKCUNIT:
                    nRet = 8;
                    break;

                case AppDefines.DataType.DATA_PRODUCT_INGRE:
                    nRet = 9999;
                    break;

                case AppDefines.DataType.DATA_STORE:
                    nRet = 10;
                    break;

                case AppDefines.DataType.DATA_USER_CLERK:
                    nRet = 95;
                    break;

                case AppDefines.DataType.DATA_USER_CUSTOMER:
                    nRet = 89;
                    break;

                case AppDefines.DataType.DATA_PRODUCT_SCANNERMAP:
                    nRet = 1999;
                    break;
                
                case AppDefines.DataType.DATA_SYSTEM_LABELCAPTION:
                    nRet = 10;
                    break;

                case AppDefines.DataType.DATA_PRODUCT_CATEGORY:
                    nRet = 4;
                    break;

                case AppDefines.DataType.DATA_PRODUCT_SLIDESHOW:
                    nRet = 5;
                    break;

                default:
                    nRet = 999;
                    break;
            }

            return nRet;

            
        }
    }
}
