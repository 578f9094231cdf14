// Stand-in for FarPoint Spread for Windows Forms (FarPoint.Win.Spread), a commercial grid that
// no registry here serves: a small working grid model, written from its callers (the exporter
// and AKSpreadFarPoint), with only the members they call. It paints nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FarPoint.Win.Spread.CellType;
using FarPoint.Win.Spread.Model;

namespace FarPoint.Win.Spread
{
    /// <summary>
    /// The grid control. It holds one sheet, which is also the active one.
    /// </summary>
    public class FpSpread : Control
    {
        public List<SheetView> Sheets { get; } = new List<SheetView> { new SheetView() };

        public SheetView ActiveSheet
        {
            // In this stub this is always the first sheet and cannot be changed; in Spread the
            // active sheet follows ActiveSheetIndex.
            get { return Sheets[0]; }
        }
    }

    public class SheetView
    {
        readonly Dictionary<(int, int), string> columnLabels = new Dictionary<(int, int), string>();
        readonly List<CellRange> selections = new List<CellRange>();

        public SheetView()
        {
            Models = new SheetModels(this);
        }

        public ColumnCollection Columns { get; } = new ColumnCollection();
        public RowCollection Rows { get; } = new RowCollection();
        public CellCollection Cells { get; } = new CellCollection();
        public SheetModels Models { get; }

        public int RowCount { get; set; }
        public int ColumnHeaderRowCount { get; set; } = 1;
        public int ActiveRowIndex { get; set; }
        public int ActiveColumnIndex { get; set; }

        public int ColumnCount
        {
            get { return Columns.Count; }
            set { Columns.Count = value; }
        }

        public string GetColumnLabel(int row, int column)
        {
            string label;
            return columnLabels.TryGetValue((row, column), out label) ? label : String.Empty;
        }

        public void SetColumnLabel(int row, int column, string label)
        {
            columnLabels[(row, column)] = label;
        }

        public void AddColumnHeaderSpanCell(int row, int column, int rowCount, int columnCount)
        {
            Models.ColumnHeaderSpan.Add(new CellRange(row, column, rowCount, columnCount));
        }

        /// <summary>
        /// Adds a selected range. Row -1 selects whole columns, column -1 whole rows.
        /// </summary>
        public void AddSelection(int row, int column, int rowCount, int columnCount)
        {
            selections.Add(new CellRange(row, column, rowCount, columnCount));
        }

        /// <summary>
        /// The selected range at the index, or null when there is none.
        /// </summary>
        public CellRange GetSelection(int index)
        {
            return index < selections.Count ? selections[index] : null;
        }
    }

    public class ColumnCollection
    {
        readonly List<Column> columns = new List<Column>();

        public int Count
        {
            get { return columns.Count; }
            set
            {
                while (columns.Count < value) columns.Add(new Column());
                if (columns.Count > value) columns.RemoveRange(value, columns.Count - value);
            }
        }

        public Column this[int index]
        {
            get { return columns[index]; }
        }
    }

    public class RowCollection
    {
        readonly Dictionary<int, Row> rows = new Dictionary<int, Row>();

        public Row this[int index]
        {
            get
            {
                Row row;
                if (!rows.TryGetValue(index, out row)) rows[index] = row = new Row();
                return row;
            }
        }
    }

    public class CellCollection
    {
        readonly Dictionary<(int, int), Cell> cells = new Dictionary<(int, int), Cell>();

        public Cell this[int row, int column]
        {
            get
            {
                Cell cell;
                if (!cells.TryGetValue((row, column), out cell)) cells[(row, column)] = cell = new Cell();
                return cell;
            }
        }
    }

    public class Column
    {
        public bool Visible { get; set; } = true;
        public float Width { get; set; } = 60;
        /// <summary>
        /// In this stub this is kept apart from SetColumnLabel, so GetColumnLabel never returns it;
        /// in Spread, Column.Label is text shown in the column's header.
        /// </summary>
        public string Label { get; set; } = String.Empty;
        public ICellType CellType { get; set; }
        public bool Locked { get; set; }
    }

    public class Row
    {
        public float Height { get; set; } = 20;
    }

    public class Cell
    {
        public object Value { get; set; }

        /// <summary>
        /// The value as the grid shows it.
        /// </summary>
        public string Text
        {
            // In this stub this is a plain Convert.ToString of the value; in Spread, Text is the
            // value as formatted by the cell's type, so a number, combo or date cell can give
            // other text.
            get { return Convert.ToString(Value); }
        }
    }
}

namespace FarPoint.Win.Spread.CellType
{
    public interface ICellType
    {
    }

    public class ImageCellType : ICellType
    {
    }

    public class ComboBoxCellType : ICellType
    {
        public string[] Items { get; set; } = new string[0];
        public string[] ItemData { get; set; } = new string[0];
    }
}

namespace FarPoint.Win.Spread.Model
{
    public class CellRange
    {
        public CellRange(int row, int column, int rowCount, int columnCount)
        {
            Row = row;
            Column = column;
            RowCount = rowCount;
            ColumnCount = columnCount;
        }

        public int Row { get; }
        public int Column { get; }
        public int RowCount { get; }
        public int ColumnCount { get; }
    }

    public class SheetModels
    {
        public SheetModels(SheetView sheet)
        {
            Data = new DataModel(sheet);
        }

        public DataModel Data { get; }
        public SpanModel ColumnHeaderSpan { get; } = new SpanModel();
    }

    public class DataModel
    {
        readonly SheetView sheet;

        public DataModel(SheetView sheet)
        {
            this.sheet = sheet;
        }

        public int ColumnCount
        {
            get { return sheet.ColumnCount; }
        }
    }

    public class SpanModel
    {
        readonly List<CellRange> spans = new List<CellRange>();

        public void Add(CellRange span)
        {
            spans.Add(span);
        }

        /// <summary>
        /// The span that holds the cell, or null.
        /// </summary>
        public CellRange Find(int row, int column)
        {
            return spans.FirstOrDefault(s => row >= s.Row && row < s.Row + s.RowCount && column >= s.Column && column < s.Column + s.ColumnCount);
        }
    }
}
