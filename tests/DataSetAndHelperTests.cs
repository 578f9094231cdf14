/*
 * Checks SheetWriteExcel's DataSet export and its picture and merge helpers by writing files and
 * reading them back with the Open XML SDK. The first test exports a two-table DataSet and an empty
 * one. The second builds its own workbook, hands its worksheet part to the exporter through
 * CurrentWorksheetPart, writes a merge through a streaming writer and then adds two pictures.
 * Every call runs inside Modal, so any window it opens is answered and recorded.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing.Spreadsheet;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GarteLin.Minenor.Common.SheetExcel;
using Xunit;
using static GarteLin.Minenor.Common.Tests.Helpers;

namespace GarteLin.Minenor.Common.Tests
{
    public class DataSetAndHelperTests
    {
        [Fact]
        public void DataSetExportWritesASheetPerTableAndNothingForAnEmptyDataSet()
        {
            DataSet dataSet = new DataSet();
            DataTable orders = dataSet.Tables.Add("Orders");
            orders.Columns.Add("No");
            orders.Columns.Add("Qty", typeof(int));
            orders.Rows.Add("A-1", 3);
            DataTable items = dataSet.Tables.Add("Items");
            items.Columns.Add("Code");
            items.Rows.Add("X");
            items.Rows.Add("Y");
            string folder = NewFolder();
            SheetWriteExcel excel = new SheetWriteExcel();

            Modal(() => excel.DataSetExportExcel(dataSet, folder, "ds.xlsx", "Report"));
            Modal(() => excel.DataSetExportExcel(new DataSet(), folder, "empty.xlsx", "Report"));

            string path = Path.Combine(folder, "ds.xlsx");
            using (SpreadsheetDocument document = SpreadsheetDocument.Open(path, false))
            {
                // Sheet names follow the table names, in table order.
                Assert.Equal(new[] { "Orders", "Items" }, document.WorkbookPart.Workbook.Sheets.Elements<Sheet>().Select(s => s.Name.Value));
            }
            Worksheet first = ReadSheet(path, 0);
            Worksheet second = ReadSheet(path, 1);
            // Each sheet starts with the title row, then the column names, then the data: for
            // Orders, "Report", then "No,Qty", then "A-1,3".
            Assert.Equal("Report|No,Qty|A-1,3", string.Join("|", Values(first).Select(r => string.Join(",", r))));
            Assert.Equal("Report|Code|X|Y", string.Join("|", Values(second).Select(r => string.Join(",", r))));
            Assert.Equal("A1", first.Descendants<Cell>().First().CellReference.Value);
            // The title is merged across the table's columns: Orders has two, so A1:B1.
            Assert.Equal(new[] { "A1:B1" }, Merges(first));
            // An empty DataSet writes no file at all.
            Assert.False(File.Exists(Path.Combine(folder, "empty.xlsx")));
        }

        [Fact]
        public void HelpersDrawAndMergeOnTheCallersOwnWorksheetPart()
        {
            string path = Path.Combine(NewFolder(), "own.xlsx");
            string picture;
            using (Bitmap bitmap = new Bitmap(10, 10))
            using (MemoryStream stream = new MemoryStream())
            {
                // A small JPEG, base64-encoded, which is the form the picture helpers take.
                bitmap.Save(stream, ImageFormat.Jpeg);
                picture = Convert.ToBase64String(stream.ToArray());
            }

            using (SpreadsheetDocument document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart workbookPart = document.AddWorkbookPart();
                WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                workbookPart.Workbook = new Workbook(new Sheets(new Sheet() { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Own" }));
                // Pointing CurrentWorksheetPart at this part makes the helpers below work on the
                // caller's own sheet.
                SheetWriteExcel excel = new SheetWriteExcel() { CurrentWorksheetPart = worksheetPart };
                using (OpenXmlWriter writer = OpenXmlWriter.Create(worksheetPart))
                {
                    writer.WriteStartElement(new Worksheet());
                    writer.WriteElement(new SheetData());
                    // MergeCells is left open so that MergeTwoCells writes its element inside it
                    // before the writer closes it.
                    writer.WriteStartElement(new MergeCells());
                    // The assertion below expects C2:D3 from these numbers, so they count rows and
                    // columns from 1.
                    excel.MergeTwoCells(writer, 2, 3, 3, 4);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                var shown = Modal(() =>
                {
                    // Expected below as a one-cell anchor whose from-marker is column 1, row 4.
                    excel.InsertImage(picture, 4, 1);
                    // 72 and 144 come out as 914400 and 1828800 in the anchor position checked
                    // below: each is multiplied by 12700, the EMUs in a point.
                    excel.InsertImage(72, 144, 20, 10, picture);
                });
                // Neither call opened a message box.
                Assert.Empty(shown);
            }

            using (SpreadsheetDocument document = SpreadsheetDocument.Open(path, false))
            {
                WorksheetPart worksheetPart = document.WorkbookPart.WorksheetParts.Single();
                Assert.Equal(new[] { "C2:D3" }, Merges(worksheetPart.Worksheet));
                // Both pictures share one drawing element and one drawings part, and each has its
                // own image part.
                Assert.Single(worksheetPart.Worksheet.Elements<DocumentFormat.OpenXml.Spreadsheet.Drawing>());
                Assert.Equal(2, worksheetPart.DrawingsPart.ImageParts.Count());
                OneCellAnchor atCell = worksheetPart.DrawingsPart.WorksheetDrawing.Elements<OneCellAnchor>().Single();
                Assert.Equal(new[] { "1", "4" }, new[] { atCell.FromMarker.ColumnId.Text, atCell.FromMarker.RowId.Text });
                Position position = worksheetPart.DrawingsPart.WorksheetDrawing.Elements<AbsoluteAnchor>().Single().Position;
                Assert.Equal(new long[] { 914400, 1828800 }, new[] { position.X.Value, position.Y.Value });
            }
        }
    }
}
