/*
 * Shows a model's ParametersInput in the project tree under the shared parameters name and icon,
 * with both import and export turned off for that node.
 */
using DalreNix.Plugins.XBeach.Common.Gui.NodePresenters;
using DalreNix.Plugins.XBeach.Gravel.Models;
using ObraZo.Shell.Gui;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.NodePresenters
{
    public class XBeachGravel1DParametersInputNodePresenter :
        XBeach1DModelItemNodePresenter<ParametersInput>
    {
        public XBeachGravel1DParametersInputNodePresenter(GuiPlugin guiPlugin) : base(guiPlugin)
        {
            NodeImage = XBeachGravelItemsHelper.ParametersImage;
            NodeText = XBeachGravelItemsHelper.ParametersName;
            HasExport = false;
            HasImport = false;
        }
    }
}
