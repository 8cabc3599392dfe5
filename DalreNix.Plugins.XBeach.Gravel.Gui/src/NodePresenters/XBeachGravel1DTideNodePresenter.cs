/*
 * Ties the shared presenter to the tide boundary condition, so its nodes also offer Import.
 */
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Api.Models;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.NodePresenters
{
    public class XBeachGravel1DTideNodePresenter : XBeachGravel1DModelItemNodePresenter<XBeachTideBoundaryCondition>
    {
        public XBeachGravel1DTideNodePresenter(GuiPlugin guiPlugin) : base(guiPlugin)
        {
        }
    }
}
