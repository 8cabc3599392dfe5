using System.Windows.Forms;

namespace ObraZo.Controls.Swf
{
    /// <summary>
    /// Message boxes of the application.
    /// </summary>
    public static class MessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons);
        }
    }
}
