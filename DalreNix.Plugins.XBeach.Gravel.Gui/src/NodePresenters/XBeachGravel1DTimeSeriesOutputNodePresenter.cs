/*
 * Ties the shared presenter to time-series output, whose Export item asks the user to pick a
 * cross-shore position.
 */
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Gravel.Models;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.NodePresenters
{
    public class XBeachGravel1DTimeSeriesOutputNodePresenter : XBeachGravel1DModelItemNodePresenter<TimeSeriesOutput>
    {
        public XBeachGravel1DTimeSeriesOutputNodePresenter(GuiPlugin guiPlugin) : base(guiPlugin)
        {
        }
    }
}
