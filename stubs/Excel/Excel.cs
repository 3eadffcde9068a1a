// Stand-in for Excel's automation interface (Microsoft.Office.Interop.Excel), which needs Excel
// itself. Only the members that the library calls, with the behaviour Excel gives them; the files
// are read and written by NPOI.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat { xlWorkbookNormal, xlOpenXMLWorkbook }

    public enum XlSaveAsAccessMode { xlExclusive }

    public class Application
    {
        /// <summary>
        /// Both are only stored here; in Excel, Visible shows the application window and
        /// DisplayAlerts set to false suppresses its prompts.
        /// </summary>
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();

        // The stand-in runs no process of its own, so there is nothing to end.
        public void Quit() { }
    }

    public class Workbooks
    {
        /// <summary>
        /// The template is ignored and the book always gets one sheet, Sheet1; Excel builds the
        /// book from the template or from its own settings.
        /// </summary>
        public Workbook Add(object template)
        {
            Workbook book = new Workbook();
            book.Worksheets.m_list.Add(new Worksheet("Sheet1"));
            return book;
        }

        public Workbook Open(string fileName, params object[] options)
        {
            IWorkbook file;
            using (FileStream stream = File.OpenRead(fileName))
                file = WorkbookFactory.Create(stream);

            Workbook book = new Workbook { m_strFileName = fileName, m_blXlsx = file is XSSFWorkbook };
            for (int s = 0; s < file.NumberOfSheets; s++)
            {
                Worksheet ws = new Worksheet(file.GetSheetAt(s).SheetName);
                foreach (IRow row in file.GetSheetAt(s))
                    foreach (ICell cell in row)
                        ws.Store(cell.RowIndex + 1, cell.ColumnIndex + 1, ReadCell(cell));
                book.Worksheets.m_list.Add(ws);
            }
            return book;
        }

        static object ReadCell(ICell cell)
        {
            switch (cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType)
            {
                // A date-formatted cell gives its serial number here, while Excel's Value gives a
                // DateTime.
                case CellType.Numeric: return cell.NumericCellValue;
                case CellType.String: return cell.StringCellValue;
                case CellType.Boolean: return cell.BooleanCellValue;
                default: return null;
            }
        }
    }

    public class Workbook
    {
        internal string m_strFileName;
        internal bool m_blXlsx;

        public Sheets Worksheets { get; } = new Sheets();

        public void SaveAs(string fileName, XlFileFormat fileFormat, params object[] options)
        {
            m_strFileName = fileName;
            m_blXlsx = fileFormat == XlFileFormat.xlOpenXMLWorkbook;
            Write();
        }

        // Only true saves the changes, to the file the workbook was saved as or opened from.
        public void Close(object saveChanges, params object[] options)
        {
            if (true.Equals(saveChanges))
                Write();
        }

        void Write()
        {
            IWorkbook file = m_blXlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
            foreach (Worksheet ws in Worksheets)
                ws.Write(file);
            using (FileStream stream = File.Create(m_strFileName))
                file.Write(stream);
        }
    }

    public class Sheets : IEnumerable
    {
        internal readonly List<Worksheet> m_list = new List<Worksheet>();

        /// <summary>
        /// Only a number is accepted here; Excel's Worksheets indexer also takes a sheet name.
        /// </summary>
        public Worksheet this[int index] { get { return m_list[index - 1]; } }

        public IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }
    }

    public class Worksheet
    {
        internal const int MaxRow = 1048576, MaxColumn = 16384;
        internal readonly Dictionary<Tuple<int, int>, object> m_cells = new Dictionary<Tuple<int, int>, object>();
        internal readonly Dictionary<int, string> m_columnFormats = new Dictionary<int, string>();
        internal bool m_blAutoFit;

        internal Worksheet(string name) { Name = name; }

        public string Name { get; set; }
        public Range Cells { get { return new Range(this, 1, 1, MaxRow, MaxColumn, false); } }
        public Range Columns { get { return Cells; } }
        public Range Rows { get { return new Range(this, 1, 1, MaxRow, MaxColumn, true); } }

        public Range UsedRange
        {
            get
            {
                if (m_cells.Count == 0)
                    return new Range(this, 1, 1, 1, 1, false);
                return new Range(this, m_cells.Keys.Min(k => k.Item1), m_cells.Keys.Min(k => k.Item2),
                    m_cells.Keys.Max(k => k.Item1), m_cells.Keys.Max(k => k.Item2), false);
            }
        }

        // An empty value empties the cell, as in Excel.
        internal void Store(int row, int column, object value)
        {
            if (value == null || "".Equals(value))
                m_cells.Remove(Tuple.Create(row, column));
            else
                m_cells[Tuple.Create(row, column)] = value;
        }

        internal void Write(IWorkbook file)
        {
            ISheet sheet = file.CreateSheet(Name);
            Dictionary<int, ICellStyle> styles = new Dictionary<int, ICellStyle>();
            foreach (KeyValuePair<int, string> format in m_columnFormats)
            {
                styles[format.Key] = file.CreateCellStyle();
                styles[format.Key].DataFormat = file.CreateDataFormat().GetFormat(format.Value);
                sheet.SetDefaultColumnStyle(format.Key - 1, styles[format.Key]);
            }

            foreach (KeyValuePair<Tuple<int, int>, object> entry in m_cells)
            {
                IRow row = sheet.GetRow(entry.Key.Item1 - 1) ?? sheet.CreateRow(entry.Key.Item1 - 1);
                ICell cell = row.CreateCell(entry.Key.Item2 - 1);
                if (entry.Value is double)
                    cell.SetCellValue((double)entry.Value);
                else if (entry.Value is bool)
                    cell.SetCellValue((bool)entry.Value);
                else
                    cell.SetCellValue(Convert.ToString(entry.Value));

                ICellStyle style;
                if (styles.TryGetValue(entry.Key.Item2, out style))
                    cell.CellStyle = style;
            }

            if (m_blAutoFit)
                foreach (int column in m_cells.Keys.Select(k => k.Item2).Distinct())
                    sheet.AutoSizeColumn(column - 1);
        }
    }

    public class Range
    {
        readonly Worksheet m_sheet;
        readonly int m_nRow1, m_nColumn1, m_nRow2, m_nColumn2;
        readonly bool m_blRows;

        internal Range(Worksheet sheet, int row1, int column1, int row2, int column2, bool rows)
        {
            m_sheet = sheet;
            m_nRow1 = row1;
            m_nColumn1 = column1;
            m_nRow2 = row2;
            m_nColumn2 = column2;
            m_blRows = rows;
        }

        // [row, column] is a cell counted from the range's first one; ["F:I", missing] is a span of
        // whole columns.
        public dynamic this[object row, object column]
        {
            get
            {
                string span = row as string;
                if (span != null)
                {
                    string[] names = span.Split(':');
                    return new Range(m_sheet, 1, CellReference.ConvertColStringToIndex(names[0]) + 1,
                        Worksheet.MaxRow, CellReference.ConvertColStringToIndex(names[names.Length - 1]) + 1, false);
                }
                int r = m_nRow1 + Convert.ToInt32(row) - 1, c = m_nColumn1 + Convert.ToInt32(column) - 1;
                return new Range(m_sheet, r, c, r, c, false);
            }
            set { ((Range)this[row, column]).Value = value; }
        }

        // A number typed as text becomes a number, except in a column formatted as text ("@").
        public dynamic Value
        {
            // Only the first cell is read; for a range of several cells Excel gives a
            // two-dimensional array.
            get
            {
                object value;
                m_sheet.m_cells.TryGetValue(Tuple.Create(m_nRow1, m_nColumn1), out value);
                return value;
            }
            set
            {
                // Only the first cell is set, and date or time text stays text; Excel sets every
                // cell and turns such text into dates.
                object stored = value;
                string format;
                double number;
                if (stored is string && !(m_sheet.m_columnFormats.TryGetValue(m_nColumn1, out format) && format == "@")
                    && double.TryParse((string)stored, out number))
                    stored = number;
                m_sheet.Store(m_nRow1, m_nColumn1, stored);
            }
        }

        // Number formats are kept for whole columns, which is how the library sets them.
        public object NumberFormat
        {
            set
            {
                for (int c = m_nColumn1; c <= m_nColumn2; c++)
                    m_sheet.m_columnFormats[c] = Convert.ToString(value);
            }
        }

        public Range Rows { get { return new Range(m_sheet, m_nRow1, m_nColumn1, m_nRow2, m_nColumn2, true); } }
        public Range Columns { get { return new Range(m_sheet, m_nRow1, m_nColumn1, m_nRow2, m_nColumn2, false); } }
        /// <summary>
        /// This counts rows or columns only; Excel's Count on a plain range counts its cells.
        /// </summary>
        public int Count { get { return m_blRows ? m_nRow2 - m_nRow1 + 1 : m_nColumn2 - m_nColumn1 + 1; } }

        /// <summary>
        /// Only number formats are removed; Excel clears all formatting of the range.
        /// </summary>
        public void ClearFormats()
        {
            for (int c = m_nColumn1; c <= m_nColumn2; c++)
                m_sheet.m_columnFormats.Remove(c);
        }

        // The sheet's columns are sized to their content when it is written.
        public void AutoFit() { m_sheet.m_blAutoFit = true; }
    }
}
