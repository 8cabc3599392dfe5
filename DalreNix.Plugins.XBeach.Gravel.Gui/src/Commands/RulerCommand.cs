/*
 * Switches ruler mode on the chart in the active document view. RulerTool finds the target
 * ChartView: the active view itself, or, for a composite view, the first child chart that has a
 * ruler tool. Execute sets that tool's Active flag from the first argument, and Checked reports
 * it.
 */
using System.ComponentModel;
using System.Linq;
using ObraZo.Controls;
using ObraZo.Controls.Swf.Charting;
using ObraZo.Controls.Swf.Charting.Tools;
using ObraZo.Shell.Gui;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.Commands
{
    /// <summary>
    /// Activate or deactivate ruler mode
    /// </summary>
    public class RulerCommand : Command, IGuiCommand
    {
        protected override void OnExecute(params object[] arguments)
        {
            // With no ruler tool or no argument, the tool's state is left as it is.
            if (RulerTool == null || arguments.Length == 0) return;

            RulerTool.Active = (bool) (arguments[0]);
        }

        public override bool Checked
        {
            get { return RulerTool != null && RulerTool.Active; }
        }

        public override bool Enabled
        {
            get { return Gui != null && Gui.DocumentViews.ActiveView != null && RulerTool != null; }
        }

        private RulerTool RulerTool
        {
            get
            {
                var view = Gui.DocumentViews.ActiveView as ChartView;
                // Child charts are searched only when the active view is not a chart itself, so a
                // chart without a ruler gives null and no composite fallback is tried.
                if (view == null)
                {
                    var compositeView = (Gui.DocumentViews.ActiveView as ICompositeView);
                    if (compositeView != null)
                    {
                        view = compositeView.ChildViews.OfType<ChartView>().FirstOrDefault(v =>
                            v.GetTool<RulerTool>() != null);
                    }
                }
                // A chart found directly may still have no ruler tool, so this can return null,
                // and the command is then disabled.
                return view != null ? view.GetTool<RulerTool>() as RulerTool : null;
            }
        }
        #region IGuiCommand Members
        [Browsable(false)]
        public IGui Gui { get; set; }
        #endregion
    }
}
