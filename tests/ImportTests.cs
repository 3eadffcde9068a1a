/*
 * Import tests. Each builds a workbook and a table and imports with btnAdd or btnOverWrite, the
 * two choices of frmSelUpload. The table's rows are then checked in key order through Names.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;
using static CASApplication.AppDefines.DataType;
using static Ui;

public class ImportTests
{
    static DataTable Departments()
    {
        DataTable dt = Table(("DeptNo", typeof(int)), ("Name", typeof(string)));
        dt.PrimaryKey = new[] { dt.Columns[0] };
        dt.Rows.Add(1, "Fruit");
        dt.Rows.Add(2, "Dairy");
        dt.AcceptChanges();
        return dt;
    }

    static string Names(DataTable dt)
    {
        // Sorts by DeptNo and writes each row as key=name, so a missing Name shows as "5=".
        return string.Join(",", dt.Select("", "DeptNo").Select(r => r["DeptNo"] + "=" + r["Name"]));
    }

    // The sheet's columns are in another order than the grid's; each maps by its header. A row
    // with an empty key is skipped.
    static readonly string s_strDepartments = Book("in.xls", ("Depts", new[] { Row("Name", "DeptNo"), Row("Dairy & Eggs", 2), Row("Nobody"), Row("Frozen", 4) }));

    [Fact]
    public void Import_adds_new_keys_and_updates_existing_rows_by_header_mapping()
    {
        DataTable dt = Departments();

        // Field code 1 must start on the DeptNo header and code 2 on Name, though the sheet lists
        // Name first.
        var texts = Import(DATA_PRODUCT_DEPARTMENT, dt, s_strDepartments, "btnAdd", f =>
        {
            Assert.Equal("DeptNo", Combo(f, "cmbField1").Text);
            Assert.Equal("Name", Combo(f, "cmbField2").Text);
        });

        Assert.Equal("Excel import complete.", texts.Last());
        // Row 1 is kept, row 2 is updated, key 4 is added and the keyless Nobody row is skipped.
        Assert.Equal("1=Fruit,2=Dairy & Eggs,4=Frozen", Names(dt));
    }

    [Fact]
    public void Import_overwrite_replaces_the_current_rows()
    {
        DataTable dt = Departments();

        Import(DATA_PRODUCT_DEPARTMENT, dt, s_strDepartments, "btnOverWrite");

        // Overwrite drops row 1, which the sheet lacks.
        Assert.Equal("2=Dairy & Eggs,4=Frozen", Names(dt));
    }

    [Fact]
    public void Import_reads_the_chosen_sheet_and_leaves_a_column_mapped_to_none_empty()
    {
        DataTable dt = Departments();
        string strPath = Book("in.xlsx", ("Other", new[] { Row("X") }), ("Depts", new[] { Row("DeptNo", "Name"), Row(1, "Apple"), Row(5, "Bakery") }));

        Import(DATA_PRODUCT_DEPARTMENT, dt, strPath, "btnAdd", f =>
        {
            // Choosing the second sheet refills the combos from its headers before field 2 is set
            // to none.
            Combo(f, "cmbSheet").SelectedIndex = 1;
            Assert.Equal("Name", Combo(f, "cmbField2").Text);
            Combo(f, "cmbField2").SelectedIndex = 0;
        });

        // With Name unmapped, row 1 keeps Fruit despite Apple in the sheet, and the new key 5 gets
        // no name.
        Assert.Equal("1=Fruit,2=Dairy,5=", Names(dt));
    }

    [Fact]
    public void Import_with_a_two_column_key_merges_on_both_columns_and_keeps_hidden_fields()
    {
        DataTable dt = Table(("DeptNo", typeof(int)), ("Code", typeof(int)), ("Name", typeof(string)), ("Memo", typeof(string)));
        dt.PrimaryKey = new[] { dt.Columns[0], dt.Columns[1] };
        dt.Rows.Add(1, 1, "Apple", "a");
        dt.Rows.Add(1, 2, "Pear", "b");
        string strPath = Book("in.xls", ("Plu", new[] { Row("DeptNo", "Code", "Name", "Memo"), Row(1, 2, "Nashi", "x"), Row(2, 2, "Milk", "y") }));

        Import(DATA_PRODUCT_PLU, dt, strPath, "btnAdd", hidden: "Memo");

        // Rows match on DeptNo and Code together. 1/2 gets the new name but keeps memo b, the new
        // 2/2 gets 0 instead of the sheet's y, and 1/1 is untouched.
        Assert.Equal("1/1=Apple/a,1/2=Nashi/b,2/2=Milk/0", string.Join(",", dt.Select("", "DeptNo, Code").Select(r => r[0] + "/" + r[1] + "=" + r[2] + "/" + r[3])));
    }

    [Fact]
    public void Import_stops_at_the_data_types_limit()
    {
        DataTable dt = Table(("DeptNo", typeof(int)), ("Name", typeof(string)));
        dt.PrimaryKey = new[] { dt.Columns[0] };
        string strPath = Book("in.xls", ("Category", new[] { Row("DeptNo", "Name") }.Concat(Enumerable.Range(1, 6).Select(n => Row(n, "C" + n))).ToArray()));

        var texts = Import(DATA_PRODUCT_CATEGORY, dt, strPath, "btnAdd");

        // Six sheet rows meet a limit of 4 for categories: the first four are kept, and a message
        // names the maximum.
        Assert.Contains("Number of Importable data count is exceeded.    Max : 4", texts);
        Assert.Equal("1=C1,2=C2,3=C3,4=C4", Names(dt));
    }

    [Fact]
    public void Import_converts_date_serials_time_text_small_numbers_and_ingredient_lines()
    {
        DataTable dt = Table(("Code", typeof(int)), ("BeginDate", typeof(DateTime)), ("BeginTime", typeof(DateTime)), ("Rate", typeof(string)), ("IngText", typeof(string)));
        dt.PrimaryKey = new[] { dt.Columns[0] };
        string strPath = Book("in.xlsx", ("Ingredient", new[] {
            Row("Code", "BeginDate", "BeginTime", "Rate", "IngText"),
            Row(1, 46000, "14:30:00", 0.00001, " Flour ", "Salt ") }));

        Import(DATA_PRODUCT_INGRE, dt, strPath, "btnAdd");

        DataRow row = dt.Rows[0];
        // The number 46000 is expected back as that many days after the epoch the assertion uses.
        Assert.Equal(new DateTime(1899, 12, 30).AddDays(46000), row["BeginDate"]);
        // The text "14:30:00" is expected as the time of day of a DateTime.
        Assert.Equal(new TimeSpan(14, 30, 0), ((DateTime)row["BeginTime"]).TimeOfDay);
        // 0.00001 must stay "0.00001", not the "1E-05" that double.ToString gives.
        Assert.Equal("0.00001", row["Rate"]);
        // The IngText cell and the unheaded cell after it are expected joined by a line break and
        // trimmed only at the ends, so the space after Flour stays.
        Assert.Equal("Flour \r\nSalt", row["IngText"]);
    }
}
