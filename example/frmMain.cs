/*
 * Builds a three-row department table keyed on DeptNo, binds it to a grid and runs the Excel
 * export or import for the data type picked in the combo. Each button click makes a fresh
 * CExcelManager and hands it the grid. Import also gets the key column's grid index and the table
 * itself, which the import then changes.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CASApplication;
using ExcelManager;

namespace ExcelManagerExample
{
    /// <summary>
    /// A data screen of departments that does the caller's part of the library's export and import.
    /// </summary>
    public class frmMain : Form
    {
        /// <summary>
        /// Grid index of DeptNo: the checkbox column takes index 0, so the first data column lands
        /// at 1.
        /// </summary>
        const int KEY_COLUMN_INDEX = 1;
        DataTable m_dtDepartment = new DataTable("Department");
        DataGridView dgvDepartment = new DataGridView { AutoGenerateColumns = false, AllowUserToAddRows = false };
        ComboBox cmbDataType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };

        public frmMain()
        {
            Text = "Excel Manager example";
            ClientSize = new Size(480, 320);
            m_dtDepartment.Columns.Add("DeptNo", typeof(int));
            m_dtDepartment.Columns.Add("Name", typeof(string));
            m_dtDepartment.PrimaryKey = new DataColumn[] { m_dtDepartment.Columns["DeptNo"] };
            m_dtDepartment.Rows.Add(1, "Fruit");
            m_dtDepartment.Rows.Add(2, "Dairy");
            m_dtDepartment.Rows.Add(3, "Bakery");
            // Marks the three seed rows as unchanged, so the table starts with no pending edits.
            m_dtDepartment.AcceptChanges();

            // Column 0 is never exported or mapped; the data columns carry their index as field code.
            dgvDepartment.Columns.Add(new DataGridViewCheckBoxColumn());
            foreach (DataColumn dc in m_dtDepartment.Columns)
            {
                int i = dgvDepartment.Columns.Add(dc.ColumnName, dc.ColumnName);
                dgvDepartment.Columns[i].DataPropertyName = dc.ColumnName;
                // The tag is the column's grid index, so DeptNo gets 1 and Name gets 2.
                dgvDepartment.Columns[i].Tag = i;
            }
            dgvDepartment.DataSource = m_dtDepartment;
            dgvDepartment.SetBounds(12, 44, 456, 264);

            // OrderBy is stable and false sorts before true, so DATA_PRODUCT_DEPARTMENT comes
            // first and the other members keep enum order; SelectedIndex 0 below therefore picks
            // it.
            cmbDataType.Items.AddRange(Enum.GetValues(typeof(AppDefines.DataType)).Cast<object>()
                .OrderBy(t => !t.Equals(AppDefines.DataType.DATA_PRODUCT_DEPARTMENT)).ToArray());
            cmbDataType.SelectedIndex = 0;
            cmbDataType.SetBounds(12, 12, 282, 21);
            Button btnExport = new Button { Text = "Export" };
            btnExport.SetBounds(312, 11, 75, 25);
            btnExport.Click += (s, e) => new CExcelManager().ExportExcel((AppDefines.DataType)cmbDataType.SelectedItem, dgvDepartment);
            Button btnImport = new Button { Text = "Import" };
            btnImport.SetBounds(393, 11, 75, 25);
            btnImport.Click += (s, e) => new CExcelManager().ImportExcel((AppDefines.DataType)cmbDataType.SelectedItem, dgvDepartment, KEY_COLUMN_INDEX, m_dtDepartment);
            Controls.AddRange(new Control[] { cmbDataType, btnExport, btnImport, dgvDepartment });
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new frmMain());
        }
    }
}
