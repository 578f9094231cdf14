/*
 * Shared plumbing for the tests. Modal runs code that opens modal windows and answers them from a
 * timer; Grid and SetColumn build an AKSpreadFarPoint; Export writes it to out.xlsx in a new
 * temporary folder; ReadSheet, Cells, Values and Merges read a workbook back. The timer answers
 * every open form of the application, which is why the tests must not run in parallel, as the
 * assembly attribute sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GarteLin.Minenor.Common;
using GarteLin.Minenor.Common.BaseUtil;
using GarteLin.Minenor.Common.Controls.FpSpread;
using GarteLin.Minenor.Common.SheetExcel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarteLin.Minenor.Common.Tests
{
    static class Helpers
    {
        /// <summary>
        /// Runs the action while a timer answers its modal windows: each input dialog takes the
        /// next answer (null cancels it) and each message box is closed. Returns what they showed.
        /// On Mono every export ends with an "Access denied" box from Process.Start.
        /// </summary>
        public static List<string> Modal(Action action, params string[] answers)
        {
            List<string> shown = new List<string>();
            Queue<string> queue = new Queue<string>(answers);
            // A Windows Forms timer ticks through the message loop, which the modal windows keep
            // running while action is blocked.
            using (Timer timer = new Timer() { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Copied first, since closing forms changes OpenForms.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (form is FrmInputDialog)
                        {
                            shown.Add("input: " + form.Text);
                            // Throws when more input dialogs open than answers were given.
                            string answer = queue.Dequeue();
                            if (answer != null) form.Controls.OfType<TextBox>().Single().Text = answer;
                            // Setting DialogResult on a modal form closes it; Cancel makes ShowDlg
                            // return null.
                            form.DialogResult = answer == null ? DialogResult.Cancel : DialogResult.OK;
                        }
                        else
                        {
                            // The message text comes from a non-public msgbox_text field when the
                            // form type has one, else from the caption.
                            shown.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form) ?? form.Text);
                            form.Close();
                        }
                    }
                };
                timer.Start();
                action();
            }
            return shown;
        }

        public static AKSpreadFarPoint Grid(int rows, params string[] labels)
        {
            AKSpreadFarPoint grid = new AKSpreadFarPoint();
            grid.SS.ActiveSheet.ColumnCount = labels.Length;
            grid.SS.ActiveSheet.RowCount = rows;
            for (int col = 0; col < labels.Length; col++) grid.SS.ActiveSheet.Columns[col].Label = labels[col];
            return grid;
        }

        /// <summary>
        /// Every call sets all three, so a declength or control key that is left out goes back to 0
        /// or empty.
        /// </summary>
        public static void SetColumn(AKSpreadFarPoint grid, int col, emCellType type, int declength = 0, string controlKey = "")
        {
            grid.ActiveCol = col;
            grid.ColumnCellType = type;
            grid.ColumnDeclength = declength;
            grid.ColumnControlKey = controlKey;
        }

        /// <summary>
        /// Exports the grid into a new folder and returns the file's path and what the modal
        /// windows showed.
        /// </summary>
        public static (string path, List<string> shown) Export(AKSpreadFarPoint grid, SheetWriteExcel excel = null, params string[] answers)
        {
            string folder = NewFolder();
            excel = excel ?? new SheetWriteExcel();
            // Exports with date format yyyyMMdd and "-" as the separator.
            List<string> shown = Modal(() => excel.SheetExport(grid, folder, "out.xlsx", "Title", emDateFormat.yyyyMMdd, "-"), answers);
            return (Path.Combine(folder, "out.xlsx"), shown);
        }

        public static string NewFolder()
        {
            // A new GUID-named folder for each call, so no earlier file is found.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        public static Worksheet ReadSheet(string path, int index = 0)
        {
            using (SpreadsheetDocument document = SpreadsheetDocument.Open(path, false))
            {
                Sheet sheet = document.WorkbookPart.Workbook.Sheets.Elements<Sheet>().ElementAt(index);
                // Cloned so the worksheet stays readable after the document is closed.
                return (Worksheet)((WorksheetPart)document.WorkbookPart.GetPartById(sheet.Id)).Worksheet.CloneNode(true);
            }
        }

        public static Dictionary<string, Cell> Cells(Worksheet sheet)
        {
            // Fails when two cells have the same reference or a cell has none; use Values for such
            // sheets.
            return sheet.Descendants<Cell>().ToDictionary(c => c.CellReference.Value);
        }

        /// <summary>
        /// The values of the rows, for sheets whose cells have no references.
        /// </summary>
        public static string[][] Values(Worksheet sheet)
        {
            // InnerText is the cell's raw content, so a shared-string cell gives its index, not
            // its text.
            return sheet.Descendants<Row>().Select(r => r.Elements<Cell>().Select(c => c.InnerText).ToArray()).ToArray();
        }

        public static string[] Merges(Worksheet sheet)
        {
            return sheet.Descendants<MergeCell>().Select(m => m.Reference.Value).ToArray();
        }
    }
}
