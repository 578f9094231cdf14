/*
 * Asks the user for one line of text in a fixed-size modal window. Callers go only through
 * ShowDlg, which builds the form, shows it modally and reads the text box once it closes; Password
 * mode only masks what is typed.
 */
using System;
using System.Windows.Forms;

namespace GarteLin.Minenor.Common
{
    /// <summary>
    /// A small modal dialog that asks for one line of text.
    /// </summary>
    public class FrmInputDialog : Form
    {
        public enum InputType
        {
            Text,
            Password
        }

        readonly TextBox txtInput = new TextBox();

        /// <summary>
        /// Private, so every dialog comes from ShowDlg, which also disposes it.
        /// </summary>
        FrmInputDialog(string message, string title, string defaultText, InputType type)
        {
            // Clicking either button closes the modal form with that button's DialogResult, which
            // ShowDlg then tests.
            Button btnOk = new Button() { Text = "OK", DialogResult = DialogResult.OK, Left = 130, Top = 70 };
            Button btnCancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 210, Top = 70 };

            Text = title;
            ClientSize = new System.Drawing.Size(300, 105);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            // Enter presses OK and Esc presses Cancel.
            AcceptButton = btnOk;
            CancelButton = btnCancel;

            txtInput.SetBounds(12, 38, 276, 20);
            txtInput.Text = defaultText;
            txtInput.UseSystemPasswordChar = type == InputType.Password;

            Controls.Add(new Label() { Text = message, Left = 12, Top = 12, Width = 276 });
            Controls.Add(txtInput);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
        }

        /// <summary>
        /// Shows the dialog and returns the typed text on OK, null on Cancel.
        /// </summary>
        public static string ShowDlg(string message, string title, string defaultText, InputType type)
        {
            // ShowDialog does not dispose the form when it closes, so the using block does, after
            // the text has been read.
            using (FrmInputDialog dialog = new FrmInputDialog(message, title, defaultText, type))
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.txtInput.Text : null;
            }
        }
    }
}
