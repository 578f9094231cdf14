// Stand-in for WPF's System.Windows.MessageBox (PresentationFramework), which Mono lacks:
// a method that names the real one fails to load as a whole. Show hands the text on to
// the Windows Forms message box.
namespace System.Windows
{
    public static class MessageBox
    {
        public static void Show(string messageBoxText)
        {
            System.Windows.Forms.MessageBox.Show(messageBoxText);
        }
    }
}
