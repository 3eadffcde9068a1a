namespace ExcelManager
{
    public enum ExcelWorkType
    {
        ImportExcel,
        ExportExcel
    }

    // The file dialogs' 1-based FilterIndex is cast to this: filter 1 is .xls, filter 2 .xlsx.
    public enum ExcelExtentionIndex
    {
        EXT_XLS = 1,
        EXT_XLSX = 2
    }

    public struct StPairList
    {
        public string strListColName;
        public int nPLUCode;
    }
}
