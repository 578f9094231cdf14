// Stand-in for the Excel interop interfaces (Microsoft.Office.Interop.Excel) that
// SheetWriteExcel.ExcelPassword calls, declared only. Excel, the COM server behind them, is a
// host program that is not rebuilt here, and Mono has no COM.
namespace Microsoft.Office.Interop.Excel
{
    public interface Application
    {
        Workbooks Workbooks { get; }

        void Quit();
    }

    public interface Workbooks
    {
        Workbook Open(string Filename, object UpdateLinks, object ReadOnly);
    }

    public interface _Workbook
    {
        string Password { get; set; }

        void Save();

        void Close();
    }

    public interface Workbook : _Workbook
    {
    }
}
