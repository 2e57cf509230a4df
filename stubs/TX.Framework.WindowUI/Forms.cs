// Stand-in for the TX.Framework.WindowUI skin library (outside code that no registry serves):
// each class is a thin subclass of the matching Windows Forms class, with only what the tool calls.
using System.Windows.Forms;

namespace TX.Framework.WindowUI.Forms
{
    /// <summary>
    /// The skinned main window; here a plain Form.
    /// </summary>
    public class MainForm : Form
    {
    }

    public static class TXMessageBoxExtensions
    {
        /// <summary>
        /// Shows an information message box.
        /// </summary>
        public static DialogResult Info(string text)
        {
            return MessageBox.Show(text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
