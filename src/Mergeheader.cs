namespace GarteLin.Minenor.Common.SheetExcel
{
    /// <summary>
    /// A merged range of the grid's column header.
    /// </summary>
    public class Mergeheader
    {
        public int Column { get; set; }
        public int ColumnCount { get; set; }
        public int Row { get; set; }
        public int RowCount { get; set; }
    }
}
