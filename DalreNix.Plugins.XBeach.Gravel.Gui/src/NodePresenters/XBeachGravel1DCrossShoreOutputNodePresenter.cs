/*
 * Ties the shared model-item presenter to cross-shore output, whose Export item asks the user to
 * pick a time step.
 */
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Gravel.Models;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.NodePresenters
{
    public class XBeachGravel1DCrossShoreOutputNodePresenter : XBeachGravel1DModelItemNodePresenter<CrossShoreOutput>
    {
        public XBeachGravel1DCrossShoreOutputNodePresenter(GuiPlugin guiPlugin) : base(guiPlugin)
        {
        }
    }
}
