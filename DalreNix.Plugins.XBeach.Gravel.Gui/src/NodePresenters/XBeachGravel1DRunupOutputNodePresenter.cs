/*
 * Ties the shared presenter to runup output, which is exported as a data item through the shell.
 */
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Gravel.Models;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.NodePresenters
{
    public class XBeachGravel1DRunupOutputNodePresenter : XBeachGravel1DModelItemNodePresenter<RunupOutput>
    {
        public XBeachGravel1DRunupOutputNodePresenter(GuiPlugin guiPlugin) : base(guiPlugin)
        {
        }
    }
}
