/*
 * A file-dialog extension that adds a captioned list box; callers set the caption and fill the
 * list through the two properties.
 */
using FileDialogExtenders;

namespace DalreNix.Plugins.XBeach.Common.Gui.Forms
{
    public partial class SaveXBeachOutputDialog : FileDialogControlBase
    {
        public SaveXBeachOutputDialog()
        {
            InitializeComponent();
        }

        public string ListboxCaption
        {
            get { return groupBoxList.Text; }
            set { groupBoxList.Text = value; }
        }

        public System.Windows.Forms.ListBox ListBox
        {
            get { return listBox1; }
        }
    }
}
