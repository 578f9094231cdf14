using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using GarteLin.Minenor.Common.BaseUtil;
using GarteLin.Minenor.Common.Controls.FpSpread;
using GarteLin.Minenor.Common.SheetExcel;

namespace Example
{
    /// <summary>
    /// Exports a small grid whole and in part, and a DataSet of two tables, into the folder given
    /// as the argument: grid.xlsx, selection.xlsx and dataset.xlsx.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string folder = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
            Directory.CreateDirectory(folder);

            BaseUtil.DateFormatType = emDateFormat.yyyyMMdd;
            BaseUtil.DateSeparatorType = "-";

            // Each export ends by opening its file, which Mono cannot do: it shows an
            // "Access denied" box. This timer prints and closes such boxes so the example runs
            // unattended.
            Timer closer = new Timer() { Interval = 500 };
            closer.Tick += (sender, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                {
                    object text = box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(box);
                    Console.WriteLine("message box: " + (text ?? box.Text).ToString().Split('\n')[0]);
                    box.Close();
                }
            };
            closer.Start();

            AKSpreadFarPoint grid = CreateGrid();
            SheetWriteExcel excel = new SheetWriteExcel();

            excel.SheetExport(grid, folder, "grid.xlsx", "Sales by product", BaseUtil.DateFormatType, BaseUtil.DateSeparatorType);

            // Rows 2 and 3 of the first three columns.
            grid.SS.ActiveSheet.AddSelection(1, 0, 2, 3);
            excel.SheetExport(grid, folder, "selection.xlsx", "Sales by product", BaseUtil.DateFormatType, BaseUtil.DateSeparatorType);

            excel.DataSetExportExcel(CreateDataSet(), folder, "dataset.xlsx", "Orders and items");

            foreach (string file in Directory.GetFiles(folder, "*.xlsx").OrderBy(f => f))
            {
                Console.WriteLine(file + ": " + new FileInfo(file).Length + " bytes");
            }
        }

        static AKSpreadFarPoint CreateGrid()
        {
            AKSpreadFarPoint grid = new AKSpreadFarPoint();
            SheetView sheet = grid.SS.ActiveSheet;
            sheet.ColumnCount = 7;
            sheet.RowCount = 10;

            // Amount: a number with 2 places and a total.
            grid.ActiveCol = 0;
            grid.ColumnCellType = emCellType.Number;
            grid.ColumnDeclength = 2;
            grid.ColumnControlKey = "SUM";
            sheet.Columns[0].Width = 90;

            // Status: a combo that stores codes and shows item names.
            grid.ActiveCol = 1;
            grid.ColumnCellType = emCellType.Text;
            sheet.Columns[1].CellType = new ComboBoxCellType() { Items = new[] { "Open", "Shipped", "Closed" }, ItemData = new[] { "O", "S", "C" } };

            // Product code, written in upper case.
            grid.ActiveCol = 2;
            grid.ColumnCellType = emCellType.Code;

            // Time stamp in the user's date pattern.
            grid.ActiveCol = 3;
            grid.ColumnCellType = emCellType.DateTime;
            sheet.Columns[3].Width = 150;

            // Note, over several lines.
            grid.ActiveCol = 4;
            grid.ColumnCellType = emCellType.MultiLine;
            sheet.Columns[4].Width = 120;

            // Picture.
            grid.ActiveCol = 5;
            grid.ColumnCellType = emCellType.Image;
            sheet.Columns[5].CellType = new ImageCellType();

            // Internal cost, hidden from the user and from the export.
            sheet.Columns[6].Visible = false;

            grid.MultiHeader = new[]
            {
                new[] { "Sales", "Sales", "Product", "Product", "Detail", "Detail", "Cost" },
                new[] { "Amount", "Status", "Code", "Time", "Note", "Picture", "Cost" }
            };

            // With a total column, grid row 0 is the totals row.
            sheet.Cells[0, 0].Value = 3702.5;
            object[][] rows =
            {
                new object[] { 1200.5, "O", "ab-100", "2026-12-01 AM 09:15:00", "First order", Picture(Color.SteelBlue), 800 },
                new object[] { 2500.0, "S", "cd-200", "2026-12-02 PM 02:30:00", "Gift wrap\nDeliver before noon", Picture(Color.IndianRed), 1900 },
                new object[] { 2.0, "C", "ef-300", "2026-12-03 AM 11:45:10", "Sample", Picture(Color.SeaGreen), 1 }
            };
            for (int row = 0; row < rows.Length; row++)
            {
                sheet.Rows[row + 1].Height = 40;
                for (int col = 0; col < rows[row].Length; col++)
                {
                    sheet.Cells[row + 1, col].Value = rows[row][col];
                }
            }
            return grid;
        }

        static Bitmap Picture(Color color)
        {
            Bitmap bitmap = new Bitmap(40, 30);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(color);
            }
            return bitmap;
        }

        static DataSet CreateDataSet()
        {
            DataTable orders = new DataTable("Orders");
            orders.Columns.Add("OrderNo");
            orders.Columns.Add("Customer");
            orders.Columns.Add("Amount", typeof(decimal));
            orders.Rows.Add("A-1001", "Northwind Traders", 1200.50m);
            orders.Rows.Add("A-1002", "Contoso", 2500m);

            DataTable items = new DataTable("Items");
            items.Columns.Add("Code");
            items.Columns.Add("Name");
            items.Rows.Add("AB-100", "Desk lamp");
            items.Rows.Add("CD-200", "Office chair");
            items.Rows.Add("EF-300", "Paper tray");

            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(orders);
            dataSet.Tables.Add(items);
            return dataSet;
        }
    }
}
