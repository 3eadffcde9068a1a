using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CASApplication;
using CASCommon;
using CASUC;
using ExcelManager;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the library's jobs as a caller does and answers their windows from a WinForms timer, as a
/// user would.
/// </summary>
static class Ui
{
    public static DataTable Table(params (string name, Type type)[] columns)
    {
        DataTable dt = new DataTable();
        foreach (var column in columns)
            dt.Columns.Add(column.name, column.type);
        return dt;
    }

    // The caller's grid: column 0 has no header, data columns carry their index as field code.
    public static DataGridView Grid(DataTable dt, string hidden = null)
    {
        DataGridView dgv = new DataGridView { AutoGenerateColumns = false, AllowUserToAddRows = false, BindingContext = new BindingContext() };
        dgv.Columns.Add(new DataGridViewCheckBoxColumn());
        foreach (DataColumn dc in dt.Columns)
        {
            int i = dgv.Columns.Add(dc.ColumnName, dc.ColumnName);
            dgv.Columns[i].DataPropertyName = dc.ColumnName;
            dgv.Columns[i].ValueType = dgv.Columns[i].CellTemplate.ValueType = dc.DataType;
            dgv.Columns[i].Tag = i;
            dgv.Columns[i].Visible = dc.ColumnName != hidden;
        }
        dgv.DataSource = dt;
        return dgv;
    }

    public static string TempFile(string name)
    {
        string strFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(strFolder);
        return Path.Combine(strFolder, name);
    }

    // Writes a workbook whose sheets are given as (name, rows); a string is a text cell, anything
    // else a number.
    public static string Book(string fileName, params (string name, object[][] rows)[] sheets)
    {
        IWorkbook book = fileName.EndsWith(".xlsx") ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
        foreach (var sheet in sheets)
        {
            ISheet ws = book.CreateSheet(sheet.name);
            for (int r = 0; r < sheet.rows.Length; r++)
                for (int c = 0; c < sheet.rows[r].Length; c++)
                {
                    ICell cell = (ws.GetRow(r) ?? ws.CreateRow(r)).CreateCell(c);
                    if (sheet.rows[r][c] is string)
                        cell.SetCellValue((string)sheet.rows[r][c]);
                    else
                        cell.SetCellValue(Convert.ToDouble(sheet.rows[r][c]));
                }
        }
        string strPath = TempFile(fileName);
        using (FileStream fs = File.Create(strPath))
            book.Write(fs);
        return strPath;
    }

    public static object[] Row(params object[] cells) { return cells; }

    public static IWorkbook Read(string path)
    {
        using (FileStream fs = File.OpenRead(path))
            return WorkbookFactory.Create(fs);
    }

    public static List<string> Export(AppDefines.DataType type, DataTable dt, string path, int filterIndex, string name = "", string hidden = null)
    {
        return Run(() => new CExcelManager().ExportExcel(type, Grid(dt, hidden), name), f => AnswerFile(f, path, filterIndex));
    }

    // Answers the open dialog, then the mapping dialog (through map, before OK), then the upload
    // choice with the button named choice.
    public static List<string> Import(AppDefines.DataType type, DataTable dt, string path, string choice, Action<Form> map = null, string hidden = null)
    {
        return Run(() => new CExcelManager().ImportExcel(type, Grid(dt, hidden), 1, dt), f =>
        {
            if (f is frmExcelImport)
            {
                map?.Invoke(f);
                Click(f, "btnOK");
            }
            else if (f is frmSelUpload)
                Click(f, choice);
            else
                return AnswerFile(f, path, 1);
            return null;
        });
    }

    public static ComboBox Combo(Form f, string name) { return (ComboBox)f.Controls.Find(name, true)[0]; }

    static void Click(Form f, string name) { ((Button)f.Controls.Find(name, true)[0]).PerformClick(); }

    // Types the path into the file dialog's name box, picks the filter and clicks Save or Open;
    // gives the name the dialog offered.
    static string AnswerFile(Form f, string path, int filterIndex)
    {
        ComboBox[] boxes = f.Controls.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ToArray();
        ComboBox cmbName = boxes.First(c => c.DropDownStyle == ComboBoxStyle.DropDown);
        string strOffered = cmbName.Text;
        boxes.First(c => c.DropDownStyle == ComboBoxStyle.DropDownList).SelectedIndex = filterIndex - 1;
        cmbName.Text = path;
        f.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
        return strOffered;
    }

    // Runs the job; message boxes and the status window are closed when they tell something, and
    // that text is returned with what answer gives for each other window.
    static List<string> Run(Action job, Func<Form, string> answer)
    {
        List<string> listText = new List<string>();
        HashSet<Form> answered = new HashSet<Form>();
        DateTime deadline = DateTime.Now.AddSeconds(60);
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += delegate
        {
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible);
            if (f == null)
                return;
            FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            if (DateTime.Now > deadline)
                f.Close();
            else if (text != null)
            {
                listText.Add((string)text.GetValue(f));
                f.Close();
            }
            else if (f is frmStatusWindow)
            {
                if (f.Controls["btnOK"].Enabled)
                {
                    listText.Add(f.Controls.OfType<Label>().First().Text);
                    Click(f, "btnOK");
                }
            }
            else if (answered.Add(f))
                listText.Add(answer(f));
        };
        timer.Start();
        try
        {
            job();
        }
        finally
        {
            timer.Dispose();
        }
        return listText;
    }
}
