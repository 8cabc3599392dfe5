/*
 * Shows tide boundary conditions as an import-only tree node; because OnImport is left unset, the
 * base presenter's default import wraps the node's condition in a DataItem.
 */
using DalreNix.Plugins.XBeach.Common.Models;
using res = DalreNix.Plugins.XBeach.Common.Gui.Properties.Resources;

namespace DalreNix.Plugins.XBeach.Common.Gui.NodePresenters
{
    public class TideBoundaryConditionNodePresenter : XBeach1DModelItemNodePresenter<XBeachTideBoundaryCondition>
    {
        public TideBoundaryConditionNodePresenter(ObraZo.Shell.Gui.GuiPlugin guiPlugin) : base(guiPlugin)
        {
            HasImport = true;
            HasExport = false;

            NodeImage = XBeachCommonItemsHelper.TideImage;
            NodeText = XBeachCommonItemsHelper.TideName;
        }
    }
}
