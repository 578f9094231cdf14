/*
 * Exports spreadsheet data to .xlsx files with the Open XML SDK, either from an AKSpreadFarPoint
 * grid or from a DataSet, and then opens the finished file with the shell. For a grid, SheetExport
 * counts the visible columns, builds the date patterns, chooses between a whole-sheet export and a
 * selection export, and may get a password before it calls SaveExcelFile or SelSaveExcelFile.
 * Those methods stream the worksheet with an OpenXmlWriter. Helper methods write the title,
 * header, data and merge elements in that order, and they share rowIndex, m_totalFlage and
 * m_imageFlag. Images and the workbook's sheet list are added after the worksheet stream is
 * closed, and a password is applied last through Excel automation on the saved file.
 * GenerateStylesheet defines fixed style positions that every writer refers to by number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Diagnostics;
using System.Globalization;

using System.Data;
using System.Text;
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

using excel = Microsoft.Office.Interop.Excel;
using GarteLin.Minenor.Common.BaseUtil;
using GarteLin.Minenor.Common.Controls.FpSpread;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using GarteLin.Minenor.Common.MainMessage;

using Text = DocumentFormat.OpenXml.Spreadsheet.Text;
using Font = DocumentFormat.OpenXml.Spreadsheet.Font;
using Color = DocumentFormat.OpenXml.Spreadsheet.Color;
using Row = DocumentFormat.OpenXml.Spreadsheet.Row;
using Cell = DocumentFormat.OpenXml.Spreadsheet.Cell;
using Column = DocumentFormat.OpenXml.Spreadsheet.Column;
using Columns = DocumentFormat.OpenXml.Spreadsheet.Columns;
using WorksheetDrawing = DocumentFormat.OpenXml.Drawing.Spreadsheet.WorksheetDrawing;

namespace GarteLin.Minenor.Common.SheetExcel
{
  

    /// <summary>
    /// Keeps per-export state in instance fields, so two exports that overlap on one instance would
    /// share rowIndex, the flags and the password. Each helper relies on fields set by the step
    /// that runs before it.
    /// </summary>
    public class SheetWriteExcel
    {
        /// <summary>
        /// These fields carry state from one step of an export to the next. SheetExport sets them
        /// back to these initial values before each export.
        /// </summary>
        bool m_CheckZipPassword = true;
        /// <summary>
        /// Set by WriteExcelHeader when any visible column's ColumnControlKey contains SUM, AVG,
        /// MIN, MAX or TOT. WriteExcelData then gives the first data row the styles returned by
        /// totalstyleindex.
        /// </summary>
        bool m_totalFlage = false;      //토탈구분
        /// <summary>
        /// Set by WriteExcelData when it meets a cell of type 34. SaveExcelFile checks it after the
        /// sheet stream is closed, to decide whether to scan image columns and anchor pictures.
        /// </summary>
        bool m_imageFlag = false;      //이미지구분

        /// <summary>
        /// One-based Excel row of the last row written by the whole-sheet export. The title uses 1,
        /// and each header row and data row adds one before it is written. The selection export
        /// does not use it.
        /// </summary>
        int rowIndex = 1;
        /// <summary>
        /// Index into SS.Sheets used for every grid read. It stays 0 throughout these methods, and
        /// SheetExport does not reset it.
        /// </summary>
        int m_ActiveSheetIndex = 0;
        /// <summary>
        /// Password applied with Excel automation after the file is saved; an empty value means no
        /// password step runs. CheckZipPwd may overwrite it with the answer to a later prompt.
        /// </summary>
        string strExcelPwd = String.Empty;

        /// <summary>
        /// Worksheet part that both InsertImage overloads add drawings to. The grid save methods
        /// set it before writing, and the DataSet export leaves it unchanged.
        /// </summary>
        public WorksheetPart CurrentWorksheetPart { get; set; }
        /// <summary>
        /// Points at the styles part of the workbook being built. The save methods fill a local
        /// variable of the same name and copy it here.
        /// </summary>
        public WorkbookStylesPart CurrenWorkbookStylesPart { get; set; }

        /// <summary>
        /// Number of visible columns on the active sheet, counted by SheetExport. A count of zero
        /// stops the export, and WriteExcelMergeCells uses the count as the width of the title
        /// merge.
        /// </summary>
        int m_realSheetcol = 0;

        /// <summary>
        /// Holds the last MergeCell built by MergeTwoCells or WriteExcelMergeCells. Each one is
        /// written at once, so only the writer keeps the earlier ones.
        /// </summary>
        MergeCell mergeCells;

        /// <summary>
        /// Entry point for a grid export. SS1 must be an AKSpreadFarPoint: any other type throws at
        /// the cast and ends in the catch message, while null returns with no message. The file is
        /// written to strpath joined to fileName and then opened with its associated program.
        /// Failures are shown in a message box and never thrown to the caller.
        /// </summary>
        public void SheetExport(Object SS1, string strpath, string fileName, string title, emDateFormat dateFormatType, string dateSeparatorType)
        {
            string DateTimeToStrType, _dateMonthValue = String.Empty;
            bool blSelectExport = false;
            AKSpreadFarPoint _fpSheetObj = null;

            try
            {
                _fpSheetObj = (AKSpreadFarPoint)SS1;
                // A null SS1 casts to null, so a missing grid ends the export here without a
                // message.
                if (_fpSheetObj == null) return;

                m_CheckZipPassword = true;
                m_totalFlage = false;
                m_imageFlag = false;
                // rowIndex restarts at 1 because the title row is written at this index before the
                // header and data rows add to it.
                rowIndex = 1;
                m_realSheetcol = 0;
                strExcelPwd = String.Empty;

                // Only visible columns count, because hidden ones produce no cells. For 10 columns
                // with 3 hidden, m_realSheetcol ends at 7 and the title merge spans A1:G1.
                for (int intCols = 0; intCols < _fpSheetObj.SS.Sheets[m_ActiveSheetIndex].Columns.Count; intCols++)
                {
                    if (_fpSheetObj.SS.Sheets[m_ActiveSheetIndex].Columns[intCols].Visible == true) m_realSheetcol++;
                }
                // A sheet with no visible column cannot be exported: message 484 is shown and no
                // file is created.
                if (m_realSheetcol < 1)
                {
                    _fpSheetObj.ShowMessage(MainMessage.MainMessage.GetString(484, "해당 시트는 Excel 전송 기능을 사용 할 수 없습니다."), "sheet");
                    return;
                }

                // Builds the Excel number-format patterns for dates and months from the format
                // choice and the separator; they become number formats 7 and 8 in
                // GenerateStylesheet. MMddyyyy with "/" gives MM/dd/yyyy and MM/yyyy. The enum is
                // compared through its name, and any value other than the two named ones takes the
                // year-first branch, which gives yyyy/MM/dd and yyyy/MM.
                if (dateFormatType.ToString() == "MMddyyyy")
                {
                    DateTimeToStrType = "MM" + dateSeparatorType + "dd" + dateSeparatorType + "yyyy";
                    _dateMonthValue = "MM" + dateSeparatorType + "yyyy";
                }
                else if (dateFormatType.ToString() == "ddMMyyyy")
                {
                    DateTimeToStrType = "dd" + dateSeparatorType + "MM" + dateSeparatorType + "yyyy";
                    // The day-first choice still uses a month-first month pattern, the same one as
                    // MMddyyyy.
                    _dateMonthValue = "MM" + dateSeparatorType + "yyyy";
                }
                else
                {
                    DateTimeToStrType = "yyyy" + dateSeparatorType + "MM" + dateSeparatorType + "dd";
                    _dateMonthValue = "yyyy" + dateSeparatorType + "MM";
                }

                // GetSelection fills StartCol, StartRow, EndCol and EndRow. The tests below use
                // them to choose between a whole-sheet export and a selection export.
                _fpSheetObj.GetSelection();
                // A selection wider or taller than one cell, with both ends set, means a selection
                // export. A single selected cell still exports the whole sheet, while StartRow 2
                // to EndRow 5 in one column turns the selection export on.
                if (_fpSheetObj.StartCol != _fpSheetObj.EndCol || _fpSheetObj.StartRow != _fpSheetObj.EndRow)
                {
                    if (_fpSheetObj.EndCol > -1 && _fpSheetObj.EndRow > -1) blSelectExport = true;
                }
                // Exactly one start index at -1 marks a selection of whole columns or whole rows,
                // and SelSaveExcelFile later widens the -1 side to the full range. When both start
                // indexes are -1 this test is false.
                if ((_fpSheetObj.StartCol == -1 && _fpSheetObj.StartRow > -1) || (_fpSheetObj.StartCol > -1 && _fpSheetObj.StartRow == -1))
                {
                    blSelectExport = true;
                }

                // Folder and name are joined with a backslash. The joined path is used for the
                // rest of the export: saving, applying the password, deleting on failure and
                // opening the file.
                fileName = strpath + "\\" + fileName;

                // ZipProtectType picks the password source. Empty, whitespace or "0" means no
                // password. "1" uses the employee id, or the user id when the employee id is
                // empty. "2" asks the user. Any other value leaves strExcelPwd empty, so no
                // password step runs.
                if (!String.IsNullOrWhiteSpace(BaseUtil.BaseUtil.ZipProtectType) && BaseUtil.BaseUtil.ZipProtectType != "0")
                {
                    if (BaseUtil.BaseUtil.ZipProtectType == "1")        //사번
                    {
                        if (BaseUtil.BaseUtil.EmpId.Length == 0) strExcelPwd = BaseUtil.BaseUtil.UserID;
                        else strExcelPwd = BaseUtil.BaseUtil.EmpId;
                    }
                    else if (BaseUtil.BaseUtil.ZipProtectType == "2")   // 고정암호
                    {
                        // The prompt result goes into strExcelPwd, and CheckZipPwd may replace it
                        // with a later answer when this one is blank.
                        strExcelPwd = FrmInputDialog.ShowDlg(MainMessage.MainMessage.GetString(271, "원하시는 비밀번호를 입력하십시오."), MainMessage.MainMessage.GetString(174, "파일 다운로드"), "", FrmInputDialog.InputType.Password);

                        CheckZipPwd(strExcelPwd);
                        // CheckZipPwd clears m_CheckZipPassword when the prompt returns null. The
                        // export then stops before any file is written.
                        if (!m_CheckZipPassword) return;
                    }
                }

                // blSelectExport chooses the writer. Both writers take the same date patterns, so
                // number formats 7 and 8 are the same in either file.
                if (blSelectExport == true)
                {
                    SelSaveExcelFile(_fpSheetObj, fileName, title, DateTimeToStrType, _dateMonthValue);
                }
                else
                {
                    SaveExcelFile(_fpSheetObj, fileName, title, DateTimeToStrType, _dateMonthValue);
                }
                // The password can only be applied when the Excel.Application ProgID is registered
                // on this machine. It is set before Process.Start, so the file that opens is
                // already protected.
                if (!String.IsNullOrWhiteSpace(strExcelPwd))
                {
                    if (Type.GetTypeFromProgID("Excel.Application") != null)
                    {
                        ExcelPassword(fileName, strExcelPwd);
                        Process.Start(fileName);
                    }
                    else
                    {
                        // Without Excel the file is deleted, so the file never stays on disk
                        // without the password that was asked for. Replace strips the literal
                        // backslash-n pair from the message text.
                        MessageBox.Show(MainMessage.MainMessage.GetString(489, "Excel문서에 암호를 지정할 수 없는 환경입니다.\nExcel내보내기를 중단합니다.").Replace("\\n", ""));
                        BaseUtil.BaseUtil.FileDelete(fileName);
                    }
                }
                else
                {
                    // Process.Start on a file path opens the file with the program associated with
                    // .xlsx.
                    Process.Start(fileName);
                }
            }
            catch (Exception ex)
            {
                // Any failure, the cast included, ends here as a message box with the full
                // exception text.
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Writes the whole visible sheet as one worksheet named Sheet1. The worksheet is streamed
        /// in schema order: column widths, then SheetData with the title row, header rows and data
        /// rows, then MergeCells for the title and any multi-row header spans. A second writer
        /// writes the workbook part only after the worksheet writer is closed. Images are anchored
        /// between the two writers because InsertImage edits the worksheet part as an element tree.
        /// </summary>
        private void SaveExcelFile(AKSpreadFarPoint SS1, string fileName, string title, string dateFormat, string dateMonthFormat)
        {
            try
            {
                using (SpreadsheetDocument document = SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook))
                {
                    WorkbookPart workbookpart = document.AddWorkbookPart();

                    OpenXmlWriter writer;
                    WorkbookStylesPart CurrenWorkbookStylesPart = workbookpart.AddNewPart<WorkbookStylesPart>();
                    // The stylesheet is built for each export because the date patterns and the
                    // grid font name can change, and every StyleIndex the writers use points into
                    // it.
                    CurrenWorkbookStylesPart.Stylesheet = SheetWriteExcel.GenerateStylesheet(dateFormat, dateMonthFormat, SS1.SS.Font.Name);
                    CurrenWorkbookStylesPart.Stylesheet.Save();

                    WorksheetPart worksheetPart = workbookpart.AddNewPart<WorksheetPart>();
                    writer = OpenXmlWriter.Create(worksheetPart);
                    this.CurrentWorksheetPart = worksheetPart;
                    // The local variable hides the property of the same name, so this assignment
                    // is what makes the property point at this workbook's styles.
                    this.CurrenWorkbookStylesPart = CurrenWorkbookStylesPart;

                    writer.WriteStartElement(new Worksheet());
                    writer.WriteStartElement(new Columns());
                    WriteExcelColumn(writer, SS1);
                    writer.WriteEndElement();

                    writer.WriteStartElement(new SheetData());
                    // One Row object and one Cell object are reused. OpenXmlWriter writes an
                    // element with the attributes it has at the moment of each Write call, so the
                    // helpers change RowIndex, Height, value and style in place before each write.
                    Row r = new Row();
                    Cell cell = new Cell();
                    CellValue val = new CellValue();
                    cell.AppendChild(val);

                    // CustomHeight stays set on the shared row, so every header row and data row
                    // written from it keeps an explicit height.
                    r.CustomHeight = true;
                    // The title row is 20 pt high and sits at row 1, because rowIndex was reset to
                    // 1.
                    r.Height = 20;
                    r.RowIndex = Convert.ToUInt32(rowIndex);
                    writer.WriteStartElement(r);
                    WriteExcelTitle(writer, cell, SS1, title);
                    // Closes the title row. WriteExcelHeader then opens its own rows from the same
                    // Row object.
                    writer.WriteEndElement();
                    // Header rows are written 22.5 pt high. WriteExcelData then sets the height
                    // again for each row from the grid's own row heights.
                    r.Height = 22.5;
                    WriteExcelHeader(writer, cell, SS1, r);
                    
                    // Data rows continue from the rowIndex that the header rows left.
                    // m_totalFlage, set while the headers were written, is read here.
                    WriteExcelData(writer, r, SS1);
                    // Ends SheetData; in a worksheet, MergeCells must come after it.
                    writer.WriteEndElement();

                    writer.WriteStartElement(new MergeCells());
                    // The title merge always spans row 1 across every visible column.
                    WriteExcelMergeCells(writer, SS1);

                    if (SS1.MultiHeader != null)
                    {
                        WriteExcelHeaderMerge(writer, SS1);
                    }
                    // When MultiHeader is set, WriteExcelHeaderMerge has already ended MergeCells,
                    // so this call ends the Worksheet.
                    writer.WriteEndElement();

                    // Closing the writer completes the worksheet part, which InsertImage then
                    // loads as an element tree.
                    writer.Close();

                    // A second writer streams the workbook part, which has to list the sheet
                    // together with its relationship id.
                    writer = OpenXmlWriter.Create(document.WorkbookPart);

                    writer.WriteStartElement(new Workbook());
                    writer.WriteStartElement(new Sheets());

                    // Images are anchored only when some data cell had type 34. The scan then
                    // looks only at visible columns whose column CellType is ImageCellType.
                    if (m_imageFlag == true)
                    {
                        // nCol counts visible columns only. This is the same position rule the
                        // data cells use, so each picture lands over the empty cell written for
                        // it.
                        int nCol = 0;
                        for (int ii = 0; ii < SS1.SS.Sheets[m_ActiveSheetIndex].Columns.Count; ii++)
                        {
                            if (SS1.SS.Sheets[m_ActiveSheetIndex].Columns[ii].Visible == true)
                            {
                                if (SS1.SS.Sheets[m_ActiveSheetIndex].Columns[ii].CellType is ImageCellType)
                                {
                                    // Image cells have an empty value in the sheet, and each
                                    // picture is anchored over its cell. Anchor rows are
                                    // zero-based, so below the title row and the header rows grid
                                    // row jj goes to anchor row jj + 1 + ColumnHeaderRowCount.
                                    for (int jj = 0; jj < SS1.DataRowCnt; jj++)
                                    {
                                        // Values that are not bitmaps, null included, are skipped,
                                        // so rows without a picture get no drawing.
                                        Bitmap Bit = SS1.SS.Sheets[m_ActiveSheetIndex].Cells[jj, ii].Value as System.Drawing.Bitmap;

                                        if (Bit != null)
                                        {
                                            Bitmap bitmap = Bit;
                                            MemoryStream ms = new MemoryStream();
                                            // Each picture is stored as JPEG, which matches the
                                            // image part type InsertImage creates. The bytes pass
                                            // through Base64 because that overload takes a string.
                                            bitmap.Save(ms, ImageFormat.Jpeg);
                                            byte[] bimagedata = ms.ToArray();
                                            // The picture spans from that row and column nCol to the
                                            // next row and column nCol + 1, which is exactly one
                                            // cell.
                                            int nHeaderRows = SS1.SS.Sheets[m_ActiveSheetIndex].ColumnHeaderRowCount;
                                            InsertImage(Convert.ToBase64String(bimagedata), jj + 1 + nHeaderRows, nCol, jj + 2 + nHeaderRows, nCol + 1);
                                        }
                                    }
                                }
                                // nCol moves on for every visible column, image column or not.
                                nCol = nCol + 1;
                            }
                        }
                    }

                    // Sheet id 1 and the worksheet's relationship id tie the only sheet to the
                    // part written above.
                    writer.WriteElement(new Sheet()
                    {
                        Name = "Sheet1"
                        ,
                        SheetId = (UInt32Value)1U
                        ,
                        Id = document.WorkbookPart.GetIdOfPart(worksheetPart)
                    });
                    writer.WriteEndElement();
                    writer.WriteEndElement();

                    writer.Close();

                    document.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Writes only the selected block as Sheet1, with no title, header rows, merges or images.
        /// A selection of whole columns or whole rows is first widened to the full range, then
        /// widths for the visible selected columns are written ahead of the data.
        /// </summary>
        private void SelSaveExcelFile(AKSpreadFarPoint SS1, string fileName, string title, string dateFormat, string dateMonthFormat)
        {
            try
            {
                using (SpreadsheetDocument document = SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook))
                {
                    WorkbookPart workbookpart = document.AddWorkbookPart();

                    OpenXmlWriter writer;
                    WorkbookStylesPart CurrenWorkbookStylesPart = workbookpart.AddNewPart<WorkbookStylesPart>();
                    CurrenWorkbookStylesPart.Stylesheet = SheetWriteExcel.GenerateStylesheet(dateFormat, dateMonthFormat, SS1.SS.Font.Name);
                    CurrenWorkbookStylesPart.Stylesheet.Save();

                    WorksheetPart worksheetPart = workbookpart.AddNewPart<WorksheetPart>();
                    writer = OpenXmlWriter.Create(worksheetPart);
                    this.CurrentWorksheetPart = worksheetPart;
                    this.CurrenWorkbookStylesPart = CurrenWorkbookStylesPart;

                    writer.WriteStartElement(new Worksheet());

                    int nStartCol = 0;

                    // StartCol -1 means whole rows were selected, so the column range becomes
                    // columns 0 to MaxCols - 1. The assignment is made on SS1 itself, and
                    // WriteSelExcelData reads the same properties.
                    if (SS1.StartCol == -1)
                    {
                        SS1.StartCol = 0;
                        SS1.EndCol = SS1.MaxCols - 1;
                    }

                    // StartRow -1 means whole columns were selected, so rows 0 to DataRowCnt - 1
                    // are taken; rows past the last data row are left out.
                    if (SS1.StartRow == -1)
                    {
                        SS1.StartRow = 0;
                        SS1.EndRow = SS1.DataRowCnt - 1;
                    }

                    writer.WriteStartElement(new Columns());
                    // EndCol is inclusive, hence the + 1.
                    for (int ii = SS1.StartCol; ii < SS1.EndCol + 1; ii++)
                    {
                        // Hidden columns get no cells, so they get no width either.
                        if (SS1.SS.Sheets[m_ActiveSheetIndex].Columns[ii].Visible == false) continue;
                        List<OpenXmlAttribute> ColumnMitems = new List<OpenXmlAttribute>();
                        
                        // The grid width is divided by 5.95 to get an Excel column width, so a
                        // width of 119 becomes 20.
                        string x = Convert.ToString(BaseUtil.BaseUtil.toInt(SS1.SS.Sheets[m_ActiveSheetIndex].Columns[ii].Width) / 5.95);

                        ColumnMitems = new List<OpenXmlAttribute>();
                        // Each Column element covers its own column, min and max nStartCol + 1.
                        ColumnMitems.Add(new OpenXmlAttribute("min", null, (nStartCol + 1).ToString()));
                        ColumnMitems.Add(new OpenXmlAttribute("max", null, (nStartCol + 1).ToString()));
                        ColumnMitems.Add(new OpenXmlAttribute("width", null, x));
                        writer.WriteStartElement(new Column(), ColumnMitems);
                        writer.WriteEndElement();
                        nStartCol++;
                    }
                    writer.WriteEndElement();

                    writer.WriteStartElement(new SheetData());

                    // Rows here carry no RowIndex; WriteSelExcelData explains how rows and cells
                    // are placed.
                    Row _row = new Row();
                    _row.CustomHeight = true;
                    WriteSelExcelData(writer, _row, SS1);

                    writer.WriteEndElement();
                    writer.Close();

                    writer = OpenXmlWriter.Create(document.WorkbookPart);

                    writer.WriteStartElement(new Workbook());
                    writer.WriteStartElement(new Sheets());

                    writer.WriteElement(new Sheet()
                    {
                        Name = "Sheet1"
                        ,
                        SheetId = (UInt32Value)1U
                        ,
                        Id = document.WorkbookPart.GetIdOfPart(worksheetPart)
                    });
                    writer.WriteEndElement();
                    writer.WriteEndElement();

                    writer.Close();

                    document.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Writes the title into column A of the current row through the shared cell object, with
        /// style 3. The title merge written later stretches it across all visible columns.
        /// </summary>
        private void WriteExcelTitle(OpenXmlWriter writer, Cell cell, AKSpreadFarPoint SS1, string title)
        {
            try
            {
                cell.DataType = CellValues.String;
                cell.CellValue.Text = title;
                cell.StyleIndex = 3;

                // GetReferenceString(1) returns A, so with rowIndex 1 the reference is A1.
                cell.CellReference = GetReferenceString(1) + rowIndex;
                writer.WriteElement(cell);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Writes one Column element for each visible column, numbered by visible position so that
        /// widths line up with the cells, which skip hidden columns in the same way. With columns 0
        /// to 3 and column 1 hidden, grid columns 0, 2 and 3 get Column elements 1, 2 and 3.
        /// </summary>
        private void WriteExcelColumn(OpenXmlWriter writer, AKSpreadFarPoint SS1)
        {
            if (writer == null) return;

            try
            {
                List<OpenXmlAttribute> ColumnMitems = new List<OpenXmlAttribute>();
                // strwidth starts at 16 but is replaced for each visible column before it is used.
                string strwidth = "16";
                int nStartCol = 0;
                for (int ii = 0; ii < SS1.SS.Sheets[m_ActiveSheetIndex].Columns.Count; ii++)
                {
                    if (SS1.SS.Sheets[m_ActiveSheetIndex].Columns[ii].Visible == true)
                    {
                        strwidth = Convert.ToString(BaseUtil.BaseUtil.toInt(SS1.SS.Sheets[m_ActiveSheetIndex].Columns[ii].Width) / 5.95);

                        ColumnMitems = new List<OpenXmlAttribute>();
                        // The min and max rule is the same as in the selection export: each
                        // element covers its own visible position.
                        ColumnMitems.Add(new OpenXmlAttribute("min", null, (nStartCol + 1).ToString()));
                        ColumnMitems.Add(new OpenXmlAttribute("max", null, (nStartCol + 1).ToString()));
                        ColumnMitems.Add(new OpenXmlAttribute("width", null, strwidth));
                        writer.WriteStartElement(new Column(), ColumnMitems);
                        writer.WriteEndElement();
                        nStartCol++;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Writes ColumnHeaderRowCount header rows after the title and moves rowIndex on by one for
        /// each. A single-level header repeats each column's Label on every header row, while a
        /// multi-level header reads the label for that row and column; WriteExcelHeaderMerge merges
        /// spanned labels later. This method also sets m_totalFlage, which WriteExcelData needs, so
        /// it must run first.
        /// </summary>
        private void WriteExcelHeader(OpenXmlWriter writer, Cell cell, AKSpreadFarPoint SS1, Row row)
        {
            if (writer == null || cell == null) return;
            try
            {
                // With two header rows and rowIndex at 1 after the title, the header rows become
                // rows 2 and 3.
                for (int i = 0; i < SS1.SS.Sheets[m_ActiveSheetIndex].ColumnHeaderRowCount; i++)
                {
                    rowIndex = rowIndex + 1;
                    row.RowIndex = Convert.ToUInt32(rowIndex);
                    writer.WriteStartElement(row);

                    if (SS1.MultiHeader == null)
                    {
                        int ncol = 0;
                        for (int ii = 0; ii < SS1.SS.Sheets[m_ActiveSheetIndex].ColumnCount; ii++)
                        {
                            if (SS1.SS.Sheets[m_ActiveSheetIndex].Columns[ii].Visible == true)
                            {
                                // ActiveCol is moved to this column before ColumnControlKey is
                                // read below.
                                SS1.ActiveCol = ii;

                                cell.DataType = CellValues.String;
                                cell.CellValue.Text = SS1.SS.Sheets[m_ActiveSheetIndex].Columns[ii].Label;

                                // Once any visible column's key contains one of these markers, the
                                // flag stays on for the rest of the export.
                                if (SS1.ColumnControlKey.Contains("SUM") || SS1.ColumnControlKey.Contains("AVG") || SS1.ColumnControlKey.Contains("MIN") || SS1.ColumnControlKey.Contains("MAX") || SS1.ColumnControlKey.Contains("TOT"))
                                {
                                    m_totalFlage = true;
                                }

                                // Keys containing NON, NOS or NOQ get style 23, the red bold
                                // header; all other keys get style 2.
                                if (SS1.ColumnControlKey.Contains("NON") || SS1.ColumnControlKey.Contains("NOS") || SS1.ColumnControlKey.Contains("NOQ"))
                                {
                                    cell.StyleIndex = 23;
                                }
                                else
                                {
                                    cell.StyleIndex = 2;
                                }

                                // Cells are placed by visible-column count, so hidden columns
                                // leave no gap. The data cells use the same rule.
                                cell.CellReference = GetEngString(ncol) + rowIndex;
                                ncol = ncol + 1;
                                writer.WriteElement(cell);
                            }
                        }
                    }
                    else
                    {
                        int ncol = 0;
                        for (int ii = 0; ii < SS1.SS.Sheets[m_ActiveSheetIndex].ColumnCount; ii++)
                        {
                            if (SS1.SS.Sheets[m_ActiveSheetIndex].Columns[ii].Visible == true)
                            {
                                SS1.ActiveCol = ii;

                                cell.DataType = CellValues.String;
                                // GetColumnLabel(i, ii) returns the label for header row i, so
                                // each level of a multi-row header gets its own text.
                                cell.CellValue.Text = SS1.SS.Sheets[m_ActiveSheetIndex].GetColumnLabel(i, ii);

                                if (SS1.ColumnControlKey.Contains("SUM") || SS1.ColumnControlKey.Contains("AVG") || SS1.ColumnControlKey.Contains("MIN") || SS1.ColumnControlKey.Contains("MAX") || SS1.ColumnControlKey.Contains("TOT"))
                                {
                                    m_totalFlage = true;
                                }

                                if (SS1.ColumnControlKey.Contains("NON") || SS1.ColumnControlKey.Contains("NOS") || SS1.ColumnControlKey.Contains("NOQ"))
                                {
                                    cell.StyleIndex = 23;
                                }
                                else
                                {
                                    cell.StyleIndex = 2;
                                }

                                cell.CellReference = GetEngString(ncol) + rowIndex;
                                ncol = ncol + 1;

                                writer.WriteElement(cell);
                            }
                        }
                    }

                    // Ends the header row. The next header row, or the first data row, opens again
                    // from the same Row object.
                    writer.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Writes one worksheet row for each grid row up to DataRowCnt, continuing rowIndex after
        /// the header rows. For each visible column it picks a cell type, from the cell when
        /// ActiveCellType is above zero and from the column otherwise, and then fills in value,
        /// data type and style index. A new Cell is built for every column, and hidden columns
        /// build a cell that is never written.
        /// </summary>
        private void WriteExcelData(OpenXmlWriter writer, Row row, AKSpreadFarPoint SS1)
        {
            try
            {
                for (int i = 0; i < SS1.DataRowCnt; i++)
                {
                    // Grid row height in pixels is scaled to points. At 96 dpi one pixel is 0.75
                    // pt, so a 20 px row gives 15 pt.
                    row.Height = SS1.SS.Sheets[m_ActiveSheetIndex].Rows[i].Height * 0.75;
                    rowIndex = rowIndex + 1;
                    row.RowIndex = Convert.ToUInt32(rowIndex);
                    writer.WriteStartElement(row);

                    int ncol = 0;
                    for (int ii = 0; ii < SS1.SS.Sheets[m_ActiveSheetIndex].ColumnCount; ii++)
                    {
                        // ActiveCol and ActiveRow are set first. The ActiveCellType,
                        // ColumnCellType, decimal-place and combo properties are read after this
                        // point.
                        SS1.ActiveCol = ii;
                        SS1.ActiveRow = i;

                        string strValue = String.Empty;
                        int nCellType = 0;

                        Cell cell = new Cell();
                        CellValue val = new CellValue();
                        cell.AppendChild(val);

                        if (SS1.SS.Sheets[m_ActiveSheetIndex].Columns[ii].Visible == true)
                        {
                            // GetHashCode turns the type into the number that the branches below
                            // compare. A cell-level value of zero falls back to the column's type.
                            if (SS1.ActiveCellType.GetHashCode() > 0) nCellType = SS1.ActiveCellType.GetHashCode();
                            else nCellType = SS1.ColumnCellType.GetHashCode();

                            // A type 1 value must parse as a double to be written as a number.
                            // Otherwise the cell gets an empty value with style 1 and keeps the
                            // Number type, whereas the selection export writes such a cell as an
                            // empty inline string.
                            if (nCellType == 1)
                            {
                                double val_chk = 0;
                                if (!Double.TryParse(BaseUtil.BaseUtil.toString(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Value), out val_chk))
                                {
                                    strValue = "";
                                    cell.StyleIndex = 1;
                                    cell.DataType = CellValues.Number;
                                }
                                else
                                {
                                    strValue = BaseUtil.BaseUtil.toString(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Value);
                                    // nDeclength is the decimal count used for the cut below, and
                                    // the style index comes from the same source. So 0 to 5 places
                                    // map to styles 4 to 9, with formats #,##0 to #,##0.00000; 2
                                    // places give style 6.
                                    int nDeclength = SS1.ActiveCellType.GetHashCode() > 0 ? SS1.ActiveCellDecimalPlaces : SS1.ColumnDeclength;
                                    if (SS1.ActiveCellType.GetHashCode() > 0)
                                    {
                                        cell.StyleIndex = (uint)SS1.ActiveCellDecimalPlaces + 4;
                                    }
                                    else
                                    {
                                        cell.StyleIndex = (uint)SS1.ColumnDeclength + 4;
                                    }
                                    cell.DataType = CellValues.Number;

                                    // Extra decimals are cut off, not rounded. With 2 places,
                                    // "12.3456" becomes "12.34". The cut uses the place count that
                                    // chose the style: the cell's own, else the column's.
                                    if (strValue.Contains(".") && strValue.Substring(strValue.IndexOf(".") + 1).Length > nDeclength)
                                    {
                                        string strtemp = strValue.Substring(strValue.IndexOf(".") + 1);
                                        strValue = strValue.Substring(0, strValue.IndexOf(".") + 1) + strtemp.Substring(0, nDeclength);
                                    }
                                }
                            }
                            else if (nCellType == 2)
                            {
                                // Type 2 is written as a string value with style 1.
                                cell.DataType = CellValues.String;
                                cell.StyleIndex = 1;
                                // In a combo column the stored value is a code. Its position in
                                // ItemData gives the index of the display text in Items, and that
                                // text is written in place of the code.
                                if (SS1.ColumnIsCombo)
                                {
                                    if (!String.IsNullOrWhiteSpace(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Text))
                                    {
                                        string[] strItemNm = ((ComboBoxCellType)SS1.SS.Sheets[m_ActiveSheetIndex].Columns[ii].CellType).Items;
                                        string[] strItemCd = ((ComboBoxCellType)SS1.SS.Sheets[m_ActiveSheetIndex].Columns[ii].CellType).ItemData;

                                        // Codes are compared after trimming, and the loop does not
                                        // stop at a match, so with duplicate codes the last match
                                        // wins. With no match strValue stays empty. For example,
                                        // ItemData 01, 02 with Items Open, Closed and a value of
                                        // 02 gives Closed.
                                        for (int jj = 0; jj < strItemNm.Length; jj++)
                                        {
                                            if (strItemCd[jj].Trim() == BaseUtil.BaseUtil.toString(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Value).Trim())
                                            {
                                                strValue = strItemNm[jj];
                                            }
                                        }
                                    }
                                    else
                                    {
                                        strValue = "";
                                    }
                                }
                                else
                                {
                                    strValue = BaseUtil.BaseUtil.toString(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Value);
                                }
                            }
                            else if (nCellType == 4)
                            {
                                cell.DataType = CellValues.String;
                                cell.StyleIndex = 1;

                                // Type 4 writes the displayed text in upper case; a null value
                                // gives an empty cell.
                                if (SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Value != null)
                                {
                                    strValue = SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Text.ToUpper();
                                }
                                else
                                {
                                    strValue = "";
                                }
                            }
                            else if (nCellType == 11)
                            {
                                // Date-time text is parsed with the exact user date pattern plus
                                // "tt hh:mm:ss" under the current culture. Text that does not
                                // match is written as it stands.
                                if (!String.IsNullOrWhiteSpace(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Text))
                                {
                                    // The pattern follows the global BaseUtil date settings, not
                                    // the patterns passed to SheetExport; yyyyMMdd with "-" gives
                                    // yyyy-MM-dd tt hh:mm:ss. A blank date-time text skips this
                                    // block, leaving DataType and StyleIndex unset, and the cell
                                    // is written with an empty value.
                                    string strFormat;
                                    if (BaseUtil.BaseUtil.DateFormatType == emDateFormat.yyyyMMdd)
                                    {
                                        strFormat = "yyyy" + BaseUtil.BaseUtil.DateSeparatorType + "MM" + BaseUtil.BaseUtil.DateSeparatorType + "dd tt hh:mm:ss";
                                    }
                                    else if (BaseUtil.BaseUtil.DateFormatType == emDateFormat.MMddyyyy)
                                    {
                                        strFormat = "MM" + BaseUtil.BaseUtil.DateSeparatorType + "dd" + BaseUtil.BaseUtil.DateSeparatorType + "yyyy tt hh:mm:ss";
                                    }
                                    else
                                    {
                                        strFormat = "dd" + BaseUtil.BaseUtil.DateSeparatorType + "MM" + BaseUtil.BaseUtil.DateSeparatorType + "yyyy tt hh:mm:ss";
                                    }

                                    CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                                    DateTime dtValue;
                                    // On a match the value is formatted back with the same pattern
                                    // and culture, so text that matches keeps its layout and the
                                    // cell stays a string, not a date number.
                                    strValue = DateTime.TryParseExact(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Text, strFormat, culture, DateTimeStyles.None, out dtValue) ? dtValue.ToString(strFormat) : SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Text;
                                    
                                    cell.DataType = CellValues.String;
                                }
                            }
                            else if (nCellType == 19)
                            {
                                // Type 19 writes the raw value with style 12, which wraps text and
                                // aligns it to the top.
                                strValue = BaseUtil.BaseUtil.toString(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Value);
                                cell.StyleIndex = 12;
                                cell.DataType = CellValues.String;
                            }
                            else if (nCellType == 14)
                            {
                                // Type 14 writes the displayed text, not the stored value.
                                strValue = BaseUtil.BaseUtil.toString(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Text);
                                cell.StyleIndex = 1;
                                cell.DataType = CellValues.String;
                            }
                            else if (nCellType == 34)
                            {
                                // Type 34 writes an empty cell so that a picture can be anchored
                                // over it later, and the first such cell turns on m_imageFlag.
                                // DataType stays unset, so the empty text goes into CellValue.
                                strValue = "";
                                cell.StyleIndex = 1;
                                if (m_imageFlag == false) m_imageFlag = true;
                            }
                            else
                            {
                                // Type 0 in a locked column of a grid with DefWordWrap gets the
                                // displayed text with wrap style 12.
                                if (nCellType == 0 && SS1.DefWordWrap && SS1.SS.Sheets[m_ActiveSheetIndex].Columns[ii].Locked == true)
                                {
                                    strValue = BaseUtil.BaseUtil.toString(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Text);
                                    cell.StyleIndex = 12;
                                }
                                else if (nCellType == 5)
                                {
                                    // Type 5 is always written empty.
                                    strValue = "";
                                    cell.StyleIndex = 1;
                                }
                                else
                                {
                                    strValue = BaseUtil.BaseUtil.toString(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Text);
                                    cell.StyleIndex = 1;
                                }

                                // Every case in this branch becomes an inline string, and the
                                // Preserve setting below keeps its leading and trailing spaces.
                                cell.DataType = CellValues.InlineString;
                            }

                            // When the flag is set, only the first data row (i == 0) is styled as
                            // a total, and the total style replaces the one the branch chose.
                            // Empty displayed text also empties the value, so a number whose text
                            // is blank is not written.
                            if (m_totalFlage && i == 0)
                            {
                                if (SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Text == "")
                                {
                                    strValue = "";
                                }

                                // totalstyleindex gets the column's decimal count even when the
                                // cell has its own, so a total number column with 2 places gets
                                // style 16.
                                cell.StyleIndex = totalstyleindex(nCellType, SS1.ColumnDeclength);
                            }

                            // DataType is compared with its XML value inlineStr; a null DataType
                            // fails the test, and the value goes into CellValue. Both paths remove
                            // the vertical tab U+000B, which XML 1.0 does not allow in text.
                            if (cell.DataType == "inlineStr")
                            {
                                // Write String Value
                                cell.InlineString = new InlineString(
                                    new Text(strValue.Replace("\u000B", ""))
                                    {
                                        Space = SpaceProcessingModeValues.Preserve
                                    }
                                );
                            }
                            else
                            {
                                cell.CellValue.Text = strValue.Replace("\u000B", "");
                            }


                            // Data cells are placed by visible-column count, the same rule as
                            // the headers.
                            cell.CellReference = GetEngString(ncol) + rowIndex;
                            // ncol moves on only for written cells, so hidden columns leave no gap
                            // in the references.
                            ncol = ncol + 1;
                            writer.WriteElement(cell);
                        }
                    }
                    writer.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Writes the selected rows and columns with no title or headers. Rows get no RowIndex and
        /// cells no CellReference, so they take positions in the order written: the first selected
        /// row becomes row 1, and the visible selected columns fill A, B, C in turn, matching the
        /// widths SelSaveExcelFile wrote. Type handling mostly follows WriteExcelData, but with no
        /// total row, no image flag, and real date numbers for type 11.
        /// </summary>
        private void WriteSelExcelData(OpenXmlWriter writer, Row row, AKSpreadFarPoint SS1)
        {
            try
            {
                // EndRow and EndCol are inclusive bounds.
                for (int i = SS1.StartRow; i < SS1.EndRow + 1; i++)
                {
                    // The Row object is shared, so only Height changes from row to row; the caller
                    // set CustomHeight once.
                    row.Height = SS1.SS.Sheets[m_ActiveSheetIndex].Rows[i].Height * 0.75;
                    
                    writer.WriteStartElement(row);

                    for (int ii = SS1.StartCol; ii < SS1.EndCol + 1; ii++)
                    {
                        Cell cell = new Cell();
                        CellValue val = new CellValue();
                        cell.AppendChild(val);
                        SS1.ActiveCol = ii;
                        SS1.ActiveRow = i;

                        string strValue = String.Empty;
                        int nCellType = 0;

                        // Hidden columns inside the selection write nothing, so the cells after
                        // them move left with no gap.
                        if (SS1.SS.Sheets[m_ActiveSheetIndex].Columns[ii].Visible == true)
                        {
                            if (SS1.ActiveCellType.GetHashCode() > 0) nCellType = SS1.ActiveCellType.GetHashCode();
                            else nCellType = SS1.ColumnCellType.GetHashCode();

                            if (nCellType == 1)
                            {
                                double val_chk = 0;
                                if (!Double.TryParse(BaseUtil.BaseUtil.toString(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Value), out val_chk))
                                {
                                    strValue = "";
                                    cell.StyleIndex = 1;
                                    // A value that does not parse as a number becomes an empty
                                    // inline string here.
                                    cell.DataType = CellValues.InlineString;
                                }
                                else
                                {
                                    strValue = BaseUtil.BaseUtil.toString(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Value);
                                    // The decimal cut and the style choice follow the same rule as
                                    // in WriteExcelData.
                                    int nDeclength = SS1.ActiveCellType.GetHashCode() > 0 ? SS1.ActiveCellDecimalPlaces : SS1.ColumnDeclength;
                                    if (SS1.ActiveCellType.GetHashCode() > 0)
                                    {
                                        cell.StyleIndex = (uint)SS1.ActiveCellDecimalPlaces + 4;
                                    }
                                    else
                                    {
                                        cell.StyleIndex = (uint)SS1.ColumnDeclength + 4;
                                    }
                                    cell.DataType = CellValues.Number;

                                    if (strValue.Contains(".") && strValue.Substring(strValue.IndexOf(".") + 1).Length > nDeclength)
                                    {
                                        string strtemp = strValue.Substring(strValue.IndexOf(".") + 1);
                                        strValue = strValue.Substring(0, strValue.IndexOf(".") + 1) + strtemp.Substring(0, nDeclength);
                                    }
                                }
                            }
                            else if (nCellType == 2)
                            {
                                cell.DataType = CellValues.String;
                                cell.StyleIndex = 1;
                                if (SS1.ColumnIsCombo)
                                {
                                    if (!String.IsNullOrWhiteSpace(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Text))
                                    {
                                        string[] strItemNm = ((ComboBoxCellType)SS1.SS.Sheets[m_ActiveSheetIndex].Columns[ii].CellType).Items;
                                        string[] strItemCd = ((ComboBoxCellType)SS1.SS.Sheets[m_ActiveSheetIndex].Columns[ii].CellType).ItemData;

                                        for (int jj = 0; jj < strItemNm.Length; jj++)
                                        {
                                            if (strItemCd[jj].Trim() == BaseUtil.BaseUtil.toString(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Value).Trim())
                                            {
                                                strValue = strItemNm[jj];
                                            }
                                        }
                                    }
                                    else
                                    {
                                        strValue = "";
                                    }
                                }
                                else
                                {
                                    strValue = BaseUtil.BaseUtil.toString(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Value);
                                }
                            }
                            else if (nCellType == 4)
                            {
                                cell.DataType = CellValues.String;
                                cell.StyleIndex = 1;

                                if (SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Value != null)
                                {
                                    strValue = SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Text.ToUpper();
                                }
                                else
                                {
                                    strValue = "";
                                }
                            }
                            else if (nCellType == 11)
                            {
                                if (!String.IsNullOrWhiteSpace(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Text))
                                {
                                    string strFormat;
                                    if (BaseUtil.BaseUtil.DateFormatType == emDateFormat.yyyyMMdd)
                                    {
                                        strFormat = "yyyy" + BaseUtil.BaseUtil.DateSeparatorType + "MM" + BaseUtil.BaseUtil.DateSeparatorType + "dd tt hh:mm:ss";
                                    }
                                    else if (BaseUtil.BaseUtil.DateFormatType == emDateFormat.MMddyyyy)
                                    {
                                        strFormat = "MM" + BaseUtil.BaseUtil.DateSeparatorType + "dd" + BaseUtil.BaseUtil.DateSeparatorType + "yyyy tt hh:mm:ss";
                                    }
                                    else
                                    {
                                        strFormat = "dd" + BaseUtil.BaseUtil.DateSeparatorType + "MM" + BaseUtil.BaseUtil.DateSeparatorType + "yyyy tt hh:mm:ss";
                                    }

                                    // The date-time is stored as an OLE Automation day number in
                                    // invariant form, so Excel treats it as a real date. Style 24
                                    // shows it with the date pattern plus AM/PM time. Text that
                                    // does not match is written as it stands.
                                    System.DateTime dtValue;
                                    if (System.DateTime.TryParseExact(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Text, strFormat, System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat, DateTimeStyles.None, out dtValue))
                                    {
                                        strValue = dtValue.ToOADate().ToString(CultureInfo.InvariantCulture);
                                        cell.DataType = new EnumValue<CellValues>(CellValues.Number);
                                        cell.StyleIndex = 24;
                                    }
                                    else
                                    {
                                        strValue = SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Text;
                                        cell.StyleIndex = 1;
                                        cell.DataType = CellValues.InlineString;
                                    }
                                }
                            }
                            else if (nCellType == 19)
                            {
                                strValue = BaseUtil.BaseUtil.toString(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Value);
                                cell.StyleIndex = 12;
                                cell.DataType = CellValues.String;
                            }
                            else if (nCellType == 14)
                            {
                                strValue = BaseUtil.BaseUtil.toString(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Text);
                                cell.StyleIndex = 1;
                                cell.DataType = CellValues.String;
                            }
                            else if (nCellType == 34)
                            {
                                // Type 34 is written empty, but this export sets no image flag and
                                // anchors no pictures.
                                strValue = "";
                                cell.StyleIndex = 1;
                            }
                            else
                            {
                                // Every other type, 0 and 5 included, writes the displayed text as
                                // an inline string with style 1.
                                strValue = BaseUtil.BaseUtil.toString(SS1.SS.Sheets[m_ActiveSheetIndex].Cells[i, ii].Text);
                                cell.StyleIndex = 1;
                                cell.DataType = CellValues.InlineString;
                            }

                            if (cell.DataType == "inlineStr")
                            {
                                // Write String Value
                                cell.InlineString = new InlineString(
                                    new Text(strValue.Replace("\u000B", ""))
                                    {
                                        Space = SpaceProcessingModeValues.Preserve
                                    }
                                );
                            }
                            else
                            {
                                cell.CellValue.Text = strValue.Replace("\u000B", "");
                            }
                            writer.WriteElement(cell);
                        }
                    }
                    writer.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Exports every table of a DataSet to its own worksheet and opens the file. No file is
        /// made when the DataSet is null, has no tables, or its first table has no rows; later
        /// empty tables are still written. Dates come from the global BaseUtil settings, and no
        /// password step runs.
        /// </summary>
        public void DataSetExportExcel(DataSet ds, string strpath, string fileName, string title)
        {
            if (ds == null || ds.Tables.Count < 1 || ds.Tables[0].Rows.Count < 1) return;
           
            try
            {
                string strDateSepartor = BaseUtil.BaseUtil.DateSeparatorType;
                string DateTimeToStrType = String.Empty;
                string _dateMonthValue = String.Empty;

                if (BaseUtil.BaseUtil.DateFormatType.ToString() == "MMddyyyy")
                {
                    DateTimeToStrType = "MM" + strDateSepartor + "dd" + strDateSepartor + "yyyy";
                    _dateMonthValue = "MM" + strDateSepartor + "yyyy";
                }
                else if (BaseUtil.BaseUtil.DateFormatType.ToString() == "ddMMyyyy")
                {
                    DateTimeToStrType = "dd" + strDateSepartor + "MM" + strDateSepartor + "yyyy";
                    _dateMonthValue = "MM" + strDateSepartor + "yyyy";
                }
                else
                {
                    DateTimeToStrType = "yyyy" + strDateSepartor + "MM" + strDateSepartor + "dd";
                    _dateMonthValue = "yyyy" + strDateSepartor + "MM";
                }

                // Joined the same way as in the grid export, and the joined path is both written
                // and opened.
                fileName = strpath + "\\" + fileName;

                SaveExcelFile(ds, fileName, title, DateTimeToStrType, _dateMonthValue);

                Process.Start(fileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Unlike the grid export, this builds each worksheet as an element tree and depends on the
        /// using block disposing the document to save it. Each table gets column widths from its
        /// longest value, a title row, a header row of column names and one row for each data row,
        /// followed by a title merge across its columns.
        /// </summary>
        private void SaveExcelFile(DataSet ds, string fileName, string title, string dateFormat, string dateMonthFormat)
        {
            try
            {
                using (SpreadsheetDocument document = SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook))
                {
                    WorkbookPart workbookPart = document.AddWorkbookPart();

                    document.WorkbookPart.Workbook = new Workbook();
                    document.WorkbookPart.Workbook.Sheets = new Sheets();

                    WorkbookStylesPart CurrenWorkbookStylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();

                    // The font comes from BaseUtil.SFontFamily, and a fixed default font name is
                    // used when that is empty.
                    string font = BaseUtil.BaseUtil.SFontFamily;
                    if (string.IsNullOrEmpty(font)) font = "Malgun Gothic";

                    CurrenWorkbookStylesPart.Stylesheet = SheetWriteExcel.GenerateStylesheet(dateFormat, dateMonthFormat, font);
                    CurrenWorkbookStylesPart.Stylesheet.Save();

                    int _sheetNum = 0;
                    foreach (System.Data.DataTable table in ds.Tables)
                    {
                        WorksheetPart _wsPart = workbookPart.AddNewPart<WorksheetPart>();
                        SheetData _sheetData = new SheetData();
                        _wsPart.Worksheet = new Worksheet();

                        // Sheets was created above, so it is always found here, and each table
                        // appends one Sheet to it.
                        Sheets _sheetCollection = document.WorkbookPart.Workbook.GetFirstChild<Sheets>();
                        string RelationshipId = document.WorkbookPart.GetIdOfPart(_wsPart);

                        //Column
                        Columns _columns = new Columns();
                        UInt32Value columnIndex = 0;
                        
                        for (int ii = 0; ii < table.Columns.Count; ii++)
                        {
                            columnIndex = columnIndex + 1;
                            int nMaxValLength = 0;
                            for (int jj = 0; jj < table.Rows.Count; jj++)
                            {
                                if (nMaxValLength < (table.Rows[jj][ii] == null ? 0 : table.Rows[jj][ii].ToString().Length))
                                    nMaxValLength = table.Rows[jj][ii].ToString().Length;
                            }
                            // The width is 1.6 per character of the longest value, with a floor of
                            // 16: 15 characters give 24, while 5 characters give 8, which is
                            // raised to 16. Header names are not measured.
                            double nColWidth = ((double)nMaxValLength) * 1.6;
                            if (nColWidth < 16) nColWidth = 16;
                            _columns.Append(new DocumentFormat.OpenXml.Spreadsheet.Column() { Min = columnIndex, Max = columnIndex, Width = nColWidth, CustomWidth = true });
                        }
                        _wsPart.Worksheet.Append(_columns);
                        _wsPart.Worksheet.Append(_sheetData);

                        // Sheet ids go on from the highest id already listed, so the tables get 1,
                        // 2, 3 in order. Each sheet is named with the table name as given.
                        uint iSheetId = 1;
                        if (_sheetCollection.Elements<Sheet>().Count() > 0)
                            iSheetId = _sheetCollection.Elements<Sheet>().Select(s => s.SheetId.Value).Max() + 1;
                        DocumentFormat.OpenXml.Spreadsheet.Sheet _sheet = new DocumentFormat.OpenXml.Spreadsheet.Sheet() { Id = RelationshipId, SheetId = (UInt32Value)(iSheetId), Name = table.TableName };

                        _sheetCollection.Append(_sheet);

                        //Title
                        _sheetNum = 1;
                        DocumentFormat.OpenXml.Spreadsheet.Row _titRow = new DocumentFormat.OpenXml.Spreadsheet.Row();
                        // _sheetNum is the one-based row number on this sheet and restarts at 1
                        // for each table.
                        _titRow.RowIndex = Convert.ToUInt32(_sheetNum);
                        _titRow.CustomHeight = true;
                        _titRow.Height = 20;

                        DocumentFormat.OpenXml.Spreadsheet.Cell _titTitle = new DocumentFormat.OpenXml.Spreadsheet.Cell();
                        _titTitle.DataType = CellValues.String;
                        _titTitle.CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(title);
                        _titTitle.StyleIndex = 3;
                        
                        // The title goes into A1 with style 3.
                        _titTitle.CellReference = GetReferenceString(1) + _sheetNum;
                        _titRow.AppendChild(_titTitle);

                        _sheetData.AppendChild(_titRow);
                        //--

                        //Header
                        List<string> columns = new List<string>();

                        _sheetNum++;
                        DocumentFormat.OpenXml.Spreadsheet.Row _headerRow = new DocumentFormat.OpenXml.Spreadsheet.Row();
                        _headerRow.Height = 16;
                        _headerRow.RowIndex = Convert.ToUInt32(_sheetNum); ;
                        
                        // Column names are kept in order, so each data row writes its values in
                        // the same order as the header row.
                        foreach (DataColumn _column in table.Columns)
                        {
                            columns.Add(_column.ColumnName);

                            DocumentFormat.OpenXml.Spreadsheet.Cell _headerCell = new DocumentFormat.OpenXml.Spreadsheet.Cell();
                            _headerCell.DataType = CellValues.String;
                            _headerCell.CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(_column.ColumnName);
                            _headerCell.StyleIndex = 2;
                            _headerRow.AppendChild(_headerCell);
                        }
                        _sheetData.AppendChild(_headerRow);
                        //--

                        //Data
                        foreach (DataRow _row in table.Rows)
                        {
                            _sheetNum++;
                            DocumentFormat.OpenXml.Spreadsheet.Row _contentRow = new DocumentFormat.OpenXml.Spreadsheet.Row();
                            _contentRow.RowIndex = Convert.ToUInt32(_sheetNum); ;
                            _contentRow.Height = 12;

                            // Header and data cells have no CellReference, and data cells have no
                            // style. They fill the columns from A in the order written, with the
                            // default format, and every value, numbers included, is stored as text
                            // through ToString.
                            foreach (string col in columns)
                            {
                                DocumentFormat.OpenXml.Spreadsheet.Cell dataCell = new DocumentFormat.OpenXml.Spreadsheet.Cell();
                                dataCell.DataType = CellValues.String;
                                dataCell.CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(_row[col].ToString());
                                _contentRow.AppendChild(dataCell);
                            }

                            _sheetData.AppendChild(_contentRow);
                        }
                        //--

                        //MergeCells
                        string lastColumn = string.Empty;
                        // With four columns this gives D, so the merge covers A1:D1.
                        lastColumn = GetReferenceString(table.Columns.Count);
                        DocumentFormat.OpenXml.Spreadsheet.MergeCells mc = new DocumentFormat.OpenXml.Spreadsheet.MergeCells();
                        mc.Append(new DocumentFormat.OpenXml.Spreadsheet.MergeCell() { Reference = new StringValue("A1:" + lastColumn + "1") });
                        // MergeCells has to follow SheetData in a worksheet, so it is inserted
                        // right after SheetData and not appended.
                        _wsPart.Worksheet.InsertAfter(mc, _wsPart.Worksheet.Elements<SheetData>().First());
                        //--
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Maps a cell type to the style used on the total row. The results point at styles 13 to
        /// 22 in GenerateStylesheet, all of which use fill 4. Types 6, 7 and 10, and 19 get fixed
        /// styles, type 1 depends on its decimal count, and every other type gets 13.
        /// </summary>
        public uint totalstyleindex(int index, int intDeclength)
        {
            uint nRstIndex;
            if (index == 1)
            {
                // 0 to 5 decimal places give styles 14 to 19; 3 places give 17.
                nRstIndex = (uint)(intDeclength + 14);
            }
            else if (index == 6)
            {
                nRstIndex = 20;
            }
            else if (index == 7 || index == 10)
            {
                nRstIndex = 21;
            }
            else if (index == 19)
            {
                nRstIndex = 22;
            }
            else
            {
                nRstIndex = 13;
            }

            return nRstIndex;
        }

        /// <summary>
        /// 이미지 셀위치
        /// </summary>
        /// <param name="startRowIndex"></param>
        /// <param name="startColumnIndex"></param>
        /// <param name="imageFileName"></param>
        public void InsertImage(string imageFileName, int startRowIndex, int startColumnIndex, int? endRowIndex = null, int? endColumnIndex = null)
        {
            // Anchors one picture on CurrentWorksheetPart, with imageFileName decoded as Base64
            // image bytes. The row and column indexes are zero-based anchor positions. With both
            // end indexes it uses a two-cell anchor that stretches the picture over that range;
            // otherwise it uses a one-cell anchor at the start cell with the image's own size. It
            // reads worksheetPart.Worksheet, so the worksheet part must already have content.
            var worksheetPart = this.CurrentWorksheetPart;
            try
            {
                DrawingsPart drawingsPart;
                ImagePart imagePart;
                WorksheetDrawing worksheetDrawing;

                // The first image creates the drawings part, and its image part gets the same
                // relationship id that the worksheet uses for the drawings part. That is why the
                // Drawing element below can take its id from drawingsPart.GetIdOfPart(imagePart).
                if (worksheetPart.DrawingsPart == null)
                {
                    drawingsPart = worksheetPart.AddNewPart<DrawingsPart>();
                    imagePart = drawingsPart.AddImagePart(ImagePartType.Jpeg, worksheetPart.GetIdOfPart(drawingsPart));
                    worksheetDrawing = new WorksheetDrawing();
                }
                else
                {
                    // Later images reuse the drawings part and its existing WorksheetDrawing, so
                    // all anchors collect in one drawing.
                    drawingsPart = worksheetPart.DrawingsPart;
                    imagePart = drawingsPart.AddImagePart(ImagePartType.Jpeg);
                    drawingsPart.CreateRelationshipToPart(imagePart);
                    worksheetDrawing = drawingsPart.WorksheetDrawing;
                }

                // The decoded bytes go into the JPEG image part as they are.
                System.IO.MemoryStream ms = new System.IO.MemoryStream(Convert.FromBase64String(imageFileName));
                imagePart.FeedData(ms);
                // imageNumber counts the image parts in the drawing, so it is 1 for the first
                // picture and grows by one with each call.
                int imageNumber = drawingsPart.ImageParts.Count();

                // Only the first picture adds the Drawing element to the worksheet; later pictures
                // need only new anchors.
                if (imageNumber == 1)
                {
                    Drawing drawing = new Drawing();
                    drawing.Id = drawingsPart.GetIdOfPart(imagePart);
                    worksheetPart.Worksheet.Append(drawing);
                }

                // Drawing ids and names follow the image count: the third picture gets id 1027 and
                // the name Picture 3.
                var nonVisualDrawingProperties = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualDrawingProperties
                {
                    Id = new UInt32Value((uint)(1024 + imageNumber)),
                    Name = "Picture " + imageNumber.ToString(),
                    Description = string.Empty
                };

                var nonVisualPictureDrawingProperties = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualPictureDrawingProperties
                {
                    PictureLocks = new DocumentFormat.OpenXml.Drawing.PictureLocks
                    {
                        NoChangeAspect = true,
                        NoChangeArrowheads = true
                    }
                };
                
                var nonVisualPictureProperties = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualPictureProperties()
                {
                    NonVisualDrawingProperties = nonVisualDrawingProperties,
                    NonVisualPictureDrawingProperties = nonVisualPictureDrawingProperties
                };

                var blip = new DocumentFormat.OpenXml.Drawing.Blip()
                {
                    Embed = drawingsPart.GetIdOfPart(imagePart),
                    CompressionState = DocumentFormat.OpenXml.Drawing.BlipCompressionValues.Print
                };

                var blipFill = new DocumentFormat.OpenXml.Drawing.Spreadsheet.BlipFill();
                blipFill.Blip = blip;
                blipFill.SourceRectangle = new DocumentFormat.OpenXml.Drawing.SourceRectangle();
                // Stretch with an empty fill rectangle sizes the picture to its anchor box.
                blipFill.Append(new DocumentFormat.OpenXml.Drawing.Stretch(new DocumentFormat.OpenXml.Drawing.FillRectangle()));

                var transform2D = new DocumentFormat.OpenXml.Drawing.Transform2D();
                var offset = new DocumentFormat.OpenXml.Drawing.Offset();
                offset.X = 0L;
                offset.Y = 0L;
                transform2D.Offset = offset;

                var extents = new DocumentFormat.OpenXml.Drawing.Extents();

                // The Base64 text is decoded a second time to read the pixel size and resolution.
                Bitmap btmp = new Bitmap(BaseUtil.BaseUtil.toBase64ToImage(imageFileName));

                // 914400 EMU per inch divided by the dpi gives EMU per pixel; at 96 dpi that is
                // 9525, so a width of 100 pixels becomes 952500 EMU. The per-pixel factor is cut
                // to a whole number before the multiplication.
                extents.Cx = (long)btmp.Width * (long)((float)914400 / btmp.HorizontalResolution);
                extents.Cy = (long)btmp.Height * (long)((float)914400 / btmp.VerticalResolution);
                btmp.Dispose();
                transform2D.Extents = extents;

                var shapeProperties = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ShapeProperties()
                {
                    BlackWhiteMode = DocumentFormat.OpenXml.Drawing.BlackWhiteModeValues.Auto,
                    Transform2D = transform2D
                };
                var presetGeometry = new DocumentFormat.OpenXml.Drawing.PresetGeometry()
                {
                    Preset = DocumentFormat.OpenXml.Drawing.ShapeTypeValues.Rectangle,
                    AdjustValueList = new DocumentFormat.OpenXml.Drawing.AdjustValueList()
                };
                shapeProperties.Append(presetGeometry);
                shapeProperties.Append(new DocumentFormat.OpenXml.Drawing.NoFill());

                var picture = new DocumentFormat.OpenXml.Drawing.Spreadsheet.Picture()
                {
                    NonVisualPictureProperties = nonVisualPictureProperties,
                    BlipFill = blipFill,
                    ShapeProperties = shapeProperties
                };

                if (endColumnIndex != null && endRowIndex != null)
                {
                    // EditAs OneCell makes the picture move with its start cell, while the two
                    // markers set its size on the sheet.
                    var absoluteAnchor = new DocumentFormat.OpenXml.Drawing.Spreadsheet.TwoCellAnchor(picture, new DocumentFormat.OpenXml.Drawing.Spreadsheet.ClientData()) { EditAs = DocumentFormat.OpenXml.Drawing.Spreadsheet.EditAsValues.OneCell };
                    // Both markers use the same fixed EMU offset inside their cells.
                    absoluteAnchor.FromMarker = new DocumentFormat.OpenXml.Drawing.Spreadsheet.FromMarker()
                    {
                        ColumnId = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnId(startColumnIndex.ToString()),
                        ColumnOffset = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnOffset("14250"),
                        RowId = new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowId(startRowIndex.ToString()),
                        RowOffset = new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowOffset("14250")
                    };
                    absoluteAnchor.ToMarker = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ToMarker()
                    {
                        ColumnId = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnId(endColumnIndex.Value.ToString()),
                        ColumnOffset = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnOffset("14250"),
                        RowId = new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowId(endRowIndex.Value.ToString()),
                        RowOffset = new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowOffset("14250")
                    };

                    worksheetDrawing.Append(absoluteAnchor);
                }
                else
                {
                    // Without end indexes, the one-cell anchor takes its size from the extents
                    // computed above.
                    var absoluteAnchor = new DocumentFormat.OpenXml.Drawing.Spreadsheet.OneCellAnchor(picture, new DocumentFormat.OpenXml.Drawing.Spreadsheet.ClientData())
                    {
                        Extent = new DocumentFormat.OpenXml.Drawing.Spreadsheet.Extent() { Cx = extents.Cx, Cy = extents.Cy }
                    };
                    
                    absoluteAnchor.FromMarker = new DocumentFormat.OpenXml.Drawing.Spreadsheet.FromMarker()
                    {
                        ColumnId = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnId(startColumnIndex.ToString()),
                        ColumnOffset = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnOffset("14250"),
                        RowId = new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowId(startRowIndex.ToString()),
                        RowOffset = new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowOffset("14250")
                    };

                    worksheetDrawing.Append(absoluteAnchor);
                }

                // The drawing is saved to its part after each picture, so the part always holds
                // every anchor added so far.
                worksheetDrawing.Save(drawingsPart);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        public void InsertImage(long x, long y, long? width, long? height, string imageFileName)
        {
            // Places a picture at an absolute position on CurrentWorksheetPart, not tied to any
            // cell. x and y are in points. A given width or height replaces the pixel size and is
            // scaled by the image's resolution. Part setup, ids and names work as in the
            // cell-anchored overload, so both overloads can add to the same drawing.
            var worksheetPart = this.CurrentWorksheetPart;
            try
            {
                DrawingsPart drawingsPart;
                ImagePart imagePart;
                WorksheetDrawing worksheetDrawing;

                if (worksheetPart.DrawingsPart == null)
                {
                    drawingsPart = worksheetPart.AddNewPart<DrawingsPart>();
                    imagePart = drawingsPart.AddImagePart(ImagePartType.Jpeg, worksheetPart.GetIdOfPart(drawingsPart));
                    worksheetDrawing = new WorksheetDrawing();
                }
                else
                {
                    drawingsPart = worksheetPart.DrawingsPart;
                    imagePart = drawingsPart.AddImagePart(ImagePartType.Jpeg);
                    drawingsPart.CreateRelationshipToPart(imagePart);
                    worksheetDrawing = drawingsPart.WorksheetDrawing;
                }

                System.IO.MemoryStream ms = new System.IO.MemoryStream(Convert.FromBase64String(imageFileName));
                imagePart.FeedData(ms);
                int imageNumber = drawingsPart.ImageParts.Count();

                if (imageNumber == 1)
                {
                    Drawing drawing = new Drawing();
                    drawing.Id = drawingsPart.GetIdOfPart(imagePart);
                    worksheetPart.Worksheet.Append(drawing);
                }

                var nonVisualDrawingProperties = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualDrawingProperties
                {
                    Id = new UInt32Value((uint)(1024 + imageNumber)),
                    Name = "Picture " + imageNumber.ToString(),
                    Description = string.Empty
                };

                var nonVisualPictureDrawingProperties = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualPictureDrawingProperties
                {
                    PictureLocks = new DocumentFormat.OpenXml.Drawing.PictureLocks
                    {
                        NoChangeAspect = true,
                        NoChangeArrowheads = true
                    }
                };

                var nonVisualPictureProperties = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualPictureProperties()
                {
                    NonVisualDrawingProperties = nonVisualDrawingProperties,
                    NonVisualPictureDrawingProperties = nonVisualPictureDrawingProperties
                };

                var blip = new DocumentFormat.OpenXml.Drawing.Blip()
                {
                    Embed = drawingsPart.GetIdOfPart(imagePart),
                    CompressionState = DocumentFormat.OpenXml.Drawing.BlipCompressionValues.Print
                };

                var blipFill = new DocumentFormat.OpenXml.Drawing.Spreadsheet.BlipFill();
                blipFill.Blip = blip;
                blipFill.SourceRectangle = new DocumentFormat.OpenXml.Drawing.SourceRectangle();
                blipFill.Append(new DocumentFormat.OpenXml.Drawing.Stretch(new DocumentFormat.OpenXml.Drawing.FillRectangle()));

                var transform2D = new DocumentFormat.OpenXml.Drawing.Transform2D();
                var offset = new DocumentFormat.OpenXml.Drawing.Offset();
                offset.X = 0L;
                offset.Y = 0L;
                transform2D.Offset = offset;

                var extents = new DocumentFormat.OpenXml.Drawing.Extents();

                using (Bitmap btmp = new Bitmap(BaseUtil.BaseUtil.toBase64ToImage(imageFileName)))
                {
                    // A width of 200 at 96 dpi gives 200 × 9525 = 1905000 EMU; a null width uses
                    // the bitmap's own pixel width.
                    extents.Cx = width == null ? (long)btmp.Width * (long)((float)914400 / btmp.HorizontalResolution) : width.Value * (long)((float)914400 / btmp.HorizontalResolution);
                    extents.Cy = height == null ? (long)btmp.Height * (long)((float)914400 / btmp.VerticalResolution) : height.Value * (long)((float)914400 / btmp.VerticalResolution);

                    btmp.Dispose();
                }

                transform2D.Extents = extents;

                var shapeProperties = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ShapeProperties()
                {
                    BlackWhiteMode = DocumentFormat.OpenXml.Drawing.BlackWhiteModeValues.Auto,
                    Transform2D = transform2D
                };
                var presetGeometry = new DocumentFormat.OpenXml.Drawing.PresetGeometry()
                {
                    Preset = DocumentFormat.OpenXml.Drawing.ShapeTypeValues.Rectangle,
                    AdjustValueList = new DocumentFormat.OpenXml.Drawing.AdjustValueList()
                };
                shapeProperties.Append(presetGeometry);
                shapeProperties.Append(new DocumentFormat.OpenXml.Drawing.NoFill());

                var picture = new DocumentFormat.OpenXml.Drawing.Spreadsheet.Picture()
                {
                    NonVisualPictureProperties = nonVisualPictureProperties,
                    BlipFill = blipFill,
                    ShapeProperties = shapeProperties
                };

                // x = 36 pt gives 36 × 914400 / 72 = 457200 EMU, half an inch.
                var absoluteAnchor = new DocumentFormat.OpenXml.Drawing.Spreadsheet.AbsoluteAnchor(picture, new DocumentFormat.OpenXml.Drawing.Spreadsheet.ClientData())
                {
                    // 914400 EMU = 1 inch, 72 pt = 1 inch
                    Position = new DocumentFormat.OpenXml.Drawing.Spreadsheet.Position() { X = x * 914400L / 72L, Y = y * 914400L / 72L },
                    Extent = new DocumentFormat.OpenXml.Drawing.Spreadsheet.Extent() { Cx = extents.Cx, Cy = extents.Cy }
                };

                worksheetDrawing.Append(absoluteAnchor);
                worksheetDrawing.Save(drawingsPart);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Writes one MergeCell from one-based row and column numbers; row 2, column 1 to row 2,
        /// column 3 gives A2:C2. A MergeCells element must be open on the writer when this is
        /// called.
        /// </summary>
        public void MergeTwoCells(OpenXmlWriter writer, int startRowIndex, int startColumnIndex, int endRowIndex, int endColumnIndex)
        {
            try
            {
                mergeCells = new MergeCell() { Reference = new StringValue(GetReferenceString(startColumnIndex) + startRowIndex.ToString() + ":" + GetReferenceString(endColumnIndex) + endRowIndex.ToString()) };
                writer.WriteElement(mergeCells);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void WriteExcelHeaderMerge(OpenXmlWriter writer, AKSpreadFarPoint SS1)
        {
            // Turns the grid's column header spans into worksheet merges below the title row.
            // Spans are collected for each header cell and deduplicated. Each span is moved left
            // by the hidden columns before it and narrowed by the hidden columns inside it, then
            // turned into one-based sheet positions. This method also ends the MergeCells element
            // that SaveExcelFile opened.
            List<Mergeheader> _Mergeheader = new List<Mergeheader>();
            List<Mergeheader> _MergeheaderNew = new List<Mergeheader>();

            try
            {
                #region 멀티해더
                if (SS1.MultiHeader != null)
                {
                    // The header row count comes from ActiveSheet here, while the spans come from
                    // the sheet at m_ActiveSheetIndex.
                    for (int i = 0; i < SS1.SS.ActiveSheet.ColumnHeaderRowCount; i++)
                    {
                        for (int j = 0; j < SS1.SS.Sheets[m_ActiveSheetIndex].Models.Data.ColumnCount; j++)
                        {
                            SS1.ActiveCol = j;
                            // Every header cell inside a span reports the same span, and the
                            // GroupBy below reduces those entries to one.
                            if (SS1.SS.Sheets[m_ActiveSheetIndex].Models.ColumnHeaderSpan.Find(i, j) != null)
                            {
                                _Mergeheader.Add(new Mergeheader()
                                {
                                    Column = Convert.ToInt32(SS1.SS.Sheets[m_ActiveSheetIndex].Models.ColumnHeaderSpan.Find(i, j).Column)
                                    ,
                                    ColumnCount = Convert.ToInt32(SS1.SS.Sheets[m_ActiveSheetIndex].Models.ColumnHeaderSpan.Find(i, j).ColumnCount)
                                    ,
                                    Row = Convert.ToInt32(SS1.SS.Sheets[m_ActiveSheetIndex].Models.ColumnHeaderSpan.Find(i, j).Row)
                                    ,
                                    RowCount = Convert.ToInt32(SS1.SS.Sheets[m_ActiveSheetIndex].Models.ColumnHeaderSpan.Find(i, j).RowCount)
                                });
                            }
                        }
                    }
                }

                // Grouping on all four values keeps the first of each set of identical spans.
                foreach (var item in _Mergeheader.GroupBy(p => new { p.Column, p.ColumnCount, p.Row, p.RowCount }).Select(p => p.First()))
                {
                    if (SS1.MultiHeader != null)
                    {
                        int Column = 0;
                        int ColumnCount = 0;

                        // Column counts the hidden columns to the left of the span, and
                        // ColumnCount counts those inside it.
                        for (int i = 0; i < item.Column; i++)
                        {
                            if (SS1.SS.Sheets[m_ActiveSheetIndex].Columns[i].Visible == false) Column += 1;
                        }
                        for (int ii = item.Column; ii < item.Column + item.ColumnCount; ii++)
                        {
                            if (SS1.SS.Sheets[m_ActiveSheetIndex].Columns.Count < item.Column + item.ColumnCount)
                            {
                                // This break runs only when the span reaches past the last column.
                                // In that case the count is cut to the columns that remain before
                                // the hidden-column loop has finished, so any hidden columns after
                                // this point are not subtracted.
                                item.ColumnCount = SS1.SS.Sheets[m_ActiveSheetIndex].Columns.Count - item.Column;
                                break;
                            }
                            if (SS1.SS.Sheets[m_ActiveSheetIndex].Columns[ii].Visible == false) ColumnCount += 1;
                        }

                        // A span that starts at column 0 has no columns to its left, so only its
                        // width changes.
                        if (item.Column != 0)
                        {
                            item.Column = item.Column - Column;
                            item.ColumnCount = item.ColumnCount - ColumnCount;
                        }
                        else
                        {
                            item.ColumnCount = item.ColumnCount - ColumnCount;
                        }

                        // A span whose columns are all hidden is dropped.
                        if (item.ColumnCount != 0)
                        {
                            // The new entry holds end positions, not counts: the start column and
                            // start row become one-based, and the title row adds one more to each
                            // row. A span at header row 0 and column 2, three columns wide and one
                            // row tall, with column 0 hidden, becomes columns 2 to 4 and rows 2 to
                            // 2, which is written as B2:D2.
                            _MergeheaderNew.Add(new Mergeheader()
                            {
                                Column = item.Column + 1, ColumnCount = item.Column + item.ColumnCount, Row = item.Row + 2, RowCount = item.Row + item.RowCount + 1
                            });
                        }
                    }
                }

                // A second grouping drops spans that became identical after the shift.
                foreach (var item in _MergeheaderNew.GroupBy(p => new { p.Column, p.ColumnCount, p.Row, p.RowCount }).Select(p => p.First()))
                {
                    // Arguments go in MergeTwoCells order: start row, start column, end row, end
                    // column.
                    MergeTwoCells(writer, item.Row, item.Column, item.RowCount, item.ColumnCount);
                }
                #endregion
                // This ends the MergeCells element opened by SaveExcelFile, so the end call that
                // follows there closes the Worksheet.
                writer.WriteEndElement();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Writes the title merge across row 1, from column A to the last visible column; 7 visible
        /// columns give A1:G1, and a single visible column gives A1:A1.
        /// </summary>
        private void WriteExcelMergeCells(OpenXmlWriter writer, AKSpreadFarPoint SS1)
        {
            try
            {
                string lastColumn = string.Empty;
                lastColumn = GetReferenceString(m_realSheetcol);
                mergeCells = new MergeCell() { Reference = new StringValue("A1:" + lastColumn + "1") };
                writer.WriteElement(mergeCells);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        #region Excel Style
        /// <summary>
        /// Builds the stylesheet whose cell format positions are the StyleIndex numbers used by all
        /// the writers, so the order of CellFormats must not change. The three strings fill number
        /// formats 7, 8 and 9, and the font name goes into all four fonts.
        /// </summary>
        private static Stylesheet GenerateStylesheet(string strDateFormat, string strDateMonthFormat, string strFont)
        {
            /****************************
            * 엑셀의 font 속성
            * index 0 : 기본
            * index 1 : Header
            * index 2 : Title
            * index 3 : Header (빨간색)
            * ***************************/
            Fonts fonts = new Fonts(
                new Font(                                                               // 0
                    new FontSize() { Val = 9 }
                    ,
                    new FontName() { Val = strFont }
                ),
                new Font(                                                               // 1
                    new FontSize() { Val = 9 }
                    ,
                    new Bold()
                    ,
                    new Color() { Rgb = "000000" }
                    ,
                    new FontName() { Val = strFont }
                ),
                new Font(                                                               // 2
                    new FontSize() { Val = 15 }
                    ,
                    new Bold()
                    ,
                    new Color() { Rgb = "000000" }
                    ,
                    new FontName() { Val = strFont }
                ),
                new Font(                                                               // 3
                    new FontSize() { Val = 9 }
                    ,
                    new Bold()
                    ,
                    new Color() { Rgb = "FF0000" }
                    ,
                    new FontName() { Val = strFont }
                )
                );

            /****************************
            * 엑셀의 fills 속성
            * index 0
            * index 1
            * index 2 : Header
            * index 3 : Title
            * index 4 : 합계
            * ***************************/
            Fills fills = new Fills(
                new Fill(                                                           // 0
                    new PatternFill() { PatternType = PatternValues.None }),
                new Fill(                                                           // 1
                    new PatternFill() { PatternType = PatternValues.Gray125 }),
                new Fill(                                                           // 2
                    new PatternFill(                                                // 2-0
                        new ForegroundColor { Rgb = new HexBinaryValue() { Value = "F0F0F0" } }
                        )
                    {
                        // Excel expects fill 0 to be none and fill 1 to be gray125, so the colored
                        // fills start at index 2.
                        PatternType = PatternValues.Solid
                    }),
                new Fill(                                                           // 3
                    new PatternFill(                                                // 3-0
                        new ForegroundColor { Rgb = new HexBinaryValue() { Value = "D3D3D3" } }
                        )
                    {
                        PatternType = PatternValues.Solid
                    }),
                new Fill(                                                           // 4
                    new PatternFill(                                                // 4-0
                        new ForegroundColor { Rgb = new HexBinaryValue() { Value = "E0FEC0" } }
                        )
                    {
                        PatternType = PatternValues.Solid
                    })
                );

            /****************************
            * 엑셀의 border 속성
            * index 0
            * index 1 : 데이터 타입
            * ***************************/
            Borders borders = new Borders(
                new Border(),
                new Border(
                    new LeftBorder(
                        new Color() { Rgb = "AAAAAA" }
                        )
                    { Style = BorderStyleValues.Thin },

                    new RightBorder(
                        new Color() { Rgb = "AAAAAA" }
                        )
                    { Style = BorderStyleValues.Thin },

                    new TopBorder(
                        new Color() { Rgb = "AAAAAA" }
                        )
                    { Style = BorderStyleValues.Thin },

                    new BottomBorder(
                        new Color() { Rgb = "AAAAAA" }
                        )
                    { Style = BorderStyleValues.Thin },

                    new DiagonalBorder()
                )
                );

            // Number format ids 1 to 6 give 0 to 5 decimals with thousands separators, and ids 7,
            // 8 and 9 hold the date, month and date-time patterns passed in. Cell formats refer to
            // them by these ids.
            NumberingFormats NumForms = new NumberingFormats(
                new NumberingFormat()
                {
                    NumberFormatId = UInt32Value.FromUInt32(1),
                    FormatCode = StringValue.FromString("#,##0")
                },
                new NumberingFormat()
                {
                    NumberFormatId = UInt32Value.FromUInt32(2),
                    FormatCode = StringValue.FromString("#,##0.0")
                },
                new NumberingFormat()
                {
                    NumberFormatId = UInt32Value.FromUInt32(3),
                    FormatCode = StringValue.FromString("#,##0.00")
                },
                new NumberingFormat()
                {
                    NumberFormatId = UInt32Value.FromUInt32(4),
                    FormatCode = StringValue.FromString("#,##0.000")
                },
                new NumberingFormat()
                {
                    NumberFormatId = UInt32Value.FromUInt32(5),
                    FormatCode = StringValue.FromString("#,##0.0000")
                },
                new NumberingFormat()
                {
                    NumberFormatId = UInt32Value.FromUInt32(6),
                    FormatCode = StringValue.FromString("#,##0.00000")
                },
                new NumberingFormat()
                {
                    NumberFormatId = UInt32Value.FromUInt32(7),
                    FormatCode = StringValue.FromString(strDateFormat)
                },
                new NumberingFormat()
                {
                    NumberFormatId = UInt32Value.FromUInt32(8),
                    FormatCode = StringValue.FromString(strDateMonthFormat)
                },
                new NumberingFormat()
                {
                    NumberFormatId = UInt32Value.FromUInt32(9),
                    FormatCode = StringValue.FromString(strDateFormat+ " AM/PM hh:mm:ss")
                }
                );
            // Count is set from the children so that the count attribute matches the formats
            // listed.
            NumForms.Count = UInt32Value.FromUInt32((uint)NumForms.ChildElements.Count);

            /****************************
            * 엑셀의 CellFormat 속성
            * 0 : NORMAL
            * 1 : 데이터
            * 2 : Header
            * 3 : Title
            * 4 ~ 9 : 숫자 (RIGHT)
            * 10: Date
            * 11: Month
            * 12: WRAP
            * 13: 합계
            * 14 ~ 19 : 합계 숫자
            * 20: 합계 Date
            * 21: 합계 Month
            * 22: 합계 WRAP
            * 23: Header (빨간색)
            * 24: Date Time
            ***************************/
            CellFormats CellForms = new CellFormats(
                new CellFormat() { Alignment = new Alignment() { Vertical = VerticalAlignmentValues.Center } }      // 0
                ,
                new CellFormat(new Alignment() { Vertical = VerticalAlignmentValues.Center })                       // 1
                {
                    // Style 1, the plain data style, adds border 1, a thin border on all four
                    // sides.
                    FontId = 0
                    ,
                    FillId = 0
                    ,
                    BorderId = 1
                    ,
                    ApplyBorder = true
                }
                ,
                new CellFormat(                                                                                     // 2
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Center
                        ,
                        Vertical = VerticalAlignmentValues.Center
                        ,
                        WrapText = true
                    }
                    )
                {
                    FontId = 1
                    ,
                    FillId = 2
                    ,
                    BorderId = 1
                    ,
                    ApplyFill = true
                }
                ,
                new CellFormat(                                                                                     // 3
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Center
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    FontId = 2
                    ,
                    FillId = 3
                    ,
                    BorderId = 0
                }
                ,
                new CellFormat(                                                                                     // 4
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Right
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    // Styles 4 to 9 follow the rule 4 plus decimal places, so style n uses number
                    // format n - 3; WriteExcelData depends on this order.
                    NumberFormatId = 1
                    ,
                    FontId = 0
                    ,
                    FillId = 0
                    ,
                    BorderId = 1
                    ,
                    ApplyNumberFormat = true
                    ,
                    ApplyBorder = true
                }
                ,
                new CellFormat(                                                                                     // 5
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Right
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    NumberFormatId = 2
                    ,
                    FontId = 0
                    ,
                    FillId = 0
                    ,
                    BorderId = 1
                    ,
                    ApplyNumberFormat = true
                    ,
                    ApplyBorder = true
                }
                ,
                new CellFormat(                                                                                     // 6
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Right
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    NumberFormatId = 3
                    ,
                    FontId = 0
                    ,
                    FillId = 0
                    ,
                    BorderId = 1
                    ,
                    ApplyNumberFormat = true
                    ,
                    ApplyBorder = true
                }
                ,
                new CellFormat(                                                                                     // 7
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Right
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    NumberFormatId = 4
                    ,
                    FontId = 0
                    ,
                    FillId = 0
                    ,
                    BorderId = 1
                    ,
                    ApplyNumberFormat = true
                    ,
                    ApplyBorder = true
                }
                ,
                new CellFormat(                                                                                     // 8
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Right
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    NumberFormatId = 5
                    ,
                    FontId = 0
                    ,
                    FillId = 0
                    ,
                    BorderId = 1
                    ,
                    ApplyNumberFormat = true
                    ,
                    ApplyBorder = true
                }
                ,
                new CellFormat(                                                                                     // 9
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Right
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    NumberFormatId = 6
                    ,
                    FontId = 0
                    ,
                    FillId = 0
                    ,
                    BorderId = 1
                    ,
                    ApplyNumberFormat = true
                    ,
                    ApplyBorder = true
                }
                ,
                new CellFormat(                                                                                     // 10
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Left
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    NumberFormatId = 7
                    ,
                    FontId = 0
                    ,
                    FillId = 0
                    ,
                    BorderId = 1
                    ,
                    ApplyBorder = true
                }
                ,
                new CellFormat(                                                                                     // 11
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Left
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    NumberFormatId = 8
                    ,
                    FontId = 0
                    ,
                    FillId = 0
                    ,
                    BorderId = 1
                    ,
                    ApplyBorder = true
                }
                ,
                new CellFormat(                                                                                     // 12
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Left
                        ,
                        Vertical = VerticalAlignmentValues.Top
                        ,
                        WrapText = true
                    }
                    )
                {
                    FontId = 0
                    ,
                    FillId = 0
                    ,
                    BorderId = 1
                    ,
                    ApplyBorder = true
                }
                ,
                new CellFormat(                                                                                     // 13
                    new Alignment()
                    {
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    FontId = 0
                    ,
                    FillId = 4
                    ,
                    BorderId = 1
                    ,
                    ApplyBorder = true
                }
                ,
                new CellFormat(                                                                                     // 14
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Right
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    // Styles 14 to 19 repeat number formats 1 to 6 on fill 4, so totalstyleindex
                    // reaches them as 14 plus the decimal count.
                    FontId = 0
                    ,
                    FillId = 4
                    ,
                    BorderId = 1
                    ,
                    ApplyBorder = true
                    ,
                    ApplyNumberFormat = true
                    ,
                    NumberFormatId = 1
                }
                ,
                new CellFormat(                                                                                     // 15
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Right
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    FontId = 0
                    ,
                    FillId = 4
                    ,
                    BorderId = 1
                    ,
                    ApplyBorder = true
                    ,
                    ApplyNumberFormat = true
                    ,
                    NumberFormatId = 2
                }
                ,
                new CellFormat(                                                                                     // 16
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Right
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    FontId = 0
                    ,
                    FillId = 4
                    ,
                    BorderId = 1
                    ,
                    ApplyBorder = true
                    ,
                    ApplyNumberFormat = true
                    ,
                    NumberFormatId = 3
                }
                ,
                new CellFormat(                                                                                     // 17
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Right
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    FontId = 0
                    ,
                    FillId = 4
                    ,
                    BorderId = 1
                    ,
                    ApplyBorder = true
                    ,
                    ApplyNumberFormat = true
                    ,
                    NumberFormatId = 4
                }
                ,
                new CellFormat(                                                                                     // 18
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Right
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    FontId = 0
                    ,
                    FillId = 4
                    ,
                    BorderId = 1
                    ,
                    ApplyBorder = true
                    ,
                    ApplyNumberFormat = true
                    ,
                    NumberFormatId = 5
                }
                ,
                new CellFormat(                                                                                     // 19
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Right
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    FontId = 0
                    ,
                    FillId = 4
                    ,
                    BorderId = 1
                    ,
                    ApplyBorder = true
                    ,
                    ApplyNumberFormat = true
                    ,
                    NumberFormatId = 6
                }
                ,
                new CellFormat(                                                                                     // 20
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Left
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    FontId = 0
                    ,
                    FillId = 4
                    ,
                    BorderId = 1
                    ,
                    ApplyBorder = true
                    ,
                    NumberFormatId = 7
                }
                ,
                new CellFormat(                                                                                     // 21
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Left
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    FontId = 0
                    ,
                    FillId = 4
                    ,
                    BorderId = 1
                    ,
                    ApplyBorder = true
                    ,
                    NumberFormatId = 8
                }
                ,
                new CellFormat(                                                                                     // 22
                    new Alignment()
                    {
                        Vertical = VerticalAlignmentValues.Center
                        ,
                        WrapText = true
                    }
                    )
                {
                    FontId = 0
                    ,
                    FillId = 4
                    ,
                    BorderId = 1
                    ,
                    ApplyBorder = true
                }
                ,
                new CellFormat(                                                                                     // 23
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Center
                        ,
                        Vertical = VerticalAlignmentValues.Center
                        ,
                        WrapText = true
                    }
                    )
                {
                    // WriteExcelHeader picks this style for keys that contain NON, NOS or NOQ.
                    FontId = 3
                    ,
                    FillId = 2
                    ,
                    BorderId = 1
                    ,
                    ApplyFill = true
                }
                ,
                new CellFormat(                                                                                     // 24
                    new Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Left
                        ,
                        Vertical = VerticalAlignmentValues.Center
                    }
                    )
                {
                    // Style 24 uses number format 9, the date pattern plus AM/PM time, for the OLE
                    // date numbers that the selection export writes.
                    NumberFormatId = 9
                    ,
                    FontId = 0
                    ,
                    FillId = 0
                    ,
                    BorderId = 1
                    ,
                    ApplyBorder = true
                    ,
                    ApplyNumberFormat = true
                }
               );

            // The children are given in the order the schema requires: number formats, fonts,
            // fills, borders, then cell formats.
            Stylesheet styleSheet = new Stylesheet(NumForms, fonts, fills, borders, CellForms);

            return styleSheet;
        }
        #endregion

        // excel password
        public void ExcelPassword(string fileName, string pwd)
        {
            // Opens the saved file through Excel automation, sets its open password and saves it
            // in place. The workbook and Excel are closed in finally even when a step fails.
            // Failures only show a message box, so SheetExport still opens the file afterwards.
            excel.Application oExcel = null;
            excel.Workbook eWB = null;

            try
            {
                // The application object is created from its class id; SheetExport has already
                // checked the Excel ProgID before calling this.
                oExcel = (excel.Application)System.Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                // The third argument of Workbooks.Open is ReadOnly, so false opens the file for
                // writing.
                eWB = oExcel.Workbooks.Open(fileName,Type.Missing,false);
                
                //문서 암호 지정
                eWB.Password = pwd;
                //파일 저장
                eWB.Save();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }
            finally
            {
                // The cast to _Workbook picks the Close method and not the Close event of the same
                // name on Workbook.
                if (eWB != null) ((excel._Workbook)eWB).Close();
                if (oExcel != null) oExcel.Quit();
            }
        }

        /// <summary>
        /// Checks a prompted password. Null clears m_CheckZipPassword, so SheetExport stops. A
        /// blank or whitespace answer prompts again and checks the new answer, repeating until the
        /// user types something or the prompt returns null. A non-blank password is accepted as it
        /// is, and the last answer stays in strExcelPwd.
        /// </summary>
        public void CheckZipPwd(string pwd)
        {
            if (pwd == null)
            {
                m_CheckZipPassword = false;
            }
            else
            {
                if (pwd.Trim() == "")
                {
                    strExcelPwd = FrmInputDialog.ShowDlg(MainMessage.MainMessage.GetString(271, "원하시는 비밀번호를 입력하십시오."), MainMessage.MainMessage.GetString(174, "파일 다운로드"), "", FrmInputDialog.InputType.Password);
                    CheckZipPwd(strExcelPwd);
                }
            }
        }
        #region Reference
        /// <summary>
        /// Turns a one-based column number into the letters Excel uses, a base-26 form with no zero
        /// digit: 1 gives A, 26 gives Z, 27 gives AA and 28 gives AB. Zero or a negative number
        /// gives an empty string.
        /// </summary>
        private static string GetReferenceString(int index)
        {
            int nValue = index;
            string strRtn = string.Empty;
            int nDigitVal = 0;

            while (nValue > 0)
            {
                // Trace for 28: (28 - 1) % 26 = 1 gives B, and (28 - 1) / 26 = 1. The next pass
                // gives 0, which is A, then ends at 0, so the result is AB. 0x1a is 26.
                nDigitVal = (nValue - 1) % 0x1a;
                strRtn = Convert.ToChar((int)(65 + nDigitVal)).ToString() + strRtn;
                nValue = (nValue - nDigitVal) / 0x1a;
            }

            return strRtn;
        }

        /// <summary>
        /// Zero-based form used for cell references: ncol 0 gives A and ncol 26 gives AA.
        /// </summary>
        private static string GetEngString(int index)
        {
            string strRtn = string.Empty;

            strRtn = GetReferenceString(index + 1) + strRtn;

            return strRtn;
        }
        #endregion
    }
}
