/*
 * Checks the export of an AKSpreadFarPoint grid to an xlsx workbook. Each test builds a grid
 * through the shared helpers, sets column types, visibility, widths and values, and runs the
 * export. It then reads the written sheet back with the Open XML SDK to check cell text, style
 * indices, merges, column widths and drawings. Export returns the written path and the messages
 * shown during the run. Some tests hand in one SheetWriteExcel and export twice with it. Others
 * change static BaseUtil settings that every test shares.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Drawing.Spreadsheet;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using FarPoint.Win.Spread.CellType;
using GarteLin.Minenor.Common.BaseUtil;
using GarteLin.Minenor.Common.Controls.FpSpread;
using GarteLin.Minenor.Common.SheetExcel;
using Xunit;
using static GarteLin.Minenor.Common.Tests.Helpers;

namespace GarteLin.Minenor.Common.Tests
{
    public class SheetExportTests
    {
        [Fact]
        public void WholeGridExportWritesTitleHeaderTypedCellsAndWidths()
        {
            AKSpreadFarPoint grid = Grid(5, "Amount", "Hidden", "Status", "Code", "Note");
            SetColumn(grid, 0, emCellType.Number, 2);
            grid.SS.ActiveSheet.Columns[0].Width = 119;
            // The hidden column is left out of the sheet. Four columns remain, so the title merges
            // A1:D1, the headers fill A2 to D2, and its value "secret" must not appear anywhere.
            grid.SS.ActiveSheet.Columns[1].Visible = false;
            SetColumn(grid, 2, emCellType.Text);
            // The combo stores the item data "C" in the cell, and the export writes the matching
            // item text, so B3 reads "Closed".
            grid.SS.ActiveSheet.Columns[2].CellType = new ComboBoxCellType() { Items = new[] { "Open", "Closed" }, ItemData = new[] { "O", "C" } };
            SetColumn(grid, 3, emCellType.Code);
            SetColumn(grid, 4, emCellType.MultiLine);
            // The Code column comes out upper-cased ("ab-1" becomes "AB-1"), and the multi-line
            // text keeps its line break.
            object[] values = { 1234.5, "secret", "C", "ab-1", "one\ntwo" };
            for (int col = 0; col < values.Length; col++) grid.SS.ActiveSheet.Cells[0, col].Value = values[col];

            var (path, shown) = Export(grid);

            // Every message shown during the export contains the checked text, and the sheet is
            // still read back from the path afterwards.
            Assert.All(shown, text => Assert.Contains("Access denied", text));
            Worksheet sheet = ReadSheet(path);
            var cells = Cells(sheet);
            // Sheet row 1 is the title, row 2 the header and row 3 the first grid row.
            Assert.Equal("Title", cells["A1"].InnerText);
            Assert.Equal(new[] { "A1:D1" }, Merges(sheet));
            Assert.Equal(new[] { "Amount", "Status", "Code", "Note" }, new[] { "A2", "B2", "C2", "D2" }.Select(r => cells[r].InnerText));
            Assert.Equal(new[] { "1234.5", "Closed", "AB-1", "one\ntwo" }, new[] { "A3", "B3", "C3", "D3" }.Select(r => cells[r].InnerText));
            // These style indices are fixed values from the writer's stylesheet: the number cell
            // and the multi-line cell each get their own.
            Assert.Equal(6U, cells["A3"].StyleIndex.Value);
            Assert.Equal(12U, cells["D3"].StyleIndex.Value);
            Assert.DoesNotContain(cells.Values, c => c.InnerText == "secret");
            Assert.Equal(15, sheet.Descendants<Row>().Single(r => r.RowIndex.Value == 3).Height.Value);
            // Each visible column gets its own column element with Min equal to Max, and the
            // 119-wide first column comes out with width 20.
            var widths = sheet.Descendants<Column>().ToList();
            Assert.Equal(new uint[] { 1, 2, 3, 4 }, widths.Select(c => c.Min.Value));
            Assert.Equal(new uint[] { 1, 2, 3, 4 }, widths.Select(c => c.Max.Value));
            Assert.Equal(20, widths[0].Width.Value, 6);
        }

        [Fact]
        public void MultiHeaderExportWritesEachHeaderRowAndItsMergesWithoutHiddenColumns()
        {
            AKSpreadFarPoint grid = Grid(1, "Hid", "Id", "Qty", "Cost", "Amount", "Note");
            grid.SS.ActiveSheet.Columns[0].Visible = false;
            grid.SS.ActiveSheet.Columns[3].Visible = false;
            // The top header row groups Qty, Cost and Amount under Sales. With Cost hidden, the
            // group spans two visible columns and is merged as B2:C2, while the title takes A1:D1
            // over the four visible columns.
            grid.MultiHeader = new[]
            {
                new[] { "Hid", "Id", "Sales", "Sales", "Sales", "Note" },
                new[] { "Hid", "Id", "Qty", "Cost", "Amount", "Note" }
            };
            // Grid column 4 is the third visible column, and two header rows push the first data
            // row to sheet row 4, so the value is read at C4.
            grid.SS.ActiveSheet.Cells[0, 4].Value = "x";

            Worksheet sheet = ReadSheet(Export(grid).path);

            var cells = Cells(sheet);
            Assert.Equal(new[] { "Id", "Sales", "Sales", "Note" }, new[] { "A2", "B2", "C2", "D2" }.Select(r => cells[r].InnerText));
            Assert.Equal(new[] { "Id", "Qty", "Amount", "Note" }, new[] { "A3", "B3", "C3", "D3" }.Select(r => cells[r].InnerText));
            Assert.Equal("x", cells["C4"].InnerText);
            Assert.Equal(new[] { "A1:D1", "B2:C2" }, Merges(sheet));
        }

        [Fact]
        public void ImageColumnPictureIsAnchoredOverItsCell()
        {
            AKSpreadFarPoint grid = Grid(2, "Hid", "Name", "Picture");
            grid.SS.ActiveSheet.Columns[0].Visible = false;
            SetColumn(grid, 2, emCellType.Image);
            grid.SS.ActiveSheet.Columns[2].CellType = new ImageCellType();
            grid.MultiHeader = new[] { new[] { "Hid", "Item", "Item" }, new[] { "Hid", "Name", "Picture" } };
            grid.SS.ActiveSheet.Cells[1, 1].Value = "b";
            grid.SS.ActiveSheet.Cells[1, 2].Value = new Bitmap(8, 8);

            using (SpreadsheetDocument document = SpreadsheetDocument.Open(Export(grid).path, false))
            {
                DrawingsPart drawings = document.WorkbookPart.WorksheetParts.Single().DrawingsPart;
                TwoCellAnchor anchor = drawings.WorksheetDrawing.Elements<TwoCellAnchor>().Single();
                // Drawing markers count from zero. With grid column 0 hidden, the picture column
                // is sheet column index 1, and grid row 1 sits under the title and two header rows
                // at sheet row 5, which is zero-based 4. The anchor ends at the next column and
                // row, so it covers exactly that cell.
                Assert.Equal(new[] { "1", "4", "2", "5" }, new[] { anchor.FromMarker.ColumnId.Text, anchor.FromMarker.RowId.Text, anchor.ToMarker.ColumnId.Text, anchor.ToMarker.RowId.Text });
                Assert.Single(drawings.ImageParts);
            }
        }

        /// <summary>
        /// A row or column of -1 selects the whole of the other dimension. In the second case all
        /// of row 1 gives b1 and b3, with hidden column B skipped. In the third, all of column C
        /// gives a3, b3 and c3 as three rows. Expected text joins cells with commas and rows with
        /// bars.
        /// </summary>
        [Theory]
        [InlineData(1, 0, 2, 1, "b1|c1", "20")]
        [InlineData(1, -1, 1, -1, "b1,b3", "20,60")]
        [InlineData(-1, 2, -1, 1, "a3|b3|c3", "60")]
        public void SelectionExportWritesTheBlockOrWidensWholeRowsAndColumns(int row, int col, int rowCount, int colCount, string expected, string widths)
        {
            AKSpreadFarPoint grid = Grid(6, "A", "B", "C");
            grid.SS.ActiveSheet.Columns[1].Visible = false;
            // Widths are 119, 238 and 357. The exported width maps 119 to 20, so column C comes
            // out as 60.
            for (int c = 0; c < 3; c++) grid.SS.ActiveSheet.Columns[c].Width = 119 * (c + 1);
            for (int r = 0; r < 3; r++)
            {
                // Each cell holds its row letter and 1-based column number, so "b3" is grid row 1,
                // column 2.
                for (int c = 0; c < 3; c++) grid.SS.ActiveSheet.Cells[r, c].Value = (char)('a' + r) + (c + 1).ToString();
            }
            grid.SS.ActiveSheet.AddSelection(row, col, rowCount, colCount);

            Worksheet sheet = ReadSheet(Export(grid).path);

            Assert.Equal(expected, string.Join("|", Values(sheet).Select(r => string.Join(",", r))));
            Assert.All(sheet.Descendants<Column>(), c => Assert.Equal(c.Min.Value, c.Max.Value));
            // A hidden column has no width, so each width stays over its own column.
            Assert.Equal(widths, string.Join(",", sheet.Descendants<Column>().Select(c => c.Width.Value)));
        }

        [Fact]
        public void PasswordDialogAsksAgainAfterABlankEntryAndCancelStopsBeforeAnyFile()
        {
            // ZipProtectType is static and shared by every test. "2" makes the export prompt for a
            // password, and the finally block puts it back.
            BaseUtil.BaseUtil.ZipProtectType = "2";
            try
            {
                AKSpreadFarPoint grid = Grid(1, "A");
                grid.SS.ActiveSheet.Cells[0, 0].Value = "x";

                // The entries are answered in order: the blank entry brings the prompt back and
                // null cancels it. So the prompt shows twice and no file is written.
                var (path, shown) = Export(grid, null, "", null);

                Assert.Equal(new[] { "input: 파일 다운로드", "input: 파일 다운로드" }, shown);
                Assert.False(File.Exists(path));
            }
            finally
            {
                BaseUtil.BaseUtil.ZipProtectType = "";
            }
        }

        [Fact]
        public void GridWithNoVisibleColumnIsRefusedWithMessage484AndNoFile()
        {
            AKSpreadFarPoint grid = Grid(1, "A");
            // With its only column hidden nothing can be written, so the export shows one refusal
            // message and creates no file.
            grid.SS.ActiveSheet.Columns[0].Visible = false;

            var (path, shown) = Export(grid);

            Assert.Equal(new[] { "해당 시트는 Excel 전송 기능을 사용 할 수 없습니다." }, shown);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void TotalKeyStylesTheFirstRowAsTotalsAndNoKeysRedTheHeader()
        {
            AKSpreadFarPoint grid = Grid(2, "Amount", "Date", "Month", "Note", "Name");
            // The SUM key makes the first grid row a totals row. Each cell of sheet row 3 takes a
            // total style chosen by its column type, while sheet row 4 keeps the ordinary styles.
            SetColumn(grid, 0, emCellType.Number, 2, "SUM");
            SetColumn(grid, 1, emCellType.Date);
            SetColumn(grid, 2, emCellType.Month);
            SetColumn(grid, 3, emCellType.MultiLine);
            // The NON key on the last column gives its header cell E2 its own style, while the
            // other headers keep the common one.
            SetColumn(grid, 4, emCellType.Text, 0, "NON");
            object[] values = { 10.5, "2026-01-02", "2026-01", "n", "x" };
            for (int col = 0; col < values.Length; col++)
            {
                grid.SS.ActiveSheet.Cells[0, col].Value = values[col];
                grid.SS.ActiveSheet.Cells[1, col].Value = values[col];
            }

            var cells = Cells(ReadSheet(Export(grid).path));

            Assert.Equal(new uint[] { 16, 20, 21, 22, 13 }, new[] { "A3", "B3", "C3", "D3", "E3" }.Select(r => cells[r].StyleIndex.Value));
            Assert.Equal(new uint[] { 6, 1, 1, 12, 1 }, new[] { "A4", "B4", "C4", "D4", "E4" }.Select(r => cells[r].StyleIndex.Value));
            Assert.Equal(new uint[] { 2, 2, 2, 2, 23 }, new[] { "A2", "B2", "C2", "D2", "E2" }.Select(r => cells[r].StyleIndex.Value));
        }

        [Fact]
        public void NumberCellsTakeTheirPlacesStyleCutExtraDecimalsAndBlankANonNumber()
        {
            AKSpreadFarPoint grid = Grid(3, "Amount", "Name");
            SetColumn(grid, 0, emCellType.Number, 2);
            grid.SS.ActiveSheet.Cells[0, 0].Value = 12.3456;
            grid.SS.ActiveSheet.Cells[1, 0].Value = 12.3456;
            grid.SS.ActiveSheet.Cells[2, 0].Value = "abc";
            // Active row 1 gets three decimal places instead of the column's two.
            grid.ActiveRow = 1;
            grid.ActiveCellType = emCellType.Number;
            grid.ActiveCellDecimalPlaces = 3;
            SheetWriteExcel excel = new SheetWriteExcel();

            var cells = Cells(ReadSheet(Export(grid, excel).path));
            // The same writer instance runs again with a selection over all three rows, and the
            // values come out the same.
            grid.SS.ActiveSheet.AddSelection(0, 0, 3, 1);
            Worksheet selection = ReadSheet(Export(grid, excel).path);

            // Extra decimals are cut, not rounded: 12.3456 gives 12.34 with two places and 12.345
            // with three. "abc" becomes an empty cell that is still typed as a number.
            Assert.Equal(new[] { "12.34", "12.345", "" }, new[] { "A3", "A4", "A5" }.Select(r => cells[r].InnerText));
            Assert.Equal(new uint[] { 6, 7, 1 }, new[] { "A3", "A4", "A5" }.Select(r => cells[r].StyleIndex.Value));
            Assert.Equal(CellValues.Number, cells["A5"].DataType.Value);
            Assert.Equal("12.34|12.345|", string.Join("|", Values(selection).Select(r => r.Single())));
        }

        [Fact]
        public void DateTimesAreWrittenAsTextInTheFullExportAndAsDatesInTheSelection()
        {
            BaseUtil.BaseUtil.DateFormatType = emDateFormat.yyyyMMdd;
            BaseUtil.BaseUtil.DateSeparatorType = "-";
            DateTime when = new DateTime(2026, 12, 1, 14, 30, 5);
            // text uses the current culture's AM/PM marker and a 12-hour clock. other uses a
            // 24-hour clock without seconds.
            string text = when.ToString("yyyy-MM-dd tt hh:mm:ss", CultureInfo.CurrentCulture);
            string other = when.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            AKSpreadFarPoint grid = Grid(3, "When", "Name");
            SetColumn(grid, 0, emCellType.DateTime);
            grid.SS.ActiveSheet.Cells[0, 0].Value = text;
            grid.SS.ActiveSheet.Cells[1, 0].Value = other;
            grid.SS.ActiveSheet.Cells[2, 1].Value = "y";
            SheetWriteExcel excel = new SheetWriteExcel();

            var (path, shown) = Export(grid, excel);
            var full = Cells(ReadSheet(path));
            grid.SS.ActiveSheet.AddSelection(0, 0, 3, 2);
            Worksheet selection = ReadSheet(Export(grid, excel).path);
            string[][] selected = Values(selection);

            Assert.Equal(text, full["A3"].InnerText);
            Assert.Equal(CellValues.String, full["A3"].DataType.Value);
            // In the selection export the same value becomes an OLE Automation date number,
            // compared as invariant text, under style 24.
            Assert.Equal(when.ToOADate().ToString(CultureInfo.InvariantCulture), selected[0][0]);
            Assert.Equal(24U, selection.Descendants<Cell>().First().StyleIndex.Value);
            // Text off the user's pattern is written as it stands, and the rows after it are kept.
            Assert.Equal(new[] { other, "y", other, "y" }, new[] { full["A4"].InnerText, full["B5"].InnerText, selected[1][0], selected[2][1] });
            Assert.All(shown, message => Assert.Contains("Access denied", message));
        }

        [Fact]
        public void SecondExportOnTheSameInstanceStartsAfresh()
        {
            SheetWriteExcel excel = new SheetWriteExcel();
            // This first grid has a SUM totals row and three columns, so anything carried over
            // would show in the later plain export as a total style or a wider merge.
            AKSpreadFarPoint totals = Grid(1, "Amount", "Name", "Note");
            SetColumn(totals, 0, emCellType.Number, 0, "SUM");
            totals.SS.ActiveSheet.Cells[0, 0].Value = 1;
            List<string> typed;
            BaseUtil.BaseUtil.ZipProtectType = "2";
            try
            {
                // A null password cancels the dialog.
                Export(totals, excel, (string)null);
                typed = Export(totals, excel, "pw").shown;
            }
            finally
            {
                BaseUtil.BaseUtil.ZipProtectType = "";
            }
            AKSpreadFarPoint plain = Grid(1, "Name", "Note");
            plain.SS.ActiveSheet.Cells[0, 0].Value = "x";

            var (path, shown) = Export(plain, excel);

            // After a cancelled dialog, the next export goes on to the password step.
            Assert.Equal(2, typed.Count);
            // No password carries over: the export ends as one without a password.
            Assert.All(shown, text => Assert.Contains("Access denied", text));
            Worksheet sheet = ReadSheet(path);
            Assert.Equal("Title", Cells(sheet)["A1"].InnerText);
            // Style 1 on the first grid row and a title merge over only two columns show that no
            // totals row and no column count were kept.
            Assert.Equal(1U, Cells(sheet)["A3"].StyleIndex.Value);
            Assert.Equal(new[] { "A1:B1" }, Merges(sheet));
        }

        [Fact]
        public void ColumnsPastZTakeTwoLetters()
        {
            AKSpreadFarPoint grid = Grid(1, Enumerable.Range(1, 28).Select(i => "C" + i).ToArray());

            Worksheet sheet = ReadSheet(Export(grid).path);

            // Column 26 is Z, and after Z the letters start again with a leading A, so column 28
            // is AB.
            Assert.Equal("C26", Cells(sheet)["Z2"].InnerText);
            Assert.Equal("C28", Cells(sheet)["AB2"].InnerText);
            Assert.Equal(new[] { "A1:AB1" }, Merges(sheet));
        }
    }
}
