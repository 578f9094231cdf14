using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using FarPoint.Win.Spread.Model;

namespace GarteLin.Minenor.Common.Controls.FpSpread
{
    /// <summary>
    /// The ERP's cell types. The numbers are those the Excel export tests.
    /// </summary>
    public enum emCellType
    {
        None = 0,
        Number = 1,
        Text = 2,
        Code = 4,
        Button = 5,
        Date = 6,
        Month = 7,
        YearMonth = 10,
        DateTime = 11,
        Static = 14,
        MultiLine = 19,
        Image = 34
    }

    /// <summary>
    /// The ERP's grid control. Like the old Spread API, the column and cell properties answer for
    /// the column and cell set first through ActiveCol and ActiveRow.
    /// </summary>
    public class AKSpreadFarPoint : UserControl
    {
        readonly Dictionary<int, emCellType> columnCellTypes = new Dictionary<int, emCellType>();
        readonly Dictionary<int, int> columnDeclengths = new Dictionary<int, int>();
        readonly Dictionary<int, string> columnControlKeys = new Dictionary<int, string>();
        readonly Dictionary<(int, int), emCellType> cellTypes = new Dictionary<(int, int), emCellType>();
        readonly Dictionary<(int, int), int> cellDecimalPlaces = new Dictionary<(int, int), int>();
        string[][] multiHeader;

        public AKSpreadFarPoint()
        {
            SS.Dock = DockStyle.Fill;
            Controls.Add(SS);
        }

        public FarPoint.Win.Spread.FpSpread SS { get; } = new FarPoint.Win.Spread.FpSpread();

        public int StartCol { get; set; }
        public int EndCol { get; set; }
        public int StartRow { get; set; }
        public int EndRow { get; set; }
        public bool DefWordWrap { get; set; }

        public int ActiveCol
        {
            get { return SS.ActiveSheet.ActiveColumnIndex; }
            set { SS.ActiveSheet.ActiveColumnIndex = value; }
        }

        public int ActiveRow
        {
            get { return SS.ActiveSheet.ActiveRowIndex; }
            set { SS.ActiveSheet.ActiveRowIndex = value; }
        }

        public emCellType ColumnCellType
        {
            get { return Find(columnCellTypes, ActiveCol, emCellType.None); }
            set { columnCellTypes[ActiveCol] = value; }
        }

        /// <summary>
        /// The decimal places of the active column's numbers.
        /// </summary>
        public int ColumnDeclength
        {
            get { return Find(columnDeclengths, ActiveCol, 0); }
            set { columnDeclengths[ActiveCol] = value; }
        }

        /// <summary>
        /// The active column's control key, such as "SUM" for a column with a total.
        /// </summary>
        public string ColumnControlKey
        {
            get { return Find(columnControlKeys, ActiveCol, String.Empty); }
            set { columnControlKeys[ActiveCol] = value; }
        }

        /// <summary>
        /// The active cell's own type; None when it has none and follows its column.
        /// </summary>
        public emCellType ActiveCellType
        {
            get { return Find(cellTypes, (ActiveRow, ActiveCol), emCellType.None); }
            set { cellTypes[(ActiveRow, ActiveCol)] = value; }
        }

        public int ActiveCellDecimalPlaces
        {
            get { return Find(cellDecimalPlaces, (ActiveRow, ActiveCol), 0); }
            set { cellDecimalPlaces[(ActiveRow, ActiveCol)] = value; }
        }

        public bool ColumnIsCombo
        {
            get { return SS.ActiveSheet.Columns[ActiveCol].CellType is ComboBoxCellType; }
        }

        public int MaxCols
        {
            get { return SS.ActiveSheet.ColumnCount; }
        }

        /// <summary>
        /// The number of rows up to the last one that holds a value.
        /// </summary>
        public int DataRowCnt
        {
            get
            {
                SheetView sheet = SS.ActiveSheet;
                for (int row = sheet.RowCount - 1; row >= 0; row--)
                {
                    for (int col = 0; col < sheet.ColumnCount; col++)
                    {
                        if (sheet.Cells[row, col].Value != null) return row + 1;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// A multi-row column header: one array of labels per header row, a label per column;
        /// neighbouring equal labels in a row are spanned. Null for a one-row header.
        /// </summary>
        public string[][] MultiHeader
        {
            get { return multiHeader; }
            set
            {
                multiHeader = value;
                if (value == null) return;

                SheetView sheet = SS.ActiveSheet;
                sheet.ColumnHeaderRowCount = value.Length;
                for (int row = 0; row < value.Length; row++)
                {
                    int start = 0;
                    for (int col = 0; col < value[row].Length; col++)
                    {
                        sheet.SetColumnLabel(row, col, value[row][col]);
                        if (col + 1 == value[row].Length || value[row][col + 1] != value[row][start])
                        {
                            if (col > start) sheet.AddColumnHeaderSpanCell(row, start, 1, col - start + 1);
                            start = col + 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets StartCol, EndCol, StartRow and EndRow from the grid's selection: column -1 for a
        /// whole-row selection, row -1 for a whole-column one. With no selection, the active cell.
        /// </summary>
        public void GetSelection()
        {
            CellRange range = SS.ActiveSheet.GetSelection(0);
            if (range == null)
            {
                StartCol = EndCol = ActiveCol;
                StartRow = EndRow = ActiveRow;
                return;
            }

            StartCol = range.Column;
            EndCol = range.Column == -1 ? -1 : range.Column + range.ColumnCount - 1;
            StartRow = range.Row;
            EndRow = range.Row == -1 ? -1 : range.Row + range.RowCount - 1;
        }

        public void ShowMessage(string text, string kind)
        {
            MessageBox.Show(text);
        }

        static TValue Find<TKey, TValue>(Dictionary<TKey, TValue> values, TKey key, TValue none)
        {
            TValue value;
            return values.TryGetValue(key, out value) ? value : none;
        }
    }
}
