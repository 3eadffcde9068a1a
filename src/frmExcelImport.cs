/*
 * Dialog that maps each grid column to one sheet column of a workbook. The caller fills the file
 * name and the column list before showing it. OnLoad builds one combo per column and opens the
 * workbook to collect every sheet's row-1 headers. Picking a sheet refills all the combos from
 * that sheet's headers. OK writes the sheet name and a field-code-to-column map into the manager
 * and closes with OK; a failure to read the file closes the dialog with Cancel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CASApplication;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelManager
{
    /// <summary>
    /// Lets the user pick a sheet of the chosen file and, for each grid column, the sheet column
    /// (by its row-1 header) that fills it, or none. A column starts on the sheet column whose
    /// header is its name. OK hands the choice to the manager.
    /// </summary>
    public class frmExcelImport : Form
    {
        /// <summary>
        /// Set by the caller before the dialog is shown; OnLoad opens this path.
        /// </summary>
        public string m_strExcelImportFileName;
        /// <summary>
        /// One entry per grid column to map. Entry i pairs with the combo at index i of
        /// m_listFieldCombo, and nPLUCode is the key written to the manager's map.
        /// </summary>
        public List<StPairList> m_arrListPairInfor = new List<StPairList>();

        CExcelManager m_manager;
        /// <summary>
        /// One list of row-1 texts per sheet, in the same order as the cmbSheet items, so the
        /// selected sheet index picks the list.
        /// </summary>
        List<List<string>> m_listSheetHeaders = new List<List<string>>();
        List<ComboBox> m_listFieldCombo = new List<ComboBox>();
        ComboBox cmbSheet = new ComboBox { Name = "cmbSheet", DropDownStyle = ComboBoxStyle.DropDownList };
        Panel pnlFields = new Panel { AutoScroll = true };

        public frmExcelImport(CExcelManager manager)
        {
            m_manager = manager;
            Text = AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "EXCEL_IMPORT_TITLE", "Import data from excel file");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 320);
            Label lblSheet = new Label { Text = AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "LBL_EXCEL_SHEET", "Sheet") };
            lblSheet.SetBounds(12, 15, 150, 20);
            cmbSheet.SetBounds(170, 12, 178, 21);
            cmbSheet.SelectedIndexChanged += new EventHandler(cmbSheet_SelectedIndexChanged);
            pnlFields.SetBounds(4, 44, 352, 232);
            Button btnOK = new Button { Name = "btnOK", Text = AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "BTN_OK", "OK") };
            btnOK.SetBounds(192, 286, 75, 25);
            btnOK.Click += new EventHandler(btnOK_Click);
            Button btnCancel = new Button { Name = "btnCancel", DialogResult = DialogResult.Cancel };
            btnCancel.Text = AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "BTN_CANCEL", "Cancel");
            btnCancel.SetBounds(273, 286, 75, 25);
            Controls.AddRange(new Control[] { lblSheet, cmbSheet, pnlFields, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            for (int i = 0; i < m_arrListPairInfor.Count; i++)
            {
                Label lblField = new Label { Text = m_arrListPairInfor[i].strListColName };
                lblField.SetBounds(8, 11 + i * 28, 150, 20);
                // Named by field code, so cmbField1 is the combo for field code 1; each row sits
                // 28 pixels below the last in the scrolling panel.
                ComboBox cmbField = new ComboBox { Name = "cmbField" + m_arrListPairInfor[i].nPLUCode, DropDownStyle = ComboBoxStyle.DropDownList };
                cmbField.SetBounds(166, 8 + i * 28, 160, 21);
                pnlFields.Controls.AddRange(new Control[] { lblField, cmbField });
                m_listFieldCombo.Add(cmbField);
            }

            try
            {
                Excel.Application xlApp = new Excel.Application();
                Excel.Workbook xlWorkBook = xlApp.Workbooks.Open(m_strExcelImportFileName);
                foreach (Excel.Worksheet xlWs in xlWorkBook.Worksheets)
                {
                    List<string> listHeader = new List<string>();
                    // Reads row 1 from column 1 onward, so header n sits at list index n-1; an
                    // empty cell gives an empty string.
                    for (int c = 1; c <= xlWs.UsedRange.Columns.Count; c++)
                        listHeader.Add(Convert.ToString((object)xlWs.Cells[1, c].Value));
                    m_listSheetHeaders.Add(listHeader);
                    cmbSheet.Items.Add(xlWs.Name);
                }
                xlWorkBook.Close(false);
                xlApp.Quit();
                // This raises SelectedIndexChanged, which fills the field combos; with no sheets
                // it throws instead, and the catch cancels.
                cmbSheet.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Setting DialogResult on a modal form closes it, so the caller sees Cancel.
                DialogResult = DialogResult.Cancel;
            }
        }

        void cmbSheet_SelectedIndexChanged(object sender, EventArgs e)
        {
            List<string> listHeader = m_listSheetHeaders[cmbSheet.SelectedIndex];
            for (int i = 0; i < m_listFieldCombo.Count; i++)
            {
                m_listFieldCombo[i].Items.Clear();
                m_listFieldCombo[i].Items.Add(AppFunctions.GetCaption(AppDefines.AppCaptionCategory.FUNCTIONS, "ITEM_NONE", "none"));
                m_listFieldCombo[i].Items.AddRange(listHeader.ToArray());
                // IndexOf gives -1 when no header matches, which becomes item 0, none. With
                // headers Name, DeptNo, the field DeptNo gets IndexOf 1 and selects item 2. A
                // repeated header matches its first column.
                m_listFieldCombo[i].SelectedIndex = listHeader.IndexOf(m_arrListPairInfor[i].strListColName) + 1;
            }
        }

        // Item 0 is "none" (-1); item n is sheet column n.
        void btnOK_Click(object sender, EventArgs e)
        {
            m_manager.m_strSheetName = cmbSheet.Text;
            for (int i = 0; i < m_listFieldCombo.Count; i++)
                m_manager.m_mapAppFieldToXlField[m_arrListPairInfor[i].nPLUCode] = m_listFieldCombo[i].SelectedIndex > 0 ? m_listFieldCombo[i].SelectedIndex : -1;
            DialogResult = DialogResult.OK;
        }
    }
}
