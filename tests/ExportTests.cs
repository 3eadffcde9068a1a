/*
 * Export tests. Each builds a table, exports it to a path and reads the written workbook back with
 * NPOI. The checks cover the sheet name, the file type, the header row, cell types and number
 * formats. Rows are compared as strings through Cells.
 */
using System;
using System.Data;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;
using static CASApplication.AppDefines.DataType;

public class ExportTests
{
    static string[] Cells(IRow row)
    {
        // LastCellNum is one past the last cell's index, so the array covers columns 0 to the last
        // filled one: a row of two cells gives two entries, and a gap gives null.
        string[] arr = new string[row.LastCellNum];
        for (int c = 0; c < arr.Length; c++)
            arr[c] = row.GetCell(c)?.ToString();
        return arr;
    }

    [Fact]
    public void Export_writes_headers_and_visible_cells_to_an_xls_sheet_named_after_the_data_type()
    {
        DataTable dt = Ui.Table(("DeptNo", typeof(int)), ("Name", typeof(string)), ("Memo", typeof(string)));
        dt.Rows.Add(1, "Fruit", "a");
        dt.Rows.Add(2, "Dairy", "b");
        string strPath = Ui.TempFile("out.xls");

        // Memo is passed as hidden, so it is expected nowhere in the sheet.
        var texts = Ui.Export(DATA_PRODUCT_DEPARTMENT, dt, strPath, 1, hidden: "Memo");

        Assert.Equal("Department", texts[0]);
        Assert.Equal("Excel export complete.", texts[texts.Count - 1]);
        IWorkbook book = Ui.Read(strPath);
        Assert.IsType<HSSFWorkbook>(book);
        ISheet sheet = book.GetSheet("Department");
        Assert.Equal(new[] { "DeptNo", "Name" }, Cells(sheet.GetRow(0)));
        Assert.Equal(new[] { "1", "Fruit" }, Cells(sheet.GetRow(1)));
        Assert.Equal(CellType.Numeric, sheet.GetRow(2).GetCell(0).CellType);
        Assert.Equal(new[] { "2", "Dairy" }, Cells(sheet.GetRow(2)));
        // LastRowNum 2 means only the header and the two data rows, with no trailing row.
        Assert.Equal(2, sheet.LastRowNum);
    }

    [Fact]
    public void Export_of_discounts_to_xlsx_keeps_F_to_I_as_text_and_writes_dates_and_times()
    {
        DataTable dt = Ui.Table(("Code", typeof(int)), ("Name", typeof(string)), ("BeginDate", typeof(DateTime)), ("BeginTime", typeof(DateTime)),
            ("Price", typeof(string)), ("F", typeof(string)), ("G", typeof(string)), ("H", typeof(string)), ("I", typeof(string)));
        DateTime dtBegin = new DateTime(2026, 3, 5, 14, 30, 0);
        dt.Rows.Add(7, "Spring", dtBegin, dtBegin, "12", "007", "1", "2", "3");
        string strPath = Ui.TempFile("out.xlsx");

        Ui.Export(DATA_PRODUCT_DISCOUNT, dt, strPath, 2);

        IWorkbook book = Ui.Read(strPath);
        Assert.IsType<XSSFWorkbook>(book);
        IRow row = book.GetSheet("Discount").GetRow(1);
        // The date and time are expected as text in the short-date and "tt HH:mm:ss" forms, and
        // "007" keeps its leading zeros.
        Assert.Equal(new[] { "7", "Spring", dtBegin.ToShortDateString(), dtBegin.ToString("tt HH:mm:ss"), "12", "007", "1", "2", "3" }, Cells(row));
        // The text "12" in Price becomes a number, because column E has no text format.
        Assert.Equal(CellType.Numeric, row.GetCell(4).CellType);
        for (int c = 5; c <= 8; c++)
        {
            Assert.Equal(CellType.String, row.GetCell(c).CellType);
            Assert.Equal("@", row.GetCell(c).CellStyle.GetDataFormatString());
        }
    }

    [Fact]
    public void Only_the_export_named_Ingredient_splits_lines_into_Text_columns()
    {
        DataTable dt = Ui.Table(("Code", typeof(int)), ("IngText", typeof(string)));
        dt.Rows.Add(1, "Flour\r\nSugar\r\nSalt");
        dt.Rows.Add(2, "Water");
        string strPath = Ui.TempFile("ingredient.xls"), strNamed = Ui.TempFile("named.xls");

        Ui.Export(DATA_PRODUCT_INGRE, dt, strPath, 1);
        Ui.Export(DATA_PRODUCT_INGRE, dt, strNamed, 1, "Recipes");

        ISheet sheet = Ui.Read(strPath).GetSheetAt(0);
        // Three lines in row 1 make three columns, the first renamed Text and the others Text_1
        // and Text_2. Water fills only one column, so row 2 has two cells.
        Assert.Equal(new[] { "Code", "Text", "Text_1", "Text_2" }, Cells(sheet.GetRow(0)));
        Assert.Equal(new[] { "1", "Flour", "Sugar", "Salt" }, Cells(sheet.GetRow(1)));
        Assert.Equal(new[] { "2", "Water" }, Cells(sheet.GetRow(2)));
        sheet = Ui.Read(strNamed).GetSheet("Recipes");
        // Exported under the name Recipes, the column keeps its header and keeps its line breaks
        // in one cell.
        Assert.Equal(new[] { "Code", "IngText" }, Cells(sheet.GetRow(0)));
        Assert.Equal("Flour\r\nSugar\r\nSalt", sheet.GetRow(1).GetCell(1).StringCellValue);
    }
}
